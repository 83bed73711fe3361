// Stands in for the "Shop" scene (build index 5): the shop.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class ShopScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Shop", BuildIndex = 5, Build = Build };

        static void Build()
        {
            var canvas = Obj("Canvas");
            var m = Obj<ShopManager>("Shop", canvas);
            var root = m.gameObject;
            Set(m, "spiritText", Obj<Text>("Spirit", root));
            Set(m, "tabUnitImage", Button("TabUnit", root, () => m.OpenDialog(0)).gameObject.AddComponent<Image>());
            Set(m, "tabItemImage", Button("TabItem", root, () => m.OpenDialog(1)).gameObject.AddComponent<Image>());

            var prefab = Engine.Prefab("ShopItem");
            var item = prefab.AddComponent<ShopItem>();
            Set(item, "nameText", Obj<Text>("Name", prefab));
            Set(item, "unitIcon", Obj<UnitIcon>("UnitIcon", prefab));
            Set(item, "itemImage", Obj<Image>("Item", prefab));
            Set(item, "itemNumText", Obj<Text>("Num", prefab));
            Set(item, "itemHaveNumText", Obj<Text>("Have", prefab));
            Set(item, "currencyImage", Obj<Image>("Currency", prefab));
            Set(item, "currencyText", Obj<Text>("Price", prefab));
            Set(item, "dailyLimitText", Obj<Text>("DailyLimit", prefab));
            Set(item, "timeText", Obj<Text>("Time", prefab));
            var buy = Button("Buy", prefab, item.OpenCheck);
            buy.targetGraphic = buy.gameObject.AddComponent<Image>();
            Set(item, "buyButton", buy);
            var scroll = Obj<InfiniteScroll>("Scroll", root);
            scroll.itemPrototype = prefab;
            scroll.instantieteItemCount = 6;
            scroll.onUpdateItem.AddListener(m.SetItem);
            Set(m, "infiniteScroll", scroll);

            var check = Dialog(m, "checkDialog", "CheckDialog", root);
            Set(m, "itemNameText", Obj<Text>("Name", check));
            Set(m, "unitIcon", Obj<UnitIcon>("UnitIcon", check));
            Set(m, "itemImage", Obj<Image>("Item", check));
            Set(m, "itemNumText", Obj<Text>("Num", check));
            Set(m, "currencyImage", Obj<Image>("Currency", check));
            Set(m, "needCurrencyText", Obj<Text>("Price", check));
            Button("Buy", check, m.BuyItem);
            Set(m, "getItemNameText", Obj<Text>("Name", Dialog(m, "getDialog", "GetDialog", root)));
            Dialog(m, "notEnoughDialog", "NotEnoughDialog", root);

            Possession(canvas);
            HeaderFooter.Build(canvas);
        }

        /// <summary>A closed dialog with its Close button, set in owner's field.</summary>
        internal static GameObject Dialog(Component owner, string field, string name, GameObject parent)
        {
            var d = Obj<DialogOpenClose>(name, parent, false);
            Button("Close", d.gameObject, d.Close);
            Set(owner, field, d);
            return d.gameObject;
        }

        /// <summary>The unit-box-full warning (PossessionManager.Instance).</summary>
        internal static void Possession(GameObject canvas)
        {
            var p = Obj<PossessionManager>("Possession", canvas);
            Set(p, "numText", Obj<Text>("Num", Dialog(p, "warningDialog", "WarningDialog", p.gameObject)));
        }
    }
}
