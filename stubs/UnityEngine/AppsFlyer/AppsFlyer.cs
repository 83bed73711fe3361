// Stand-in for the AppsFlyer Unity SDK (v4, global static class AppsFlyer): every call is written to the log.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nothing reaches the AppsFlyer service here, unlike the real SDK, which reports installs and
/// events to it.
/// </summary>
public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) => Debug.Log("AppsFlyer: setAppsFlyerKey " + key);
    public static void setCustomerUserID(string id) => Debug.Log("AppsFlyer: setCustomerUserID " + id);
    public static void setAppID(string appleAppId) => Debug.Log("AppsFlyer: setAppID " + appleAppId);
    public static void init(string devKey, string callbackObject) => Debug.Log("AppsFlyer: init " + devKey + " " + callbackObject);
    public static void setCurrencyCode(string currencyCode) => Debug.Log("AppsFlyer: setCurrencyCode " + currencyCode);

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var parts = new List<string>();
        if (eventValues != null)
        {
            foreach (var p in eventValues) parts.Add(p.Key + "=" + p.Value);
        }
        Debug.Log("AppsFlyer: trackRichEvent " + eventName + " {" + string.Join(", ", parts) + "}");
    }
}
