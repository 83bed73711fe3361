/*
 * Extends the UI Button so that one press can also raise a long-press event after being held, or a
 * double-tap event on a second press within 0.3 seconds. OnPointerDown starts the timing and
 * checks for a double tap. Update adds up unscaled time while the button is held and fires the
 * long press once. OnPointerUp stops the timing. OnPointerClick drops the click when the long
 * press or Exit has marked the press as used, and isLongPressed is reset only by the next accepted
 * pointer-down.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 長押しとダブルタップを拾えるボタン
/// </summary>
public class ButtonExtention : Button
{
    /// <summary>長押しと判定するまでの秒数</summary>
    public float longPressIntervalSeconds = 1.0f;

    /// <summary>長押しされた時のイベント</summary>
    public UnityEvent onLongPress = new UnityEvent();

    /// <summary>ダブルタップされた時のイベント</summary>
    public UnityEvent onDoubleTap = new UnityEvent();

    /// <summary>ダブルタップと判定する2回のタップの間隔</summary>
    private const float DoubleTapIntervalSeconds = 0.3f;

    /// <summary>押している秒数</summary>
    private float pressingSeconds = 0.0f;

    /// <summary>押しているか</summary>
    private bool isPressing = false;

    /// <summary>今回の押下で長押しが発火したか(離してもクリックにしない)</summary>
    private bool isLongPressed = false;

    /// <summary>前回タップした時刻(-1:なし)</summary>
    private float lastTapTime = -1.0f;

    private void Update()
    {
        if (!isPressing || isLongPressed)
        {
            return;
        }

        // Unscaled time lets the long press still fire while Time.timeScale is 0.
        pressingSeconds += Time.unscaledDeltaTime;
        if (pressingSeconds >= longPressIntervalSeconds)
        {
            // This is set before Invoke, so the early return above keeps the event to once per
            // press.
            isLongPressed = true;
            onLongPress.Invoke();
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // Base runs first, so the normal Button press visuals still happen for other buttons or an
        // inactive control; those presses just don't start timing.
        if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
        {
            return;
        }
        isPressing = true;
        isLongPressed = false;
        pressingSeconds = 0.0f;

        // 2回目の押下でダブルタップ(開いたものを押している間だけ見せられるように)
        float now = Time.unscaledTime;
        if (lastTapTime >= 0 && now - lastTapTime <= DoubleTapIntervalSeconds)
        {
            // Resetting to -1 makes a third quick press start a new pair. For example, presses at
            // 10.0, 10.2 and 10.4 give one double tap at 10.2, and 10.4 is stored as a fresh first
            // tap.
            lastTapTime = -1.0f;
            onDoubleTap.Invoke();
        }
        else
        {
            lastTapTime = now;
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        // isLongPressed is left set, so the click that arrives after this pointer-up is still
        // dropped.
        isPressing = false;
        pressingSeconds = 0.0f;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // 長押しの後はクリックにしない
        if (isLongPressed)
        {
            return;
        }

        base.OnPointerClick(eventData);
    }

    /// <summary>
    /// 今の押下を終える(これ以上長押しを数えず、離してもクリックにしない)
    /// </summary>
    public void Exit()
    {
        isPressing = false;
        // Marks the press as used without invoking onLongPress, which stops Update from counting
        // and makes OnPointerClick ignore the release.
        isLongPressed = true;
        pressingSeconds = 0.0f;
    }
}
