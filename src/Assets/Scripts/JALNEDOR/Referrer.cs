/*
 * Sends the referrer type held by an Android Java class to the server once per installation.
 * SendReferrerTypeUser reads the type and skips the request when it is empty or a PlayerPrefs flag
 * says it was already sent. Otherwise it posts the type with the generate ID. On success it clears
 * the type on the Java side and sets the flag; on failure it only logs, so a later call tries
 * again. Both Java calls catch and log their own exceptions.
 */
using JALNEDOR.Json;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// リファラーのクラス
    /// </summary>
    public class Referrer
    {
        /// <summary>
        /// リファラーのタイプを送ったかフラグのキー
        /// </summary>
        private const string IsSendReferrerTypeKey = "JALNEDOR.Referrer.ReferrerManager.IsSendReferrerTypeKey";

        /// <summary>
        /// リファラーのタイプを送ったかフラグ
        /// </summary>
        private bool IsSendReferrerType 
        {
            get { return PlayerPrefs.GetInt(IsSendReferrerTypeKey, 0) == 1; }
            // Saves at once so the flag survives the app closing right after a success.
            set { PlayerPrefs.SetInt(IsSendReferrerTypeKey, value ? 1 : 0); PlayerPrefs.Save(); }
        }

        /// <summary>
        /// リファラーのタイプを送る
        /// </summary>
        /// <param name="generateId">ジェネレートID</param>
        public void SendReferrerTypeUser(string generateId)
        {
            string referrerType = GetReferrerType();
            // An empty type also covers the case where the Java call threw.
            if (string.IsNullOrEmpty(referrerType) || IsSendReferrerType)
            {
                return;
            }
            System.Action<JsonBase> success = (JsonBase json) =>
            {
                try
                {
                    RemoveReferrerType();
                }
                catch (System.Exception exception)
                {
                    Debug.Log("ReferrerManager.SendReferrerTypeUser.RemoveReferrerType : " + exception);
                }
                finally
                {
                    // Runs in finally, so the flag is set even if clearing the Java-side type
                    // failed, and the request is not sent again.
                    Debug.Log("ReferrerManager.SendReferrerTypeUser : Success");
                    IsSendReferrerType = true;
                }
            };
            System.Action failure = () =>
            {
                Debug.LogError("ReferrerManager.SendReferrerTypeUser : Failure");
            };
            // The values after the callbacks are given as name and value pairs.
            new JsonController<JsonBase>(Url.Referrer("RegisterUser"), success, failure,
                "referrerType", referrerType,
                "generateId", generateId);
        }

        /// <summary>
        /// リファラーのタイプを取得する
        /// </summary>
        /// <returns></returns>
        private string GetReferrerType()
        {
            string referrerType = string.Empty;
            try
            {
                using (AndroidJavaClass android = new AndroidJavaClass("com.obveza.referrer.ReferrerReceiver"))
                {
                    referrerType = android.CallStatic<string>("getReferrerType");
                }
            }
            catch (System.Exception exception)
            {
                Debug.Log("ReferrerManager.GetReferrerType : " + exception);
            }
            return referrerType;
        }

        /// <summary>
        /// リファラーのタイプを削除する
        /// </summary>
        private void RemoveReferrerType()
        {
            try
            {
                using (AndroidJavaClass android = new AndroidJavaClass("com.obveza.referrer.ReferrerReceiver"))
                {
                    android.CallStatic("removeReferrerType");
                }
            }
            catch (System.Exception exception)
            {
                Debug.Log("ReferrerManager.RemoveReferrerType : " + exception);
            }
        }
    }
}
