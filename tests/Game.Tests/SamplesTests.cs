using System;
using GameServer;
using JALNEDOR;
using Player.Scenes;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sound, the feedback mail form, incentives, general settings, the user and referrer samples and the small components.</summary>
    public class SamplesTests
    {
        [Fact]
        public void RetryPlaysTheCancelSeAndVolumeAndMuteHoldOnTheNextStart()
        {
            using var run = GameRun.Start(server: false);
            run.StartServer();
            // The start runs without the server, so the CommunicationError dialog is up; Retry,
            // tapped after the server starts, plays the cancel sound effect.
            Assert.Contains("cancel (plays cancel)", run.Run("tap MainManager/CommunicationError/Retry", "show"));

            run.Run("call SoundManager.Volume.set_Se 0.5", "call SoundManager.Mute.set_Bgm true");
            // The restart must bring back the 0.5 sound effect volume and the muted BGM from the
            // saved settings.
            run.Restart();
            Assert.All(SoundManager.SeSources, s => Assert.Equal(0.5f, s.volume));
            Assert.Contains("(plays bgm_quest, muted", run.Run("scene Game", "show"));
        }

        [Fact]
        public void FeedbackFormOpensTheMailWithTheCategoryTheTextAndAGmailAddress()
        {
            using var run = GameRun.Start();
            // Picks dropdown item 1, fills in the address and the text, then sends.
            var said = run.Run("scene Samples", "tap Samples/FeedBack/Category", "tap \"Samples/FeedBack/Category/Dropdown List/Item 1: ご意見・ご要望\"",
                "type Samples/FeedBack/Gmail taro@example.com", "type Samples/FeedBack/Text \"ボタンを大きく\"", "tap Samples/FeedBack/Send");
            // The subject puts the chosen category in brackets after the game's name, and the body
            // is the text followed by a fixed prompt.
            Assert.Contains("open URL: mailto:feedback@app.example?subject=" + Uri.EscapeDataString("SengokuShogi 【ご意見・ご要望】") + "&body="
                + Uri.EscapeDataString("ボタンを大きく\n\nご意見をお聞かせください。"), said);
            // Only the part of the address before the @ is kept, with gmail.com put after it, and
            // the body also carries the user's public id.
            Assert.Contains(Uri.EscapeDataString("Gmail    : taro@gmail.com\nID       : " + run.User.PublicId + "\n"), said);
        }

        [Fact]
        public void FeedbackFormShowsItsErrorForTwoSecondsOnAWrongAddressOrAnEmptyText()
        {
            using var run = GameRun.Start();
            run.Run("scene Samples", "type Samples/FeedBack/Text \"ボタンを大きく\"");
            var send = run.Player.Find("Samples/FeedBack/Send").GetComponent<Button>();
            var error = run.Player.Find("Samples/FeedBack").transform.Find("Error").gameObject;
            // The two failing inputs are an address with nothing before the @, and a plain name
            // with an empty text.
            foreach (var (gmail, text) in new[] { ("@gmail.com", "ボタンを大きく"), ("taro", "") })
            {
                run.Run("type Samples/FeedBack/Gmail " + gmail, "type Samples/FeedBack/Text \"" + text + "\"");
                send.onClick.Invoke();
                // The error must be visible at 1.9 seconds and hidden by 2.1, so it shows for
                // about two seconds, and no URL is opened.
                Engine.Wait(1.9f);
                Assert.True(error.activeSelf);
                Engine.Wait(0.2f);
                Assert.False(error.activeSelf);
                Assert.DoesNotContain("open URL", run.Player.TakeOutput());
            }
        }

        [Fact]
        public void ContactTemplateSubclassMailsItsCategoryToTheAddressKeptUnderItsTypeName()
        {
            using var run = GameRun.Start();
            // The contact form reads its recipient from PlayerPrefs under this key, which is set
            // before the scene loads.
            PlayerPrefs.SetString("ContactForm.MailAddressKey", "help@example.com");
            var said = run.Run("scene Samples", "tap Samples/Contact/_dropdown", "tap \"Samples/Contact/_dropdown/Dropdown List/Item 1: 要望\"",
                "type Samples/Contact/_gmailInputField hanako", "call ContactManagerUGUIBase.OpenMailer");
            Assert.Contains("open URL: mailto:help@example.com?subject=" + Uri.EscapeDataString("SengokuShogi 【要望】") + "&body="
                + Uri.EscapeDataString("ご要望をどうぞ\n\n--- 消さないでください ---\n\nGmail    : hanako@gmail.com\n"), said);

            // a form with no dropdown in its inspector mails with no category
            SceneKit.Set(run.Player.Find("Samples/Contact").GetComponent<ContactManagerUGUIBase>(), "_dropdown", null);
            // Without the dropdown the subject is just the game's name, with no bracketed
            // category.
            Assert.Contains("open URL: mailto:help@example.com?subject=SengokuShogi&body=" + Uri.EscapeDataString("\n\n--- 消さないでください ---\n\nGmail    : hanako@gmail.com\n"),
                run.Run("call ContactManagerUGUIBase.OpenMailer"));
        }

        [Fact]
        public void IncentiveCountsTheFirstViewThenShowsTheRunningCampaignUntilItsLastAnswer()
        {
            using var run = GameRun.Start();
            run.Run("scene Samples");
            // Advances frames until the incentive list has loaded, giving up after 60 seconds.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { Engine.Frame(); return Incentive.DefaultIncentive.IncentiveDtoList != null; }, 60000));
            // The first view is counted in PlayerPrefs under a key built from the judge, the id
            // and the spot.
            Assert.Equal(1, PlayerPrefs.GetInt("JALNEDOR.Incentive.IncentiveDto.Judge.,id:1,spot:1.firstViewKey"));
            Assert.Contains("returned: True", run.Run("call IncentiveSample.Judge"));
            Assert.Contains("Title \"New game\"", run.Player.Show());
            // The campaign dialog's Open button opens the campaign's URL.
            Assert.Contains("open URL: https://example.com/newgame", run.Run("tap Samples/Incentive/Dialog/Open"));

            // Answering Yes ends the campaign, so Judge now returns false and the dialog is gone.
            Assert.Contains("returned: False", run.Run("tap Samples/Incentive/Dialog/Yes", "call IncentiveSample.Judge"));
            Assert.DoesNotContain("New game", run.Player.Show());
        }

        [Fact]
        public void IncentiveForAnotherLanguageIsNotPicked()
        {
            using var run = GameRun.Start();
            // The seed's first incentive is changed before the scene loads to list other languages
            // and to have firstView 0.
            GameServerHost.State.Seed["incentives"][0]["language"] = "english, french";
            GameServerHost.State.Seed["incentives"][0]["firstView"] = 0;
            Assert.Contains("returned: False", run.Run("scene Samples", "call IncentiveSample.Judge"));
        }

        [Fact]
        public void UserSampleLogsInAndThePhonesReferrerIsReportedOnce()
        {
            // Starting with referrer "2" stores ReferrerType 2 on the server user.
            using var run = GameRun.Start(referrer: "2");
            Assert.Equal(2, run.User.ReferrerType);

            // With the type reset to 0, loading Samples logs the UserSample in as the same user
            // without reporting the referrer again.
            run.User.ReferrerType = 0;
            run.Run("scene Samples");
            Assert.Equal(run.User.PublicId, run.Player.Find("Samples/User").GetComponent<UserSample>().userDto.publicId);
            Assert.Equal(0, run.User.ReferrerType);
        }

        [Fact]
        public void VersionTextAnimationEventAndTheCameraFittedToATabletScreen()
        {
            using var run = GameRun.Start();
            Assert.Contains("Version \"Ver 1.2.0\"", run.Run("scene Samples", "show"));
            Assert.DoesNotContain("Flash", run.Run("call AnimationEventCaller.Call", "show"));
            Engine.ScreenSize(1536, 2048);
            // On a 1536x2048 screen the camera keeps the full height and narrows to width 0.75,
            // centred: x is (1 - 0.75) / 2 = 0.125, shown as 0.12.
            Assert.Contains("Main Camera (viewport x:0.12, y:0.00, width:0.75, height:1.00)", run.Run("scene Samples", "show"));
        }

        [Fact]
        public void ALongerServerVersionAsksForTheUpdateAndAnUnreadableOneDoesNot()
        {
            using var run = GameRun.Start();
            GameServerHost.Version = "1.2.0.1";
            run.Restart();
            Assert.Contains("UpdateDialog", run.Player.Show());
            GameServerHost.Version = "1.2.x";
            run.Restart();
            Assert.DoesNotContain("UpdateDialog", run.Player.Show());
        }

        [Fact]
        public void DraggedNodesShowTheirBodyOnlyInsideTheViewportAndTheCoinTurns()
        {
            using var run = GameRun.Start();
            run.Run("scene UIObjeCheckSample");
            var screen = run.Run("drag UIObjeCheckSample/Node1 UIObjeCheckSample/Outside", "drag UIObjeCheckSample/Node2 UIObjeCheckSample/Inside", "show");
            // Node1, dropped outside the viewport, shows no Body; Node2, dropped inside, does.
            Assert.Contains("  Node1\n  Node2\n    Body\n", screen);
            var coin = run.Player.Find("UIObjeCheckSample/Coin").transform;
            var before = coin.localRotation;
            run.Run("wait 1");
            // In one second the coin turns 55 degrees about y, measured relative to its rotation
            // before the wait.
            Assert.Equal(55f, (Quaternion.Inverse(before) * coin.localRotation).eulerAngles.y, 0);
        }
    }
}
