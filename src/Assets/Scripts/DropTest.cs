/*
 * Logs every UI drop event this object receives from the EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DropTest : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData pointerEventData)
    {
        Debug.Log("drop" + pointerEventData);
    }
}
