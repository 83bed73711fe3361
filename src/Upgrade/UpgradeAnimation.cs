/*
 * Plays out a unit level-up. SetInfo stores the unit, the level gain and a completion callback,
 * and shows the current stats. UpdateLevelText then applies the gain and shows the HP and ATK
 * increases. Finish runs the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeAnimation : MonoBehaviour
{

    [SerializeField] UnitInfoDialog unitInfoDialog;
    [SerializeField] Text plusHp;
    [SerializeField] Text plusAtk;

    private UserUnitDto userUnitDto;
    private int upLevel;
    private System.Action finish;

    public void SetInfo(UserUnitDto userUnitDto, int upLevel, System.Action finish)
    {
        this.userUnitDto = userUnitDto;
        this.upLevel = upLevel;
        unitInfoDialog.SetInfo(userUnitDto);
        this.finish = finish;
    }

    public void UpdateLevelText()
    {
        var mstUnit = DataManager.GetMstUnit(userUnitDto.unitId);
        // Stats are read before the level changes so the difference can be shown.
        var hp = mstUnit.GetStatusHp(userUnitDto.level);
        var atk = mstUnit.GetStatusAtk(userUnitDto.level);
        // Changes the passed DTO in place, so each call adds upLevel again.
        userUnitDto.level += upLevel;
        unitInfoDialog.SetInfo(userUnitDto);
        plusHp.text = "(+" + (mstUnit.GetStatusHp(userUnitDto.level) - hp) + ")";
        plusAtk.text = "(+" + (mstUnit.GetStatusAtk(userUnitDto.level) - atk) + ")";
    }

    public void Finish()
    {
        if (finish != null)
        {
            finish();
            // Cleared after running so repeated Finish calls invoke the callback only once.
            finish = null;
        }
    }

}
