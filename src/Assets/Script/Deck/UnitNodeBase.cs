/*
 * Serves as the shared base of the deck and list nodes. It holds the DeckManager and the unit, and
 * shows or hides everything under unitRoot to mark the node as filled or empty. SetInfo stores
 * both and fills the image, piece icon and level text from the unit's id and level.
 */
using UnityEngine;

public class UnitNodeBase : MonoBehaviour
{
    [HideInInspector]
    public DeckManager deckManager;
    [HideInInspector]
    public UserUnitDto userUnitDto;
    [SerializeField]
    protected GameObject unitRoot;
    [SerializeField]
    protected UnityEngine.UI.Image charaImage;
    [SerializeField]
    protected UnityEngine.UI.Image pieceIcon;
    [SerializeField]
    protected  UnityEngine.UI.Text level;     

    public void SetInfoEmpty(DeckManager deckManager)
    {
        this.deckManager = deckManager;
        if (unitRoot)
        {
            unitRoot.gameObject.SetActive(false);
        }
    }

    public bool IsSetUnit()
    {
        // A node without a unitRoot is treated as filled.
        return unitRoot ? unitRoot.activeSelf : true;
    }

    public void RootChenge(bool value)
    {
        if (unitRoot)
        {
            unitRoot.SetActive(value);
        }
    }

    public virtual void SetInfo(DeckManager deckManager, UserUnitDto userUnitDto)
    {
        this.deckManager = deckManager;
        this.userUnitDto = userUnitDto;
        if (unitRoot)
        {
            unitRoot.gameObject.SetActive(true);
        }
        SetData(userUnitDto.unitId, userUnitDto.level);
    }

    public void SetData(int unitId, int unitLevel)
    {
        if (charaImage)
        {
            UnitManager.GetDeckIconSprite(unitId, charaImage);
        }
        if (pieceIcon)
        {
            pieceIcon.sprite = UnitManager.GetPieceSpriteWithRare(unitId);
        }
        if (level)
        {
            int maxLevel = DataManager.GetMstUnit(unitId).GetMaxLevel();
            // A level at or above the master data's maximum reads "LvMAX". For example, with a
            // maximum of 50, level 50 shows LvMAX and level 12 shows Lv12.
            level.text = maxLevel <= unitLevel ? "LvMAX" : "Lv" + unitLevel.ToString();
        }
    }
}
