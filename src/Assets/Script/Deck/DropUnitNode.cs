/*
 * Acts as a deck slot that can show a unit, a leader mark and a drop warning. Drag events arrive
 * through DragActionCaller and taps through TapActionCaller. Each drag step reaches the
 * DeckManager only while its dragActive is set. A tap selects the slot only when no drag is
 * running and the slot holds a unit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DropUnitNode : UnitNodeBase
{
    public bool inDeck;
    public DragActionCaller dragActionCaller;
    public TapActionCaller tapActionCaller;
    [SerializeField]
    private GameObject notDropWaring;
    [SerializeField]
    private GameObject readerMark;

    private void OnEnable()
    {
        if (tapActionCaller)
        {
            // Assigned on every enable, replacing whatever action the TapActionCaller held, so a
            // tap on this slot reaches Click.
            tapActionCaller.tapAction = Click;
        }
    }

    public void LongPress()
    {
        if (deckManager)
        {
            // The second argument is 1 here and 0 in UnitListNode.LongPress, which tells
            // DeckManager which kind of node made the call.
            deckManager.SelectDeckUnit(userUnitDto.id, 1);
        }
    }

    public void SetLeader(bool v)
    {
        if (readerMark)
        {
            readerMark.gameObject.SetActive(v);
        }
    }

    public void OnBeginDrag(PointerEventData pointerEventData)
    {
        if (!deckManager || !deckManager.dragActive)
        {
            return;
        }
        
        deckManager.DragStartCall(this, pointerEventData);
    }

    public void OnDrop(PointerEventData pointerEventData)
    {
        if (!deckManager || !deckManager.dragActive)
        {
            return;
        }

        deckManager.DropCall(this);
    }

    public void OnDrag(PointerEventData pointerEventData)
    {
        if (!deckManager || !deckManager.dragActive)
        {
            return;
        }

        Vector2 vector2 = Vector2.zero;
        // Converts the screen pointer into the local space of the drag node's parent using the
        // main camera, so the dragged image sits under the pointer.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
              deckManager.dragNode.parentRect, pointerEventData.position, Camera.main, out vector2);
        deckManager.dragNode.rectTransform.localPosition = vector2;
    }

    public void OnEndDrag(PointerEventData pointerEventData)
    {
        if (!deckManager || !deckManager.dragActive)
        {
            return;
        }

        deckManager.EndDragCall(this);
    }

    public void Click()
    {
        if (!deckManager || deckManager.GetDragging())
        {
            return;
        }

        // An inactive unitRoot marks an empty slot (see SetInfoEmpty), and an empty slot has
        // nothing to select.
        if (!unitRoot.activeSelf)
        {
            return;
        }

        deckManager.SelectUnitNode(this);
    }

    public void SetNotDropWaring(bool value)
    {
        if (notDropWaring)
        {
            notDropWaring.SetActive(value);
        }
    }

    public bool IsNotDropWaring()
    {
        // A slot without a warning object never reports a warning.
        return notDropWaring ? notDropWaring.activeSelf : false;
    }
}
