/*
 * Runs the unit upgrade dialog: it offers two level steps capped at the unit's max level, previews
 * the result and performs the upgrade through the server. SetInfo must be called first because it
 * stores the unit that every other method reads; it then builds the options and selects the
 * default one. Upgrade sends the request, records and checks coin and soul, and plays the
 * animation. After that it applies the new level and adds user experience. If the user level
 * rises, it plays one level-up step at a time before the final check.
 */
using JALNEDOR;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeDialog : MonoBehaviour
{
    [SerializeField] private DeckManager deckManager;
    [SerializeField] private StatusDialog statusDialog;
    [SerializeField] private DialogOpenClose dialog;
    [SerializeField] private Text soulText;
    [SerializeField] private UnitInfoDialog unitInfoBefore;
    [SerializeField] private UnitInfoDialog unitInfoAfter;
    [SerializeField] private GameObject upgradeButtonCover;
    [SerializeField] private DialogOpenClose upgradeEffectDialog;
    [SerializeField] private UpgradeAnimation upgradeAnimation;

    private bool userLevelError = false;
    [SerializeField] GameObject materialParent;
    [SerializeField] private UpgradeContent[] upgradeContent;
    private int defaultSelectIndex = 0;
    private int nowSelectIndex = 0;
    private UserUnitDto userUnitDto;
    private int[] upgradeMax = new int[UpgradeDefaultMax.Length];
    /// <summary>
    /// The two offered steps are +1 and +5 levels. upgradeContent is indexed against this array, so
    /// it can hold at most two entries.
    /// </summary>
    private static readonly int[] UpgradeDefaultMax = new int[] { 1, 5 };

    [SerializeField] DialogOpenClose userLevelUpDialog;
    [SerializeField] Text userLevelUpText;
    [SerializeField] AnimationEnd userLevelUpAnimation;

    [SerializeField] UnityEngine.Events.UnityEvent notCurrencyEvent;

    private void Update()
    {
        soulText.text = DataManager.Data.soul.ToString();
    }

    public void SetInfo(UserUnitDto userUnitDto)
    {
        this.userUnitDto = userUnitDto;
        unitInfoBefore.SetInfo(userUnitDto);
        SetContentValue();
        ChengeSelectUpgradeCoutent(defaultSelectIndex);
    }

    public void SetContentValue()
    {
        for (int i = 0; i < upgradeContent.Length; i++)
        {
            
            var can = UpgradeDefaultMax[i];
            var mstUnit = DataManager.GetMstUnit(userUnitDto.unitId);
            var maxLevel = mstUnit.GetMaxLevel();
            // Steps are capped at the remaining levels. At level 48 with max 50, +1 stays 1 and +5
            // becomes 2; at max level both become 0.
            if (userUnitDto.level + can > maxLevel)
            {
                can = maxLevel - userUnitDto.level;
            }
            upgradeMax[i] = can;
            upgradeContent[i].SetInfo(userUnitDto, can);
        }
        if (materialParent)
        {
            materialParent.gameObject.SetActive(true);
        }
    }

    public void ChengeSelectUpgradeCoutent(int index)
    {

        nowSelectIndex = index;
        var nextLevel = upgradeMax[nowSelectIndex];
        for (int i = 0; i < upgradeContent.Length; i++)
        {
            upgradeContent[i].Select(i == nowSelectIndex);
        }
        var changedDto = userUnitDto;
        changedDto.level += nextLevel;
        unitInfoAfter.SetInfo(changedDto);
        // The upgrade button is covered unless the selected option is affordable and no user-level
        // error is flagged.
        upgradeButtonCover.SetActive(userLevelError || !upgradeContent[nowSelectIndex].isOK);
    }

    public void Upgrade()
    {
        // The level step and costs are captured before the request, so the callback applies the
        // same values the server was sent.
        var addLevel = upgradeContent[nowSelectIndex].GetUpgradeMax();
        var needCoin = upgradeContent[nowSelectIndex].needCoin;
        var needSoul = upgradeContent[nowSelectIndex].needSoul;
        new JALNEDOR.Json.JsonController<JALNEDOR.Json.JsonBase>(Url.Data("UnitKyouka"), true, (j) =>
        {
            if (j != null)
            {
                // Each history entry takes the current currency value and that value minus the
                // cost, so these lines come before the CheckCurrency calls.
                DataManager.InsertHstItem(DataManager.GetType.Kyouka, Category.Item, (int)Currency.Coin, DataManager.GetCurrencyValue(Currency.Coin), DataManager.GetCurrencyValue(Currency.Coin) - needCoin);
                DataManager.InsertHstItem(DataManager.GetType.Kyouka, Category.Item, (int)Currency.Soul, DataManager.GetCurrencyValue(Currency.Soul), DataManager.GetCurrencyValue(Currency.Soul) - needSoul);
                DataManager.CheckCurrency(Currency.Coin, needCoin, true);
                DataManager.CheckCurrency(Currency.Soul, needSoul, true);
                upgradeEffectDialog.Open();
                SoundManager.PlaySe("powerup");
                upgradeAnimation.SetInfo(userUnitDto, addLevel, () => 
                {
                    upgradeEffectDialog.Close();
                    // currentLevel is read before the level is raised, so the experience loop
                    // below covers exactly the levels gained.
                    var currentLevel = userUnitDto.level;
                    userUnitDto.level += addLevel;
                    DataManager.AddUnit(new List<AddUnitDto>() { new AddUnitDto(userUnitDto.id, userUnitDto.unitId, userUnitDto.level, 0, userUnitDto.favorite) });
                    unitInfoBefore.SetInfo(userUnitDto);
                    SetContentValue();
                    ChengeSelectUpgradeCoutent(nowSelectIndex);
                    deckManager.UnitReload(userUnitDto);
                    statusDialog.SetInfo(userUnitDto);

                    // The user level is looked up before experience is added, so the comparison
                    // below can detect a level-up.
                    var userBeforeLevel = DataManager.GetMstUserLevel(DataManager.Data.exp);
                    int addExp = 0;
                    // Each gained level adds the kyouka value of the user-level master row whose
                    // id is that new level. From level 10 with addLevel 2, rows 11 and 12 are
                    // summed.
                    for (int i = currentLevel; i < (currentLevel + addLevel); i++)
                    {
                        addExp += DataManager.GetMstUserLevelFromID(i+1).kyouka;
                    }
                    DataManager.Data.exp += addExp;
                    System.Action finish = () =>
                    {
                        var mstUnit = DataManager.GetMstUnit(userUnitDto.unitId);
                        // finish closes the whole dialog once the unit has reached its max level,
                        // since both steps would then be 0.
                        if (mstUnit.GetMaxLevel() <= userUnitDto.level)
                        {
                            dialog.Close();
                        }
                    };
                    var userAfterLevel = DataManager.GetMstUserLevel(DataManager.Data.exp);
                    if (userAfterLevel.id > userBeforeLevel.id)
                    {
                        //ユーザーレベルアップ了
                        StartCoroutine(UserLevelUpEffectWait(userBeforeLevel.id, userAfterLevel.id, finish));
                    }
                    else
                    {
                        finish();
                    }
                    MissionManager.MissionClear(MissionManager.MissionCategory.Kyouka);
                });
                
            }
        }, null, "generate_id", MainManager.User.GenerateId, "unit_id", userUnitDto.id, "up_level", addLevel);
    }

    /// <summary>
    /// Shows each intermediate user level in turn. From 3 to 5, it displays 4, waits for the
    /// animation end event, then displays 5, and only then closes the dialog and calls finish. The
    /// listener is replaced on each step, so only the current wait flag is cleared.
    /// </summary>
    IEnumerator UserLevelUpEffectWait(int beforeLv, int afterLv, System.Action finish)
    {
        int now = beforeLv;
        userLevelUpDialog.Open();
        while (now < afterLv)
        {
            ++now;
            userLevelUpText.text = now.ToString();
            var wait = true;
            SoundManager.PlaySe("powerup");
            userLevelUpAnimation.endEventOther.RemoveAllListeners();
            userLevelUpAnimation.endEventOther.AddListener(() =>
            {
                wait = false;
            });
            while (wait)
            {
                yield return null;
            }
        }
        userLevelUpDialog.Close();
        if(finish != null)
        {
            finish();
        }
    }

    /// <summary>
    /// 必要値算出
    /// </summary>
    /// <param name="upLevel">いくらレベルあげるか</param>
    public static void NeedUpgradeValues(int currentLevel, int upLevel, ref int needSoul, ref int needCoin)
    {
        needCoin = needSoul = 0;
        for (int i = 0; i < upLevel; i++)
        {
            // Each level is costed separately and truncated to int before summing. Example:
            // currentLevel 10 with upLevel 2 gives soul 437 + 481 = 918 and coin 8333 + 9166 =
            // 17499. An upLevel of 0 or less leaves both at 0.
            needSoul += (int)(1.0416666f * (currentLevel + i) * 42f);
            needCoin += (int)(1.6666666f * (currentLevel + i) * 500f);
        }
    }

    public void OpenError()
    {
        // Invokes the serialized event only when one is assigned.
        if(notCurrencyEvent != null)
        {
            notCurrencyEvent.Invoke();
        }
    }
}
