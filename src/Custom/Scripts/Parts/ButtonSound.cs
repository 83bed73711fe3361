/// <summary>
/// ボタンの効果音
/// </summary>
public static class ButtonSound
{
	/// <summary>
	/// ボタンの効果音を鳴らす(true:決定 false:閉じる・キャンセル)
	/// </summary>
	public static void PlayStatic(bool decide = true)
	{
		SoundManager.PlaySe(decide ? "decide" : "cancel");
	}
}
