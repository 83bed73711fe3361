using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ShopGachaTests
    {
        static string Text(GameRun run, string path) => run.Player.Find(path).GetComponent<Text>().text;

        static string UnitName(int unitId) => Localization.GetText(DataManager.GetMstUnit(unitId).name);

        [Fact]
        public void ShopListsBothTabsAndABuyTakesThePriceAndAddsTheUnitOrItem()
        {
            using var run = GameRun.Start();
            var screen = run.Run("scene Shop", "show");
            Assert.Contains("Name \"ユニット15\"", screen);
            Assert.Contains("Price \"300\"", screen);
            Assert.Contains("DailyLimit \"本日あと1回\"", screen);
            Assert.Contains("Buy [buttonOffSprite]", screen);   // 300 spirit, 100 held

            // Buy on the first row opens CheckDialog, and confirming there opens GetDialog with
            // the unit's name.
            run.Run("tap Canvas/Shop/Scroll/0/Buy", "tap Canvas/Shop/CheckDialog/Buy");
            Assert.Equal("ユニット15", Text(run, "Canvas/Shop/GetDialog/Name"));
            // After the buy, both the header text and the server show 50 spirit.
            Assert.Equal("50", Text(run, "Canvas/Shop/Spirit"));
            Assert.Equal("1", Text(run, "Canvas/Shop/Scroll/0/Have"));
            Assert.Equal(50, run.User.Data.spirit);
            // Exactly one copy of unit 15 is owned.
            Assert.Single(run.User.Units, u => u.unitId == 15);

            // The same steps on the item tab buy the first item, which lowers the daily limit
            // text, takes spirit to 30 and records one item 6.
            screen = run.Run("tap Canvas/Shop/GetDialog/Close", "tap Canvas/Shop/TabItem", "tap Canvas/Shop/Scroll/0/Buy", "tap Canvas/Shop/CheckDialog/Buy", "show");
            Assert.Contains("Name \"アイテム6\"", screen);
            Assert.Equal("本日あと4回", Text(run, "Canvas/Shop/Scroll/0/DailyLimit"));
            Assert.Equal("1", Text(run, "Canvas/Shop/Scroll/0/Have"));
            Assert.Equal(30, run.User.Data.spirit);
            Assert.Equal(1, run.User.Items[6]);
        }

        [Fact]
        public void TenDrawsAreTheServersNewUnitsAndTheEffectRevealsEachThenGoesBack()
        {
            using var run = GameRun.Start();
            var owned = run.User.Units.Select(u => u.unitId).ToHashSet();
            int before = run.User.Units.Count;
            // Ten-draw button of GachaItem2, then confirm.
            run.Run("scene Gacha", "tap Canvas/Gacha/Content/GachaItem2/Button10", "tap Canvas/Gacha/CheckDialog/Buy");
            var drawn = GachaManager.GachaItem.unit.Select(u => u.unitId).ToList();
            // The drawn units are exactly the ones added to the user's units after the earlier
            // count, in draw order.
            Assert.Equal(run.User.Units.Skip(before).Select(u => u.unitId), drawn);
            Assert.Equal(10, drawn.Count);
            // The ten draw spends all the user's coin.
            Assert.Equal(0, run.User.Data.coin);

            // the UR effect when any is rarity 7+, else SR for 5+, else straight to the pieces
            int rare = drawn.Max(id => DataManager.GetMstUnit(id).rare);
            // The normal effect is tapped first, before any rarity effect.
            var screen = run.Run("tap Canvas/GachaEffect/EffectNormal/Tap", "show");
            string fx = rare >= 7 ? "EffectUR" : rare >= 5 ? "EffectSR" : null;
            Assert.Equal(rare >= 7, screen.Contains("EffectUR"));
            Assert.Equal(rare >= 5 && rare < 7, screen.Contains("EffectSR"));
            if (fx != null) run.Run($"tap Canvas/GachaEffect/{fx}/Tap");
            run.Run("tap Canvas/GachaEffect/Effect10/Tap");

            // each first copy of a unit not owned before gets its get dialog
            var effect = run.Player.Find("Canvas/GachaEffect").GetComponent<GachaEffect>();
            var shown = new List<string>();
            // Taps Next at most 30 times until allEnd. Each time a get dialog shows, its unit name
            // is recorded and the dialog closed.
            for (int i = 0; i < 30 && !effect.allEnd; i++)
            {
                run.Run("tap Canvas/GachaEffect/OpenEffect/Next");
                if (!run.Player.Show().Contains("GetEffectDialog")) continue;
                shown.Add(Text(run, "Canvas/GachaEffect/GetEffectDialog/unitName"));
                run.Run("tap Canvas/GachaEffect/GetEffectDialog/Close");
            }
            Assert.True(effect.allEnd);
            // The expected names are the drawn ids not owned before, in draw order, each listed
            // once, so a unit drawn twice shows its dialog only for the first copy.
            Assert.Equal(drawn.Where(id => !owned.Contains(id)).Distinct().Select(UnitName), shown);

            // Piece[3] opens the status of the fourth drawn unit.
            run.Run("tap Canvas/GachaEffect/OpenEffect/Piece[3]");
            Assert.Equal(UnitName(drawn[3]), Text(run, "Canvas/GachaEffect/StatusDialog/Info/unitName"));
            // Skip leaves the effect and returns to the gacha list, where the header coin reads 0.
            screen = run.Run("tap Canvas/GachaEffect/StatusDialog/Close", "tap Canvas/GachaEffect/Skip", "show");
            Assert.Contains("GachaItem2", screen);
            Assert.Equal("0", Text(run, "Canvas/Header/coinNum"));
        }

        [Fact]
        public void TheFirstDrawIsDiscountedAndOneUnitShowsNewWithItsRarityThenGachaAgain()
        {
            using var run = GameRun.Start();
            var screen = run.Run("scene Gacha", "show");
            Assert.Contains("Label \"初回50%OFF\"", screen);
            run.Run("tap Canvas/Gacha/Content/GachaItem0/Button1");
            // The first single draw costs 15, half of the 30 shown once the discount is gone.
            Assert.Equal("15", Text(run, "Canvas/Gacha/CheckDialog/Price"));
            run.Run("tap Canvas/Gacha/CheckDialog/Buy", "tap Canvas/GachaEffect/EffectNormal/Tap");
            // 85 diamonds remain once the discounted price is taken.
            Assert.Equal(85, run.User.Data.diamond);
            var unit = run.User.Units.Last();
            // The single drawn unit is the one last added to the user's units.
            Assert.Equal(unit.unitId, Assert.Single(GachaManager.GachaItem.unit).unitId);

            // The UR and SR effects show only for high rarities, so each is tapped through only
            // when it is on screen.
            foreach (var fx in new[] { "EffectUR", "EffectSR" })
                if (run.Player.Show().Contains(fx)) run.Run($"tap Canvas/GachaEffect/{fx}/Tap");
            screen = run.Run("tap Canvas/GachaEffect/Effect1/Tap", "show");
            Assert.Contains("New", screen);
            Assert.Equal(UnitName(unit.unitId), Text(run, "Canvas/GachaEffect/GetEffectDialog/unitName"));
            // The logo index is (rare - 1) / 2: rare 1-2 gives N, 3-4 R, 5-6 SR and 7-8 UR. For
            // example rare 5 gives index 2, which is SR.
            var logo = new[] { "N", "R", "SR", "UR" }[(DataManager.GetMstUnit(unit.unitId).rare - 1) / 2];
            Assert.Contains("Rarity [rarity_" + logo + "]", screen);

            screen = run.Run("tap Canvas/GachaEffect/GetEffectDialog/Close", "show");
            Assert.DoesNotContain("初回50%OFF", screen);
            run.Run("tap Canvas/Gacha/Content/GachaItem0/Button1");
            // After the first draw the label is gone and the full price of 30 applies.
            Assert.Equal("30", Text(run, "Canvas/Gacha/CheckDialog/Price"));
        }

        [Fact]
        public void WithoutEnoughCurrencyTheNotEnoughDialogsOpenAndNothingIsBought()
        {
            using var run = GameRun.Start();
            int units = run.User.Units.Count;
            // A ten draw beyond the user's diamonds opens shopDialog and starts no effect.
            var screen = run.Run("scene Gacha", "tap Canvas/Gacha/Content/GachaItem0/Button10", "tap Canvas/Gacha/CheckDialog/Buy", "show");
            Assert.Contains("shopDialog", screen);
            Assert.DoesNotContain("GachaEffect", screen);

            // the diamonds go on coins in the header while the shop's check is open
            run.Run("scene Shop", "tap Canvas/Shop/TabItem", "tap Canvas/Shop/Scroll/3/Buy", "tap Canvas/Header/Shop");
            // Buys the Coin3 pack twice through the header's shop dialog, closing the end dialog
            // each time.
            for (int i = 0; i < 2; i++) run.Run("tap Canvas/Header/shopDialog/Coin3", "tap Canvas/Header/checkDialog/Buy", "tap Canvas/Header/buyEndDialog/Close");
            // Confirming the item still opens NotEnoughDialog, and the server shows 40 diamonds,
            // no item 46 and the same unit count.
            screen = run.Run("tap Canvas/Header/shopDialog/Close", "tap Canvas/Shop/CheckDialog/Buy", "show");
            Assert.Contains("NotEnoughDialog", screen);
            Assert.DoesNotContain("GetDialog", screen);
            Assert.Equal(40, run.User.Data.diamond);
            Assert.False(run.User.Items.ContainsKey(46));
            Assert.Equal(units, run.User.Units.Count);
        }

        [Fact]
        public void WithTheUnitBoxFullTheWarningOpensInsteadOfAUnitBuyOrDraw()
        {
            using var run = GameRun.Start();
            while (run.User.Units.Count < 70) GameServerHost.State.AddUnit(run.User, 1);
            var screen = run.Run("call MainManager.GetUserUnitItem", "scene Shop", "tap Canvas/Shop/Scroll/0/Buy", "show");
            Assert.Contains("WarningDialog", screen);
            // The warning shows the count as 70/70.
            Assert.Equal("70/70", Text(run, "Canvas/Possession/WarningDialog/Num"));
            Assert.DoesNotContain("CheckDialog", screen);

            // items are not units: their check opens
            screen = run.Run("tap Canvas/Possession/WarningDialog/Close", "tap Canvas/Shop/TabItem", "tap Canvas/Shop/Scroll/0/Buy", "show");
            Assert.Contains("CheckDialog", screen);

            // A single gacha draw is blocked the same way, and the units and the 10000 coin stay
            // unchanged.
            screen = run.Run("scene Gacha", "tap Canvas/Gacha/Content/GachaItem2/Button1", "show");
            Assert.Contains("WarningDialog", screen);
            Assert.DoesNotContain("CheckDialog", screen);
            Assert.Equal(70, run.User.Units.Count);
            Assert.Equal(10000, run.User.Data.coin);
        }
    }
}
