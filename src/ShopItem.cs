/*
 * Fills one row of the shop list from a ShopDto and passes the player's buy tap to ShopManager.
 * ShopManager calls Init for each visible row, passing itself and the entry. Init uses
 * itemCategory to choose between unit and item display, enables the buy button only when currency
 * suffices and the daily limit is nonzero, and uses buyType to pick yellow or red frames.
 * OpenCheck then hands the entry, the sprites and the name already on screen to ShopManager's
 * confirmation dialog.
 */
using JALNEDOR;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    private ShopManager shopManager = null;

    [SerializeField]
    private Button buyButton = null;
    [SerializeField]
    private Sprite buttonOnSprite = null;
    [SerializeField]
    private Sprite buttonOffSprite = null;
    [SerializeField]
    private Image itemImage = null;
    [SerializeField]
    private UnitIcon unitIcon = null;
    [SerializeField]
    private Text itemNumText = null;
    [SerializeField]
    private Text itemHaveNumText = null;
    [SerializeField]
    private Image currencyImage = null;
    [SerializeField]
    private Text nameText = null;
    [SerializeField]
    private Text currencyText = null;
    [SerializeField]
    private Text dailyLimitText = null;
    [SerializeField]
    private Image dailyLimitImage = null;
    [SerializeField]
    private Sprite dailyLimitRed = null;
    [SerializeField]
    private Sprite dailyLimitYellow = null;
    [SerializeField]
    private Image currencyFrameImage = null;
    [SerializeField]
    private Sprite currencyFrameRed = null;
    [SerializeField]
    private Sprite currencyFrameYellow = null;
    [SerializeField]
    private Image timeFrameImage = null;
    [SerializeField]
    private Sprite timeFrameRed = null;
    [SerializeField]
    private Sprite timeFrameYellow = null;
    [SerializeField]
    private Text timeText = null;

    /// <summary>
    /// Set by Init and read by OpenCheck, so Init must run first.
    /// </summary>
    public ShopDto dto;

    public void Init(ShopManager shopManager, ShopDto dto)
    {
        this.shopManager = shopManager;
        this.dto = dto;
        var itemCategory = (Category)dto.itemCategory;

        // Categories other than Unit and Item update no name, count or icon fields.
        if (itemCategory == Category.Unit)
        {
            var unitData = DataManager.GetMstUnit(dto.itemId);
            unitIcon.SetInfo(dto.itemId, dto.volume);
            nameText.text = Localization.GetText(unitData.name);
            itemNumText.text = string.Empty;
            itemHaveNumText.text = DataManager.GetUserUnitNum(dto.itemId).ToString();
        }
        else if (itemCategory == Category.Item)
        {
            var itemData = DataManager.GetMstItem(dto.itemId);

            itemImage.sprite = DataManager.GetItemSprite(itemData.sprite_name);
            nameText.text = Localization.GetText(itemData.name);
            // Items show a quantity such as "x5" for volume 5, whereas units pass volume to the
            // icon and leave this text empty.
            itemNumText.text = "x" + dto.volume;
            unitIcon.gameObject.SetActive(false);
            itemHaveNumText.text = DataManager.GetUserItemNum(dto.itemId).ToString();
        }

        // The button stays disabled when CheckCurrency rejects the price or dailyLimit is exactly
        // 0; negative limits such as -2 still allow buying.
        var enableButton = DataManager.CheckCurrency((Currency)dto.salesType, dto.price) && dto.dailyLimit != 0;
        buyButton.image.sprite = enableButton ? buttonOnSprite : buttonOffSprite;
        buyButton.enabled = enableButton;
        currencyImage.sprite = DataManager.GetCurrencySprite((Currency)dto.salesType);
        currencyText.text = dto.price.ToString();

        // buyType 0 selects yellow frames and no time text; any other value selects red frames and
        // shows dto.endTime between two localized texts.
        var buyType = dto.buyType == 0;
        dailyLimitImage.sprite = buyType ? dailyLimitYellow : dailyLimitRed;
        currencyFrameImage.sprite = buyType ? currencyFrameYellow : currencyFrameRed;
        timeFrameImage.sprite = buyType ? timeFrameYellow : timeFrameRed;

        if (buyType)
        {
            timeText.text = string.Empty;
        }
        else
        {
            timeText.text = Localization.GetText("t181") + dto.endTime + Localization.GetText("t183");
        }

        // Three limit cases: zero or more shows the count between two texts, -2 shows one fixed
        // text, and every other negative value shows another.
        if (dto.dailyLimit >= 0)
        {
            dailyLimitText.text = Localization.GetText("t185") + dto.dailyLimit + Localization.GetText("t186");
        }
        else if (dto.dailyLimit == -2)
        {
            dailyLimitText.text = Localization.GetText("t187");
        }
        else
        {
            dailyLimitText.text = Localization.GetText("t188");
        }
    }

    public void OpenCheck()
    {
        // Category 0 (unit) purchases stop here when a PossessionManager exists and OpenNumWarning
        // returns true, so the confirmation dialog is not opened.
        if (dto.itemCategory == 0 && PossessionManager.Instance != null && PossessionManager.Instance.OpenNumWarning())
        {
            return;
        }

        shopManager.OpenCheck(dto, itemImage.sprite, nameText.text, currencyImage.sprite);
    }
}
