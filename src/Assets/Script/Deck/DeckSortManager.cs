/*
 * Keeps the deck list's sort order both in a dropdown and in PlayerPrefs. Start fills the dropdown
 * with localized labels and selects the saved order. A later dropdown change stores the new order,
 * has the DeckManager rebuild its unit list nodes, and reopens the scroll dialog, which then
 * refreshes the deck back node.
 */
using UnityEngine;

public class DeckSortManager : MonoBehaviour
{
    public enum DeckSortType
    {
        id = 0,
        type = 1,
        rarity = 2,
        level = 3,
        /// <summary>
        /// Has the implicit value 4, so the five members run from 0 to 4 and match the five
        /// dropdown entries by index.
        /// </summary>
        insertDateTime
    };
    [SerializeField]
    private DeckManager deckManager;
    [SerializeField]
    private UnityEngine.UI.Dropdown dropDown;
    public readonly string DeckSortTypeSave = "DeckSortTypeSave";

    /// <summary>
    /// Localization keys in enum order, one per DeckSortType, so the dropdown index and the enum
    /// value are the same number.
    /// </summary>
    readonly string[] sortTypeStrings = new string[] { "t21", "t22", "t23", "t24", "t143" };

    [HideInInspector]
    public DeckSortType deckSortType
    {
        get
        {
            // Reads PlayerPrefs on every access; when nothing has been saved it yields 0, the id
            // order.
            return (DeckSortType)PlayerPrefs.GetInt(DeckSortTypeSave, 0);
        }
        set
        {   
            int i = (int)value;
            PlayerPrefs.SetInt(DeckSortTypeSave, i);
        }
    }
    private void Start()
    {
        dropDown.ClearOptions();
        System.Collections.Generic.List<string> strings = new System.Collections.Generic.List<string>();
        for (int i = 0; i < sortTypeStrings.Length; i++)
        {
            strings.Add(Localization.GetText(sortTypeStrings[i]));
        }
        dropDown.AddOptions(strings);
        dropDown.value = (int)deckSortType;
    }

    public void ValueChenge()
    {
        int value = dropDown.value;
        // Re-selecting the order already saved, including the index Start sets, changes nothing.
        if(value != (int)deckSortType)
        {
            deckSortType = (DeckSortType)value;
            deckManager.UnitListNodeUpdate();
            deckManager.ScrollDailogReActive(() => {
                deckManager.RefreshDeckBackNode();
            });
        }
    }

}
