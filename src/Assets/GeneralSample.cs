/*
 * Calls GetGeneralList once on Start and only logs whether the request succeeded or failed.
 */
using UnityEngine;

public class GeneralSample : MonoBehaviour
{
	private void Start ()
	{
		JALNEDOR.General general = new JALNEDOR.General();

		general.GetGeneralList
		(
			(JALNEDOR.GeneralJson json) =>
			{
				Debug.Log("Success");
			},
			() =>
			{
				Debug.Log("Failure");
			}
		);

	}
}
