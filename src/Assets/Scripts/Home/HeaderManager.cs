/*
 * Runs the home header and its shop dialogs. Every frame it copies the name, rank, bukun, diamond
 * and coin counts into text fields. Opening the shop fills the six diamond items from the product
 * list and the six coin items from coin master data, until one run succeeds. Coin purchases pass
 * through a confirmation dialog that remembers the chosen item, and both kinds of purchase end in
 * the shared completion dialog.
 */
using JALNEDOR.Purchase;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeaderManager : MonoBehaviour {
    #region ショップ関係のダイアログ情報

    /// <summary>ショップダイアログ</summary>
    [SerializeField]
    private DialogOpenClose shopDialog;

    /// <summary>アイテム購入時のリストに追加するアイテム</summary>
    [SerializeField]
    private List<DiamondShopItem> diamondShopItemList = new List<DiamondShopItem>();

    /// <summary>アイテム購入時のリストに追加するアイテム</summary>
    [SerializeField]
    private List<CoinShopItem> coinShopItemList = new List<CoinShopItem>();

    /// <summary>ユーザー名</summary>
    [SerializeField]
    private Text nameText = null;

    /// <summary>ユーザーランク</summary>
    [SerializeField]
    private Text rankNum = null;

    /// <summary>ユーザーのぶくん量</summary>
    [SerializeField]
    private Text bukunNum = null;

    /// <summary>ダイヤ量</summary>
    [SerializeField]
    private Text diamondNum = null;

    /// <summary>コイン量</summary>
    [SerializeField]
    private Text coinNum = null;

    /// <summary> ステータス更新処理</summary>
    private void Update()
    {
        nameText.text = SaveData.Name;

        // The rank shown is the id of the level entry that DataManager returns for the current
        // exp.
        int LevelId = DataManager.GetMstUserLevel(DataManager.Data.exp).id;
        rankNum.text = LevelId.ToString();
        bukunNum.text = DataManager.Data.bukun.ToString();
        diamondNum.text = DataManager.Data.diamond.ToString();
        coinNum.text = DataManager.Data.coin.ToString();
    }

    /// <summary>ダイヤの個数が確定しているので色付or作成処理</summary>
    private const int DiamondMax = 6;

    /// <summary>コインの個数</summary>
    private const int CoinMax = 6;

    /// <summary>ソコンの購入処理の時実行</summary>
    public void OpenShopDialog()
    {
        // スマホの購入
        if (MainManager.HasProductJson())
        {
            // 作成
            this.Create();

            // Create leaves createComplete false when a diamond product fails the check or an item
            // slot is null. The dialog then stays closed, and the next call tries again.
            if (this.createComplete)
            {
                shopDialog.Open();
            }
        }
        // 購入の情報がない場合
        else
        {
            // Without product data, purchasing is initialised first with Create as its callback.
            // This path fills the items but does not open the dialog.
            MainManager.Instance.InitPurchase(Create);
        }
    }

    /// <summary>作成があったかのフラグ</summary> 
    private bool createComplete = false;

    /// <summary>作成処理</summary>
    private void Create()
    {
        // Items are filled at most once per HeaderManager, and later opens reuse them.
        if (createComplete) { return; }

        // 作成処理フラグの判定
        if (this.CreateDiamond() && this.CreateCoin())
        {
            this.createComplete = true;
        }
    }

    /// <summary> ダイヤ購入時の処理</summary>
    private bool CreateDiamond()
    {
        ProductDto[] list = MainManager.GetProductList();

        // Items are paired with products by index, so both lists must hold exactly DiamondMax
        // entries. If either count differs, nothing is filled and true is still returned.
        if (list != null && list.Length == DiamondMax && diamondShopItemList.Count == DiamondMax)
        {
            ProductDto p = null;

            DiamondShopItem s = null;

            for (int i = 0, num = list.Length; i < num; i++)
            {
                p = list[i];
                s = diamondShopItemList[i];

                // ダイヤのデータがなければもう一度ロードしにいく
                if (!MainManager.CheckProductDiamond(p) || s == null)
                {
                    return false;
                }

                s.Init(this, p);
            }
        }
        return true;
    }

    /// <summary> コイン購入時の処理</summary>
    private bool CreateCoin()
    {
        // Coin items follow the same rule: items and MstCoinList are matched by index and must
        // both have CoinMax entries. Otherwise nothing is filled and the result is true.
        if (coinShopItemList.Count == CoinMax && DataManager.MstCoinList.Count == CoinMax)
        {
            CoinShopItem s = null;

            MstCoin p = null;

            for (int i = 0, num = coinShopItemList.Count; i < num; i++)
            {
                s = coinShopItemList[i];
                p = DataManager.MstCoinList[i];

                // コインのアイテムがなければもう一度ロードしにいく
                if (s == null)
                {
                    return false;
                }

                s.Init(this, p);
            }
        }
        return true;
    }

    #endregion

    #region ダイヤショップ購入確認ダイアログ

    /// <summary>確認ダイアログ</summary>
    [SerializeField]
    private DialogOpenClose checkDialog;

    /// <summary>コイン消費数</summary>
    [SerializeField]
    private Text useDiamondText;

    /// <summary>コイン獲得</summary>
    [SerializeField]
    private Text getCoinText;

    /// <summary>確認ダイヤショップ確認ダイアログ表示処理</summary>
    public void OpenCheckDialog(CoinShopItem coinShopItem)
    {
        // The item is stored for BuyCoin, so OpenCheckDialog must run first. The texts show its
        // price and volume from m.
        currentCoinShopItem = coinShopItem;
        useDiamondText.text = coinShopItem.m.price.ToString();
        getCoinText.text = coinShopItem.m.volume.ToString();
        checkDialog.Open();        
    }

    /// <summary>現在選んでる情報のアイテム</summary>
    private CoinShopItem currentCoinShopItem;

    /// <summary>ダイヤショップ購入ダイアログ表示処理</summary>
    public void BuyCoin()
    {
        // On success the confirmation closes, and the completion dialog shows the stored item's
        // sprite and volume.
        currentCoinShopItem.Buy(() =>
        {
            checkDialog.Close();

            this.OpenBuyEnd(this.currentCoinShopItem.GetSprite(), this.currentCoinShopItem.m.volume);
        });
    }

    #endregion

    #region 特定商取引法
    /// <summary>アイテム購入時に表示する特定商取引法ダイアログ</summary>
    [SerializeField]
    private DialogOpenClose specifiedDialog;

    /// <summary>アイテム購入時に表示する特定商取引法の特定商取引法本文</summary>
    [SerializeField]
    private Text specifiedText;

    /// <summary>特定商取引法時のダイアログ表示処理</summary>
    public void OpenSpecified()
    {
        // GetTerms receives this method as its callback. The law text is shown only when GetTerms
        // returns true.
        if (SettingManager.GetTerms(OpenSpecified))
        {
            specifiedText.text = SettingManager.TermsDtoStatic.specified_commercial_transaction_law;
            specifiedDialog.Open();
        }
    } 

    #endregion

    #region 購入完了ダイアログ情報

    /// <summary>購入完了用ダイアログ</summary>
    [SerializeField]
    private DialogOpenClose buyEndDialog;

    /// <summary>アイテム画像</summary>
    [SerializeField]
    private Image itemImage;

    /// <summary>アイテム個数</summary>
    [SerializeField]
    private Text itemNumText;

    /// <summary>購入完了ダイアログを開く</summary>
    public void OpenBuyEnd(Sprite sprite, int itemNum)
    {
        itemImage.sprite = sprite;
        // Shared by diamond and coin purchases; for example, a volume of 500 shows "x500".
        itemNumText.text = "x" + itemNum;
        buyEndDialog.Open();
    }

    #endregion
}
