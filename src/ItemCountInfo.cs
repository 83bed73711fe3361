/*
 * Shows an item, currency or unit icon with a count label in a UI cell, colouring the count white
 * or red by whether the requirement is met. When it is not met, a tap can lead the player
 * somewhere to get more. Each SetInfo method sets the sprite, decides isOK, writes the text and
 * then calls SetTapAction. That call must come last because SetTapAction reads isOK. It picks an
 * action from the master item's jump value, and Tap runs whatever action was stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemCountInfo : MonoBehaviour
{
    /// <summary>
    /// Values are compared against the master item's jump field in SetTapAction.
    /// </summary>
    private enum ItemJumpType
    {
        home = 1,//ホーム/だいぼうけん	
        stage = 2, //イベント
        unit = 3, //きょうか
        shop = 4, //ショップむりょう
        dai_shop = 5, //ショップだいぼうけん
        coin_shop = 6, //ショップこいん
    }

    [SerializeField] private Text text;
    [SerializeField] private Image itemImage;
    [SerializeField] private DialogTemp dialogTemp;
    [SerializeField] private HeaderManager headerManager;
    [SerializeField] private FooterManager footerManager;
    [SerializeField] private GameObject newFlagObje;
    public bool isOK = false;
    private System.Action tapAction = null;

    private void NeedCount(int needCount, int nowCount, bool colorSet = true)
    {
        var max = 12;
        // No requirement (needCount 0 or less) gives an empty label.
        var str = needCount <= 0 ? string.Empty : nowCount + "/" + needCount;
        // Labels of 12 or more characters wrap before the slash, e.g. 99999 and 100000 give
        // "99999/100000" (12 characters), shown as "99999" over "/100000".
        if (str.Length >= max)
        {
            str = needCount <= 0 ? string.Empty : nowCount + "\n/" + needCount;
        }
        text.text = str;
        if (colorSet)
        {
            text.color = isOK ? Color.white : Color.red;
        }
    }

    public void SetInfoCurrency(int needCount, int nowCount, Currency currency)
    {
        itemImage.sprite = DataManager.GetCurrencySprite(currency);
        // Sufficiency comes from DataManager.CheckCurrency, not from nowCount, which is only
        // displayed.
        isOK = needCount > 0 && DataManager.CheckCurrency(currency, needCount);
        NeedCount(needCount, nowCount);
        // The currency enum value is used as a master item id for the tap lookup.
        SetTapAction((int)currency);
    }

    public void SetInfoEvolutionItem(int needCount, int nowCount, int itemId)
    {
        var mstItem = DataManager.GetMstItem(itemId);
        itemImage.sprite = DataManager.GetItemSprite(mstItem.sprite_name);
        isOK = needCount > 0 && needCount <= nowCount;
        NeedCount(needCount, nowCount);
        SetTapAction(itemId);
    }

    public void SetInfoEvolutionUnitMaterial(int needCount, int nowCount, int unitId)
    {
        isOK = needCount > 0 && needCount <= nowCount;
        NeedCount(needCount, nowCount);
        UnitManager.GetDeckIconSprite(unitId, itemImage);
        // An id of -1 turns tapping off for unit materials.
        SetTapAction(-1);
    }

    public void SetInfoDeckKomaLimit(int needCount, int nowCount, int type)
    {
        itemImage.sprite = UnitManager.GetPieceSpriteFromType(type);
        // This label leaves isOK and the text colour untouched; e.g. needCount 3 with nowCount 0
        // shows "3/-".
        text.text = nowCount <= 0 ? needCount + "/-" : needCount + "/" + nowCount;
        SetTapAction(-1);
    }

    public void SetInfoTreasureUnit(int num, int unitId, bool newFlag)
    {
        UnitManager.GetBoardSprite(unitId, itemImage);
        text.text = "x" + num;
        if (newFlagObje)
        {
            newFlagObje.SetActive(newFlag);
        }
        SetTapAction(-1);
    }

    public void SetInfoTreasureItem(int num, int itemId)
    {
        // Ids that pass the currency check are cast to Currency for the sprite; others are looked
        // up as master items.
        if (DataManager.CheckCurrency(itemId))
        {
            itemImage.sprite = DataManager.GetCurrencySprite((Currency)itemId);
        }
        else
        {
            var mstItem = DataManager.GetMstItem(itemId);
            itemImage.sprite = DataManager.GetItemSprite(mstItem.sprite_name);
        }
        text.text = "x" + num;
        if (newFlagObje)
        {
            newFlagObje.SetActive(false);
        }
        SetTapAction(-1);
    }

    public void SetTapAction(int mstItemId)
    {
        // Cleared first so an action from an earlier SetInfo call cannot survive.
        tapAction = null;
        var enable = !isOK && mstItemId >= 1;
        // With raycastTarget off the image receives no clicks, so met requirements and ids below 1
        // cannot be tapped.
        itemImage.raycastTarget = enable;
        if (!enable)
        {
            return;
        }
        var mstItem = DataManager.GetMstItem(mstItemId);
        if ((ItemJumpType)mstItem.jump == ItemJumpType.home)
        {
            // Confirming navigates and closes the dialog; cancelling only closes it.
            dialogTemp.SetInfo(()=> 
            {
                footerManager.GoHome();
                dialogTemp.dialog.Close();
            },
            dialogTemp.dialog.Close, "t54", "t154", "t1");
            tapAction = () => { dialogTemp.dialog.Open(); };
        }
        else if ((ItemJumpType)mstItem.jump == ItemJumpType.stage)
        {
            dialogTemp.SetInfo(() =>
            {
                footerManager.GoEvent();
                dialogTemp.dialog.Close();
            },
            dialogTemp.dialog.Close, "t54", "t155", "t1");
            tapAction = () => { dialogTemp.dialog.Open(); };
        }
        else if ((ItemJumpType)mstItem.jump == ItemJumpType.unit)
        {
        }
        else if ((ItemJumpType)mstItem.jump == ItemJumpType.shop)
        {
            dialogTemp.SetInfo(() =>
            {
                footerManager.GoShop();
                dialogTemp.dialog.Close();
            },
            dialogTemp.dialog.Close, "t54", "t145", "t1");
            tapAction = () => { dialogTemp.dialog.Open(); };
        }
        else if ((ItemJumpType)mstItem.jump == ItemJumpType.dai_shop)
        {
            // Both shop types open the header's shop dialog; jump values outside the enum leave
            // tapAction null.
            tapAction = () => { headerManager.OpenShopDialog(); };
        }
        else if ((ItemJumpType)mstItem.jump == ItemJumpType.coin_shop)
        {
            tapAction = () => { headerManager.OpenShopDialog(); };
        }
    }

    public void Tap()
    {
        // Guards the cells whose tap action was left null.
        if(tapAction != null)
        {
            tapAction();
        }
    }
}
