/*
 * Returns a per-device identifier kept in PlayerPrefs; the first read fills it from Unity's device
 * unique identifier and saves it, so later runs return the same stored value.
 */
using UnityEngine;

public class DeviceIdentifierCustom : MonoBehaviour
{
    /// <summary>
    /// 分析用端末識別子のセーブ
    /// </summary>
    private const string AnalyticsDeviceIdentifierSave = "AnalyticsDeviceIdentifierSave";
    private static string AnalyticsDeviceIdentifier
    {
        get { return PlayerPrefs.GetString(AnalyticsDeviceIdentifierSave); }
        set { PlayerPrefs.SetString(AnalyticsDeviceIdentifierSave, value); }
    }

    /// <summary>
    /// 端末識別子
    /// </summary>
    public static string DeviceIdentifier
    {
        get
        {
            // セーブされていなければ保存する
            if (string.IsNullOrEmpty(AnalyticsDeviceIdentifier))
            {
                // An empty stored string also counts as unsaved, so any empty value is replaced
                // here.
                AnalyticsDeviceIdentifier = SystemInfo.deviceUniqueIdentifier;
                // Writes PlayerPrefs to disk at once rather than waiting for Unity's save on quit,
                // so the identifier persists even if the app stops abruptly.
                PlayerPrefs.Save();
                return AnalyticsDeviceIdentifier;
            }
            // セーブされていればそれを返す
            else
            {
                return AnalyticsDeviceIdentifier;
            }
        }
    }
}
