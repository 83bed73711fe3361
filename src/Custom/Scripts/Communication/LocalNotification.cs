// Stand-in for the wrapper of the device's local-notification plugin (not in the code): it writes each call to the log.
using UnityEngine;

/// <summary>
/// 端末のローカル通知(ネイティブの通知の代わりにログに書く)
/// </summary>
public static class LocalNotification
{
	/// <summary>通知の許可を求める</summary>
	public static void RegisterForNotifications()
	{
		Debug.Log("LocalNotification.RegisterForNotifications");
	}

	/// <summary>予約した通知を全て取り消す</summary>
	public static void CancelAllLocalNotifications()
	{
		Debug.Log("LocalNotification.CancelAllLocalNotifications");
	}

	/// <summary>
	/// delaySeconds 秒後の通知を予約する(同じ id は上書き)
	/// </summary>
	public static void SetNotificationAndroid(int id, string title, string message, string smallIcon, string largeIcon, int delaySeconds, bool sound)
	{
		Debug.Log("LocalNotification.SetNotificationAndroid id:" + id + " " + title + " / " + message + " after " + delaySeconds + "s sound:" + sound);
	}
}
