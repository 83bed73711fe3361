/*
 * Shows one text line in a present list; SetInfo replaces the label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PresentGetNode : MonoBehaviour 
{
    [SerializeField]
    private Text text;

    public void SetInfo(string data)
    {
        this.text.text = data;
    }

}
