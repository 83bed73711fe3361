/*
 * Holds one help entry's title and 1-based id, set by HelpManager.SetItem. A tap asks HelpManager
 * to open that entry's detail dialog.
 */
using UnityEngine;
using UnityEngine.UI;
public class HelpNode : MonoBehaviour
{
    #region 処理

    /// <summary>ヘルプメニューのタイトルに表示するテキスト</summary>
    [SerializeField]
    private Text title = null;

    /// <summary>ヘルプマネージャーの参照用</summary>
    private HelpManager helpManager;

    /// <summary>登録してあるHelpListのIndex</summary>
    private int index;

    /// <summary> Stringの設定と、参照情報の設定 </summary>
    public void SetInfo(HelpManager helpManager, int index ,string text)
    {
        this.helpManager = helpManager;

        title.text = text;

        this.index = index;
    }
    
    /// <summary>設定したnodeからヘルプメニューに登録されているテキストを取得して表示する</summary>
    public void OpenInnerDialog()
    {
        // SetInfo must run first, because helpManager stays null until then.
        helpManager.OpenInnerDialog(index);
    }

    #endregion
}
