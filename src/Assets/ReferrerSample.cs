/*
 * Sends a user referrer with the device's generated id. With no stored id, it registers first and
 * sends from the registration callback using the returned id. Otherwise it logs in and sends the
 * stored id.
 */
using UnityEngine;

public class ReferrerSample : MonoBehaviour
{
	private void Start()
	{
		JALNEDOR.User user = new JALNEDOR.User();

        string generateId = user.GenerateId;

        if(string.IsNullOrEmpty(generateId) == true)
        {
            user.Register((JALNEDOR.UserJson json) =>
            {
                generateId = json.user.generateId;

                JALNEDOR.Referrer referrer = new JALNEDOR.Referrer();

                referrer.SendReferrerTypeUser(generateId);
            },null);
        }
        else
        {
            // Login gets no callbacks, so the referrer is sent straight away without waiting for
            // the login to finish.
            user.Login(null, null);

            JALNEDOR.Referrer referrer = new JALNEDOR.Referrer();

            referrer.SendReferrerTypeUser(generateId);
        }
	}
}
