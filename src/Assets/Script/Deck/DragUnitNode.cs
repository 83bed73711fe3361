/*
 * Shows the unit image that follows the pointer while a deck unit is dragged. SetInfo copies the
 * source DropUnitNode's unit and mirrors its drop warning, and rectTransform and parentRect are
 * what DropUnitNode.OnDrag uses to place the DeckManager's drag node.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragUnitNode : UnitNodeBase
{
    protected PointerEventData startPointerEventData;
    public RectTransform rectTransform;
    public RectTransform parentRect;
    [SerializeField]
    private GameObject notDropWaring;

    public void SetInfo(DeckManager deckManager, DropUnitNode dropUnitNode)
    {
        base.SetInfo(deckManager, dropUnitNode.userUnitDto);
        if (notDropWaring)
        {
            notDropWaring.SetActive(dropUnitNode.IsNotDropWaring());
        }
    }

    public void OnBeginDrag(PointerEventData pointerEventData)
    {
        startPointerEventData = pointerEventData;
    }
}
