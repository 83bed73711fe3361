/*
 * Receives the EventSystem's drag and drop callbacks on its own GameObject and passes each one
 * unchanged to the DropUnitNode set in the inspector, and that node decides whether the
 * DeckManager acts on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragActionCaller : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
{
    [SerializeField]
    private DropUnitNode node;

    public void OnBeginDrag(PointerEventData pointerEventData)
    {
        node.OnBeginDrag(pointerEventData);
    }

    public void OnDrop(PointerEventData pointerEventData)
    {
        node.OnDrop(pointerEventData);
    }

    public void OnDrag(PointerEventData pointerEventData)
    {
        node.OnDrag(pointerEventData);
    }

    public void OnEndDrag(PointerEventData pointerEventData)
    {
        node.OnEndDrag(pointerEventData);
    }
}
