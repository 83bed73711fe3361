/*
 * Turns a pointer press and release into a tap. A release counts only after a press, within 15
 * pixels of it and within 0.45 seconds of unscaled time. For example, down at (100,100) and up at
 * (110,108) 0.3 s later is about 12.8 pixels away, so tapAction fires.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TapActionCaller : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{    
    private float downTime;
    private bool tap;
    Vector3 downPosition = Vector3.zero;

    float allowDistance = 15f;
    float allowTime = 0.45f;

    public Action tapAction;

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        downPosition = pointerEventData.position;
        downTime = Time.unscaledTime;
        tap = true;
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        float distance = Vector3.Distance(downPosition, pointerEventData.position);
        if (distance <= allowDistance && Time.unscaledTime - downTime <= allowTime && tap)
        {
            if (tapAction != null)
            {
                tapAction();
            }
        }
        // Cleared after every release, so a second release without a new press cannot fire.
        tap = false;
    }
}
