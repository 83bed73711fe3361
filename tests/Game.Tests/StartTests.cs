using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartRegistersAndTheNextLogsInAsTheSameUser()
        {
            using var run = GameRun.Start();
            Assert.Contains("Title", run.Player.Show());
            var user = Assert.Single(GameServerHost.State.Users);
            Assert.Equal(user.GenerateId, MainManager.User.GenerateId);
            Assert.Equal(user.PublicId, SaveData.PublicId);
            // The id file under run.Data holds exactly the GenerateId.
            Assert.Equal(user.GenerateId, System.IO.File.ReadAllText(System.IO.Path.Combine(run.Data, "GenerateId.txt")));

            run.Restart();
            Assert.Contains("Title", run.Player.Show());
            // The restart logs in as the existing user, and no second user is registered.
            Assert.Same(user, Assert.Single(GameServerHost.State.Users));
            Assert.Equal(user.GenerateId, MainManager.User.GenerateId);
        }

        [Fact]
        public void WithNoServerTheErrorDialogShowsAndRetryCompletesTheStart()
        {
            using var run = GameRun.Start(server: false);
            Assert.Contains("CommunicationError", run.Player.Show());
            // No GenerateId exists before the server answers; a null is treated as empty.
            Assert.Empty(MainManager.User.GenerateId ?? "");

            run.StartServer();
            run.Run("tap MainManager/CommunicationError/Retry");
            Assert.DoesNotContain("CommunicationError", run.Player.Show());
            Assert.Equal(Assert.Single(GameServerHost.State.Users).GenerateId, MainManager.User.GenerateId);
        }

        [Fact]
        public void MaintenanceShowsItsTimesAndANewerVersionAsksForTheUpdate()
        {
            using var run = GameRun.Start();
            GameServerHost.Maintenance = true;
            run.Restart();
            var screen = run.Player.Show();
            Assert.Contains("MaintenanceDialog", screen);
            // The maintenance dialog shows its time range joined by ～.
            Assert.Contains("～", screen);

            GameServerHost.Maintenance = false;
            GameServerHost.Version = "9.9.9";
            run.Restart();
            Assert.Contains("UpdateDialog", run.Player.Show());
            // Update opens the store page for the game.
            Assert.Contains("market://details?id=com.obveza.sengokushogi", run.Run("tap MainManager/MaintenanceManager/UpdateDialog/Update"));
        }
    }
}
