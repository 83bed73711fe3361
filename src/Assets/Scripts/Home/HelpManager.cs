/*
 * Shows the help menu as an infinite scroll of 34 entries, with titles and bodies read from
 * localisation keys. The scroll calls SetItem for each node, and a node tap returns through
 * OpenInnerDialog to show that entry's detail.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HelpManager : MonoBehaviour
{
    #region ヘルプメニューダイアログの処理

    /// <summary>ヘルプメニューダイアログ</summary>
    [SerializeField]
    private DialogOpenClose dialog = null;

    /// <summary>ダイアログを開く</summary>
    public void Open()
    {
        infiniteScroll.Create(HelpContentCount, 0);

        dialog.Open();
    }

    #endregion

    #region インフィニットスクロールビュー処理

    /// <summary>インフィニットスクロールビュー</summary>
    [SerializeField]
    private InfiniteScroll infiniteScroll = null;

    /// <summary>ヘルプメニューの数</summary>
    private const int HelpContentCount = 34;

    /// <summary>スクロールビューの情報を追加する処理</summary>
    public void SetItem(int i, GameObject obj)
    {
        var item = obj.GetComponent<HelpNode>();

        // Scroll indexes start at 0 but help ids start at 1. Index 0 gives id 1 and key "h1_1",
        // and index 33 gives id 34. Any index outside 0..33 hides the node.
        if ((HelpContentCount > i) && (i >= 0))
        {
            item.SetInfo(this, i + 1,GetHelpText(i + 1));
            item.gameObject.SetActive(true);
        }
        else
        {
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>ヘルプメニューに設定するノードリスト</summary>
    private List<HelpNode> nodeList = new List<HelpNode>();

    #endregion

    #region インナーダイアログの処理

    /// <summary>ヘルプメニューを開ける時に触るインナーダイアログ</summary>
    [SerializeField]
    private DialogOpenClose innerDialog = null;

    /// <summary>インナーダイアログのタイトル</summary>
    [SerializeField]
    private Text innerDialogTitle = null;

    /// <summary>インナーダイアログのテキスト</summary>
    [SerializeField]
    private Text innerDialogText = null;

    /// <summary>インナーダイアログを開く</summary>
    /// <param name="index">indexは登録されているリスト数</param>
    public void OpenInnerDialog(int index)
    {
        innerDialogTitle.text = GetHelpText(index);

        innerDialogText.text = GetInnerHelpText(index);
        
        innerDialog.Open();
    }

    /// <summary>StringNodeからヘルプテキストを取得します</summary>
    public static string GetHelpText(int index)
    {
        // Titles use keys "h1_" + id and bodies use "h2_" + id, so entry 5 reads "h1_5" and
        // "h2_5".
        return Localization.GetText("h1_" + index.ToString());
    }
    
    public static string GetInnerHelpText(int index)
    {
        return Localization.GetText("h2_" + index.ToString());
    }
    #endregion
}
