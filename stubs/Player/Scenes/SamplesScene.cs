// Stands in for the "Samples" scene (build index 13): the incentive, general, referrer and user samples, the feedback mail form,
// a contact form (ContactManagerUGUIBase), the version text, a camera fitted by AdjustAspect and an animation event relay.
using System.Collections.Generic;
using JALNEDOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class SamplesScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Samples", BuildIndex = 13, Build = Build };

        static void Build()
        {
            var root = Obj("Samples");
            var camera = Obj<Camera>("Main Camera", root);
            camera.gameObject.AddComponent<AdjustAspect>().target = camera;
            var version = Obj<Text>("Version", root);
            Set(version.gameObject.AddComponent<VersionText>(), "text", version);

            var incentive = Obj<IncentiveSample>("Incentive", root);
            Set(incentive, "_spot", 1);
            var dialog = Obj<IncentiveDialog>("Dialog", incentive.gameObject, false);
            dialog.title = Obj<Text>("Title", dialog.gameObject);
            dialog.message = Obj<Text>("Message", dialog.gameObject);
            Button("Open", dialog.gameObject, incentive.OpenUrl);
            Button("Yes", dialog.gameObject, incentive.Yes);
            Set(incentive, "_incentiveEventList", new List<IncentiveEventBase> { dialog });

            var general = Obj<GeneralSample>("General", root);
            general.gameObject.AddComponent<GeneralController>();
            Obj<UserSample>("User", root);
            Obj<ReferrerSample>("Referrer", root);

            var feedback = Obj<FeedBackManager>("FeedBack", root);
            Set(feedback, "mailObject", feedback.gameObject);
            var dropdown = Obj<Dropdown>("Category", feedback.gameObject);
            dropdown.captionText = Obj<Text>("Label", dropdown.gameObject);
            dropdown.onValueChanged.AddListener(_ => feedback.DropDownChange());
            Set(feedback, "dropdown", dropdown);
            var gmail = Obj<InputField>("Gmail", feedback.gameObject);
            Set(feedback, "gmailInputField", gmail);
            Set(feedback, "defaultLabel", Obj<Text>("Placeholder", gmail.gameObject));
            Set(feedback, "errorLabel", Obj<Text>("Error", feedback.gameObject));
            Set(feedback, "textInputField", Obj<InputField>("Text", feedback.gameObject));
            Button("Send", feedback.gameObject, feedback.OpenMailer);

            var contact = Obj<ContactForm>("Contact", root);
            var category = Obj<Dropdown>("_dropdown", contact.gameObject);
            category.captionText = Obj<Text>("Label", category.gameObject);
            Set(contact, "_dropdown", category);

            var effect = Obj<AnimationEventCaller>("Effect", root);
            var flash = Obj<Image>("Flash", effect.gameObject);
            var ended = new UnityEvent();
            ended.AddListener(() => flash.gameObject.SetActive(false));
            Set(effect, "aniEvent", ended);
        }
    }

    /// <summary>The scene's campaign dialog, an IIncentiveEvent listener of the IncentiveSample
    /// (IncentiveEventBase is a base for a game's own dialogs: src holds none).</summary>
    public sealed class IncentiveDialog : IncentiveEventBase
    {
        public Text title, message;

        public override void OnJudge(bool judge, IncentiveController incentiveController)
        {
            base.OnJudge(judge, incentiveController);
            gameObject.SetActive(judge);
            if (!judge) return;
            title.text = incentiveController.IncentiveDto.title;
            message.text = incentiveController.IncentiveDto.message;
        }
    }

    /// <summary>The scene's contact form: a game's own subclass of the ContactManagerUGUIBase template (src holds none).</summary>
    public sealed class ContactForm : ContactManagerUGUIBase
    {
        protected override string TitleText => "お問い合わせ";
        protected override string DescriptionText => "内容を選んでください";
        protected override string ErrorText => "Gmailを入力してください";
        protected override string ExampleMailAddress => "etc@gmail.com";
        protected override string GenerateId => MainManager.User.GenerateId;
        protected override string PublicId => SaveData.PublicId;
        protected override string Caution => "--- 消さないでください ---";
        protected override KeyValuePair<string, string>[] Category => new[] { new KeyValuePair<string, string>("不具合", "手順を書いてください"), new KeyValuePair<string, string>("要望", "ご要望をどうぞ") };
    }
}
