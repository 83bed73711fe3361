// Stand-in for the wrapper of the analytics plugin (not in the code): it writes each call to the log.
using UnityEngine;

/// <summary>
/// 解析サービスへの送信(ログに書く)
/// </summary>
public static class GoogleAnalytics
{
	/// <summary>画面の表示</summary>
	public static void LogScreen(string screenName)
	{
		Debug.Log("GoogleAnalytics.LogScreen " + screenName);
	}

	/// <summary>課金</summary>
	public static void LogPurchase(int id, string productId, string spriteName, string price, string volume, string transactionId)
	{
		Debug.Log("GoogleAnalytics.LogPurchase id:" + id + " productId:" + productId + " sprite:" + spriteName
			+ " price:" + price + " volume:" + volume + " transactionId:" + transactionId);
	}
}
