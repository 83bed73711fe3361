/*
 * Represents one coin pack in the shop. Init shows its volume, image and price, and BuyCheck
 * passes the item to the header's confirmation dialog. Buy then sends the purchase and updates the
 * local coin and diamond balances in the server reply.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Json;

public class CoinShopItem : MonoBehaviour
{
    HeaderManager headerManager;
    [SerializeField]
    Image itemImage;
    [SerializeField]
    Text itemNum;
    [SerializeField]
    Text itemValue;

    public MstCoin m;

    [SerializeField]
    List<Sprite> spriteList = new List<Sprite>();

    public void Init(HeaderManager headerManager, MstCoin m)
    {
        this.headerManager = headerManager;
        this.m = m;

        itemNum.text = m.volume.ToString();

        Sprite sprite = null;
        // If no sprite name matches m.spriteName, itemImage keeps whatever sprite it already had.
        for (int i = 0, max = spriteList.Count; i < max; i++)
        {
            sprite = spriteList[i];
            if (sprite == null)
            {
                continue;
            }
            if (sprite.name == m.spriteName)
            {
                itemImage.sprite = sprite;
                break;
            }
        }
        Update();
    }

    /// <summary>
    /// As a MonoBehaviour Update, Unity also calls this every frame to refresh the price text, and
    /// Init calls it once directly.
    /// </summary>
    void Update()
    {
        itemValue.text = m.price.ToString();
    }

    public void BuyCheck()
    {
        headerManager.OpenCheckDialog(this);
    }

    public void Buy(System.Action success)
    {
        // With too few diamonds, Buy returns without a request and without calling success.
        if(DataManager.Data.diamond < m.price)
        {
            return;
        }

        new JsonController<JsonBase>(Url.Data("BuyCoin"), r =>
        {
            DataManager.Data.coin += m.volume;
            DataManager.Data.diamond -= m.price;

            if (success != null)
            {
                success();
            }

            // The before value is the coin total minus the credited volume. For example, if the
            // total reads 150 after adding 50, the history records 100 and 150.
            DataManager.InsertHstItem(DataManager.GetType.Diamond, Category.Item, 1, DataManager.GetCurrencyValue(Currency.Coin) - m.volume, DataManager.GetCurrencyValue(Currency.Coin), Currency.Diamond, m.price);
        }, null, new object[] 
        { 
            "generate_id",MainManager.User.GenerateId ,
            "coin_id", m.id,
        });
    }

    public Sprite GetSprite()
    {
        return itemImage.sprite;
    }
}
