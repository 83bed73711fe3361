/*
 * Provides a yes/no dialog whose texts come from localization keys and whose buttons call the
 * actions handed to SetInfo; an unset action makes its button do nothing.
 */
using System;
using UnityEngine;

public class DialogTemp : MonoBehaviour
{
    public DialogOpenClose dialog;
    [SerializeField]
    private UnityEngine.UI.Text[] texts;
    private Action yesAction;
    private Action noAction;
    
    public virtual void SetInfo(Action yes, Action no, params string[] keys)
    {
        if (texts != null && keys != null && texts.Length > 0 && keys.Length > 0)
        {
            // Pairs texts and keys by index up to the shorter array. For example, three texts and
            // two keys set only the first two texts; null text slots are skipped.
            for (int i = 0; i < texts.Length && i < keys.Length; i++)
            {
                if (texts[i])
                {
                    texts[i].text = Localization.GetText(keys[i]);
                }
            }
        }
        yesAction = yes;
        noAction = no;
    }

    public void SetText(int index ,string value)
    {
        // Sets the raw string without localization; index must fall inside texts.
        texts[index].text = value;
    }

    public virtual void Yes()
    {
        if (yesAction != null)
        {
            yesAction();
        }
    }

    public virtual void No()
    {
        if (noAction != null)
        {
            noAction();
        }
    }
}
