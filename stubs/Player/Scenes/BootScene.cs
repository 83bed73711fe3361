// Stands in for the boot scene (build index 0): MainManager and what lives under it, kept over every scene load.
using JALNEDOR;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class BootScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Main", BuildIndex = 0, Build = Build };

        static void Build()
        {
            var root = Obj("MainManager");
            var main = root.AddComponent<MainManager>();

            var error = Obj("CommunicationError", root, false);
            Button("Retry", error, main.Retry);
            Set(main, "communicationError", error);

            main.loading = Obj<SceneChangeEffect.Loading>("Loading", root, false);
            main.loading.canvasGroup = main.loading.gameObject.AddComponent<CanvasGroup>();
            main.loading.canvasGroup.alpha = 0f;
            Set(main, "loadingTransparent", Obj("LoadingTransparent", root, false));

            var maintenance = Obj<MaintenanceManager>("MaintenanceManager", root, false);
            Set(main, "maintenanceManager", maintenance);
            var update = Obj<DialogOpenClose>("UpdateDialog", maintenance.gameObject, false);
            Set(maintenance, "updateDialog", update);
            Set(maintenance, "updateTitleText", Obj<Text>("Title", update.gameObject));
            Set(maintenance, "updateText", Obj<Text>("Text", update.gameObject));
            Button("Update", update.gameObject, maintenance.TouchUpdate);
            var dialog = Obj<DialogOpenClose>("MaintenanceDialog", maintenance.gameObject, false);
            Set(maintenance, "maintenanceDialog", dialog);
            Set(maintenance, "maintenanceTitleText", Obj<Text>("Title", dialog.gameObject));
            Set(maintenance, "maintenanceText", Obj<Text>("Text", dialog.gameObject));
            Set(maintenance, "maintenanceTimeText", Obj<Text>("Time", dialog.gameObject));
            Set(maintenance, "annotationText", Obj<Text>("Annotation", dialog.gameObject));
            Button("Close", dialog.gameObject, maintenance.TouchClose);

            Obj<SceneChangeEffect>("SceneChangeEffect", root);
            var sound = Obj<SoundManager>("SoundManager", root);
            var bgm = Obj<AudioSource>("Bgm", sound.gameObject);
            bgm.loop = true;
            bgm.playOnAwake = false;
            Set(sound, "_bgmSource", bgm);
            Obj<AppsFlyerCustom>("AppsFlyerCustom", root);
        }
    }
}
