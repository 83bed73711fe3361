/*
 * Battle tests, played either from the Event scene's stage lists or as replays started through
 * DataManager.GameStart with hand-built decks and moves. The helpers read the screen dump with
 * regular expressions to find the squares that take a unit, the first hand card, and whether it is
 * the player's turn. PlayToResult uses them to play moves until the result screen.
 * Random.InitState fixes the shuffles and AI choices where a test needs the same game each time.
 * Assertions check the dump, unit hit points and the user data the server keeps.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        /// <summary>A player past the tutorial at the Event scene (Home first, which loads the deck), that category's stage list open.</summary>
        static GameRun AtStages(string category)
        {
            var run = GameRun.Home();
            run.Run("tap Canvas/Footer/Event", "tap Canvas/Event/" + category);
            return run;
        }

        /// <summary>
        /// Matches board squares shown at a four-space indent whose sprite list starts with canPut,
        /// one name per line in dump order, as in Mass_X3_Y1; Multiline lets ^ match at every line.
        /// </summary>
        static string[] PlaceableSquares(string screen) =>
            Regex.Matches(screen, @"^    (Mass_X\d_Y\d) \[canPut", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// The first child under PlayerHand, as in Hand0; an empty string when the dump shows no
        /// card there.
        /// </summary>
        static string FirstCard(string screen) => Regex.Match(screen, @"^  PlayerHand\n    (Hand\d+)", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>
        /// Needs both the turn bar showing the player's turn and at least one placeable square.
        /// </summary>
        static bool MyTurn(string screen) => screen.Contains("timebar_myturn") && PlaceableSquares(screen).Length > 0;

        /// <summary>Plays the battle to its result screen (the first card on the middle placeable square, the first move by drag); returns that screen.</summary>
        static string PlayToResult(GameRun run)
        {
            string screen = run.Player.Show();
            // Only placements count toward the 60; waits during the enemy's turn do not.
            for (int moves = 0; moves < 60 && !screen.Contains("\n  Result\n"); screen = run.Player.Show())
            {
                if (!MyTurn(screen)) { run.Run("wait 3"); continue; }
                var squares = PlaceableSquares(screen);
                // The middle square of the list: with seven placeable squares, index 7 / 2 = 3.
                string card = "Canvas/PlayerHand/" + FirstCard(screen), square = "Board/Models/" + squares[squares.Length / 2];
                // The first placement goes by drag and every later one by two taps, so both input
                // paths are used.
                if (moves++ == 0) run.Run("drag " + card + " " + square);
                else run.Run("tap " + card, "tap " + square);
            }
            return screen;
        }

        /// <summary>A replay (the battle log's Watch) of units "index_unitId_hp_atk" and moves "index_x_y", the player moving first.</summary>
        static GameRun Replay(string player, string enemy, string moves, int seconds)
        {
            string Deck(string first)
            {
                // Pads a deck to 12 units with fillers of unit 2, 600 hp and 200 attack, numbered
                // on from the given ones: "1_2_600_200" gains "2_2_600_200" up to "12_2_600_200",
                // and an empty string gives all 12 fillers.
                var units = first.Split('&', System.StringSplitOptions.RemoveEmptyEntries).ToList();
                while (units.Count < 12) units.Add(units.Count + 1 + "_2_600_200");
                return string.Join("&", units);
            }
            var run = GameRun.Start();
            // The decks are joined by ~ and the moves follow after !, then three false arguments;
            // the run waits the given seconds for the moves to play out.
            run.Run("call DataManager.GameStart 1!" + Deck(player) + "~" + Deck(enemy) + "!" + moves + " false false false", "wait " + seconds);
            return run;
        }

        [Fact]
        public void StageSelectListsEachCategoryAndPlayTakesTheTicketForTheBattle()
        {
            using var run = AtStages("Item");
            var screen = run.Player.Show();
            Assert.Contains("Title \"Material hunt\"", screen);
            Assert.Contains("Ticket \"2\"", screen);
            Assert.Contains("Text \"ドロップ率50%UP\"", screen);
            Assert.Contains("Count \"3\"", screen);
            run.Run("tap Canvas/Event/StageDialog/List/0");
            Assert.Contains("NeedTicket \"2\"", run.Player.Show());

            run.Run("tap Canvas/Event/CheckDialog/Play");
            screen = run.Player.Show();
            // Play leaves 8 tickets and counts one play of stage 3 today.
            Assert.Equal(8, run.User.Data.ticket);
            Assert.Equal(1, run.User.StageToday[3]);
            Assert.Equal(7, PlaceableSquares(screen).Length);  // stage 3: the player moves first, on the home row
            Assert.Contains("Turn \"1/10\"", screen);
        }

        [Fact]
        public void AStageBattleAgainstTheAiPlaysToTheResultAndTheWinPaysItsRewards()
        {
            using var run = AtStages("Normal");
            int coin = run.User.Data.coin;
            UnityEngine.Random.InitState(1);  // the deck shuffles, the first move and the AI's choices
            run.Run("tap Canvas/Event/StageDialog/List/0", "tap Canvas/Event/CheckDialog/Play");
            string screen = PlayToResult(run);
            // Lazily skips the lines under Result to reach its PlayerMass value; the next line
            // does the same for EnemyMass.
            int my = int.Parse(Regex.Match(screen, "  Result\n(?:    .*\n)*?    PlayerMass \"(\\d+)\"").Groups[1].Value);
            int enemy = int.Parse(Regex.Match(screen, "  Result\n(?:    .*\n)*?    EnemyMass \"(\\d+)\"").Groups[1].Value);
            Assert.True(my > enemy, screen);
            Assert.Contains("PlayerResult [result_win]", screen);
            var play = run.User.PlayLog.Single();
            // Game mode 1, stage 1, and result "0" for the win.
            Assert.Equal(("1", "1", "0"), (play["game_mode"], play["stage_no"], play["result"]));
            // The kifu's third !-separated section holds one entry per placement, 20 in all.
            Assert.Equal(20, play["kifu"].Split('!')[2].Split('&').Length);

            run.Run("tap Canvas/Result/Next", "tap Canvas/Treasure/TreasureRoot/Open");
            screen = run.Player.Show();
            Assert.Contains("Count \"x300\"", screen);
            Assert.Contains("Image [chara_piece_16]", screen);
            // The win paid 300 coins and unit 16, and set stage 1's treasure count to 1.
            Assert.Equal(coin + 300, run.User.Data.coin);
            Assert.Contains(run.User.Units, u => u.unitId == 16);
            Assert.Equal(1, run.User.StageTreasure[1]);
            run.Run("tap Canvas/Treasure/TreasureRoot/Home");
            Assert.Contains("Footer", run.Player.Show());
        }

        [Fact]
        public void EachStageStartShufflesTheDeckBehindItsFirstUnitEvenly()
        {
            using var run = AtStages("Item");
            // Enough tickets for the sixteen plays.
            run.User.Data.ticket = 100;
            UnityEngine.Random.InitState(1);
            int lastStaysLast = 0;  // stage 3 (the player moves first): the enemy deck is 24, 11, 12, 13, 14, 16, 18, 20, 22, 1, 2, 4
            for (int start = 0; start < 16; start++)
            {
                // Clearing today's count keeps the daily limit from refusing the next play.
                run.User.StageToday[3] = 0;
                run.Run("scene Event", "tap Canvas/Event/Item", "tap Canvas/Event/StageDialog/List/0", "tap Canvas/Event/CheckDialog/Play");
                // Reads the enemy hand's deck icons, in dump order, from the part of the dump
                // after EnemyHand.
                var hand = Regex.Matches(run.Player.Show().Split("\n  EnemyHand\n")[1], @"Chara \[chara_deckicon_(\d+)\]").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                Assert.Equal(new[] { 1, 2, 4, 11, 12, 13, 14, 16, 18, 20, 22, 24 }, hand.OrderBy(u => u));
                // The deck's first unit, 24, leads the hand on every start.
                Assert.Equal(24, hand[0]);
                if (hand[11] == 4) lastStaysLast++;
            }
            // Sixteen starts at one in eleven each give about 1.5 expected; more than 3 fails the
            // test.
            Assert.True(lastStaysLast <= 3, lastStaysLast + " of 16");  // one in eleven for an even shuffle
        }

        [Fact]
        public void TheOpeningStartsTheTutorialBattleWhoseEndMovesTheProgressOnToHome()
        {
            using var run = GameRun.Start();
            run.Run("call MainManager.GetUserUnitItem", "scene Opening");  // the story text's clip opens the reward by itself
            Assert.Contains("Coin \"x10000\"", run.Player.Show());
            run.Run("tap Opening/RewardDialog/Start");
            // Start moves tutorial_progress to 1 and opens the battle at turn 9 of 10, with a
            // player KI already at (2,5).
            Assert.Equal(1, run.User.Data.tutorial_progress);
            var screen = run.Player.Show();
            Assert.Contains("Turn \"9/10\"", screen);
            Assert.Contains("Player_KI_X2_Y5", screen);

            run.Run("tap Canvas/TutorialDialog/Hint1/OK", "tap Canvas/TutorialDialog/Marker1", "tap Canvas/PlayerHand/Hand3", "tap Board/Models/Mass_X3_Y4");
            Assert.DoesNotContain("Player_KI_X3_Y4", run.Player.Show());  // the mark with no card picked, and a tap on the square, place nothing
            // With card 3 picked, tapping the marker places the KI at (3,4).
            run.Run("tap Canvas/TutorialDialog/Marker1");
            screen = run.Player.Show();
            Assert.Contains("Player_KI_X3_Y4", screen);
            Assert.Contains("Enemy_KA_X3_Y3", screen);  // the enemy's scripted answer
            // Dragging Hand4 to (4,4) and waiting ten seconds plays the battle to its win.
            run.Run("tap Canvas/TutorialDialog/Hint2/OK", "drag Canvas/PlayerHand/Hand4 Board/Models/Mass_X4_Y4", "wait 10");
            screen = run.Player.Show();
            Assert.Contains("PlayerResult [result_win]", screen);
            Assert.Contains("result (plays result", screen);
            // The tutorial battle posts no play record.
            Assert.Empty(run.User.PlayLog);

            run.Run("tap Canvas/Result/Next", "tap Canvas/Treasure/TutorialReward/OK");
            Assert.Equal(3, run.User.Data.tutorial_progress);  // 2, and Home's own tutorial takes it on to 3
            Assert.Contains("HomeTutorial", run.Player.Show());
        }

        [Fact]
        public void AfterGeneralsStageCountTheTreasureScreenAsksForARatingWhoseAnswerSetsOnlyTheStageFlag()
        {
            // Sets int2 of the first seeded general entry to 2; with that value the rating dialog
            // appears after the second cleared stage and not after the first.
            using var run = GameRun.Home(r => GameServerHost.State.Seed["general"][0]["int2"] = 2);
            UnityEngine.Random.InitState(1);
            for (int stage = 1; stage <= 2; stage++)
            {
                run.Run("tap Canvas/Footer/Event", "tap Canvas/Event/Normal", "tap Canvas/Event/StageDialog/List/0", "tap Canvas/Event/CheckDialog/Play");
                Assert.Contains("result (plays result", PlayToResult(run));
                run.Run("tap Canvas/Result/Next");
                Assert.Equal(stage == 2, run.Player.Show().Contains("dialog1"));
                // Only the first pass goes Home; the second stays on the treasure screen for the
                // dialog.
                if (stage == 1) run.Run("tap Canvas/Treasure/TreasureRoot/Home");
            }
            run.Run("tap Canvas/Treasure/TreasureRoot/Rate/dialog1/Yes");
            // Run returns the output of its commands, which for Rate includes the market URL it
            // opens.
            Assert.Contains("open URL: market://", run.Run("tap Canvas/Treasure/TreasureRoot/Rate/rateDialog/Rate"));
            // Only the stage flag is set; the app flag stays 0 and the saved rating count reads 2.
            Assert.Equal((1, 0, 2), (SecondRateDialog.SecondAppRateStageFlg, SecondRateDialog.SecondAppRateFlg, SaveData.AppRateCount));
        }

        [Fact]
        public void ADoubleTapHeldOnABoardUnitOrAHandCardShowsItsDetailAndTheSpeedButtonDoublesTheGameSpeed()
        {
            using var run = AtStages("Item");
            run.Run("tap Canvas/Event/StageDialog/List/0", "tap Canvas/Event/CheckDialog/Play");
            // The trailing 2 makes a double tap whose second press stays held.
            var screen = run.Run("tap Canvas/PlayerHand/Hand1 2", "show");
            var card = Regex.Match(screen, @"Hand1 \(button\)\n      Chara \[(\w+)\]").Groups[1].Value;
            Assert.Contains("MiniStatusWindow\n    Face [" + card + "]", screen);  // that card's unit, while the second press is held
            // Places Hand0 on (3,0), then double-taps the FU it became.
            run.Run("drag Canvas/PlayerHand/Hand0 Board/Models/Mass_X3_Y0", "tap Board/Models/Player_FU_X3_Y0 2");
            screen = run.Player.Show();
            Assert.Contains("MiniStatusWindow\n    Face [chara_deckicon_1]", screen);
            Assert.Contains("Hp \"695\"\n    Atk \"250\"\n    SkillName \"スキル119\"", screen);
            run.Run("tap Canvas/Header/Speed");
            Assert.DoesNotContain("MiniStatusWindow", run.Player.Show());  // closes as the finger lifts

            Assert.Contains("Text \"SFast\"", run.Player.Show());
            // One Speed tap doubles Time.timeScale and the label reads SFast; a second tap sets it
            // back to 1.
            Assert.Equal(2f, UnityEngine.Time.timeScale);
            run.Run("tap Canvas/Header/Speed");
            Assert.Equal(1f, UnityEngine.Time.timeScale);
        }

        [Fact]
        public void TapsOnASquareThatTakesNoUnitOrWhileTheBoardMovesDoNothing()
        {
            using var run = AtStages("Item");
            // (3,3) is neither on the home row nor held by the player, so the picked card is not
            // placed.
            run.Run("tap Canvas/Event/StageDialog/List/0", "tap Canvas/Event/CheckDialog/Play", "tap Canvas/PlayerHand/Hand0", "tap Board/Models/Mass_X3_Y3");
            Assert.DoesNotContain("Player_", run.Player.Show());

            // Touching the square directly and running only two frames leaves the placed unit
            // still moving down when Hand1 is tapped.
            Engine.Touch(run.Player.Find("Board/Models/Mass_X3_Y0"));
            Engine.Frame();
            Engine.Frame();
            run.Run("tap Canvas/PlayerHand/Hand1");  // while the unit goes down
            var screen = run.Player.Show();
            Assert.Contains("Player_FU_X3_Y0", screen);
            run.Run("tap Board/Models/" + PlaceableSquares(screen)[0]);
            // The tap during the move picked no card, so the placeable square takes nothing
            // afterwards and only one player unit remains.
            Assert.Single(Regex.Matches(run.Player.Show(), "Player_"));
        }

        [Fact]
        public void AStageWithTooFewTicketsOrNoPlaysLeftIsRefused()
        {
            using var run = AtStages("Unit");
            run.User.Data.ticket = 2;
            run.Run("call MainManager.GetUserUnitItem", "tap Canvas/Event/StageDialog/List/0", "tap Canvas/Event/CheckDialog/Play");
            // With only 2 tickets, the Unit stage's Play opens NotEnoughDialog and takes nothing.
            Assert.Contains("NotEnoughDialog\n      HaveTicket \"2\"", run.Player.Show());
            Assert.Equal(2, run.User.Data.ticket);
            Assert.Empty(run.User.StagePlays);

            // Three plays today leave a count of 0 and a cover on the row, and tapping the row
            // opens no check dialog.
            run.User.StageToday[3] = 3;
            run.Run("scene Event", "tap Canvas/Event/Item");
            Assert.Contains("Count \"0\"\n          Cover", run.Player.Show());
            run.Run("tap Canvas/Event/StageDialog/List/0");
            Assert.DoesNotContain("CheckDialog", run.Player.Show());
        }

        [Fact]
        public void AUnitGoesOnAnEmptyHomeRowSquareOrAnEmptySquareItsSideHolds()
        {
            // Each side places its first unit in the middle of its home row, (3,0) and (3,6), then
            // the replay waits 5 seconds.
            using var run = Replay("1_2_600_200", "1_2_600_200", "1_3_0&1_3_6", 5);
            var screen = run.Player.Show();
            // The home row without the occupied (3,0), plus (3,1) in front of it.
            Assert.Equal(new[] { "Mass_X0_Y0", "Mass_X1_Y0", "Mass_X2_Y0", "Mass_X4_Y0", "Mass_X5_Y0", "Mass_X6_Y0", "Mass_X3_Y1" }, PlaceableSquares(screen));
            Assert.Contains("Mass_X3_Y0\n      Area [area, blue]", screen);
            Assert.Contains("Mass_X3_Y6\n      Area [area, red]", screen);
            Assert.Contains("PlayerMass \"2\"", screen);
        }

        [Fact]
        public void AnAttackThatKillsDrawsTheDeadUnitsCounterAndPromotesTheAttacker()
        {
            // the enemy KY covers (1,4) where its KA (skill 3: strikes back when killed) stands; the player's HI at (3,0) reaches the KA's (3,2)
            using var run = Replay("1_8_1000_300", "1_28_800_110&2_119_200_150", "2_6_0&1_1_6&3_5_0&2_1_4&1_3_0", 15);
            var screen = run.Player.Show();
            Assert.DoesNotContain("Enemy_KA", screen);
            var hi = run.Player.Find("Board/Models/Player_HI_X3_Y0").GetComponent<BoardItem>().unitManager;
            // 15% of 110 is 16.5, rounded up to 17, so 1000 - 150 - 17 = 833.
            Assert.Equal(1000 - 150 - 17, hi.hp);  // the KA's 150 and 15% of its engaged KY's 110, rounded up
            // piece_back_7 on the HI shows the promotion.
            Assert.Contains("Player_HI_X3_Y0 [chara_piece_8]\n      Piece [piece_back_7]", screen);
            Assert.Contains("Mass_X4_Y1\n      Area [area, blue]", screen);  // the promoted RY's diagonal
            Assert.Contains("EnemyMass \"3\"", screen);
        }

        [Fact]
        public void AnAttackFromASquareThatFourOfItsSideCoverGainsTenPercent()
        {
            // the player's HI at (3,2), covered by its HI at (3,0) and KA at (1,0), (5,0), reaches the enemy KY's (3,4)
            using var run = Replay("1_8_5000_300&2_7_5000_300&3_7_5000_300&4_8_5000_300", "1_3_5000_300", "1_3_0&1_3_6&2_1_0&2_0_6&3_5_0&3_6_6&4_3_2", 30);
            // The four placed player units and the KY have 5000 hit points each, so the hit leaves
            // the KY standing and its loss can be read from its hp.
            var ky = run.Player.Find("Board/Models/Enemy_KY_X3_Y6").GetComponent<BoardItem>().unitManager;
            Assert.Equal(5000 - 471, ky.hp);  // 330 (300 x 1.10) and 15% of each engaged unit's attack, less the KY's defence; 444 with 1%
        }

        [Fact]
        public void AUnitWhoseDefenceSkillLowersItsAttackAddsLessToAnEngagedAttack()
        {
            // the enemy KI of skill 69 at (3,6), hit by the player's HI at (3,3), loses 20% attack; then it covers the square of the enemy KI at (4,5) that hits the HI
            using var run = Replay("1_8_5000_300&2_2_600_200&3_8_5000_300", "1_97_5000_300&2_2_600_200&3_6_5000_300", "2_3_0&1_3_6&1_3_1&2_0_6&3_3_3&3_4_5", 30);
            var hi = run.Player.Find("Board/Models/Player_HI_X3_Y3").GetComponent<BoardItem>().unitManager;
            Assert.Equal(5000 - 350, hi.hp);  // 315 (300 x 1.05) and 36 (15% of the skill unit's 300 x 0.80), less the HI's defence; 360 with its attack up 1%
        }

        [Fact]
        public void TheTwentiethPlacementEndsTheGameWonOnSquareCount()
        {
            // both home rows filled with FU, two FU more each in front, and the player's last unit a KY: 18 squares to 17
            var moves = string.Join("&", Enumerable.Range(0, 7).SelectMany(x => new[] { (x + 2) + "_" + x + "_0", (x + 1) + "_" + x + "_6" }))
                + "&9_0_1&8_0_5&10_1_1&9_1_5&1_3_1&10_2_5";
            // The enemy deck is empty, so it is all filler units; ninety seconds let every
            // placement play out.
            using var run = Replay("1_28_600_200", "", moves, 90);
            var screen = run.Player.Show();
            // The game stops at turn 10 of 10 with the player ahead 18 to 17.
            Assert.Contains("Turn \"10/10\"", screen);
            Assert.Contains("PlayerResult [result_win]", screen);
            Assert.Contains("PlayerMass \"18\"\n    EnemyMass \"17\"", screen);
        }
    }
}
