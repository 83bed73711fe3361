/*
 * On Start, shows "Ver " followed by Application.version in the Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour
{
    [SerializeField]
    private Text text = null;

    private void Start()
    {
        text.text = "Ver " + Application.version;
    }
}
