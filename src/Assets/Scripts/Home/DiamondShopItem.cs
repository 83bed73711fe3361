/*
 * Drives one diamond product entry in the shop. HeaderManager passes a ProductDto to Init, which
 * renames the GameObject to the product id, shows the volume and sprite, and sets the price text.
 * Buy then purchases that product id through MainManager.
 */
using JALNEDOR.Purchase;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiamondShopItem : MonoBehaviour {
    #region property...
    /// <summary>リスト情報</summary>
    private ProductDto p;

    /// <summary>リスト情報</summary>
    private HeaderManager headerManager;

    /// <summary>ダイヤのスプライト</summary>
    [SerializeField]
    private List<Sprite> spriteList = new List<Sprite>();

    /// <summary>ダイヤの画像</summary>
    [SerializeField]
    private Image itemImage;

    /// <summary>ダイヤの個数テキスト</summary>
    [SerializeField]
    private Text itemNum;

    /// <summary>ダイヤの値段テキス</summary>
    [SerializeField]
    private Text itemValue;
    #endregion
    /// <summary>ダイアモンド情報初期化処理</summary>
    public void Init(HeaderManager headerManager,ProductDto p)
    {
        // nullだたら終了
        if(p == null) { return; }

        this.headerManager = headerManager;

        this.p = p;

        this.gameObject.name = p.productId;

        this.itemNum.text = p.volume.ToString();

        Sprite s = null;

        // Takes the first non-null sprite whose name equals p.spriteName. If none matches,
        // itemImage keeps the sprite it already had.
        for(int i=0,num=spriteList.Count;i< num; i++)
        {
            s = spriteList[i];

            if(s == null)
            { continue; }

            if(s.name == p.spriteName)
            {
                this.itemImage.sprite = s;
                break;
            }
        }

        // Unity also calls Update every frame, so the price label follows later changes to
        // SaveData.Japanese. This call fills it at once.
        this.Update();
    }

    /// <summary>リストの更新処理</summary>
    private void Update()
    {
        if(p == null) { return; }

        // For example, a price of 120 shows "￥120"; otherwise priceEn is shown after "$".
        itemValue.text = (SaveData.Japanese ? "￥" + p.price : "$" + p.priceEn);
    }

    /// <summary>ダイヤの購入購入処理</summary>    
    public void Buy()
    {
        // データがなければ
        if(p == null || string.IsNullOrEmpty(p.productId)) { return; }

        MainManager.Instance.Purchase(p.productId, true, () =>
        {
            // Runs in the purchase callback and shows this item's sprite and volume in
            // HeaderManager's completion dialog.
            this.headerManager.OpenBuyEnd(this.itemImage.sprite, this.p.volume);
        });
    }
}
