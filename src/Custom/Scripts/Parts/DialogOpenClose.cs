using UnityEngine;

/// <summary>
/// ダイアログの開閉(開いている = このオブジェクトがアクティブ、シーンでは閉じた状態で置く)
/// </summary>
public class DialogOpenClose : MonoBehaviour
{
	/// <summary>
	/// ダイアログを開く(開いていても呼べる)
	/// </summary>
	public void Open()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
