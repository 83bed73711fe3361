/*
 * Call fires the Inspector-assigned UnityEvent so animation events can trigger configured
 * handlers.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventCaller : MonoBehaviour
{
    [SerializeField] private UnityEvent aniEvent = null;
    public void Call() { aniEvent.Invoke(); }
}
