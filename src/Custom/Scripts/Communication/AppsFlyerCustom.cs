/*
 * Registers the app with the AppsFlyer SDK when this component starts, and reports purchases as
 * rich events. Start sets the key, the app ID and, when a user ID exists, a customer ID, all
 * before init.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerCustom : MonoBehaviour
{
	private const string DevKey = "YOUR_APPSFLYER_DEV_KEY";
	private const string PackageName = "com.example.boardgame";
	private const string AppleAppId = "YOUR_APPLE_APP_ID";

	private void Start()
	{
		AppsFlyer.setAppsFlyerKey(DevKey);
		if (MainManager.User != null && !string.IsNullOrEmpty(MainManager.User.GenerateId))
		{
			AppsFlyer.setCustomerUserID(MainManager.User.GenerateId);
		}
		AppsFlyer.setAppID(PackageName);
		AppsFlyer.init(DevKey, "AppsFlyerTrackerCallbacks");
	}

	/// <summary>
	/// 課金したら呼ぶ
	/// </summary>
	public static void Purchase(int revenue)
	{
		AppsFlyer.setCurrencyCode("JPY");
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("af_currency", "JPY");
		// Revenue goes out as a whole yen amount in text, e.g. 480 becomes "480"; quantity is
		// fixed at one per call.
		dic.Add("af_revenue", revenue.ToString());
		dic.Add("af_quantity", "1");

		AppsFlyer.trackRichEvent("af_purchase", dic);
	}
}
