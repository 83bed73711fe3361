/*
 * Represents an entry in the owned unit list. SetInfo wires a 0.3 second long press to
 * SelectDeckUnit and a tap to SetDeckBackNode. SetDeckUsed shows a badge with the unit's 1-based
 * deck position when DeckManager finds the unit in the deck.
 */
using UnityEngine;

public class UnitListNode : UnitNodeBase
{
    [SerializeField]
    protected ButtonExtention button;
    [SerializeField]
    protected TapActionCaller tapActionCaller;
    [SerializeField]
    private GameObject deckUsed;
    [SerializeField]
    private UnityEngine.UI.Text deckUsedText;

    public override void SetInfo(DeckManager deckManager, UserUnitDto userUnitDto)
    {
        base.SetInfo(deckManager, userUnitDto);

        if (button)
        {
            button.longPressIntervalSeconds = 0.3f;
            button.onLongPress.AddListener(LongPress);
        }

        if (tapActionCaller)
        {
            tapActionCaller.tapAction = SetBackUnitNode;
        }
    }

    public void SetDeckUsed(DeckManager deckManager, UserUnitDto userUnitDto)
    {
        if (deckUsed)
        {
            int index = deckManager.IsInDeckNumber(userUnitDto);
            // A negative index means the unit is not in the deck. For example, index 2 shows the
            // badge with "3", while -1 hides the badge and leaves "0" in its hidden text.
            deckUsed.SetActive(index >= 0);
            if (deckUsed.activeSelf)
            {
                // Moves the badge off the origin and straight back, leaving it at local zero.
                deckUsed.transform.localPosition = Vector2.one;
                deckUsed.transform.localPosition = Vector2.zero;
            }
            deckUsedText.text = (index + 1).ToString();
        }
    }

    public void SetBackUnitNode()
    {
        if (deckManager)
        {
            deckManager.SetDeckBackNode(this, 1);
        }
    }

    public void OpenUnitInfo()
    {
        if (deckManager)
        {
            deckManager.OpenUnitInfoDialog(userUnitDto.id);
        }
    }

    public void LongPress()
    {
        if (deckManager)
        {
            deckManager.SelectDeckUnit(userUnitDto.id, 0);
            button.Exit();
        }
    }
}
