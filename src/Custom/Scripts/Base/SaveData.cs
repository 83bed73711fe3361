/*
 * Stores player data and settings in PlayerPrefs under keys prefixed with "SaveData.". Each getter
 * supplies a default when the key is absent, and each setter writes and saves immediately. The
 * display language is held only in memory and is set by SetLanguage.
 */
using UnityEngine;

/// <summary>
/// 端末に保存するデータと設定(PlayerPrefs)
/// </summary>
public static class SaveData
{
	/// <summary>
	/// The prefix is added on both read and write, e.g. Name is stored as "SaveData.Name".
	/// </summary>
	private const string KeyHead = "SaveData.";

	/// <summary>日本語で表示するか(SetLanguage で決まる)</summary>
	public static bool Japanese { get; private set; }

	/// <summary>
	/// 端末の言語から表示言語を決める
	/// </summary>
	public static void SetLanguage()
	{
		// Until this is called, Japanese is false, so Localization returns English texts.
		Japanese = Application.systemLanguage == SystemLanguage.Japanese;
	}

	/// <summary>公開ID(プロフィール・機種変更で見せるID)</summary>
	public static string PublicId
	{
		get { return PlayerPrefs.GetString(KeyHead + "PublicId", string.Empty); }
		set { SetString("PublicId", value); }
	}

	/// <summary>プレイヤー名</summary>
	public static string Name
	{
		get { return PlayerPrefs.GetString(KeyHead + "Name", string.Empty); }
		set { SetString("Name", value); }
	}

	/// <summary>課金した回数</summary>
	public static int PurchaseNum
	{
		get { return PlayerPrefs.GetInt(KeyHead + "PurchaseNum", 0); }
		set { SetInt("PurchaseNum", value); }
	}

	/// <summary>ローカル通知を出すか</summary>
	public static bool Notification
	{
		// A missing key reads as 1, so notifications are on for a new install.
		get { return PlayerPrefs.GetInt(KeyHead + "Notification", 1) == 1; }
		set { SetInt("Notification", value ? 1 : 0); }
	}

	/// <summary>自分の手をCPUに任せるか</summary>
	public static bool CPU
	{
		// A missing key reads as 0, so CPU control is off by default.
		get { return PlayerPrefs.GetInt(KeyHead + "CPU", 0) == 1; }
		set { SetInt("CPU", value ? 1 : 0); }
	}

	/// <summary>レビュー依頼までの起動回数</summary>
	public static int AppRateCount
	{
		get { return PlayerPrefs.GetInt(KeyHead + "AppRateCount", 0); }
		set { SetInt("AppRateCount", value); }
	}

	/// <summary>レビュー依頼までのステージ回数</summary>
	public static int AppRateCountStage
	{
		get { return PlayerPrefs.GetInt(KeyHead + "AppRateCountStage", 0); }
		set { SetInt("AppRateCountStage", value); }
	}

	/// <summary>アセットバンドルのアドレス</summary>
	public static string AssetBundle
	{
		// Built from Url.Server on each read; it is never written to PlayerPrefs.
		get { return JALNEDOR.Url.Server + "AssetBundle/"; }
	}

	private static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(KeyHead + key, value);
		// Calling Save on every change writes to disk immediately, so a crash right after a set
		// keeps the value.
		PlayerPrefs.Save();
	}

	private static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(KeyHead + key, value);
		PlayerPrefs.Save();
	}
}
