/*
 * Drives two league dialogs. Open fetches the current season and, when seasonId is positive,
 * stores it in the static SeasonId, fills the period, help text, rank, bukun and borders, and
 * opens the dialog. Init takes an '&'-separated result string and first asks the server to clear
 * the pending change. Only in that callback does ShowResult open the result dialog and fill it
 * from the string. The public ShowPresent and ShowOK then reveal the reward or the OK button.
 * isReward, set in ShowResult, decides which of the two ShowPresent does.
 */
using System;
using JALNEDOR;
using JALNEDOR.Json;
using UnityEngine;
using UnityEngine.UI;

public class LeagueManager : MonoBehaviour
{
    #region リーグダイアログ処理

    /// <summary>リーグダイアログ</summary>
    [SerializeField]
    private DialogOpenClose dialog = null;

    /// <summary>リーグダイアログ variables</summary>
    [Serializable]
    public class SeasonJson : JsonBase
    {
        /// <summary>シーズンID</summary>
        public int seasonId = 0;

        /// <summary>昇格ボーダー</summary>
        public int upBorder = 0;

        /// <summary>降格ボーダー</summary>
        public int downBorder = 0;

        /// <summary>報酬1 ぶくん</summary>
        public int addBukun = 0;

        /// <summary>報酬2 コイン</summary>
        public int addCoin = 0;

        /// <summary>報酬3 ダイヤ</summary>
        public int addSoul = 0;

        /// <summary>残り時間</summary>
        public TimeSpan restTime;

        /// <summary>開始日</summary>
        public string startDateTime = null;

        /// <summary>終了日</summary>
        public string endDateTime = null;

        /// <summary>説明文</summary>
        public string description = null;

        /// <summary>説明文</summary>
        public string descriptionEn = null;
    }

    /// <summary>リーグダイアログのシーズン表示テキスト</summary>
    [SerializeField]
    private Text seasonText = null;

    /// <summary> リーグダイアログのヘルプ表示テキスト </summary>
    [SerializeField]
    private Text helpText = null;

    /// <summary>リーグダイアログのランク画像</summary>
    [SerializeField]
    private Image rankImage = null;

    /// <summary>リーグダイアログのぶくん表示テキスト</summary>
    [SerializeField]
    private Text bukunText = null;

    /// <summary>リーグダイアログの昇格ボーダー表示テキスト</summary>
    [SerializeField]
    private Text upBorderText = null;

    /// <summary>リーグダイアログの降格ボーダー表示テキスト</summary>
    [SerializeField]
    private Text downBorderText = null;

    /// <summary>リーグダイアログの開く処理</summary>
    public void Open()
    {
        new JsonController<SeasonJson>(
            Url.Season("GetSeason")
            , (j) =>
            {
                if (j != null)
                {
                    if (j.seasonId > 0)
                    {
                        // SeasonId is static, so every instance shares the last season fetched; it
                        // stays -1 until a positive seasonId arrives.
                        SeasonId = j.seasonId;
                        seasonText.text = j.startDateTime + "～" + j.endDateTime;

                        // SaveData.Japanese picks between the Japanese and English descriptions.
                        helpText.text = SaveData.Japanese ? j.description : j.descriptionEn;

                        rankImage.sprite = DataManager.GetRankSprite(DataManager.Data.rank);

                        //　ぶくん量を表示
                        bukunText.text = DataManager.Data.bukun.ToString();

                        // 数字が0より大きければ表示して、なければハイフンを表示
                        upBorderText.text = j.upBorder > 0 ? j.upBorder.ToString() : "-";

                        // 数字が0より大きければ表示して、なければハイフンを表示
                        downBorderText.text = j.downBorder > 0 ? j.downBorder.ToString() : "-";

                        // ダイアログを開く
                        dialog.Open();

                        // The pop animation is hidden when this dialog opens; ShowResult turns it
                        // back on when a result carries a reward.
                        popAnimation.SetActive(false);
                    }
                }
            }
        , null, "generate_id", MainManager.User.GenerateId);
    }

    /// <summary>リーグダイアログのシーズンID</summary>
    public static int SeasonId = -1;

    /// <summary>リーグ結果の略</summary> 
    private const char SplitData = '&';

    /// <summary>リーグ結果の増減の結果</summary> 
    public enum LeagueChange
    {
        /// <summary>
        /// The values 0, 1 and 2 correspond to the digit in the second field of the result string,
        /// which ShowResult casts straight from int.Parse.
        /// </summary>
        Up,
        Down,
        Stay
    }

    /// <summary>プレゼント時の略</summary> 
    private const char SplitPresent = '_';

    #endregion

    #region リーグの結果処理

    /// <summary>リーグ結果ダイアログ</summary>
    [SerializeField]
    private DialogOpenClose resultDialog = null;

    /// <summary>ポップアップのアニメーション</summary>
    [SerializeField]
    private GameObject popAnimation = null;

    /// <summary>リーグ結果ダイアログのアニメーション</summary>
    [SerializeField]
    private Animator resultAnimator = null;

    /// <summary>リーグ結果ダイアログのイメージ</summary>
    [SerializeField]
    private Image resultImage = null;

    /// <summary>リーグ結果イメージ</summary>
    [SerializeField]
    private Sprite resultSpriteUp = null;

    /// <summary> リーグ結果ダイアログのイメージ（下）</summary>
    [SerializeField]
    private Sprite resultSpriteDown = null;

    /// <summary>リーグ結果ダイアログのイメージ（そのまま）</summary>
    [SerializeField]
    private Sprite resultSpriteStay = null;

    /// <summary>リーグ結果ダイアログのシーズンテキスト</summary>
    [SerializeField]
    private Text resultSeasonText = null;

    /// <summary>リーグ結果ダイアログのランク表示画像</summary>
    [SerializeField]
    private Image resultRankImage = null;

    /// <summary>リーグ結果ダイアログのボーダーテキスト</summary>
    [SerializeField]
    private Text resultBorderText = null;

    /// <summary>リーグ結果ダイアログのボーダー値テキスト</summary>
    [SerializeField]
    private Text resultBorderNumText = null;

    /// <summary>リーグ結果ダイアログのぶくん量テキスト</summary>
    [SerializeField]
    private Text resultBukunText = null;

    /// <summary>リーグ結果ダイアログのプレゼント取得を表示</summary>
    [SerializeField]
    private GameObject rewardParent = null;

    /// <summary>リーグ結果ダイアログのプレゼント取得画像</summary>
    [SerializeField]
    private Image rewardImage = null;

    /// <summary>リーグ結果ダイアログのプレゼント取得の略画像</summary>
    [SerializeField]
    private Text rewardNum = null;

    /// <summary>リーグ結果ダイアログのOKボタン</summary>
    [SerializeField]
    private GameObject btOK = null;

    /// <summary>リーグの結果の初期化処理</summary>
    public void Init(string league_change)
    {
        // A null or empty string means there is no pending result, so no request is sent.
        if (string.IsNullOrEmpty(league_change)) { return; }

        // The callback ignores j and shows the result from the string captured here, so the dialog
        // appears only after the clear request answers.
        new JsonController<JsonBase>(Url.Season("ClearLeagueChange"), j => { ShowResult(league_change); }, null
            , "generate_id", MainManager.User.GenerateId);
    }

    /// <summary>リーグ結果の表示処理</summary>
    private void ShowResult(string league_change)
    {
        resultDialog.Open();

        // The reward is collapsed to zero scale and the OK button hidden, so the dialog at first
        // shows only the result itself.
        rewardParent.transform.localScale = Vector3.zero;

        btOK.SetActive(false);

        // Fields as read below are: s[0] season text, s[1] change digit, s[2] up border, s[3] down
        // border, s[4] bukun, and an optional s[5] reward. For example, "S3&0&100&20&1500&2_5_3"
        // gives Up, border 100, bukun 1500 and a reward of category 2, id 5, count 3. Fewer than
        // five fields throws on indexing, and a non-numeric s[1] throws in int.Parse.
        string[] s = league_change.Split(SplitData);

        resultSeasonText.text = s[0];

        // The displayed rank starts from the stored rank and is then adjusted. With stored rank 4,
        // Up shows the sprite for 3, Down shows 5 and Stay shows 4. ChangeRank later switches back
        // to the stored rank.
        int rank = DataManager.Data.rank;

        // A value outside 0 to 2 casts without error but matches no branch, leaving the animator,
        // image and rank untouched and showing the up border.
        LeagueChange league = (LeagueChange)int.Parse(s[1]);

        if (league == LeagueChange.Up)
        {
            resultAnimator.SetTrigger("UP Trigger");
            resultImage.sprite = resultSpriteUp;
            rank -= 1;
        }
        else if (league == LeagueChange.Down)
        {
            resultAnimator.SetTrigger("Down Trigger");
            resultImage.sprite = resultSpriteDown;
            rank += 1;
        }
        else if (league == LeagueChange.Stay)
        {
            resultAnimator.SetTrigger("Stay Trigger");
            resultImage.sprite = resultSpriteStay;
        }

        // Down shows text t165 with the down border s[3]; Up and Stay share t164 with the up
        // border s[2].
        resultBorderText.text = league == LeagueChange.Down ? Localization.GetText("t165") : Localization.GetText("t164");

        resultBorderNumText.text = league == LeagueChange.Down ? s[3] : s[2];

        resultBukunText.text = s[4];

        resultRankImage.sprite = DataManager.GetRankSprite(rank);

        // 昇格時・降格時のプレゼント
        if (s.Length > 5 && !string.IsNullOrEmpty(s[5]))
        {
            string[] p = s[5].Split(SplitPresent);

            // p must hold at least three numeric parts, or the indexing or int.Parse below throws.
            if (p != null)
            {
                int itemCategory = int.Parse(p[0]);
                int itemId = int.Parse(p[1]);
                int itemNum = int.Parse(p[2]);

                // Unit rewards use the board sprite with no count, and items show "x" plus the
                // count. Any other category leaves the image and count as they were, yet still
                // sets isReward.
                if ((Category)itemCategory == Category.Unit)
                {
                    UnitManager.GetBoardSprite(itemId, rewardImage);
                    rewardNum.text = string.Empty;
                }
                else if ((Category)itemCategory == Category.Item)
                {
                    rewardImage.sprite = DataManager.GetItemSprite(itemId);
                    rewardNum.text = "x" + itemNum;
                }

                // Nothing in this class sets isReward back to false, so after one reward it stays
                // true on this instance.
                isReward = true;
                popAnimation.SetActive(true);
            }
        }
    }

    /// <summary>リーグの結果のランク画像処理</summary>
    public void ChangeRank()
    {
        // This replaces the adjusted rank shown by ShowResult with the stored rank.
        resultRankImage.sprite = DataManager.GetRankSprite(DataManager.Data.rank);
    }

    /// <summary>リーグ結果のプレゼントフラグ</summary>
    private bool isReward = false;

    /// <summary>リーグ結果のプレゼント拡縮処理</summary>
    public void ShowPresent()
    {
        // With a reward, only rewardParent is activated and the OK button stays hidden; without
        // one, the OK button appears at once.
        if (isReward)
        {
            rewardParent.SetActive(true);
        }

        // プレゼントが無いなら
        else
        {
            this.ShowOK();
        }
    }

    /// <summary>OKボタンの表示処理</summary>
    public void ShowOK()
    {
        btOK.SetActive(true);
    }

    #endregion
}
