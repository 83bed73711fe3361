// Stands in for the "Deck" scene (build index 3): deck editing and the unit dialogs.
// Animation events: the upgrade effect's clip calls UpgradeAnimation.UpdateLevelText and Finish, the user level-up clip
// AnimationEnd.End (once each time it loops), the evolution clip EvolutionAnimation.Chenge and AnimationFinish; each clip
// stands in as SceneKit.Clip on the object that plays it, firing its events by itself while the object shows.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class DeckScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Deck", BuildIndex = 3, Build = Build };

        /// <summary>What several parts of the scene point at.</summary>
        sealed class Shared
        {
            public DeckManager deck;
            public StatusDialog status;
            public UnitSaleDialog sale;
            public HeaderManager header;
            public FooterManager footer;
            public DialogTemp jump;
        }

        static void Build()
        {
            var canvas = Obj("Canvas");
            var (header, footer) = HeaderFooter.Build<DeckFooterManager>(canvas);
            var deck = Obj<DeckManager>("Deck", canvas);
            var s = new Shared { deck = deck, header = header, footer = footer };
            Set(footer, "deckManager", deck);
            s.jump = Temp("JumpDialog", canvas, "Title", "Message");
            s.status = Obj<StatusDialog>("StatusDialog", canvas, false);

            var d = deck.gameObject;
            // the five deck pages in a snapping scroll (pageMax as the Inspector sets it: DeckManager's page count)
            var scroll = Obj<RecordScrollManager>("DeckScroll", d);
            scroll.snapScrollRect = scroll.gameObject.AddComponent<SnapScrollRect>();
            scroll.snapScrollRect.pageMax = DeckManager.deckPageMax;
            Set(deck, "mainScrollImage", scroll.gameObject.AddComponent<Image>());
            Set(deck, "deckNodeContent", Enumerable.Range(1, DeckManager.deckPageMax).Select(i => Obj("Deck" + i, scroll.gameObject).transform).ToArray());
            scroll.dragOffObjs = Obj("PageMove", scroll.gameObject);
            scroll.leftPageMoveObje = Obj("LeftPage", scroll.dragOffObjs);
            scroll.leftPageMoveObje.transform.localPosition = new Vector3(-300, 0, 0);
            scroll.rightPageMoveObje = Obj("RightPage", scroll.dragOffObjs);
            scroll.rightPageMoveObje.transform.localPosition = new Vector3(300, 0, 0);
            Set(deck, "recordScrollManager", scroll);
            var deckBack = Obj("DeckBack", d);

            var counter = Obj<DeckKomaCounter>("KomaCounter", d);
            Set(counter, "itemCountInfo", Enumerable.Range(1, 8).Select(i => Count("Type" + i, counter.gameObject, s)).ToArray());
            Set(deck, "deckKomaCounter", counter);

            var sort = Obj<DeckSortManager>("Sort", d);
            var dropdown = Obj<Dropdown>("Dropdown", sort.gameObject);
            dropdown.captionText = Obj<Text>("Caption", dropdown.gameObject);
            dropdown.onValueChanged.AddListener(_ => sort.ValueChenge());
            Set(sort, "dropDown", dropdown);
            Set(sort, "deckManager", deck);
            Set(deck, "deckSortManager", sort);

            var list = Obj("UnitList", d);
            Set(deck, "scrollContentSizeFitter", list.AddComponent<ContentSizeFitter>());
            Set(deck, "unitListNodeContent", Obj("Content", list).transform);
            var listBack = Obj("ListBack", d);
            Set(deck, "deckBackNodeParent", new[] { deckBack.transform, listBack.transform });

            // drag mode: the chosen unit and what it is swapped from
            var selection = Obj("Selection", d, false);
            Set(deck, "selectionContent", selection);
            Set(deck, "selectionContentTypeObje", new[] { Obj("FromList", selection), Obj("FromDeck", selection) });
            deck.chengeDropNode = DeckNode(Obj("ChangeNode", selection));
            Button("Done", selection, deck.ForceDragModeFinish);
            deck.dragNode = Unit<DragUnitNode>(Obj("DragNode", d, false));
            deck.dragNode.rectTransform = (RectTransform)deck.dragNode.transform;
            deck.dragNode.parentRect = (RectTransform)d.transform;
            Set(deck.dragNode, "notDropWaring", Obj("NotDrop", deck.dragNode.gameObject, false));
            deck.dragObjeParent = d.transform;
            Set(deck, "dragAnimationNodes", new UnitNodeBase[] { Unit<UnitNodeBase>(Obj("AnimNode1", d, false)), Unit<UnitNodeBase>(Obj("AnimNode2", d, false)) });
            Set(deck, "animationingFilter", Obj("AnimationFilter", d, false));

            // the floating buttons over a tapped unit: remove / leader in the deck, insert from the list, status on both
            var back = ListNode<DeckBackNode>(Obj("DeckBackNode", deckBack, false));
            Set(back, "deckObjes", new[] { Button("Remove", back.gameObject, back.RemoveUnit).gameObject, Button("Leader", back.gameObject, back.SetLeader).gameObject });
            var insert = Button("Insert", back.gameObject, back.InsertUnit).gameObject;
            Set(back, "unitListObjes", new[] { insert });
            Set(back, "insertButtonCover", Obj("Cover", insert));
            Button("Status", back.gameObject, back.OpenUnitInfo);
            deck.deckBackNode = back;

            Set(deck, "deckNodePrefab", DeckNode(Engine.Prefab("DeckNode")));
            Set(deck, "unitListNodePrefab", ListNode<UnitListNode>(Engine.Prefab("UnitNode")));
            Button("Save", d, deck.SaveDeckCall);

            var error = Obj<DeckErrorDialog>("DeckErrorDialog", canvas, false);
            var errorDialog = error.gameObject.AddComponent<DialogOpenClose>();
            Set(error, "dialog", errorDialog);
            Set(error, "text", Obj<Text>("Text", error.gameObject));
            Button("Close", error.gameObject, errorDialog.Close);
            Set(deck, "deckErrorDialog", error);

            var save = Obj<DialogOpenClose>("DeckSaveDialog", canvas, false);
            Button("OK", save.gameObject, deck.DeckSaveOK);
            Set(deck, "deckSaveDialogButtons", new[] { Button("Cancel", save.gameObject, deck.DeckSaveNotOK).gameObject, Button("Discard", save.gameObject, deck.DeckSaveHaki).gameObject });
            Set(deck, "deckSaveDialog", save);
            var tutorial = Obj<DialogOpenClose>("DeckTutorialDialog", canvas, false);
            Button("Close", tutorial.gameObject, tutorial.Close);
            Set(deck, "deckTutorialDialog", tutorial);

            StatusDialog(s, canvas);
            var bulk = Obj<UnitBulkSaleDialog>("BulkSale", canvas);
            Button("BulkSale", d, bulk.Open);
            BulkSale(s, bulk);
        }

        /// <summary>The unit's status, with the upgrade, evolution and sale it opens.</summary>
        static void StatusDialog(Shared s, GameObject canvas)
        {
            var status = s.status;
            var st = status.gameObject;
            var root = st.AddComponent<DialogOpenClose>();
            Set(status, "root", root);
            Set(status, "deckManager", s.deck);
            Set(s.deck, "statusDialog", status);
            Set(status, "unitInfoDialog", Obj<UnitInfoDialog>("UnitInfo", st));
            Set(status, "soulText", Obj<Text>("Soul", st));
            var favorite = Button("Favorite", st, status.ChengeFavorite);
            Set(status, "favoriteImage", favorite.gameObject.AddComponent<Image>());
            Set(status, "favoriteSprites", new[] { Resources.Load<Sprite>("favorite_off"), Resources.Load<Sprite>("favorite_on") });

            var upgrade = Obj<UpgradeDialog>("UpgradeDialog", canvas, false);
            var upgradeDialog = upgrade.gameObject.AddComponent<DialogOpenClose>();
            var b = Button("Upgrade", st, status.OpenUpgrade);
            b.onClick.AddListener(upgradeDialog.Open);
            Set(status, "upgradeButtonCover", Obj("UpgradeCover", st));
            var evolution = Obj<EvolutionController>("Evolution", canvas);
            Button("Evolution", st, status.OpenEvolution);
            Set(status, "evolutionButtonCover", Obj("EvolutionCover", st));
            var sale = s.sale = Obj<UnitSaleDialog>("UnitSale", canvas);
            Button("Sale", st, status.OpenSale);
            Set(status, "saleButtonCover", Obj("SaleCover", st));
            Button("Close", st, status.Close);
            Set(status, "upgradeDialog", upgrade);
            Set(status, "evolutionController", evolution);
            Set(status, "unitSaleDialog", sale);

            Upgrade(s, upgrade, upgradeDialog);
            Evolution(s, evolution);

            var ss = sale.gameObject;
            Set(sale, "statusDialog", status);
            Set(sale, "deckManager", s.deck);
            var check = Temp("SaleCheck", ss, "Message");
            Set(sale, "checkDialog", check);
            Set(sale, "nameText", new[] { Obj<Text>("Name", check.gameObject) });
            Set(sale, "valueText", new[] { Obj<Text>("Value", check.gameObject) });
            Set(sale, "image", new[] { Obj<Image>("Currency", check.gameObject) });
            Set(sale, "inFavoriteDialog", Temp("SaleFavorite", ss, "Title", "Message"));
            Set(sale, "finishDialog", Closed("SaleFinish", ss));
        }

        static void Upgrade(Shared s, UpgradeDialog upgrade, DialogOpenClose dialog)
        {
            var u = upgrade.gameObject;
            Set(upgrade, "dialog", dialog);
            Set(upgrade, "deckManager", s.deck);
            Set(upgrade, "statusDialog", s.status);
            Set(upgrade, "soulText", Obj<Text>("Soul", u));
            Set(upgrade, "unitInfoBefore", Obj<UnitInfoDialog>("Before", u));
            Set(upgrade, "unitInfoAfter", Obj<UnitInfoDialog>("After", u));
            Button("Upgrade", u, upgrade.Upgrade);
            Set(upgrade, "upgradeButtonCover", Cover(Button("UpgradeCover", u, upgrade.OpenError).gameObject.AddComponent<Image>()).gameObject);
            var materials = Obj("Materials", u);
            Set(upgrade, "materialParent", materials);
            var contents = new UpgradeContent[2];
            for (int i = 0; i < contents.Length; i++)
            {
                int tab = i;
                var c = contents[i] = Obj<UpgradeContent>(i == 0 ? "Plus1" : "Plus5", materials);
                c.gameObject.AddComponent<Button>().onClick.AddListener(() => upgrade.ChengeSelectUpgradeCoutent(tab));
                Set(c, "itemCountInfo", new[] { Count("Coin", c.gameObject, s), Count("Soul", c.gameObject, s) });
                Set(c, "upgradeText", Obj<Text>("Text", c.gameObject));
                Set(c, "selectColorImage", c.gameObject.AddComponent<Image>());
                Set(c, "selectlevelImage", Obj<Image>("Tab", c.gameObject));
                Set(c, "selectlevelSprite", Resources.Load<Sprite>("tab_on"));
                Set(c, "notSelectlevelSprite", Resources.Load<Sprite>("tab_off"));
                Set(c, "cover", Obj("Cover", c.gameObject));
            }
            Set(upgrade, "upgradeContent", contents);
            Set(upgrade, "notCurrencyEvent", Event(Closed("NotEnoughDialog", u).Open));
            Button("Close", u, dialog.Close);

            var effect = Obj<DialogOpenClose>("Effect", u, false);
            var anim = Obj<UpgradeAnimation>("Animation", effect.gameObject);
            Set(anim, "unitInfoDialog", Obj<UnitInfoDialog>("UnitInfo", anim.gameObject));
            Set(anim, "plusHp", Obj<Text>("PlusHp", anim.gameObject));
            Set(anim, "plusAtk", Obj<Text>("PlusAtk", anim.gameObject));
            Set(upgrade, "upgradeEffectDialog", effect);
            Set(upgrade, "upgradeAnimation", anim);
            Clip(anim.gameObject, 0.5f, anim.UpdateLevelText, anim.Finish);
            var levelUp = Obj<DialogOpenClose>("UserLevelUp", u, false);
            Set(upgrade, "userLevelUpDialog", levelUp);
            Set(upgrade, "userLevelUpText", Obj<Text>("Level", levelUp.gameObject));
            var end = Obj<AnimationEnd>("Animation", levelUp.gameObject);
            Set(upgrade, "userLevelUpAnimation", end);
            Clip(end.gameObject, 0.5f, end.End).loop = true;
        }

        static void Evolution(Shared s, EvolutionController evolution)
        {
            var e = evolution.gameObject;
            Set(evolution, "statusDialog", s.status);
            Set(evolution, "deckManager", s.deck);
            var check = Obj<EvolutionCheckDialog>("EvolutionCheck", e, false);
            Set(check, "evolutionController", evolution);
            Set(check, "root", check.gameObject);
            Button("OK", check.gameObject, check.OK);
            Button("Cancel", check.gameObject, () => check.gameObject.SetActive(false));
            var message = Temp("EvolutionMessage", e, "Title", "Message");

            // the first page: the unit and its evolutions, each a button to its page
            var start = Obj<EvolutionDialog>("Start", e, false);
            Set(evolution, "startRoot", start.gameObject);
            Set(evolution, "startEvolutionDialog", start);
            EvoDialog(s, start, check, message);
            Set(start, "normalEvoDialog", Button("Normal", start.gameObject, evolution.OpenNormalEvo).gameObject.AddComponent<UnitInfoDialog>());
            Set(start, "itanEvoDialog", Button("Itan", start.gameObject, evolution.OpenItanEvo).gameObject.AddComponent<UnitInfoDialog>());
            foreach (var f in new[] { "normalButtonCover", "itanButtonCover", "normalInDeckWaring", "itanInDeckWaring" }) Set(start, f, None().gameObject);
            Button("Close", start.gameObject, () => start.gameObject.SetActive(false));

            // the second: a page for each evolution with its materials
            var second = Obj("Second", e, false);
            Set(evolution, "secountRoot", second);
            var scroll = Obj<RecordScrollManager>("EvoScroll", second);
            scroll.snapScrollRect = scroll.gameObject.AddComponent<SnapScrollRect>();
            Set(evolution, "recordScrollManager", scroll);
            foreach (bool normal in new[] { true, false })
            {
                string kind = normal ? "normal" : "itan", other = normal ? "itan" : "normal";
                var page = Obj<EvolutionDialog>(normal ? "NormalPage" : "ItanPage", scroll.gameObject);
                var p = page.gameObject;
                EvoDialog(s, page, check, message);
                Set(page, kind + "EvoDialog", Obj<UnitInfoDialog>("After", p));
                Button("Evolve", p, () => page.OpenCheck(normal));
                Set(page, kind + "ButtonCover", Cover(Button("EvolveCover", p, page.OpenError).gameObject.AddComponent<Image>()).gameObject);
                Set(page, kind + "ItemCountInfo", Enumerable.Range(1, 3).Select(i => Count("Material" + i, p, s)).ToArray());
                Set(page, kind + "InDeckWaring", Obj("InDeckWarning", p));
                Button("Status", p, () => evolution.OpenEvoToStatsuDialog(normal ? 0 : 1));
                Set(page, other + "EvoDialog", None());
                Set(page, other + "ButtonCover", None().gameObject);
                Set(page, other + "InDeckWaring", None().gameObject);
                Set(evolution, kind + "EvolutionDialog", page);
            }
            Button("Back", second, () => second.SetActive(false));

            var toStatus = Obj<DialogOpenClose>("EvoStatus", e, false);
            Set(evolution, "toStatusOpenClose", toStatus);
            Set(evolution, "toStatusDialog", toStatus.gameObject.AddComponent<UnitInfoDialog>());
            Button("Close", toStatus.gameObject, toStatus.Close);

            var anim = Obj<EvolutionAnimation>("EvolutionAnimation", e);
            var dialog = Obj("Dialog", anim.gameObject, false);
            Set(anim, "dialog", dialog);
            Set(anim, "unitInfoDialog", Obj<UnitInfoDialog>("UnitInfo", dialog));
            Set(anim, "normalObjes", new[] { Obj("NormalEffect", dialog) });
            Set(anim, "itanObjes", new[] { Obj("ItanEffect", dialog) });
            Clip(dialog, 0.5f, anim.Chenge, anim.AnimationFinish);
            Set(evolution, "evolutionAnimation", anim);
        }

        /// <summary>What each EvolutionDialog shares: the unit before, the deck, the check and the message; no materials unless its page sets them.</summary>
        static void EvoDialog(Shared s, EvolutionDialog dialog, EvolutionCheckDialog check, DialogTemp message)
        {
            Set(dialog, "deckManager", s.deck);
            Set(dialog, "beforeDialog", Obj<UnitInfoDialog>("Before", dialog.gameObject));
            Set(dialog, "evolutionCheckDialog", check);
            Set(dialog, "dialogTemp", message);
            Set(dialog, "normalItemCountInfo", new ItemCountInfo[0]);
            Set(dialog, "itanItemCountInfo", new ItemCountInfo[0]);
        }

        static void BulkSale(Shared s, UnitBulkSaleDialog bulk)
        {
            var b = bulk.gameObject;
            Set(bulk, "deckManager", s.deck);
            Set(bulk, "unitSaleDialog", s.sale);
            var dialog = Closed("BulkSaleDialog", b);
            Set(bulk, "unitBulkDialog", dialog);
            Set(bulk, "content", Obj("List", dialog.gameObject).transform);
            Set(bulk, "nowValueText", Obj<Text>("Total", dialog.gameObject));
            Button("Sell", dialog.gameObject, bulk.SaleCheck);
            var check = Temp("BulkCheck", b, "Message");
            Set(bulk, "checkDialog", check);
            Set(bulk, "valueText", new[] { Obj<Text>("Value", check.gameObject) });
            Set(bulk, "image", new[] { Obj<Image>("Currency", check.gameObject) });
            Set(bulk, "inFavoriteDialog", Temp("BulkFavorite", b, "Title", "Message"));
            var finish = Closed("BulkFinish", b);
            Set(bulk, "finishDialog", finish);
            Set(bulk, "saleResultText", Obj<Text>("Result", finish.gameObject));

            var prefab = Engine.Prefab("SaleNode");
            var node = Unit<UnitSaleNode>(prefab);
            Set(node, "tapActionCaller", prefab.AddComponent<TapActionCaller>());
            Set(node, "selectMark", Obj("Selected", prefab, false));
            Set(bulk, "nodePrefab", node);
        }

        /// <summary>A unit node: its unit (picture, piece, level) under a root that hides when the slot is empty.</summary>
        static T Unit<T>(GameObject go) where T : UnitNodeBase
        {
            var node = go.AddComponent<T>();
            var unit = Obj("Unit", go);
            Set(node, "unitRoot", unit);
            Set(node, "charaImage", Obj<Image>("Chara", unit));
            Set(node, "pieceIcon", Obj<Image>("Piece", unit));
            Set(node, "level", Obj<Text>("Level", unit));
            return node;
        }

        /// <summary>A deck slot: tap, long press (ButtonExtention) and drag/drop (DragActionCaller) reach its DropUnitNode.</summary>
        static DropUnitNode DeckNode(GameObject go)
        {
            var node = Unit<DropUnitNode>(go);
            node.dragActionCaller = go.AddComponent<DragActionCaller>();
            Set(node.dragActionCaller, "node", node);
            node.tapActionCaller = go.AddComponent<TapActionCaller>();
            go.AddComponent<ButtonExtention>().onLongPress.AddListener(node.LongPress);
            Set(node, "notDropWaring", Obj("NotDrop", go, false));
            Set(node, "readerMark", Obj("Leader", go, false));
            return node;
        }

        /// <summary>A node of the unit list: a tap (TapActionCaller) and a long press (ButtonExtention), and its "in deck N" badge.</summary>
        static T ListNode<T>(GameObject go) where T : UnitListNode
        {
            var node = Unit<T>(go);
            Set(node, "button", go.AddComponent<ButtonExtention>());
            Set(node, "tapActionCaller", go.AddComponent<TapActionCaller>());
            var used = Obj("DeckUsed", go, false);
            Set(node, "deckUsed", used);
            Set(node, "deckUsedText", Obj<Text>("Text", used));
            return node;
        }

        /// <summary>A count of an item or currency; a tap on its icon asks where to get it when short.</summary>
        static ItemCountInfo Count(string name, GameObject parent, Shared s)
        {
            var c = Obj<ItemCountInfo>(name, parent);
            Set(c, "text", Obj<Text>("Text", c.gameObject));
            var icon = Button("Icon", c.gameObject, c.Tap);
            Set(c, "itemImage", icon.gameObject.AddComponent<Image>());
            Set(c, "dialogTemp", s.jump);
            Set(c, "headerManager", s.header);
            Set(c, "footerManager", s.footer);
            Set(c, "newFlagObje", Obj("New", c.gameObject, false));
            return c;
        }

        /// <summary>A closed DialogTemp: its texts by the keys the code passes, Yes (its label the last key when a third is passed) and No.</summary>
        static DialogTemp Temp(string name, GameObject parent, params string[] texts)
        {
            var t = Obj<DialogTemp>(name, parent, false);
            t.dialog = t.gameObject.AddComponent<DialogOpenClose>();
            var yes = Button("Yes", t.gameObject, t.Yes);
            var no = Button("No", t.gameObject, t.No);
            no.onClick.AddListener(t.dialog.Close);
            Set(t, "texts", texts.Select(n => Obj<Text>(n, t.gameObject)).Append(Obj<Text>("Label", yes.gameObject)).ToArray());
            return t;
        }

        static DialogOpenClose Closed(string name, GameObject parent)
        {
            var d = Obj<DialogOpenClose>(name, parent, false);
            Button("Close", d.gameObject, d.Close);
            return d;
        }

        static UnityEvent Event(UnityAction action)
        {
            var e = new UnityEvent();
            e.AddListener(action);
            return e;
        }

        /// <summary>A field the Inspector leaves empty (None): a destroyed object, which the code's `if (x)` reads as null
        /// and which the placeholder fill leaves alone.</summary>
        static UnitInfoDialog None()
        {
            // Unlike a Unity player build, where a field left None in the Inspector loads as a
            // true null, this returns a real C# reference to a destroyed object. Unity's
            // overloaded == and bool conversion treat it as null, but ?., ?? and `is null` treat
            // it as present.
            var none = new GameObject("None").AddComponent<UnitInfoDialog>();
            Object.DestroyImmediate(none.gameObject);
            return none;
        }
    }
}
