/*
 * Toggles the exit dialog on Escape and quits the application from its button.
 */
using UnityEngine;

public class ExitManager : MonoBehaviour
{
    #region　単体で動く処理

    /// <summary>終了ボタンのオブジェクト</summary>
    [SerializeField]
    private GameObject exitDialog = null;

    /// <summary>終了ボタンの開閉処理</summary>
    private void Update()
    {
        // Checked every frame; each press flips the dialog's active state.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            exitDialog.gameObject.SetActive(!exitDialog.gameObject.activeSelf);
        }
    }

    /// <summary>アプリケーションの終了処理</summary>
    public void ExitButton()
    {
        Application.Quit();
    }
    
    #endregion
}
