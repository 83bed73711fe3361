/*
 * Lets a UI element be dragged by the pointer. Each drag event converts the pointer's screen
 * position into parentRect's local space through the main camera, and rectTransform's local
 * position is set to that point, so its pivot follows the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;


//嵌った感じで切り替えたパターン
public class Testaaa : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private RectTransform parentRect;
    [SerializeField] private RectTransform rectTransform;

    /// <summary>
    /// If parentRect is not assigned, it falls back to rectTransform's parent, which must carry a
    /// RectTransform.
    /// </summary>
    private void OnEnable()
    {

        if (!parentRect)
        {
            parentRect = rectTransform.parent.GetComponent<RectTransform>();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 _localPosition = GetLocalPosition(eventData.position);
        rectTransform.localPosition = _localPosition;
    }

    private Vector2 GetLocalPosition(Vector2 screenPosition)
    {
        Vector2 localPosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, screenPosition, Camera.main, out localPosition);
        return localPosition;
    }
}
