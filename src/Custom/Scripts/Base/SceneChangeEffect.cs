using UnityEngine;

/// <summary>
/// シーン遷移中に画面を隠す(自分のオブジェクトを表示する)
/// </summary>
public class SceneChangeEffect : MonoBehaviour
{
	private static SceneChangeEffect instance;

	void Awake()
	{
		instance = this;
		gameObject.SetActive(SceneLoader.IsActive);
	}

	/// <summary>
	/// 遷移中の表示を切り替える
	/// </summary>
	public static void Show(bool show)
	{
		if (instance)
		{
			instance.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// 通信中の表示
	/// </summary>
	public class Loading : MonoBehaviour
	{
		/// <summary>表示の濃さ(MainManager がフェードさせる)</summary>
		public CanvasGroup canvasGroup;
	}
}
