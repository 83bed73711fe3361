/*
 * An empty MonoBehaviour component in the Json namespace, declaring no fields or methods.
 */
using UnityEngine;

namespace JALNEDOR.Json
{
	public class JsonThread : MonoBehaviour
	{ }
}
