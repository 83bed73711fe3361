using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// アニメーションの終わりを知らせる(クリップの最後のアニメーションイベントから End を呼ぶ)
/// </summary>
public class AnimationEnd : MonoBehaviour
{
    /// <summary>アニメーションが終わった時に呼ぶイベント(スクリプトから登録する)</summary>
    public UnityEvent endEventOther = new UnityEvent();

    /// <summary>
    /// アニメーションイベント:アニメーションが終わった
    /// </summary>
    public void End()
    {
        endEventOther.Invoke();
    }
}
