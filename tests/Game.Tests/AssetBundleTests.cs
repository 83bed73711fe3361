/*
 * Tests of the game's asset-bundle loading, each on its own GameRun that is disposed when the test
 * ends. They act through scene commands or direct calls to UnitManager, AssetBundleLoaderManager
 * and AssetBundleManager, let the engine run until nothing is pending, and then check the player's
 * screen dump or component state. One test removes a bundle from the server's seeded list to make
 * a download fail and then puts it back. Another relies on the static Bgm controller and on mute
 * and volume settings that outlast a restart.
 */
using GameServer;
using JALNEDOR.AssetBundle;
using Player.Scenes;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AssetBundleTests
    {
        const string Image1 = "http://203.0.113.10/Test/Android/image1";
        const string Sound = "http://203.0.113.10/Test/Android/sound";

        /// <summary>
        /// Keeps the outcome of the last load it hears of: an empty string after a success, the
        /// error text after a failure, and null until either arrives, so comparing with "" proves
        /// that a success came.
        /// </summary>
        sealed class Listener : IAssetBundleLoadEvent
        {
            public string Error;
            public void OnStart(AssetBundleLoader loader) { }
            public void OnStop(AssetBundleLoader loader) { }
            public void OnLoading(AssetBundleLoader loader, float current, float delta, float time) { }
            public void OnSuccess(AssetBundleLoader loader) => Error = "";
            public void OnFailure(AssetBundleLoader loader, string error) => Error = error;
        }

        /// <summary>
        /// Runs the engine until idle so that downloads queued by earlier calls finish, then
        /// returns the dump in which their results show.
        /// </summary>
        static string Settled(GameRun run)
        {
            Engine.RunUntilIdle();
            return run.Player.Show();
        }

        /// <summary>
        /// The object's name is what labels it in the screen dump, as in Board [chara_piece_3].
        /// </summary>
        static T New<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

        [Fact]
        public void UnitPicturesComeFromTheirOwnBundleDownloadedOnceAndAMissingOneShowsEmpty()
        {
            using var run = GameRun.Start();
            run.Run("scene AssetBundleSample");
            var board = New<Image>("Board");
            var piece = New<SpriteRenderer>("Piece");
            UnitManager.GetBoardSprite(3, board);
            UnitManager.GetBoardSprite(3, piece); // joins the download already running
            UnitManager.GetDeckIconSprite(3, New<Image>("DeckIcon"));
            // Unit 999 has no cut-in picture, so its image ends with no sprite, which the dump
            // shows as [empty].
            UnitManager.GetCutInSprite(999, New<Image>("Missing"));
            var screen = Settled(run);
            Assert.Contains("Board [chara_piece_3]", screen);
            Assert.Contains("Piece [chara_piece_3]", screen);
            Assert.Contains("DeckIcon [chara_deckicon_3]", screen);
            Assert.Contains("Missing [empty]", screen);
            // Both requests got the very same sprite object, not two loads of it.
            Assert.Same(board.sprite, piece.sprite);

            var later = New<Image>("Later");
            UnitManager.GetBoardSprite(3, later); // from the cache, with no frame run
            // This passes without Settled, so a bundle already in the cache is applied before the
            // call returns.
            Assert.Same(board.sprite, later.sprite);
        }

        [Fact]
        public void TheImageSamplesShowTheBundlesSpritesAsIcons()
        {
            using var run = GameRun.Start();
            var screen = run.Run("scene AssetBundleSample", "show");
            Assert.Contains("Success \"Success : 1\"", screen);
            // The four-space indent puts the icon under its parent in the dump; the name in
            // brackets is its sprite.
            Assert.Contains("    Monster3 [Monster3]", screen);

            screen = run.Run("scene AssetBundleManagerSample", "show");
            foreach (var text in new[] { "Success : 1", "Failure : 0", "Current : 1", "All : 1", "Progress : 1" })
                Assert.Contains(text, screen);
            foreach (var icon in new[] { "Wall", "hamster_3_16", "hamster_5_23", "hamster_1_7", "hamster_1_8", "Monster1", "Monster2", "Monster3" })
                Assert.Contains("    " + icon + " [" + icon + "]", screen);
        }

        [Fact]
        public void TheAudioSamplePlaysClipsFromTheSoundBundleWithMuteAndVolumeKeptOverARestart()
        {
            using var run = GameRun.Start();
            Assert.Contains("Success : 1", run.Run("scene AssetBundleAudioSample", "show"));
            // Mute and SE volume are set through static properties of the controller base.
            run.Run("tap Bgm", "call AssetBundleAudioControllerBase.set_MuteBgm true", "call AssetBundleAudioControllerBase.set_VolumeSe 0.5");
            var bgm = run.Player.Find("Bgm").GetComponent<AudioSource>();
            Assert.True(bgm.isPlaying && bgm.loop && bgm.mute);
            Assert.Equal("bgm_quest", bgm.clip.name);

            // After the restart the BGM is still muted and the SE plays at 0.5, so both settings
            // are kept across the restart.
            run.Restart();
            run.Run("scene AssetBundleAudioSample", "tap Bgm", "tap Se");
            Assert.True(run.Player.Find("Bgm").GetComponent<AudioSource>().mute);
            var se = run.Player.Find("Se").GetComponent<AudioSource>();
            Assert.True(se.isPlaying && !se.loop && !se.mute);
            Assert.Equal(("attack", 0.5f), (se.clip.name, se.volume));
        }

        [Fact]
        public void ASpriteControllerLoadsItsSpriteIntoItsRendererWhenEnabled()
        {
            using var run = GameRun.Start();
            // The leading newline makes Piece match only at the start of a dump line.
            Assert.Contains("\nPiece [Monster4]", run.Run("scene AssetBundleSample", "show"));
            Assert.True(run.Player.Find("Piece").GetComponent<PieceSprite>().IsComplete);
        }

        [Fact]
        public void AMissingBundleReportsItsErrorToEachListenerAndIsTriedAgainNextTime()
        {
            using var run = GameRun.Start();
            // Removing image1 from the seeded bundle list makes the server answer 404; the old
            // value is kept so it can be put back.
            var bundles = GameServerHost.State.Seed["bundles"].AsObject();
            var image1 = bundles["image1"];
            bundles.Remove("image1");
            var listener = new Listener();
            // This load is queued before the scene starts its own batch, so both this listener and
            // the scene's manager meet the same failed download.
            AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(listener, Image1, 1);
            var screen = run.Run("scene AssetBundleManagerSample", "show");
            Assert.Equal("404 Not Found", listener.Error);
            Assert.Contains("Failure : 1", screen);
            Assert.Contains("Success : 0", screen);
            Assert.DoesNotContain("[Wall]", screen);

            // With the bundle back, the scene loads it at once, so the failure was not kept in the
            // cache.
            bundles["image1"] = image1;
            screen = run.Run("scene AssetBundleManagerSample", "show");
            Assert.Contains("Success : 1", screen);
            Assert.Contains("Wall [Wall]", screen);
        }

        [Fact]
        public void AStoppedBatchLoadsNothingMoreAndLoadsAgainOnItsNextStart()
        {
            using var run = GameRun.Start();
            var batch = new AssetBundleManager(null, new AssetBundleLoadParameter(Image1, 1));
            batch.Start();
            batch.Stop(); // while the bundle is downloading
            Engine.RunUntilIdle();
            // Stopping mid-download counts that bundle as one failure and no success.
            Assert.Equal((0, 1), (batch.SuccessCount, batch.FailureCount));

            batch.Start();
            Engine.RunUntilIdle();
            // The second Start loads again from zeroed counts: one success, and the earlier
            // failure is gone.
            Assert.Equal((1, 0), (batch.SuccessCount, batch.FailureCount));
        }

        [Fact]
        public void ANewerVersionIsDownloadedForItsRequesterAndBundlesLeftOutOfADesignationAreUnloaded()
        {
            using var run = GameRun.Start();
            run.Run("scene AssetBundleManagerSample"); // image1 version 1 in the cache
            var listener = new Listener();
            AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(listener, Image1, 2);
            Engine.RunUntilIdle();
            Assert.Equal("", listener.Error);
            Assert.Equal(2, AssetBundleLoaderManager.GetAssetBundleLoaderFromCache(Image1).Version);

            // Held from before the designation so that it can be checked afterwards.
            var image1 = AssetBundleLoaderManager.LoadAssetBundleFromCache(Image1);
            AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownloadAndRemoveFromDesignation(new AssetBundleLoadParameter(Sound, 1));
            Engine.RunUntilIdle();
            // A designation naming only the sound bundle unloads image1, so the held bundle no
            // longer yields its sprite.
            Assert.Null(image1.LoadAsset<Sprite>("Wall"));
        }

        [Fact]
        public void AnIdleBgmControllerGoingAwayLeavesThePlayingBgmAlone()
        {
            using var run = GameRun.Start();
            run.Run("scene AssetBundleAudioSample");
            var other = new GameObject("Bgm2");
            other.SetActive(false);
            var controller = other.AddComponent<AssetBundleAudioControllerSample>();
            // The object stays inactive while Reset runs and the private fields are set, so the
            // controller is enabled only once they are in place.
            controller.Reset();
            SceneKit.Set(controller, "_assetBundleName", "/sound");
            SceneKit.Set(controller, "_fileName", "bgm_quest");
            SceneKit.Set(controller, "_bgm", true);
            other.SetActive(true); // plays at once: the bundle is in the cache
            run.Run("tap Bgm"); // the scene's BGM takes over
            // Disabling the idle controller must neither stop the scene's BGM nor clear the static
            // Bgm that points to it.
            other.SetActive(false);
            var bgm = run.Player.Find("Bgm").GetComponent<AssetBundleAudioControllerBase>();
            Assert.True(bgm.AudioSource.isPlaying);
            Assert.Same(bgm, AssetBundleAudioControllerBase.Bgm);
        }
    }
}
