/*
 * Shows one upgrade option: how many levels it adds, its coin and soul cost, whether the player
 * can pay, and whether it is selected. UpgradeDialog calls SetInfo with a level step already
 * capped at the max level. It reads needCoin, needSoul, isOK and GetUpgradeMax back when
 * upgrading.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeContent : MonoBehaviour
{
    [SerializeField] private ItemCountInfo[] itemCountInfo;
    [SerializeField] private Text upgradeText;
    [SerializeField] private Image selectColorImage;
    [SerializeField] private Color selectColor;
    [SerializeField] private Color notSelectColor;
    [SerializeField] private Image selectlevelImage;
    [SerializeField] private Sprite selectlevelSprite;
    [SerializeField] private Sprite notSelectlevelSprite;
    [SerializeField] private GameObject cover;

    /// <summary>必要ソウル</summary>
    public int needSoul = 0;
    /// <summary>必要コイン</summary>
    public int needCoin = 0;
    /// <summary>上げられるかどうか/ソウルとコイン</summary>
    public bool isOK = false;
    private int upgradeMax = 1;

    public void SetInfo(UserUnitDto userUnit, int upgradeMax)
    {
        this.upgradeMax = upgradeMax;
        // The cover shows when no levels can be added. The field keeps the raw value, while the
        // parameter is clamped to 0 below, so the label reads +Lv0 and both costs come out 0.
        cover.gameObject.SetActive(upgradeMax <= 0);
        if (upgradeMax < 0)
        {
            upgradeMax = 0;
        }
        upgradeText.text = "+Lv" + upgradeMax.ToString();
        UpgradeDialog.NeedUpgradeValues(userUnit.level, upgradeMax, ref needSoul, ref needCoin);
        itemCountInfo[0].SetInfoCurrency(needCoin, DataManager.Data.coin, Currency.Coin);
        itemCountInfo[1].SetInfoCurrency(needSoul, DataManager.Data.soul, Currency.Soul);
        // isOK depends on the coin entry at index 0 and the soul entry at index 1 both reporting
        // enough.
        isOK = itemCountInfo[0].isOK && itemCountInfo[1].isOK;
    }

    public void Select(bool enable)
    {
        selectColorImage.color = enable ? selectColor : notSelectColor;
        selectlevelImage.sprite = enable ? selectlevelSprite : notSelectlevelSprite;
    }

    public int GetUpgradeMax()
    {
        return upgradeMax;
    }
}
