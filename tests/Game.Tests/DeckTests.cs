/*
 * Drives the Deck scene through text commands against a live server and checks both the screen
 * text and the server's stored user. Each test opens the scene through Open, which marks the
 * tutorial done on the server before the scene loads. It then issues taps, holds and drags through
 * Do, which fails the test on any printed error. ListOrder and Status read the screen back, and
 * changes that must last are checked again after Restart, which boots the client on the same data
 * folder.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Deck scene: the start deck is units 1-9, 11, 12, 13 (leader 1); the list holds 14, 10 and a second 1.</summary>
    public class DeckTests
    {
        /// <summary>
        /// Node paths take an index suffix, as in Deck + "[11]", to pick the nth cloned deck slot
        /// or list entry; with the start deck of twelve units, slot 11 is the last one.
        /// </summary>
        const string Deck = "Canvas/Deck/DeckScroll/Deck1/DeckNode(Clone)", List = "Canvas/Deck/UnitList/Content/UnitNode(Clone)";
        /// <summary>
        /// Back is the action panel that opens for a tapped list entry and DeckBack the one for a
        /// tapped deck slot; their child buttons Insert, Remove, Leader and Status act on the node
        /// that was tapped.
        /// </summary>
        const string Back = "Canvas/Deck/ListBack/DeckBackNode", DeckBack = "Canvas/Deck/DeckBack/DeckBackNode";

        /// <summary>
        /// Progress 4 is written on the server user before any scene loads, so Deck opens past the
        /// tutorial; setUp runs at the same point, so any unit edits it makes are what the client
        /// first reads. When home is set, Home loads before Deck.
        /// </summary>
        static GameRun Open(bool home = false, System.Action<User> setUp = null)
        {
            var run = GameRun.Start();
            run.User.Data.tutorial_progress = 4;
            setUp?.Invoke(run.User);
            if (home) run.Run("scene Home");
            // Closes the Deck tutorial dialog, so each test starts from the bare scene.
            Do(run, "scene Deck", "tap Canvas/DeckTutorialDialog/Close");
            return run;
        }

        /// <summary>Runs the commands; none may print an error (an exception the game threw).</summary>
        static string Do(GameRun run, params string[] commands)
        {
            var output = run.Run(commands);
            Assert.DoesNotContain("error:", output);
            return output;
        }

        /// <summary>The unit ids the list shows, top first.</summary>
        static int[] ListOrder(GameRun run)
        {
            var screen = run.Player.Show();
            // Cuts the screen text from the first UnitList to the first ListBack, so deck icons
            // elsewhere are not counted; if either marker is missing, IndexOf gives -1 and
            // Substring throws.
            var list = screen.Substring(screen.IndexOf("UnitList"), screen.IndexOf("ListBack") - screen.IndexOf("UnitList"));
            // Each chara_deckicon_N in that slice gives N in screen order, e.g. chara_deckicon_14
            // then chara_deckicon_10 gives {14, 10}.
            return Regex.Matches(list, @"chara_deckicon_(\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        /// <summary>
        /// Taps the node, then the Status button on the list action panel, and returns the screen
        /// with the status dialog open; the button path sits under ListBack, so this works for list
        /// entries.
        /// </summary>
        static string Status(GameRun run, string node) => Do(run, $"tap {node}", $"tap {Back}/Status", "show");

        [Fact]
        public void UnitsGoInByTapAndByDragAndTheSavedDeckComesBackAndLeadsHome()
        {
            using var run = Open();
            var u = run.User;
            // Saving with nothing changed opens no save dialog.
            Assert.DoesNotContain("DeckSaveDialog", Do(run, "tap Canvas/Deck/Save", "show"));
            // Removes the unit in slot 11, which leaves eleven units in the deck and puts that
            // unit back into the list.
            Do(run, $"tap {Deck}[11]", $"tap {DeckBack}/Remove");
            // Inserts list entry 0, which is unit 14 in the default order, into the free slot; the
            // list then reads 13, 10, 1, so the removed unit was 13.
            Do(run, $"tap {List}[0]", $"tap {Back}/Insert");
            Assert.Equal(new[] { 13, 10, 1 }, ListOrder(run));
            // Dragging list entry 1, unit 10, onto slot 8 trades it for the unit there, which is 9
            // in the start deck.
            Do(run, $"hold {List}[1]", $"drag Canvas/Deck/Selection/ChangeNode {Deck}[8]");
            // Makes slot 11 the leader; the expected ids below show 14 moved to the front and the
            // old leader 1 moved to the end.
            Do(run, $"tap {Deck}[11]", $"tap {DeckBack}/Leader");
            Do(run, "tap Canvas/Deck/Save", "tap Canvas/DeckSaveDialog/OK");
            // DeckList[0] holds user-unit ids, mapped here to unit ids: the start deck 1…9, 11,
            // 12, 13 with 9 traded for 10 and 13 replaced by 14 gives this order once 14 and 1
            // swap places.
            Assert.Equal(new[] { 14, 2, 3, 4, 5, 6, 7, 8, 10, 11, 12, 1 }, User.Ids(u.DeckList[0]).Select(id => u.Unit(id).unitId));

            // Boots the client again on the same data folder, so the deck shown must survive a
            // fresh client start.
            run.Restart();
            var screen = Do(run, "scene Deck", "show");
            // The first node under Deck1 must show unit 14's icon, with the Leader marker a few
            // lines below it.
            Assert.Matches(@"Deck1\n.*\n\s+Unit\n\s+Chara \[chara_deckicon_14\]\n.*\n.*\n\s+Leader", screen);
            // Home shows the leader's full image, which is now unit 14.
            Assert.Contains("[chara_14]", run.Run("scene Home", "show"));
        }

        [Fact]
        public void ABrokenDeckShowsTheReasonAndIsNotSaved()
        {
            using var run = Open();
            // The server's first deck before any edit; after Discard it must compare equal.
            var before = run.User.DeckList[0];
            // a slot dragged onto a unit that breaks the deck keeps its own unit
            Do(run, $"hold {List}[2]", $"drag {Deck}[5] Canvas/Deck/Selection/ChangeNode");
            var screen = run.Player.Show();
            Assert.Contains("Text \"" + Localization.GetText("t177"), screen);
            // Only the Deck1 part of the screen, up to Deck2, is searched, so slot 5 must still
            // show unit 6's icon there.
            Assert.Contains("[chara_deckicon_6]", screen.Substring(screen.IndexOf("Deck1\n"), screen.IndexOf("Deck2\n") - screen.IndexOf("Deck1\n")));
            // Emptying slot 11 and then saving brings up the t176 message instead of saving.
            Do(run, "tap Canvas/DeckErrorDialog/Close", $"tap {Deck}[11]", $"tap {DeckBack}/Remove", "tap Canvas/Deck/Save", "tap Canvas/DeckSaveDialog/OK");
            Assert.Contains("Text \"" + Localization.GetText("t176"), run.Player.Show());
            // Dragging list entry 3 into the emptied slot 11 brings up the t177 message again.
            Do(run, "tap Canvas/DeckErrorDialog/Close", $"hold {List}[3]", $"drag Canvas/Deck/Selection/ChangeNode {Deck}[11]");
            Assert.Contains("Text \"" + Localization.GetText("t177"), run.Player.Show());
            // List entry 2 dragged into the same empty slot gives a third message, t178.
            Do(run, "tap Canvas/DeckErrorDialog/Close", $"hold {List}[2]", $"drag Canvas/Deck/Selection/ChangeNode {Deck}[11]");
            Assert.Contains("Text \"" + Localization.GetText("t178"), run.Player.Show());
            // Leaving for Home with unsaved edits brings up the save dialog with a Discard choice.
            Do(run, "tap Canvas/DeckErrorDialog/Close", "tap Canvas/Footer/Home");
            Assert.Contains("Discard", Do(run, "show"));
            // Run is used here instead of Do, so the output of this tap is not checked for errors.
            run.Run("tap Canvas/DeckSaveDialog/Discard");
            // After Discard the Deck scene has left the screen and the server deck is unchanged.
            Assert.DoesNotContain("DeckScroll", run.Run("show"));
            Assert.Equal(before, run.User.DeckList[0]);
        }

        [Fact]
        public void EachSortOrdersTheListAndTheChoiceIsKept()
        {
            // Edits the last copy of units 14, 10 and 1 before the scene loads: level 3 for 10 and
            // level 2 for 1, and insert dates from newest to oldest of 1, 14, 10. The orders below
            // differ for each sort.
            using var run = Open(setUp: u =>
            {
                var (u14, u10, u1) = (u.Units.Last(x => x.unitId == 14), u.Units.Last(x => x.unitId == 10), u.Units.Last(x => x.unitId == 1));
                (u10.level, u1.level) = (3, 2);
                (u1.insertDatetime, u14.insertDatetime, u10.insertDatetime) = ("2030-01-03 00:00:00", "2030-01-02 00:00:00", "2030-01-01 00:00:00");
            });
            // orders[i] is the list expected after choosing dropdown item i, whose label is the
            // text under keys[i]; item 0 is the order that shows on opening.
            var orders = new[] { new[] { 14, 10, 1 }, new[] { 10, 14, 1 }, new[] { 14, 1, 10 }, new[] { 10, 1, 14 }, new[] { 1, 14, 10 } };
            var keys = new[] { "t21", "t22", "t23", "t24", "t143" };
            Assert.Equal(orders[0], ListOrder(run));
            // a favourite mark (DataManager.AddUnit) keeps the unit's date for the newest-first sort
            Status(run, List + "[2]");
            // Marks list entry 2, which is unit 1 in the default order, as a favourite before
            // sorting, then closes the dialog.
            Do(run, "tap Canvas/StatusDialog/Favorite", "tap Canvas/StatusDialog/Close");
            // Goes from item 4 down to 1, so the last choice is item 1, the one checked after the
            // restart.
            for (int i = 4; i >= 1; i--)
            {
                // The dropdown item node is named "Item i: label", so its path carries the
                // localized label and is quoted because of the spaces.
                Do(run, "tap Canvas/Deck/Sort/Dropdown", $"tap \"Canvas/Deck/Sort/Dropdown/Dropdown List/Item {i}: {Localization.GetText(keys[i])}\"");
                Assert.Equal(orders[i], ListOrder(run));
            }
            run.Restart();
            // After a fresh client start, the dropdown caption and the list order both still show
            // item 1.
            Assert.Contains("Caption \"" + Localization.GetText("t22"), Do(run, "scene Deck", "show"));
            Assert.Equal(orders[1], ListOrder(run));
        }

        [Fact]
        public void StatusShowsTheUnitAndTheFavouriteIsKept()
        {
            using var run = Open();
            // The server's copy of unit 14, read to check the favourite flag that the client
            // sends.
            var unit = run.User.Units.Last(x => x.unitId == 14);
            var screen = Status(run, List + "[0]");
            // Status of list entry 0 shows unit 14 at level 1 with its image, name, attack 248, HP
            // 718, skill s117 and the favourite off.
            foreach (var s in new[] { "unitFullImage [chara_14]", "unitName \"" + Localization.GetText("u14"), "unitLv \"1\"", "unitAtk \"248\"", "unitHp \"718\"",
                "skillName \"" + Localization.GetText("s117"), "Favorite (button) [favorite_off]" })
                Assert.Contains(s, screen);
            // One tap turns the icon on and sets favorite to 1 on the server.
            Assert.Contains("[favorite_on]", Do(run, "tap Canvas/StatusDialog/Favorite", "show"));
            Assert.Equal(1, unit.favorite);

            run.Restart();
            Do(run, "scene Deck");
            // After the restart the mark still shows, and a second tap clears it to 0.
            Assert.Contains("[favorite_on]", Status(run, List + "[0]"));
            Assert.Contains("[favorite_off]", Do(run, "tap Canvas/StatusDialog/Favorite", "show"));
            Assert.Equal(0, unit.favorite);
        }

        [Fact]
        public void UpgradeRaisesTheLevelToTheRarityMaxAndAShortageSendsNothing()
        {
            // Starts with 800 coin and passes through Home before Deck.
            using var run = Open(home: true, setUp: u => u.Data.coin = 800);
            var unit = run.User.Units.Last(x => x.unitId == 10);
            Status(run, List + "[1]");
            var screen = Do(run, "tap Canvas/StatusDialog/Upgrade", "show");
            // The upgrade dialog shows the 800 coin held against 833.
            Assert.Contains("Text \"800/833\"", screen);
            // Tapping the cover at that shortage opens NotEnoughDialog, and the server level stays
            // at 1.
            Assert.Contains("NotEnoughDialog", Do(run, "tap Canvas/UpgradeDialog/UpgradeCover", "show"));
            Assert.Equal(1, unit.level);

            // Coin is raised on the server, then both scenes load again before the status dialog
            // is reopened.
            run.User.Data.coin = 10000;
            run.Run("scene Home", "scene Deck");
            Status(run, List + "[1]");
            // Plus5 moves the target up five steps, and the preview then shows the level as MAX.
            Do(run, "tap Canvas/StatusDialog/Upgrade", "tap Canvas/UpgradeDialog/Materials/Plus5");
            Assert.Contains("unitLv \"<color=#F2B015FF>MAX</color>\"", Do(run, "show"));
            screen = Do(run, "tap Canvas/UpgradeDialog/Upgrade", "show");  // the effect's and the user level-up's clips run to their ends
            // The level reaches 5 and 8332 coin is taken, leaving 1668 of 10000; the dialog has
            // closed, leaving the cover and the LvMAX label.
            Assert.Equal(5, unit.level);
            Assert.Equal(10000 - 8332, run.User.Data.coin);
            Assert.Contains("Level \"LvMAX\"", screen);
            Assert.Contains("UpgradeCover", screen);
            Assert.DoesNotContain("UpgradeDialog", screen);
        }

        [Fact]
        public void EvolutionUsesUpTheMaterialsAndAShortageSendsNothing()
        {
            using var run = Open(home: true);
            // Unit 1 is the third list entry in the default order, and this is the copy whose
            // unitId should change.
            var unit = run.User.Units.Last(x => x.unitId == 1);
            Status(run, List + "[2]");
            Do(run, "tap Canvas/StatusDialog/Evolution", "tap Canvas/Evolution/Start/Normal");
            var screen = Do(run, "tap Canvas/Evolution/Second/EvoScroll/NormalPage/EvolveCover", "show");
            // With no materials held, the evolve screen shows 0/2 and the t144 message, and the
            // unit keeps its id.
            Assert.Contains("Text \"0/2\"", screen);
            Assert.Contains("Message \"" + Localization.GetText("t144"), screen);
            Assert.Equal(1, unit.unitId);

            (run.User.Items[6], run.User.Items[22]) = (2, 1);
            // With items 6 and 22 set to 2 and 1 just above, both scenes load again before the
            // status dialog is reopened.
            run.Run("scene Home", "scene Deck");
            Status(run, List + "[2]");
            Do(run, "tap Canvas/StatusDialog/Evolution", "tap Canvas/Evolution/Start/Normal", "tap Canvas/Evolution/Second/EvoScroll/NormalPage/Evolve",
                "tap Canvas/Evolution/EvolutionCheck/OK");
            screen = Do(run, "show");
            Assert.Contains("unitName \"" + Localization.GetText("u49"), screen);
            Assert.Contains("EvolutionAnimation\n  UnitSale", screen);  // the clip closed its dialog
            // The same user unit now has unitId 49 at level 1; both materials are used up, and 300
            // coin is taken from the starting 10000.
            Assert.Equal((49, 1), (unit.unitId, unit.level));
            Assert.Equal((0, 0, 10000 - 300), (run.User.ItemNum(6), run.User.ItemNum(22), run.User.Data.coin));
        }

        [Fact]
        public void SaleOfOneAndOfSeveralPaysSpiritAndAFavouriteIsAskedAbout()
        {
            using var run = Open();
            var u = run.User;
            // List entry 1 is unit 10 in the default order, and its single sale is worth 5 spirit.
            Status(run, List + "[1]");
            var screen = Do(run, "tap Canvas/StatusDialog/Sale", "show");
            Assert.Contains("Value \"5\"", screen);
            Do(run, "tap Canvas/UnitSale/SaleCheck/Yes", "tap Canvas/UnitSale/SaleFinish/Close");
            Assert.DoesNotContain(u.Units, x => x.unitId == 10);
            // Spirit goes from 100 to 105, and no unit 10 is left.
            Assert.Equal(105, u.Data.spirit);

            Status(run, List + "[0]");
            // Marks unit 14 as a favourite, then asks to sell it; a favourite sale stops at the
            // t153 question, which is answered No here.
            Do(run, "tap Canvas/StatusDialog/Favorite", "tap Canvas/StatusDialog/Sale");
            Assert.Contains("Message \"" + Localization.GetText("t153"), Do(run, "show"));
            Do(run, "tap Canvas/UnitSale/SaleFavorite/No", "tap Canvas/StatusDialog/Close", "tap Canvas/Deck/BulkSale");
            // Picks the first two bulk-sale rows, whose values add up to 30.
            Do(run, "tap Canvas/BulkSale/BulkSaleDialog/List/SaleNode(Clone)[0]", "tap Canvas/BulkSale/BulkSaleDialog/List/SaleNode(Clone)[1]");
            Assert.Contains("Total \"30\"", Do(run, "show"));
            // Confirms the favourite warning first and then the sale.
            Do(run, "tap Canvas/BulkSale/BulkSaleDialog/Sell", "tap Canvas/BulkSale/BulkFavorite/Yes", "tap Canvas/BulkSale/BulkCheck/Yes");
            Assert.Contains("Result \"" + Localization.GetTextAndValue("t232", "2"), Do(run, "show"));
            // Fifteen units at the start (twelve in the deck, three in the list), less one single
            // sale and two bulk sales, leave 12; spirit is 105 + 30 = 135.
            Assert.Equal(12, u.Units.Count);
            Assert.Equal(135, u.Data.spirit);
        }
    }
}
