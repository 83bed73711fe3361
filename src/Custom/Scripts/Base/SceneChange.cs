/*
 * Switches scenes, ignoring requests while a load is pending. SceneLoader.Load starts the load
 * and, when MainManager.Instance exists, shows SceneChangeEffect. A coroutine on MainManager then
 * clears the pending state and hides the effect one frame later. IsActive is true exactly while
 * that coroutine is waiting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JALNEDOR
{
	/// <summary>
	/// シーン遷移
	/// </summary>
	public abstract class SceneChange
	{
		/// <summary>
		/// 画面を隠してシーンを切り替える(読み込み中の遷移は無視する)
		/// </summary>
		public static void FadeInOut(string sceneName)
		{
			// A second tap during a transition is dropped rather than queued.
			if (SceneLoader.IsActive)
			{
				return;
			}
			SceneLoader.Load(sceneName);
		}
	}
}

/// <summary>
/// using JALNEDOR; の無いファイルから呼ぶ JALNEDOR.SceneChange(静的メンバーは同じもの)
/// </summary>
public abstract class SceneChange : JALNEDOR.SceneChange
{
}

/// <summary>
/// シーンの読み込み
/// </summary>
public static class SceneLoader
{
	/// <summary>読み込みの完了を待つコルーチンを動かしているオブジェクト(読み込み中だけ入る)</summary>
	private static MonoBehaviour runner;

	/// <summary>読み込み待ちのシーンがある間 true</summary>
	public static bool IsActive
	{
		get { return runner != null; }
	}

	/// <summary>
	/// シーンを読み込む(読み込みはフレームの終わり、次のフレームで完了)
	/// </summary>
	public static void Load(string sceneName)
	{
		// If MainManager.Instance is null, the scene still changes, but IsActive stays false and
		// no cover is shown.
		SceneManager.LoadScene(sceneName);
		runner = MainManager.Instance;
		if (runner != null)
		{
			SceneChangeEffect.Show(true);
			runner.StartCoroutine(WaitLoaded());
		}
	}

	private static IEnumerator WaitLoaded()
	{
		// LoadScene completes by the next frame, so one yield is enough before hiding the cover.
		yield return null;
		runner = null;
		SceneChangeEffect.Show(false);
	}
}
