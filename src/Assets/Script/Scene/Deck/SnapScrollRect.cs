/*
 * Takes drag events and, when a drag ends, moves hIndex one page in the drag's direction, whatever
 * the distance. The page stays within 0 to pageMax - 1. It only changes the index;
 * RecordScrollManager polls hIndex to react.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 横へドラッグした向きに1ページずつスナップするスクロール
/// </summary>
public class SnapScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>今の横ページ(0から)</summary>
    public int hIndex;

    /// <summary>ページ数(RecordScrollManager.SetMaxPage で変わる)</summary>
    public int pageMax = 1;

    /// <summary>ドラッグを始めた時に呼ぶ処理</summary>
    public Action dragStartAction;

    /// <summary>ドラッグを受け付けないか</summary>
    public bool dragIgnore;

    /// <summary>ドラッグ中か</summary>
    private bool dragging;

    /// <summary>
    /// ドラッグ中か
    /// </summary>
    public bool GetDragging()
    {
        return dragging;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // When the drag is ignored, dragging stays false, so OnEndDrag also does nothing for this
        // drag.
        if (dragIgnore)
        {
            return;
        }

        dragging = true;
        if (dragStartAction != null)
        {
            dragStartAction();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }

        dragging = false;
        // 左へ引いたら次のページ、右へ引いたら前のページ
        float move = eventData.position.x - eventData.pressPosition.x;
        if (move < 0)
        {
            hIndex = Mathf.Min(hIndex + 1, pageMax - 1);
        }
        else if (move > 0)
        {
            hIndex = Mathf.Max(hIndex - 1, 0);
        }
    }
}
