// Stands in for the header and footer prefabs that the Home, Deck, Event, Shop and Gacha scenes hold.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class HeaderFooter
    {
        static readonly string[] Scenes = { "Event", "Deck", "Home", "Gacha", "Shop" };

        /// <summary>The header and the footer, as children of the scene's canvas.</summary>
        public static (HeaderManager header, FooterManager footer) Build(GameObject canvas) => Build<FooterManager>(canvas);

        /// <summary>The same with the footer script the scene uses (DeckFooterManager in the Deck scene).</summary>
        public static (HeaderManager header, FooterManager footer) Build<TFooter>(GameObject canvas) where TFooter : FooterManager
        {
            var header = Obj<HeaderManager>("Header", canvas);
            var h = header.gameObject;
            foreach (var f in new[] { "nameText", "rankNum", "bukunNum", "diamondNum", "coinNum" }) Put<Text>(header, f, h);
            Button("Shop", h, header.OpenShopDialog);

            var shop = Dialog(header, "shopDialog", h).gameObject;
            var diamonds = new List<DiamondShopItem>();
            var coins = new List<CoinShopItem>();
            for (int i = 1; i <= 6; i++)
            {
                var d = Obj<DiamondShopItem>("Diamond" + i, shop);
                Row(d, "s_icon_diamond_" + i);
                d.gameObject.AddComponent<Button>().onClick.AddListener(d.Buy);
                diamonds.Add(d);
            }
            for (int i = 1; i <= 6; i++)
            {
                var c = Obj<CoinShopItem>("Coin" + i, shop);
                Row(c, "s_icon_coin_" + i);
                c.gameObject.AddComponent<Button>().onClick.AddListener(c.BuyCheck);
                coins.Add(c);
            }
            Set(header, "diamondShopItemList", diamonds);
            Set(header, "coinShopItemList", coins);
            Button("Specified", shop, header.OpenSpecified);

            var check = Dialog(header, "checkDialog", h).gameObject;
            Put<Text>(header, "useDiamondText", check);
            Put<Text>(header, "getCoinText", check);
            Button("Buy", check, header.BuyCoin);
            Put<Text>(header, "specifiedText", Dialog(header, "specifiedDialog", h).gameObject);
            var end = Dialog(header, "buyEndDialog", h).gameObject;
            Put<Image>(header, "itemImage", end);
            Put<Text>(header, "itemNumText", end);

            var footer = Obj<TFooter>("Footer", canvas);
            var buttons = new List<FooterManager.FooterButton>();
            var go = new UnityAction[] { footer.GoEvent, footer.GoDeck, footer.GoHome, footer.GoGacha, footer.GoShop };
            for (int i = 0; i < Scenes.Length; i++)
            {
                string scene = Scenes[i];
                var b = Button(scene, footer.gameObject, go[i]);
                buttons.Add(new FooterManager.FooterButton
                {
                    button = b, image = b.gameObject.AddComponent<Image>(), sceneName = scene,
                    onSprite = Resources.Load<Sprite>("footer_" + scene.ToLower() + "_on"), offSprite = Resources.Load<Sprite>("footer_" + scene.ToLower() + "_off"),
                });
            }
            Set(footer, "footerButtonList", buttons);
            return (header, footer);
        }

        /// <summary>A shop row's picture, count and price, and the sprites the Inspector lists for it.</summary>
        static void Row(Component item, string sprite)
        {
            foreach (var f in new[] { "itemNum", "itemValue" }) Put<Text>(item, f, item.gameObject);
            Put<Image>(item, "itemImage", item.gameObject);
            Set(item, "spriteList", new List<Sprite> { Resources.Load<Sprite>(sprite) });
        }

        /// <summary>A child named after the field, carrying T, set into that field of target.</summary>
        internal static T Put<T>(object target, string field, GameObject parent, bool active = true) where T : Component
        {
            var c = Obj<T>(field, parent, active);
            Set(target, field, c);
            return c;
        }

        /// <summary>A closed dialog named after the field, with its Close button.</summary>
        internal static DialogOpenClose Dialog(object target, string field, GameObject parent)
        {
            var d = Put<DialogOpenClose>(target, field, parent, false);
            Button("Close", d.gameObject, d.Close);
            return d;
        }
    }
}
