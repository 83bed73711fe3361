/*
 * Shows the rating prompt in Japanese or English and records the player's answer. Its three button
 * handlers write the counters and flags that SecondRateDialog reads when deciding whether to show
 * the prompt again, then persist them with PlayerPrefs.Save. The stage field selects which counter
 * and flag pair is touched.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RateDialog : MonoBehaviour
{
    //ラベル
    [SerializeField]
    private bool stage; //ステージ版かどうかのフラグ(AppRateとAppRateStage)
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text rateButtonText;
    [SerializeField]
    private Text laterButtonText;
    [SerializeField]
    private Text refuseButtonText;
    [SerializeField]
    private GameObject rateDialog;

    /// <summary>
    /// 評価を得たかどうか
    /// </summary>
    public static bool RateSelectFlg = false;

    /// <summary>
    /// Label texts for both languages start empty and must be assigned before Start runs, since
    /// Start copies them once and never refreshes.
    /// </summary>
    public static string titleStringJP = String.Empty;
    public static string titleStringUS = String.Empty;
    public static string messageStringJP = String.Empty;
    public static string messageStringUS = String.Empty;
    public static string rateButtonStringJP = String.Empty;
    public static string rateButtonStringUS = String.Empty;
    public static string laterButtonStringJP = String.Empty;
    public static string laterButtonStringUS = String.Empty;
    public static string refuseButtonStringJP = String.Empty;
    public static string refuseButtonStringUS = String.Empty;

    private void Start()
    {
        if (SaveData.Japanese)
        {
            titleText.text = titleStringJP;
            messageText.text = messageStringJP;
            rateButtonText.text = rateButtonStringJP;
            laterButtonText.text = laterButtonStringJP;
            refuseButtonText.text = refuseButtonStringJP;
        }
        else
        {
            titleText.text = titleStringUS;
            messageText.text = messageStringUS;
            rateButtonText.text = rateButtonStringUS;
            laterButtonText.text = laterButtonStringUS;
            refuseButtonText.text = refuseButtonStringUS;
        }
    }



    public void RatePositive()
    {
        // Setting the flag to 1 makes SecondRateDialog.RateCheck return early on later runs, so
        // the prompt is not shown again.
        SecondRateDialog.RateFlgOn(stage);

        // The flag is written to disk before OpenURL hands control to the store page.
        PlayerPrefs.Save();

        rateDialog.SetActive(false);

        RateSelectFlg = true;

        Application.OpenURL("market://details?id=com.obveza.sengokushogi");
    }




    /// <summary>
    /// Declining sets the same flag as rating, so the prompt does not return. RateSelectFlg stays
    /// unchanged and no page opens.
    /// </summary>
    public void RateNegative()
    {
        SecondRateDialog.RateFlgOn(stage);
        PlayerPrefs.Save();

        rateDialog.SetActive(false);
    }




    /// <summary>
    /// Choosing later resets the counter and clears the flag, so the prompt comes back once the
    /// counter climbs to the show count again. With a show count of 3, the third RateCheck after
    /// the reset shows it.
    /// </summary>
    public void RateNeutral()
    {
        if (stage)
        {
            SaveData.AppRateCountStage = 0;
            SecondRateDialog.SecondAppRateStageFlg = 0;
        }
        else
        {
            SaveData.AppRateCount = 0;
            SecondRateDialog.SecondAppRateFlg = 0;
        }

        PlayerPrefs.Save();

        rateDialog.SetActive(false);
    }
}
