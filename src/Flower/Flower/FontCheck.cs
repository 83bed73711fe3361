/*
 * Exposes a check toggle and a font name, empty by default, in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontCheck : MonoBehaviour
{
    [SerializeField] bool check;
    [SerializeField] string fontName = string.Empty;

    void OnValidate()
    {
    }
}
