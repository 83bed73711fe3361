/*
 * Fills a unit detail panel from a user unit and its master data. It writes only the widgets that
 * are assigned, so one component serves layouts with different fields. UpgradeDialog uses two of
 * these panels to show a unit before and after an upgrade.
 */
using JALNEDOR;
using UnityEngine;
using UnityEngine.UI;

public class UnitInfoDialog : MonoBehaviour
{
    [SerializeField] private Image unitFullImage;
    [SerializeField] private Image unitFaceImage;
    [SerializeField] private Image pieceImage;
    [SerializeField] private Image areaImage;
    [SerializeField] private Text unitName;
    [SerializeField] private Text unitLv;
    [SerializeField] private Text unitAtk;
    [SerializeField] private Text unitHp;
    [SerializeField] private Text unitKomaLimit;
    [SerializeField] private Text skillName;
    [SerializeField] private Text skillInfo;

    public void SetInfo(UserUnitDto unitDto)
    {
        var mstUnit = DataManager.GetMstUnit(unitDto.unitId);
        if (unitFullImage)
        {
            UnitManager.GetCutInSprite(unitDto.unitId, unitFullImage);
        }
        if (unitFaceImage)
        {
            UnitManager.GetDeckIconSprite(unitDto.unitId, unitFaceImage);
        }
        if (pieceImage)
        {
            pieceImage.sprite = UnitManager.GetPieceSpriteWithRare(unitDto.unitId);
        }
        if (areaImage)
        {
            areaImage.sprite = UnitManager.GetAreaSprite((PieceType)mstUnit.type);
        }
        if (unitName)
        {
            unitName.text = Localization.GetText(mstUnit.name);
        }
        if (unitLv)
        {
            // Levels at or above the master max level show the colored MAX label instead of the
            // number. For example, level 50 with max 50 shows MAX, and level 49 shows 49.
            if (unitDto.level >= mstUnit.GetMaxLevel())
            {
                unitLv.text = "<color=#F2B015FF>MAX</color>";
            }
            else
            {
                unitLv.text = unitDto.level.ToString();
            }
        }
        if (unitAtk)
        {
            unitAtk.text = mstUnit.GetStatusAtk(unitDto.level).ToString();
        }
        if (unitHp)
        {
            unitHp.text = mstUnit.GetStatusHp(unitDto.level).ToString();
        }
        if (unitKomaLimit)
        {
            var deck = DataManager.GetDeckRestrictionDto(mstUnit.type);
            // A restriction limit of zero or less is shown as a dash.
            unitKomaLimit.text = deck.limit <= 0 ? " - " : deck.limit.ToString();
        }
        // A temporary UnitManager carries the skill master only to produce the skill name and
        // description text.
        var manager = new UnitManager()
        {
            mstSkill = DataManager.GetMstSkill(unitDto.unitId)
        };
        if (skillName)
        {
            skillName.text = manager.GetSkillName();
        }
        if (skillInfo)
        {
            skillInfo.text = manager.GetSkillDescription();
        }
    }
}
