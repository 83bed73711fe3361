/*
 * Decides when to show the rating prompt and runs a short feedback flow around it. Update waits
 * until GeneralController.Connect is true, and stage instances also wait for StageRateCheckOn.
 * RateCheck then runs once per instance: it bumps a persisted counter, compares it with a
 * threshold from GeneralController and with the stored answered flag, and opens either a first
 * question (dialog1) or the rating dialog directly. Answering no to the question leads to a text
 * feedback dialog (dialog2) and then a final dialog (dialog3).
 */
using UnityEngine;
using UnityEngine.UI;

public class SecondRateDialog : MonoBehaviour
{
    public const string SecondAppRateFlgSave = "SecondAppRateFlgSave";

    public const string SecondAppRateStageFlgSave = "SecondAppRateStageFlgSave";

    [SerializeField]
    private bool stage; //ステージ版かどうかのフラグ(AppRateとAppRateStage)

    private bool stageRateCheck;

    // ダイアログUI
    [SerializeField]
    private GameObject dialog1 = default(GameObject);
    [SerializeField]
    private GameObject dialog2 = default(GameObject);
    [SerializeField]
    private GameObject dialog3 = default(GameObject);

    [SerializeField]
    private GameObject rateDialog = default(GameObject);

    [SerializeField]
    private InputField inputField = default(InputField);



    private bool check = false;
    public static string secondRateMeesageString = string.Empty;
    public static string secondRateButtonYString = string.Empty;
    public static string secondRateButtonNoString = string.Empty;

    /// <summary>
    /// 第二評価ダイアログ表示フラグ
    /// </summary>
    public static int SecondAppRateFlg
    {
        // Returns 0 when the key is absent, and 1 means the player already answered. The setter
        // only updates PlayerPrefs in memory; callers such as RateDialog call PlayerPrefs.Save.
        get { return PlayerPrefs.GetInt(SecondAppRateFlgSave, 0); }
        set { PlayerPrefs.SetInt(SecondAppRateFlgSave, value); }
    }

    /// <summary>
    /// 第二評価ダイアログ表示フラグ
    /// </summary>
    public static int SecondAppRateStageFlg
    {
        // Uses a separate key, so stage and non-stage prompts are tracked independently.
        get { return PlayerPrefs.GetInt(SecondAppRateStageFlgSave, 0); }
        set { PlayerPrefs.SetInt(SecondAppRateStageFlgSave, value); }
    }


    private void Update()
    {
        if (!GeneralController.Connect) return;
        // Stage instances stay idle until StageRateCheckOn is called.
        if (stage && !stageRateCheck) return;

        RateCheck();
    }

    public void StageRateCheckOn()
    {
        stageRateCheck = true;
    }

    /// <summary>
    /// 評価ダイアログWebAPIをチェック取得します。
    /// </summary>
    private void RateCheck()
    {
        // The guard is set before any early return, so a disabled or below-threshold check is not
        // retried by this instance.
        if (check) return;
        check = true;

        int rateDialogShowCount =
         stage ? GeneralController.RateDialogShowCountStage : GeneralController.RateDialogShowCount;

        int appRateCount = stage ? SaveData.AppRateCountStage : SaveData.AppRateCount;

        // A show count of -1 disables the prompt and leaves the counter untouched.
        if (rateDialogShowCount == -1) return;

        // Example: with threshold 3 and stored count 1, the count becomes 2, which is below 3, so
        // nothing shows. The next instance stores 3 and continues.
        appRateCount++;
        if (stage)
        {
            SaveData.AppRateCountStage = appRateCount;
        }
        else
        {
            SaveData.AppRateCount = appRateCount;
        }

        if (appRateCount < rateDialogShowCount) return;

        int appRateFlg = stage ? SecondAppRateStageFlg : SecondAppRateFlg;

        // RateFlgOn sets this to 1 after the player rates, declines, or answers no to dialog1.
        if (appRateFlg == 1) return;

        // When true, dialog1 asks a question first; otherwise the rating dialog opens at once.
        bool oneCushion = stage ? GeneralController.RateDialogOneCushionStage : GeneralController.RateDialogOneCushion;

        //ダイアログが出る 
        if (oneCushion)
        {
            dialog1.gameObject.SetActive(true);
        }
        else
        {
            //直接評価ダイアログを出す
            DialogPositive1();
        }
    }



    public static void RateFlgOn(bool stage)
    {
        if (stage)
        {
            SecondAppRateStageFlg = 1;
        }
        else
        {
            SecondAppRateFlg = 1;
        }
    }


    //第二評価出ないとき直接表示するため、public化
    public void DialogPositive1()
    {
        dialog1.gameObject.SetActive(false);

        rateDialog.gameObject.SetActive(true);
    }

    public void Dialognegative1()
    {
        // Answering no to the first question also marks the prompt as answered, so it does not
        // return on later runs.
        RateFlgOn(stage);
        dialog1.gameObject.SetActive(false);

        dialog2.gameObject.SetActive(true);
    }

    public void DialogPositive2()
    {
        // Empty or null input keeps dialog2 open and sends nothing.
        if (string.IsNullOrEmpty(inputField.text)) return;

        dialog2.gameObject.SetActive(false);

        // The feedback is sent after the dialogs switch, with the user's generated id, the entered
        // text and the app version. The result of the call is not checked here.
        dialog3.gameObject.SetActive(true);

        // FeedbackAPIを投げる
        JALNEDOR.FeedBack.FeedBackManager.Send(
            MainManager.User.GenerateId,
            0,
            inputField.text,
            Application.version,
            null,
            null
        );
    }

    public void Dialognegative2()
    {
        dialog2.gameObject.SetActive(false);
    }

    public void DialogPositive3()
    {
        dialog3.gameObject.SetActive(false);
    }



    //デバッグボタン
    public void DialogDebugButton()
    {
        // Opens dialog1 directly, bypassing the connection, counter and flag checks.
        dialog1.gameObject.SetActive(true);
    }
}
