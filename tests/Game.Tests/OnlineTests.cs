using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GameServer;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class OnlineTests
    {
        /// <summary>Home (the tutorial done) and Play tapped: the matching dialog open, the host waiting for a human (20 s).</summary>
        static GameRun Matching()
        {
            var run = GameRun.Home();
            run.Run("tap Canvas/Home/Play");
            return run;
        }

        /// <summary>A human, that user of the server, joins the waiting host with its public id; the battle starts.</summary>
        static NetworkPlayer Human(GameRun run, GameServer.User user)
        {
            var remote = NetworkStandIn.JoinRemotePlayer(user.PublicId).GetComponent<NetworkPlayer>();
            // Three seconds covers the one second before the enemy's info shows and the two more
            // before the battle starts, which the human-match test steps through separately.
            run.Run("wait 3");
            return remote;
        }

        /// <summary>
        /// Collects square names from lines indented four spaces and followed by a canPut marker,
        /// in dump order. A line "    Mass_X3_Y2 [canPut..." yields "Mass_X3_Y2". Only single-digit
        /// X and Y match.
        /// </summary>
        static string[] Squares(string screen) =>
            Regex.Matches(screen, @"^    (Mass_X\d_Y\d) \[canPut", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Takes the first child line under PlayerHand whose name is Hand plus digits. When the
        /// hand is empty the match fails and its group value is an empty string.
        /// </summary>
        static string Card(string screen) => Regex.Match(screen, @"^  PlayerHand\n    (Hand\d+)", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>
        /// Code 0 gives win, 1 gives lose and 2 gives draw. Any other code throws
        /// IndexOutOfRangeException from the array index.
        /// </summary>
        static string Result(int result) => "PlayerResult [result_" + new[] { "win", "lose", "draw" }[result] + "]";

        [Fact]
        public void NobodyFoundTheAiPlaysTheLeagueMatchWhoseResultIsSentPaidAndShownOnHome()
        {
            using var run = Matching();
            // The coin count is taken before the match so that the league result's coin line can
            // be checked as the gain since this point.
            int coin = run.User.Data.coin;
            var screen = run.Player.Show();
            Assert.Contains("MyInfo\n        unitImage [chara_1]\n        rankImage [league_rank_1]", screen);
            Assert.DoesNotContain("EnemyInfo", screen);
            Engine.Wait(11f);  // nobody joined: the server's opponent is shown before the battle
            var j = DataManager.DataJson;
            // The AI opponent shown is the first unit of the enemy list that the server sent in
            // DataManager.DataJson.
            Assert.Contains("EnemyInfo\n        unitImage [chara_" + j.enemyUnitList[0].unitId + "]", run.Player.Show());
            // Both decks carry 12 units indexed 0 to 11 in order.
            Assert.Equal(Enumerable.Range(0, 12), j.userUnitList.Select(u => u.index));
            Assert.Equal(Enumerable.Range(0, 12), j.enemyUnitList.Select(u => u.index));

            run.Run("wait 3");
            // Both flags set means a net match played against the CPU.
            Assert.True(BoardManager.NetPlay && BoardManager.NetCPU);
            screen = run.Player.Show();
            Assert.Contains("EnemyName \"" + j.enemyName + "\"", screen);
            // Runs at most 80 rounds, stopping once the Result section appears, so a battle that
            // never ends cannot hang the test. On its turn with at least one placeable square it
            // plays the first hand card onto the middle square, index Length/2 (five squares give
            // index 2); otherwise it waits two seconds.
            for (int i = 0; i < 80 && !screen.Contains("\n  Result\n"); i++, screen = run.Player.Show())
            {
                var squares = Squares(screen);
                if (screen.Contains("timebar_myturn") && squares.Length > 0) run.Run("tap Canvas/PlayerHand/" + Card(screen), "tap Board/Models/" + squares[squares.Length / 2]);
                else run.Run("wait 2");
            }
            var battle = run.User.Battles.Single();
            Assert.Contains(Result(battle.result), screen);
            // The kifu's third '!'-separated part holds the moves joined by '&', and 20 of them
            // are expected.
            Assert.Equal((j.enemyId, j.enemyName, 20), (battle.enemy_id, battle.enemy_name, battle.kifu.Split('!')[2].Split('&').Length));

            run.Run("tap Canvas/Result/Next");
            screen = run.Player.Show();
            Assert.Contains("LeagueResult\n    Result [result_", screen);
            Assert.Contains("Bukun \"" + run.User.Data.bukun + "\"", screen);  // counted on from the bukun before
            // The league borders shown for this user are 100 up, with no down border.
            Assert.Contains("UpBorder \"100\"\n    DownBorder \"-\"", screen);
            // The coin line shows the gain against the count taken before matching.
            Assert.Contains("Coin \"x" + (run.User.Data.coin - coin) + "\"", screen);
            run.Run("tap Canvas/LeagueResult/Home");
            // Back on Home, the header shows the server's new coin total.
            Assert.Contains("coinNum \"" + run.User.Data.coin + "\"", run.Player.Show());
        }

        [Fact]
        public void AgainstAHumanTheMovesGoBothWaysAndTheirResignIsAWinSentToTheServer()
        {
            using var run = Matching();
            var s = GameServerHost.State;
            s.Register("en", "", "");  // another user with a full deck: the server's pick, were the id not posted
            var them = s.Register("en", "", "");
            them.Data.name = "Jiro";
            // Reverses the order of unit ids in this user's first deck, so the deck order read
            // below is the reversed one.
            them.DeckList[0] = string.Join(",", GameServer.User.Ids(them.DeckList[0]).AsEnumerable().Reverse());
            // deck[i] is the unit of index i, which is why the remote move "5_3_6" later shows
            // deck[5]'s piece.
            var deck = them.DeckUnits().Select(u => u.unitId).ToArray();
            s.Rng = new System.Random(1);  // whose first pick of two is the first
            var remote = NetworkStandIn.JoinRemotePlayer(them.PublicId).GetComponent<NetworkPlayer>();
            run.Run("wait 1");
            // One second after joining, the enemy info shows the first deck unit and the chosen
            // name.
            Assert.Matches("EnemyInfo\n        unitImage \\[chara_" + deck[0] + "\\]\n.*\n        nameText \"Jiro\"", run.Player.Show());
            run.Run("wait 2");
            Assert.True(BoardManager.NetPlay && !BoardManager.NetCPU && NetworkManagerCustom.Instance.isWhite);  // the match's host moves first
            // The local NetworkPlayer carries this device's saved public id.
            Assert.Equal(SaveData.PublicId, NetworkPlayer.Instance.id);
            run.Run("wait 2");
            Assert.Contains("RestTime \"30sec\"", run.Player.Show());  // the clock waits for their ready mark
            // Once the remote sends ready, the 30-second clock starts running.
            NetworkStandIn.Call(remote, "CmdReady", true);
            run.Run("wait 2");
            var screen = run.Player.Show();
            Assert.DoesNotContain("RestTime \"30sec\"", screen);
            Assert.Contains("EnemyName \"Jiro\"\n    EnemyLeader [chara_" + deck[0] + "]", screen);
            // The enemy hand lists deck icons in deck order; parsing starts at the EnemyHand
            // header so that other icons are skipped.
            Assert.Equal(deck, Regex.Matches(screen.Substring(screen.IndexOf("\n  EnemyHand\n")), @"^      Chara \[chara_deckicon_(\d+)\]", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value)));

            run.Run("drag Canvas/PlayerHand/" + Card(screen) + " Board/Models/Mass_X3_Y0");
            // The private posMove field, read by reflection, holds the move string the host sent.
            // It has the form index_x_y, the same form as the remote's "5_3_6", so dropping on
            // (3,0) ends in "_3_0".
            var sent = (string)typeof(NetworkPlayer).GetField("posMove", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(NetworkPlayer.Instance);
            Assert.EndsWith("_3_0", sent);
            NetworkStandIn.Call(remote, "CmdPosMove", "5_3_6");  // their move: the unit of index 5 to (3,6)
            NetworkStandIn.Call(remote, "CmdReady", false);
            run.Run("wait 3");
            // The piece that moved to (3,6) shows the sprite of deck[5].
            Assert.Matches("Enemy_\\w+_X3_Y6 \\[chara_piece_" + deck[5] + "\\]", run.Player.Show());

            NetworkStandIn.Call(remote, "CmdReady", true);
            NetworkStandIn.Call(remote, "CmdResign");
            run.Run("wait 2");
            screen = run.Player.Show();
            Assert.Contains(Result(0), screen);
            Assert.Contains("Notification", screen);
            var battle = run.User.Battles.Single();
            // The resign is stored as result 0 (win) with sente 1 because the host moved first,
            // and the joined user's id and name are recorded.
            Assert.Equal((0, 1, them.Id, "Jiro"), (battle.result, battle.sente, battle.enemy_id, battle.enemy_name));
            // The kifu ends with the host's move and then the remote's, joined by '&'.
            Assert.EndsWith(sent + "&5_3_6", battle.kifu);
            run.Run("tap Canvas/Result/Next");
            Assert.Contains("Result [result_win]", run.Player.Show());
            // After this single win the user's bukun is 20.
            Assert.Equal(20, run.User.Data.bukun);
        }

        [Fact]
        public void TheOpponentDroppingMidMatchIsAWin()
        {
            using var run = Matching();
            Human(run, GameServerHost.State.Register("en", "", ""));
            // The remote leaving before either side finishes counts as a win, and that win is
            // stored on the server.
            NetworkStandIn.RemoteLeaves();
            run.Run("wait 2");
            Assert.Contains(Result(0), run.Player.Show());
            Assert.Equal(0, run.User.Battles.Single().result);
        }

        [Fact]
        public void LeavingTheMatchingStaysHomeAndResigningTheMatchLosesIt()
        {
            using var run = Matching();
            // Fifteen seconds is longer than the 11 seconds after which the AI opponent appears,
            // so any match left running would already show.
            run.Run("tap Canvas/Matching/MatchingDialog/Cancel", "wait 15");
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
            var screen = run.Player.Show();
            Assert.DoesNotContain("MatchingDialog", screen);
            // No NetworkPlayer object is left behind after cancelling.
            Assert.DoesNotContain("NetworkPlayer", screen);

            run.Run("tap Canvas/Home/Play", "wait 15");
            // Matching again and waiting 15 seconds starts the AI battle, which shows its RestTime
            // clock.
            Assert.Contains("RestTime \"", run.Player.Show());
            // Resigning from the header menu is stored as a loss, result 1.
            run.Run("tap Canvas/Header/Menu", "tap Canvas/Menu/Resign");
            Assert.Contains(Result(1), run.Player.Show());
            Assert.Equal(1, run.User.Battles.Single().result);
        }
    }
}
