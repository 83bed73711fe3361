/*
 * Polls SnapScrollRect.hIndex every frame. When it differs from the page last reported, it
 * refreshes the left and right page arrows and calls updatePageAction. A page can change from a
 * drag in SnapScrollRect, or from SnapScrollRect or SetMaxPage here. In every case the callback
 * comes from Update, at most once per frame.
 */
using System;
using UnityEngine;

/// <summary>
/// ページ単位で横にスナップするスクロール(デッキのページ・進化先の切り替え)
/// </summary>
public class RecordScrollManager : MonoBehaviour
{
    /// <summary>ドラッグを受けるスクロール本体</summary>
    public SnapScrollRect snapScrollRect;

    /// <summary>ページが変わった時に呼ぶ処理</summary>
    public Action updatePageAction;

    /// <summary>ユニットのドラッグ中は隠すもの</summary>
    public GameObject dragOffObjs;

    /// <summary>左のページへ移れることを示すもの</summary>
    public GameObject leftPageMoveObje;

    /// <summary>右のページへ移れることを示すもの</summary>
    public GameObject rightPageMoveObje;

    /// <summary>最後に知らせたページ</summary>
    private int shownPage = -1;

    /// <summary>
    /// shownPage starts at -1, so the first Update always reports the starting page once.
    /// </summary>
    private void Update()
    {
        if (snapScrollRect.hIndex == shownPage)
        {
            return;
        }

        shownPage = snapScrollRect.hIndex;
        PageObjeUpdate();
        if (updatePageAction != null)
        {
            updatePageAction();
        }
    }

    /// <summary>
    /// ページ数を決める
    /// </summary>
    public void SetMaxPage(int max)
    {
        snapScrollRect.pageMax = max;
        // Re-clamps the current page to the new count. For example, on page 4 with the max set to
        // 3, it moves to page 2.
        SnapScrollRect(snapScrollRect.hIndex, true);
    }

    /// <summary>
    /// 指定のページへ移る(ページ変更の通知は次の Update で行う)
    /// </summary>
    /// <param name="page">ページ(0から)</param>
    /// <param name="immediate">スナップの動きを省くか(動きの無い表示では常に即時)</param>
    public void SnapScrollRect(int page, bool immediate)
    {
        // Max(pageMax - 1, 0) keeps the upper bound at 0 when pageMax is 0 or less, so the page
        // becomes 0.
        snapScrollRect.hIndex = Mathf.Clamp(page, 0, Mathf.Max(snapScrollRect.pageMax - 1, 0));
        PageObjeUpdate();
    }

    /// <summary>
    /// 左右のページ移動の表示を今のページに合わせる
    /// </summary>
    public void PageObjeUpdate()
    {
        if (leftPageMoveObje)
        {
            leftPageMoveObje.SetActive(snapScrollRect.hIndex > 0);
        }
        if (rightPageMoveObje)
        {
            // With a pageMax of 1 both arrows hide; on page 1 of pages 0 to 2, both show.
            rightPageMoveObje.SetActive(snapScrollRect.hIndex < snapScrollRect.pageMax - 1);
        }
    }
}
