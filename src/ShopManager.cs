/*
 * Runs the shop screen. On Start it loads the catalog from the server and splits it into unit and
 * item lists. It then drives an InfiniteScroll that calls back into SetItem for each row. The
 * static ShopCategory decides which list the tabs, the row count and SetItem use. OpenCheck is
 * called from a row and stores the chosen entry in dto for BuyItem. BuyItem checks currency
 * locally and sends the purchase, then applies the result and rebuilds the lists from the reply
 * through Success.
 */
using JALNEDOR;
using JALNEDOR.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Static, so the last chosen tab is kept when the shop is opened again, and it is the tab the
    /// first Success renders.
    /// </summary>
    public static Category ShopCategory = Category.Unit;

    [SerializeField]
    private Text spiritText = null;
    [SerializeField]
    private Image tabUnitImage = null;
    [SerializeField]
    private Image tabItemImage;
    [SerializeField]
    private Sprite tabOnSprite = null;
    [SerializeField]
    private Sprite tabOffSprite = null;
    [SerializeField]
    private InfiniteScroll infiniteScroll = null;
    [SerializeField]
    private DialogOpenClose checkDialog = null;
    [SerializeField]
    private Image itemImage = null;
    [SerializeField]
    private UnitIcon unitIcon = null;
    [SerializeField]
    private Text itemNameText = null;
    [SerializeField]
    private Text itemNumText = null;
    [SerializeField]
    private Image currencyImage = null;
    [SerializeField]
    private Text needCurrencyText = null;
    [SerializeField]
    private DialogOpenClose getDialog = null;
    [SerializeField]
    private Text getItemNameText = null;
    [SerializeField]
    private DialogOpenClose notEnoughDialog = null;
    private ShopDto dto;
    /// <summary>
    /// Both lists are cleared and refilled on every Success; GetShopList returns one of them by
    /// reference.
    /// </summary>
    private List<ShopDto> unitShopList = new List<ShopDto>();
    private List<ShopDto> itemShopList = new List<ShopDto>();

    public class ShopJson : JsonBase
    {
        public DataDto dataDto = null;
        public List<ShopDto> shop = null;
        /// <summary> 購入結果 </summary>
        public int result;
    }

    private List<ShopDto> GetShopList()
    {
        switch (ShopCategory)
        {
            case Category.Unit: return unitShopList;
            case Category.Item: return itemShopList;
            // Any other category gets a fresh empty list, so the scroll creates zero rows.
            default: return new List<ShopDto>();
        }
    }

    // Use this for initialization
    void Start()
    {
        new JsonController<ShopJson>(Url.Shop("GetShop")
            , (j) =>
            {
                Success(j);
            }
            , null,
            new object[]
            {
                "generate_id", MainManager.User.GenerateId
            }
        );
    }

    private void Update()
    {
        // Refreshed every frame so the spirit count follows DataManager.Data, which Success
        // replaces.
        spiritText.text = DataManager.Data.spirit.ToString();
    }

    private void Success(ShopJson j)
    {
        if (j == null)
        {
            return;
        }
        DataManager.Data = j.dataDto;

        var list = j.shop;

        unitShopList.Clear();
        itemShopList.Clear();

        ShopDto dto = null;
        // Null entries are skipped, itemCategory 0 goes to units and 1 goes to items, and other
        // values are dropped.
        for (int i = 0, max = list.Count; i < max; i++)
        {
            dto = list[i];
            if (dto == null)
            {
                continue;
            }
            switch (dto.itemCategory)
            {
                case 0: unitShopList.Add(dto); break;
                case 1: itemShopList.Add(dto); break;
            }
        }
        OpenDialog();
    }

    public void OpenDialog(int index)
    {
        // Tapping the tab that is already selected returns without rebuilding the scroll.
        if ((int)ShopCategory == index)
        {
            return;
        }
        ShopCategory = (Category)index;
        OpenDialog();
    }

    private void OpenDialog()
    {
        var buttonCondition = ShopCategory == Category.Unit;
        tabUnitImage.sprite = buttonCondition ? tabOnSprite : tabOffSprite;
        tabItemImage.sprite = !buttonCondition ? tabOnSprite : tabOffSprite;
        // Rebuilds the scroll with one row per entry of the current list; for example, 12 units
        // give 12 rows.
        infiniteScroll.Create(GetShopList().Count, 0.0f);
    }

    /// <summary>
    /// Row callback from the scroll: an index i outside the current list, or a null entry at that
    /// index, deactivates the row instead of filling it.
    /// </summary>
    public void SetItem(int i, GameObject obj)
    {
        var item = obj.GetComponent<ShopItem>();
        var list = GetShopList();
        ShopDto addInfo = null;
        if (list.Count > i && i >= 0)
        {
            addInfo = list[i];
            if (addInfo == null)
            {
                item.gameObject.SetActive(false);
                return;
            }
            item.Init(this, addInfo);
            item.gameObject.SetActive(true);
        }
        else
        {
            item.gameObject.SetActive(false);
        }
    }

    public void OpenCheck(ShopDto dto, Sprite itemSprite, string itemName, Sprite currencySprite)
    {
        this.dto = dto;
        itemNameText.text = itemName;

        // Units are drawn through the icon using volume; items copy the row's sprite and show "x"
        // plus volume.
        if (dto.itemCategory == 0)
        {
            unitIcon.SetInfo(dto.itemId, dto.volume);
        }
        else
        {
            itemImage.sprite = itemSprite;
            itemNumText.text = "x" + dto.volume;
            unitIcon.gameObject.SetActive(false);
        }

        currencyImage.sprite = currencySprite;
        needCurrencyText.text = dto.price.ToString();
        checkDialog.Open();
    }

    public void BuyItem()
    {
        // A local currency check runs before the server is contacted; if it fails, notEnoughDialog
        // opens when one is assigned and no request is sent.
        if (DataManager.CheckCurrency((Currency)dto.salesType, dto.price))
        {
            new JsonController<ShopJson>(Url.Shop("BuyShop")
            , true
            , (j) =>
            {
                if (j != null)
                {
                    DataManager.CheckCurrency((Currency)dto.salesType, dto.price, true);
                    var isUnit = dto.itemCategory == 0;
                    if (isUnit)
                    {
                        DataManager.AddNewUnit(0, dto.itemId, dto.volume);
                    }
                    else
                    {
                        DataManager.AddItem(dto.itemId, dto.volume);
                    }
                    getDialog.Open();
                    getItemNameText.text = itemNameText.text;

                    // History records counts before and after the purchase. The before value is
                    // the current count after AddNewUnit or AddItem minus volume, and the after
                    // value is the current count; for example, holding 7 after buying 2 logs 5
                    // then 7.
                    DataManager.InsertHstItem(DataManager.GetType.Shop
                        , (Category)dto.itemCategory
                        , dto.itemId
                        , DataManager.GetItemNum((Category)dto.itemCategory, dto.itemId) - dto.volume
                        , DataManager.GetItemNum((Category)dto.itemCategory, dto.itemId)
                        , (Currency)dto.salesType
                        , dto.price
                    );

                    checkDialog.Close();
                    // Success reuses the reply to replace DataManager.Data and rebuild both lists,
                    // so the rows are redrawn from the reply's shop list and data.
                    Success(j);

                    // 購入回数によってのミッション判定。
                    MissionManager.MissionClear(MissionManager.MissionCategory.Shop);
                }
            }
            , null
            , new object[]
            {
                    "generate_id", MainManager.User.GenerateId,
                    "mst_shop_id", dto.id,
            });
        }
        else if (notEnoughDialog != null)
        {
            notEnoughDialog.Open();
        }
    }
}
