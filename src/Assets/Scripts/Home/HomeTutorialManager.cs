/*
 * Runs the first-run dialog, which shows terms and privacy text and waits for a name and
 * agreement. It then saves the name, sets tutorial progress to 4 and calls the callback it was
 * opened with.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HomeTutorialManager : MonoBehaviour
{
    /// <summary>初期チュートリアルフラグ</summary>
    public static bool IsTutorial = false;

    #region 初回メッセージ・セッティング関係

    /// <summary>利用規約</summary>
    [SerializeField]
    private Text termsText;

    /// <summary>プライバシーポリシー</summary>
    [SerializeField]
    private Text privacyText;

    /// <summary>初期ダイアログ</summary>
    [SerializeField]
    private DialogOpenClose startDialog;

    /// <summary>終了ダイアログ</summary>
    [SerializeField]
    private DialogOpenClose endDialog;

    /// <summary>セッティングマネージャー</summary>
    [SerializeField]
    private SettingManager settingManager;

    /// <summary>名前入力</summary>
    [SerializeField]
    private InputField inputField;

    /// <summary>利用規約合意</summary>
    [SerializeField]
    private Toggle toggle;

    /// <summary>カバー画像</summary>
    [SerializeField]
    private Image cover;

    /// <summary>処理終了時の処理</summary>
    private Action finish;

    /// <summary>初期ダイアログの表示処理</summary>
    public void Open(Action finish)
    {
        // GetTerms receives a lambda that re-runs Open with the same finish. The texts are filled
        // and finish is stored only when GetTerms returns true.
        if (SettingManager.GetTerms(() => { Open(finish); }))
        {
            termsText.text = SettingManager.TermsDtoStatic.terms_of_service;
            privacyText.text = SettingManager.TermsDtoStatic.privacy_policy;

            startDialog.Open();

            this.finish = finish;
        }
    }

    /// <summary> 終了処理</summary>
    public void Finish()
    {
        // Each step waits for the previous one: the name is saved, then progress is set to 4, then
        // the dialog closes, BGM returns to 1 and finish runs.
        settingManager.SetName(inputField, () =>
        {
            MainManager.Instance.TutorialProgressUpdate(4, () =>
            {
                endDialog.Close();
                IsTutorial = false;
                SoundManager.Volume.Bgm = 1;
                if (finish != null)
                { finish(); }
            });
        });
    }

    /// <summary>条件にあってたら写真を上に表示する。</summary>
    private void Update()
    {
        // The cover stays active until the toggle is on and the name field has text.
        cover.gameObject.SetActive((!toggle.isOn || string.IsNullOrEmpty(inputField.text)));
    }

    /// <summary>チュートリアル処理</summary>
    public static bool TutorialActive = true;

    #endregion
}
