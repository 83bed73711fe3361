/*
 * Registers with UIObjeCheck.Instance while enabled and unregisters when disabled, and exposes
 * Active to switch target on or off.
 */
using UnityEngine;
using CalnoVex;

public class UIObjeCheckNode : MonoBehaviour
{
    public RectTransform viewErea;//カメラで写っている見えているやつ
    public GameObject target;//本体

    void OnEnable()
    {
        UIObjeCheck.Instance.AddNode(this);
    }

    void OnDisable()
    {
        UIObjeCheck.Instance.RemoveNode(this);
    }

    /// <summary>
    /// SetActive is called only when the requested state differs from the current one.
    /// </summary>
    public void Active(bool value)
    {
        if (target.activeSelf != value)
        {
            target.gameObject.SetActive(value);
        }


    }
}
