/*
 * Starts the home screen by loading the user's units, then uses tutorial progress to choose
 * between the tutorial game, the first-run dialog, or loading home data directly. The HomeJson
 * result is handed to the leader image, news, presents, missions, timed reward, event pop-up,
 * login bonus and league managers. Parts of it are kept in static DataManager and LeagueManager
 * fields. The play button starts online matching.
 */
using JALNEDOR;
using JALNEDOR.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LoginBonusManager;

public class HomeManager : MonoBehaviour
{
    #region Homeの初期化処理

    /// <summary>Home Jsonのクラス</summary>
    public class HomeJson : JsonBase
    {
        /// <summary>本日のログインボーナス</summary>
        public LoginBonusDto todayBonus;

        /// <summary>次回ログイン時のボーナス</summary>
        public LoginBonusDto nextBonus;

        /// <summary>ログインした回数</summary>
        public int loginCount;

        /// <summary>お知らせ</summary>
        public List<NewsDto> news;

        /// <summary>イベントフラグ（お知らせなどはドメイン使用）</summary>
        public bool isEvent;

        /// <summary>ユーザーデッキ情報</summary>
        public UserDeckDto userDeckDto;

        /// <summary>毎日のやることリスト</summary>
        public List<MissionDto> mission;

        /// <summary>デイリーのやることリスト</summary>
        public List<MissionDto> dailyMission;

        /// <summary>プレゼントリスト</summary>
        public List<PresentDto> presentList = new List<PresentDto>();

        /// <summary>未受け取りプレゼント</summary>
        public List<PresentDto> historyList = new List<PresentDto>();

        /// <summary>戦歴リスト</summary>
        public List<string> battleHistoryList = new List<string>();

        public float timeRewardRestTime;

        public int seasonId;
    }

    /// <summary>ホーム画面の初期化処理</summary>
    private void Start()
    {
        //アプリ立ち上げ時にユニット一式取ってくる
        MainManager.Instance.GetUserUnitItem(() =>
        {
            // チュートリアルのフラグが立っていたら
            if (HomeTutorialManager.TutorialActive)
            {
                // チュートリアルのゲーム開始前なら
                if (DataManager.Data.tutorial_progress <= 1)
                {
                    // チュートリアルのフラグを立て
                    HomeTutorialManager.IsTutorial = true;

                    BoardManager.Tutorial = true;

                    // Progress 0 or 1 goes straight to the Game scene once SceneLoader has
                    // finished, and LoadHome never runs.
                    base.StartCoroutine(WaitSceneChenge("Game"));
                    // ここに入るとHomeにいかないのでここで処理を終了

                    return;
                }
                // 進捗度が2（デッキ画面）だったら
                else if (DataManager.Data.tutorial_progress == 2)
                {
                    HomeTutorialManager.IsTutorial = true;

                    // Progress 2 is first advanced to 3 through MainManager. Only then does the
                    // tutorial dialog open, and LoadHome runs when it finishes.
                    MainManager.Instance.TutorialProgressUpdate(3, () =>
                    {
                        homeTutorialManager.Open(LoadHome);
                    });
                }
                // 進捗度が3
                else if (DataManager.Data.tutorial_progress == 3)
                {
                    HomeTutorialManager.IsTutorial = true;

                    // Progress 3 skips the update but still shows the tutorial dialog before home
                    // loads.
                    homeTutorialManager.Open(LoadHome);
                }
                else
                {
                    // Progress 4 or higher clears IsTutorial and loads home directly.
                    HomeTutorialManager.IsTutorial = false;

                    LoadHome();
                }
            }
            else
            {
                HomeTutorialManager.IsTutorial = false;

                LoadHome();
            }
        });
    }

    /// <summary>シーンロード待ちの後にシーン遷移する</summary>
    public IEnumerator WaitSceneChenge(string scene)
    {
        // Checks once per frame while SceneLoader.IsActive, then fades to the scene.
        while (SceneLoader.IsActive)
        {
            // ロードが終わるまで待ちます
            yield return null;
        }
        // ロードが終わったらシーン遷移
        SceneChange.FadeInOut(scene);
    }

    /// <summary>Homeデータをロードする</summary>
    private void LoadHome()
    {
        // 初期化
        timeRewardManager.InitEndTime();

        // After resetting the timed reward, this requests GetHome with Success as the result
        // handler, passing the user's GenerateId with "generate_id".
        new JsonController<HomeJson>(Url.Home("GetHome"), Success
            , null, "generate_id", MainManager.User.GenerateId);
    }

    /// <summary>Homeデータをロード成功したとき</summary>
    private void Success(HomeJson j)
    {
        // A null result leaves the screen unchanged.
        if (j == null) { return; }

        this.homeJson = j;

        // Must come before SetCharacterImage, which reads the leader from DataManager.UserDeckDto.
        DataManager.UserDeckDto = homeJson.userDeckDto;

        this.SetCharacterImage();

        this.newsManager.Init(homeJson.news);

        this.presentManager.Init(homeJson.presentList,homeJson.historyList);

        // Missions receive whether the login count is above zero; for example, loginCount 0 gives
        // false.
        bool hasLogin = homeJson.loginCount > 0;

        this.missionManager.Init(homeJson.mission, homeJson.dailyMission, hasLogin);

        timeRewardManager.Init(homeJson.timeRewardRestTime);

        // Uses Unity's object check, so a scene without an event pop-up skips this step.
        if(eventPopUp)
        {
            eventPopUp.SetActive(j.isEvent);
        }

        // ログインボーナス表示の処理
        loginBonusManager.Init(homeJson.todayBonus, homeJson.nextBonus, homeJson.loginCount);

        // リーグダイアログ/ 
        leagueManager.Init(DataManager.Data.league_change);

        // Static fields keep the season id and battle history beyond this component.
        LeagueManager.SeasonId = j.seasonId;

        DataManager.BattleHistoryList = j.battleHistoryList;
    }

    #endregion

    #region キャラクター表示

    /// <summary>画面真ん中のデッキリーダーのキャラクター画像</summary>
    [SerializeField]
    private Image characterImage;

    /// <summary>ユニット一式を取ったかどうか</summary>
    public static bool GetUnitItem = true;

    /// <summary>デッキリーダーの表示処理</summary>
    private void SetCharacterImage()
    {
        // Shows the current deck leader's unit using the Home image category.
        DataManager.SetUnitImage(characterImage
            , DataManager.UserDeckDto.GetNowDeckLeader().unitId
            , DataManager.ImageCategory.Home);
    }
    #endregion

    #region お知らせ処理

    /// <summary>お知らせ機能</summary>
    [SerializeField]
    private NewsManager newsManager;

    #endregion

    #region プレゼント処理

    /// <summary>プレゼント機能</summary>
    [SerializeField]
    private PresentManager presentManager;

    #endregion

    #region ミッション

    /// <summary>毎日とデイリーのミッション機能</summary>
    [SerializeField]
    private MissionManager missionManager;

    #endregion

    #region ゲーム開始ボタンの処理

    [SerializeField]
    private LeagueManager leagueManager;
    
    /// <summary>マッチングマネージャーを呼ぶオブジェクト</summary>
    [SerializeField]
    private MatchingManager matchingManager;

    /// <summary>遊ぶボタン処理</summary>
    public void GoGame()
    {
        // Hands the scene's MatchingManager to the network manager's internet match search.
        NetworkManagerCustom.Instance.FindInternetMatch(matchingManager);
    }

    #endregion

    #region eventPopUp表示
    [SerializeField] private GameObject eventPopUp;
    #endregion

    #region 無料交換処理

    /// <summary>無料交換処理</summary>
    [SerializeField]
    private TimeRewardManager timeRewardManager;

    #endregion

    #region ログインボーナス処理

    /// <summary>ログインボーナス処理</summary>
    [SerializeField]
    private LoginBonusManager loginBonusManager;

    #endregion

    #region 初回チュートリアルの処理

    /// <summary>初回チュートリアル処理</summary>
    [SerializeField]
    private HomeTutorialManager homeTutorialManager;

    #endregion

    // ホームのJSON通信の情報
    private HomeJson homeJson;
}
