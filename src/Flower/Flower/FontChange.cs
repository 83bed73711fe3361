/*
 * Exposes a before font, an after font and a change toggle in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontChange : MonoBehaviour
{
    [SerializeField] Font beforeFont;
    [SerializeField] Font afterFont;
    [SerializeField] bool change;
    void OnValidate()
    {
    }
}
