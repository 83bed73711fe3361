/*
 * Runs one match on a 7×7 board: units are placed from the hands onto squares, their attacks and
 * skill effects are resolved, turns alternate, and the match ends with a result screen and,
 * outside replays and tutorials, a history upload. Moves come from mouse raycasts in Update, from
 * the AI, random or tutorial coroutines, from NetMove for network play, or from a replayed record
 * stepped by KifuMove, and every route ends in handManager.SetBoardSuccess. SetUnit drives a
 * placed unit through Attack, promotion, pursuit, turn-end skills and TurnChange. Each step is
 * either yielded when IsAnimation is true or handed to StartCoroutine, so without animation the
 * nested steps run inside the calling frame. Board ownership lives in massEffectArray indexed [y,
 * x], while the three BoardItem lists and the skill and counter lists carry state from one step to
 * the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Json;

public class BoardManager : MonoBehaviour
{

    /// <summary>
    /// Set by InitKifu when a record arrives through LoadKifu. Update then steps one recorded move
    /// per frame in which NowMoving is false and the menu is closed; IsKifuAuto reports it only
    /// while a record is loaded.
    /// </summary>
    bool isKifuAuto = false;

    //盤面
    [SerializeField]
    private GameObject models = null;
    /// <summary>
    /// The 2D board sprite. For the non-White side InitCamera nudges it 0.01 to the left and flips
    /// it on both axes so it matches the 3D models turned by 180 degrees.
    /// </summary>
    [SerializeField]
    private SpriteRenderer board2D = null;
    /// <summary>
    /// UpdateRay builds its pick ray from the mouse position through this camera.
    /// </summary>
    [SerializeField]
    private Camera targetCamera = null;


    /// <summary>
    /// Layers the pick ray may hit, up to 10 units away; a hit collider is then asked for a
    /// BoardItem and a MassEffect component.
    /// </summary>
    [SerializeField]
    private LayerMask hitMask = new LayerMask();
    /// <summary>
    /// The 49 squares, indexed [y, x] with the row first. CreateMassEffect fills it in Start, so
    /// every reader assumes Start has run; GetMassEffect(x, y) swaps to this order and returns null
    /// off the board.
    /// </summary>
    private MassEffect[,] massEffectArray = new MassEffect[MassNum, MassNum];


    //1マスのサイズ
    public const int MassNum = 7;
    /// <summary>
    /// Distance between square centres in local units. GetPiecePos multiplies grid coordinates by
    /// it: x = 2, y = 3 gives an offset of +1.539 on local x and -1.026 on local z.
    /// </summary>
    public const float MassSize = 0.513f;



    //プレイヤーターンかどうか
    [SerializeField]
    private bool whiteTurn = true;

    //ゲームの情報
    public GameInfo gameInfo;


    /// <summary>
    /// TurnChange clears it. While it is true NowMoving returns true, which blocks board input,
    /// replay steps and the waiting AI, random and tutorial move coroutines.
    /// </summary>
    public bool nowAnimation = false;

    /// <summary>
    /// While this menu is open, automatic replay in Update pauses, though the replay branch still
    /// returns before any board input is read.
    /// </summary>
    [SerializeField]
    private GameObject menuObject = null;


    //手札管理
    [SerializeField]
    private HandManager handManager = null;
    //盤面のマス管理
    [SerializeField]
    private MassEffect baseMassEffect = null;
    //盤面のコマ(ユニット)管理
    [SerializeField]
    private BoardItem baseBoardItem = null;
    /// <summary>
    /// Preview sprite of the hand unit being dragged. SetHandPiece moves it to the ray hit point at
    /// its own height, and CheckMass uses its position as the origin of attack-target arrows.
    /// </summary>
    [SerializeField]
    private SpriteRenderer handPiece = null;


    //生成済みユニット
    [SerializeField]
    private List<BoardItem> boardItemList = new List<BoardItem>();
    /// <summary>
    /// Units created while MyTurn was true. CreateBoardItem sorts new units by MyTurn,
    /// DeleteBoardItem by BoardItem.isPlayer; both side lists mirror boardItemList and may hold
    /// destroyed entries, which every reader skips as null.
    /// </summary>
    [SerializeField]
    private List<BoardItem> playerBoardItemList = new List<BoardItem>();
    /// <summary>
    /// Units created on the opponent's turn. Skill counts read it through GetBoardItemNum, and
    /// UpdateEnemyAttackCover visits one entry per frame.
    /// </summary>
    [SerializeField]
    private List<BoardItem> enemyBoardItemList = new List<BoardItem>();




    //戦闘するユニットのリスト
    public List<UnitManager> battleUnitList = new List<UnitManager>();


    //終局時勝敗方法
    private ResultType resultType;
    /// <summary>
    /// The local player's outcome when resultType is not Normal. GetResult gives the opponent the
    /// other side of it: a stored Win becomes Lose for the opponent, and a stored Draw or Lose
    /// reads as Lose for the player and Win for the opponent.
    /// </summary>
    private Result notNormalResult = Result.Draw;


    //リザルトオブジェクト
    [SerializeField]
    private GameObject resultObject = null;


    //リザルトユニット
    [SerializeField]
    private Image playerUnitImage = null;
    /// <summary>
    /// SetResult fills both leader portraits with result-category images.
    /// </summary>
    [SerializeField]
    private Image enemyUnitImage = null;
    /// <summary>
    /// Both names are filled only when BattleLogManager.UserLogLoad is true; otherwise they are set
    /// to empty text.
    /// </summary>
    [SerializeField]
    private Text playerName = null;
    [SerializeField]
    private Text enemyName = null;
    /// <summary>
    /// Each side's badge gets the win, lose or draw sprite chosen by GetResultSprite.
    /// </summary>
    [SerializeField]
    private Image playerResultImage = null;
    [SerializeField]
    private Image enemyResultImage = null;


    /// <summary>
    /// GetResultSprite picks among these three sprites using GetResult for the given side.
    /// </summary>
    [SerializeField]
    private Sprite winSprite = null;
    [SerializeField]
    private Sprite loseSprite = null;
    [SerializeField]
    private Sprite drawSprite = null;
    /// <summary>
    /// The result screen shows each side's square count taken from GetMassNum at the moment
    /// SetResult runs.
    /// </summary>
    [SerializeField]
    private Text playerMassNumText = null;
    [SerializeField]
    private Text enemyMassNumText = null;

    //ゲームが終了したかどうか
    public bool gameSet = false;

    //CPU
    public static bool NetPlay = false;
    /// <summary>
    /// Together with NetPlay, makes CheckEnemyMove play the opponent locally through the tutorial,
    /// AI or random paths instead of waiting for NetMove.
    /// </summary>
    public static bool NetCPU = false;

    /// <summary>
    /// Assigned in Awake, so the most recently woken BoardManager is the one reached through it;
    /// SetResult reads IsLoadKifu through it.
    /// </summary>
    public static BoardManager Instance;

    /// <summary>
    /// 棋譜再生用の変数
    /// 代入することで指定した棋譜を再生します。
    /// 形式: 先後(1先/0後)!自軍ユニット~敵軍ユニット!手順
    /// ユニットは&区切り、手順は「番号_x_y」を&区切りで並べる
    /// </summary>
    public static string LoadKifu = string.Empty;


    public bool kifuPlay = false;

    /// <summary>
    /// When false, coroutine steps are started with StartCoroutine instead of yielded and cut-ins,
    /// arrows and waits are skipped, so a placement resolves within the call. The tutorial preload,
    /// KifuPrev and AIMove turn it off and restore it.
    /// </summary>
    private bool isAnimation = true;

    public bool IsAnimation
    {
        get { return isAnimation; }
        private set { isAnimation = value; }
    }


    /// <summary>
    /// True only while a record is loaded and auto-play was switched on by InitKifu.
    /// </summary>
    public bool IsKifuAuto
    {
        get { return IsLoadKifu && isKifuAuto; }
    }

    /// <summary>
    /// The colour the local player controls, decided in priority order: the network assignment,
    /// then false in the tutorial, then the record's first field, then the stage setting, otherwise
    /// true. MyTurn compares it with whiteTurn, and GetDirection and the camera flip both depend on
    /// it.
    /// </summary>
    public bool White
    {
        get
        {
            if (NetPlay)
            {
                return NetworkManagerCustom.Instance.isWhite;
            }
            else if (Tutorial)
            {
                // The tutorial player is not White, so InitCamera and CreateMassEffect turn the
                // board around.
                return false;
            }
            else if (IsLoadKifu)
            {
                // A record starting with "1" gives kifuSente 1 and White true; "0" gives false.
                return kifuSente == 1;
            }
            else if (Stage)
            {
                return EventManager.StageWhite;
            }
            else { return true; }
        }
    }

    bool CPU
    {
        get
        {
            if (NetPlay)
            {
                return false;
            }
            else
            {
                return SaveData.CPU && !IsLoadKifu;
            }
        }
    }

    /// <summary>
    /// True when the colour to move is the local player's. Example: White false and whiteTurn true
    /// means it is the opponent's turn, so CreateBoardItem files new units under the enemy list.
    /// </summary>
    public bool MyTurn
    {
        get
        {
            return (White == whiteTurn);
        }
    }

    //データ単体チェック用
    string DebugLoadKifu = string.Empty;
    /// <summary>
    /// Every object here is hidden by InitDebug during Start.
    /// </summary>
    [SerializeField]
    private List<GameObject> debugList = new List<GameObject>();



    /// <summary>
    /// Registers the singleton, logs the screen and starts background music by mode, then parses
    /// any loaded record. Tutorial mode also turns animation off for the scripted opening and shows
    /// the tutorial dialog.
    /// </summary>
    void Awake()
    {
        Instance = this;

        if (NetPlay)
        {
            GoogleAnalytics.LogScreen("Game_Net");
            SoundManager.PlayBgm("bgm_pvp");
        }
        else
        {
            GoogleAnalytics.LogScreen("Game");
            SoundManager.PlayBgm("bgm_quest");
        }

        // Must run before Start, because White reads kifuSente and Start builds the squares and
        // hands from the parsed data.
        InitKifu();

        if (Tutorial)
        {
            IsAnimation = false;

            TutorialInit();
        }
    }

    // Use this for initialization
    void Start()
    {
        //マスオブジェクト
        CreateMassEffect();
        // The template unit stays hidden; CreateBoardItem clones it and activates each copy.
        baseBoardItem.gameObject.SetActive(false);
        //全パラメータの初期化とゲーム起動の設定
        Init();
        InitDebug();
        InitCamera();

        // Runs after Init, which has already called aiManager.Init.
        aiManager.SetAIParameter();

        // In the tutorial a fixed seven-move opening is replayed without animation, the turn
        // counter is set to 17 and the turn display is refreshed; other modes let a locally played
        // opponent move first and write the record header.
        if (Tutorial)
        {
            unitMoveList.Clear();

            // Each entry is (hand index, x, y). NetMove is passed MyTurn, so the side that plays
            // an entry is whichever side is to move when it is reached.
            unitMoveList.Add(new UnitMove(1, 6, 0));
            unitMoveList.Add(new UnitMove(1, 1, 6));
            unitMoveList.Add(new UnitMove(2, 5, 0));
            unitMoveList.Add(new UnitMove(2, 2, 5));

            unitMoveList.Add(new UnitMove(3, 4, 1));
            unitMoveList.Add(new UnitMove(3, 3, 5));
            unitMoveList.Add(new UnitMove(4, 4, 2));

            // isPrev stops CheckEnemyMove from answering each preloaded move and stops AddKifu
            // from re-parsing the record while the loop runs.
            isPrev = true;
            // KifuMove reads the entry at gameInfo.turn - 1, so this loop relies on the turn
            // counter moving on after each placed move.
            for (int i = 0; i < 7; i++)
            {
                KifuMove();
            }
            isPrev = false;
            IsAnimation = true;

            // TutorialTurnStart, TutorialHandCheck and TutorialSetBoardCheck key their prompts and
            // allowed moves on turns 18 and 20.
            gameInfo.turn = 17;

            int my = GetMassNum(true);
            int opponent = GetMassNum(false);
            gameInfo.TurnChange(true, my, opponent, false);
        }
        else
        {
            // If the opponent is to move and is played locally, its move starts here.
            CheckEnemyMove();

            // The header is written after Init has built the hands, because it serializes them
            // through handManager.
            CreateKifu();
        }
    }


    /// <summary>
    /// Resets White to move, clears every square, recomputes placeable squares in reset mode,
    /// builds both hands and resets the AI. Reset calls it again when a replay is rebuilt from the
    /// start.
    /// </summary>
    void Init()
    {
        whiteTurn = true;

        InitMassEffect();
        SetMassEffect(true);

        handManager.Create();

        aiManager.Init();
    }

    void InitDebug()
    {
        for (int i = 0, iMax = debugList.Count; i < iMax; i++)
        {
            debugList[i].SetActive(false);
        }
    }

    /// <summary>
    /// For the non-White player the models are turned 180 degrees about Y and the 2D board and hand
    /// preview are mirrored, so the local side appears at the bottom.
    /// </summary>
    void InitCamera()
    {
        if (!White)
        {
            models.transform.localEulerAngles += Vector3.up * 180;
            board2D.transform.localPosition += Vector3.left * 0.01f;
            board2D.flipX = true;
            board2D.flipY = true;
            handPiece.flipX = true;
            handPiece.flipY = true;
        }
    }

    /// <summary>
    /// インスペクターでセットしているリソースを元に生成.
    /// </summary>
    void CreateMassEffect()
    {
        // The template square is hidden and used as a pattern: its parent, scale, rotation and
        // position are copied to 49 clones.
        baseMassEffect.gameObject.SetActive(false);

        Vector3 originalPos = baseMassEffect.transform.localPosition;
        Vector3 newPos = Vector3.zero;

        Vector3 euler = baseMassEffect.transform.localEulerAngles;
        // The squares turn with the board for the non-White view.
        if (!White)
        {
            euler.y += 180;
        }

        // The outer loop walks rows (y = i), the inner loop columns (x = j); a clone is named like
        // "_X2_Y5" after the template name and stored at [i, j], which is [y, x].
        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                // GetPiecePos takes x first, so j is passed before i.
                newPos = GetPiecePos(j, i, originalPos);

                MassEffect newMe = Instantiate(baseMassEffect);
                newMe.transform.SetParent(baseMassEffect.transform.parent);
                newMe.transform.localScale = baseMassEffect.transform.localScale;
                newMe.transform.localEulerAngles = euler;
                newMe.transform.localPosition = newPos;
                newMe.name = baseMassEffect.name + "_X" + j + "_Y" + i;
                newMe.gameObject.SetActive(true);
                newMe.x = j;
                newMe.y = i;
                newMe.boardManager = this;

                massEffectArray[i, j] = newMe;
            }
        }
    }

    /// <summary>
    /// Grid x runs along local -z and grid y along local +x. Example: (x = 1, y = 0) sits 0.513
    /// toward -z from the origin. Squares and units both use it, so a unit lands exactly over its
    /// square.
    /// </summary>
    Vector3 GetPiecePos(int x, int y, Vector3 originalPos)
    {
        return new Vector3(
            originalPos.x + (y * MassSize),
            originalPos.y,
            originalPos.z - (x * MassSize)
        );
    }


    /// <summary>
    /// ユニット生成専用関数.
    /// </summary>
    public void CreateBoardItem(UnitManager unitManager, int x, int y)
    {
        // Units are always new clones of the hidden template; no inactive unit is reused here.
        BoardItem newBi = null;
        newBi = Instantiate(baseBoardItem);

        // Every unit goes into the master list and then into one side list chosen by MyTurn, so
        // creation must happen during the placing side's turn.
        boardItemList.Add(newBi);
        if (MyTurn)
        {
            playerBoardItemList.Add(newBi);
        }
        else
        {
            enemyBoardItemList.Add(newBi);
        }
        newBi.transform.SetParent(baseBoardItem.transform.parent);
        newBi.transform.localScale = baseBoardItem.transform.localScale;
        // Units turn 180 degrees for the non-White view, like the squares.
        newBi.transform.localEulerAngles = baseBoardItem.transform.localEulerAngles + (White ? Vector3.zero : Vector3.up * 180);
        newBi.transform.localPosition = GetPiecePos(x, y, baseBoardItem.transform.localPosition);
        newBi.gameObject.SetActive(true);

        // The BoardItem receives MyTurn as its side flag, which is the flag DeleteBoardItem later
        // reads as isPlayer.
        newBi.Init(this, unitManager, MyTurn, x, y);
    }

    /// <summary>
    /// ユニット削除専用関数.
    /// </summary>
    public void DeleteBoardItem(BoardItem bi)
    {
        // Removes from the master list, then from the side list named by bi.isPlayer.
        DeleteBoardItem(boardItemList, bi);
        if (bi.isPlayer)
        {
            DeleteBoardItem(playerBoardItemList, bi);
        }
        else
        {
            DeleteBoardItem(enemyBoardItemList, bi);
        }
    }

    /// <summary>
    /// Walks backward so RemoveAt does not skip the element after a removal, and also drops
    /// destroyed entries, which Unity compares equal to null. Example: [A, destroyed, B] with bi =
    /// B becomes [A].
    /// </summary>
    void DeleteBoardItem(List<BoardItem> biList, BoardItem bi)
    {
        for (int i = biList.Count - 1; i >= 0; i--)
        {
            if (biList[i] == null || biList[i] == bi)
            {
                biList.RemoveAt(i);
            }
        }
    }

    BoardItem GetDisableBoardItem()
    {
        for (int i = 0; i < boardItemList.Count; i++)
        {
            if (boardItemList[i] != null && !boardItemList[i].gameObject.activeSelf)
            {
                return boardItemList[i];
            }
        }

        return null;
    }



    /// <summary>
    /// Hands the move to the other colour: recomputes placeable squares for it, prepares its hand,
    /// stores both square counts and then either declares the normal result or lets a local
    /// opponent move. The game ends when gameInfo.IsFinish is true or no square accepts a unit.
    /// </summary>
    void TurnChange()
    {
        whiteTurn = !whiteTurn;
        SetMassEffect(false);
        handManager.InitTurn(MyTurn);
        // Computed after SetMassEffect, so GetMassEffectCanPut sees the squares of the side that
        // is now to move.
        bool allMoveEnd = gameInfo.IsFinish() || !GetMassEffectCanPut();
        nowAnimation = false;

        int my = GetMassNum(true);
        int opponent = GetMassNum(false);
        gameInfo.SetGetMass(MyTurn, my, opponent);
        // While AIManager.IsThinking is set the normal result is not declared, and CheckEnemyMove
        // runs instead.
        if (allMoveEnd && !AIManager.IsThinking)
        {
            SetResult(ResultType.Normal);
        }
        else
        {
            //相手の動き
            CheckEnemyMove();
        }

        // Runs in both branches, including right after SetResult, and receives the end flag.
        gameInfo.TurnChange(MyTurn, my, opponent, allMoveEnd);


    }

    /// <summary>
    /// Start-of-turn pass for the side to move: each unit's turn counter rises and its status
    /// effects update; units reported by UpdateStatusEffect take their damage through
    /// SetAttackerHP, squares are recomputed after a death, damage numbers refresh, field skills of
    /// that side count down and field-skill units then act.
    /// </summary>
    public IEnumerator TurnStartEffect()
    {
        isDead = false;
        


        // Only the side to move is processed; its list is picked by MyTurn.
        List<BoardItem> biList = MyTurn ? playerBoardItemList : enemyBoardItemList;
        BoardItem bi = null;
        List<UnitManager> damageUnitList = new List<UnitManager>();
        for (int i = 0, iMax = biList.Count; i < iMax; i++)
        {
            bi = biList[i];
            if (bi != null && bi.unitManager != null)
            {
                //ターン数更新
                bi.unitManager.turn++;
                // A non-null return marks a unit whose status effect changed its HP this turn; its
                // HP is settled in the next loop.
                UnitManager ret = bi.unitManager.UpdateStatusEffect();
                if (ret != null)
                {
                    damageUnitList.Add(ret);
                }
            }
        }
        for (int i = 0, iMax = damageUnitList.Count; i < iMax; i++)
        {
            if (IsAnimation)
            {
                // Passing false skips survival skills and the per-unit damage animation;
                // PlayDamageAnimation below refreshes every square once.
                yield return SetAttackerHP(damageUnitList[i], false);
            }
            else
            {
                StartCoroutine(SetAttackerHP(damageUnitList[i], false));
            }
        }
        // isDead is cleared at the top and set by SetAttackerHP when a unit reaches 0 HP; the
        // squares are then recomputed after a half-second pause when animating.
        if (isDead)
        {
            if (IsAnimation)
            {
                yield return new WaitForSeconds(0.5f);
            }
            SetMassEffect(false);
        }
        PlayDamageAnimation();

        // Counts down field skills before the field-skill units play, so a skill whose count
        // reaches 0 this turn is gone already.
        DecreaseTurnFieldSkillAll();

        if (IsAnimation)
        {
            yield return PlayFieldSkillUnitAll();
        }
        else
        {
            StartCoroutine(PlayFieldSkillUnitAll());
        }
    }


    //終局時ゲームが終了した結果を反映させる
    public Result GetResult(bool isPlayer)
    {
        // Normal results compare square counts. Example: 20 against 18 is a Win for that side, 18
        // against 20 a Lose, equal counts a Draw.
        if (resultType == ResultType.Normal)
        {
            int meNum = GetMassNum(isPlayer);
            int opNum = GetMassNum(!isPlayer);
            bool isDraw = meNum == opNum;
            bool isWin = meNum > opNum;
            return isDraw ? Result.Draw : (isWin ? Result.Win : Result.Lose);
        }
        else
        {
            // Resign, time-up and disconnect results take the stored player outcome and give the
            // opponent the other one.
            bool isWin = notNormalResult == Result.Win;
            return ((isWin == isPlayer) ? Result.Win : Result.Lose);
        }
    }
    /// <summary>
    /// Returns null only if GetResult yields a value other than Win, Lose or Draw.
    /// </summary>
    public Sprite GetResultSprite(bool isPlayer)
    {
        switch (GetResult(isPlayer))
        {
            case Result.Win:
                return winSprite;

            case Result.Lose:
                return loseSprite;

            case Result.Draw:
                return drawSprite;
        }
        return null;
    }

    /// <summary>
    /// Starts a move for the opponent only when it is not the local player's turn and the opponent
    /// is played on this device (offline, or network with NetCPU), and never during a replay or
    /// preloaded moves. The tutorial plays a scripted move, AI mode starts AIMove unless thinking
    /// or another AIMove is still waiting, otherwise a random move is played.
    /// </summary>
    void CheckEnemyMove()
    {
        if (!MyTurn)
        {
            if (!NetPlay || (NetPlay && NetCPU))
            {
                if (!IsLoadKifu && !isPrev)
                {
                    if (Tutorial)
                    {
                        StartCoroutine(TutorialMove());
                    }
                    else if (aiManager.aiMode)
                    {
                        if (!AIManager.IsThinking && !aiBoardMoving)
                        {
                            StartCoroutine(AIMove());
                        }
                    }
                    else
                    {
                        StartCoroutine(RandomMove());
                    }
                }
            }
        }
    }
    //終局を起動させる枠のみ。マスクUIの表示ON
    public void SetResult(ResultType resultType, Result notNormalResult = Result.Draw)
    {
        // The first call wins: once gameSet is set, later calls return at once, so a later
        // disconnect cannot overwrite a finished result. timeScale is forced back to 1.
        if (gameSet) { return; }
        gameSet = true;
        Time.timeScale = 1;

        this.resultType = resultType;
        this.notNormalResult = notNormalResult;

        // A win by the opponent resigning or disconnecting also shows the notification effect.
        if (resultType == ResultType.Resign || resultType == ResultType.DisConnect)
        {
            if (notNormalResult == Result.Win)
            {
                gameInfo.notificationEffect.SetActive(true);
            }
        }


        SoundManager.PlaySe("finish");
        resultObject.SetActive(true);

        // All highlight overlays are switched off before the result screen covers the board.
        ClearMassEffect();

        int myMassNum = GetMassNum(true);
        int enemyMassNum = GetMassNum(false);
        playerMassNumText.text = myMassNum.ToString();
        enemyMassNumText.text = enemyMassNum.ToString();

        //プレイヤー、プレイヤーの敵
        int userLeaderUnitId = (Instance.IsLoadKifu ? DataManager.PlayerKifuUnitList[0].unitId : DataManager.UserDeckDto.GetNowDeckLeader().unitId);
        // The tutorial uses fixed leader ids. Otherwise the first recorded player unit is used in
        // replays and the deck leader in live play, with 3 used when the id is 0 or below.
        DataManager.SetUnitImage(playerUnitImage, Tutorial ? TutorialUserLeaderID : (userLeaderUnitId > 0 ? userLeaderUnitId : 3), DataManager.ImageCategory.Result);
        DataManager.SetUnitImage(enemyUnitImage, Tutorial ? TutorialEnemyLeaderID : gameInfo.GetEnemyLeaderUnitId(), DataManager.ImageCategory.Result);

        playerName.text = BattleLogManager.UserLogLoad ? SaveData.Name : string.Empty;
        enemyName.text = BattleLogManager.UserLogLoad ? gameInfo.GetEnemyName() : string.Empty;

        playerResultImage.sprite = GetResultSprite(true);
        enemyResultImage.sprite = GetResultSprite(false);

        // The tutorial stops here: no treasure and no history upload.
        if (Tutorial)
        {
            return;
        }

        // Treasure is granted only in non-tutorial modes, with a flag telling whether the local
        // player won.
        TreasureManager.GetTreasure(GetResult(true) == Result.Win);

        //再生モードじゃないなら
        if (!IsLoadKifu)
        {
            // Only live network and stage games are uploaded. The "kifu" field is kifuData
            // followed by kifu, the same "sente!units!moves" form InitKifu parses. Sente and gote
            // counts swap by colour: White false with 20 own squares and 18 enemy squares sends
            // sente_mass 18 and gote_mass 20.
            if (NetPlay)
            {
                new JsonController<JsonBase>(
                    JALNEDOR.Url.History("InsertHstBattle"),
                    true,
                    null,
                    null,
                    new object[]
                    {
                        "generate_id"   , MainManager.User.GenerateId,
                        "my_rank"       , DataManager.DataJson.myRank,
                        "my_bukun"      , DataManager.DataJson.myBukun,
                        "enemy_id"      , DataManager.DataJson.enemyId,
                        "enemy_name"    , DataManager.DataJson.enemyName,
                        "enemy_rank"    , DataManager.DataJson.enemyRank,
                        "enemy_bukun"   , DataManager.DataJson.enemyBukun,
                        "result"        , (int)GetResult(true),
                        "result_type"   , (int)resultType,
                        "play_time"     , (int)gameInfo.gameTime,

                        "sente"         , (White ? 1 : 0),
                        "sente_mass"    , (White ? myMassNum : enemyMassNum),
                        "gote_mass"     , (!White ? myMassNum : enemyMassNum),

                        "sente_turn_9"  , gameInfo.senteTurn9,
                        "sente_turn_10" , gameInfo.senteTurn10,
                        "gote_turn_9"   , gameInfo.goteTurn9,
                        "gote_turn_10"  , gameInfo.goteTurn10,

                        "kifu"          , ""+kifuData+kifu,
                        "app_ver"       , Application.version,
                        "iOS"           , 0,
                    }
                );
            }
            else if (Stage)
            {
                // The stage upload sends cpu as 1 when the saved CPU option is on, since NetPlay
                // is already false on this branch.
                new JsonController<JsonBase>(
                    JALNEDOR.Url.History("InsertHstPlay"),
                    true,
                    null,
                    null,
                    new object[]
                    {
                        "generate_id"   , MainManager.User.GenerateId,
                        "game_mode"     , TreasureManager.GetStageCategory(),
                        "stage_no"      , TreasureManager.GetStageId(),
                        "result"        , (int)GetResult(true),
                        "cpu"           , (SaveData.CPU && !NetPlay ? 1 : 0),
                        "play_time"     , (int)gameInfo.gameTime,

                        "sente"         , (White ? 1 : 0),
                        "sente_mass"    , (White ? myMassNum : enemyMassNum),
                        "gote_mass"     , (!White ? myMassNum : enemyMassNum),

                        "kifu"          , ""+kifuData+kifu,
                        "app_ver"       , Application.version,
                        "iOS"           , 0,
                    }
                );
            }
        }
    }

    /// <summary>
    /// Plays the result sound effect.
    /// </summary>
    public void PlayResultSe()
    {
        SoundManager.PlaySe("result");
    }
    //盤面の上の自分と相手のユニットの数を抽出(=プレイヤーに対して陣取れている数)
    public int GetMassNum(bool isPlayer)
    {
        // Counts squares owned by one side; squares of any other type count for neither, so the
        // two counts sum to at most 49.
        int massNum = 0;

        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                if (massEffectArray[i, j].massType == MassEffect.MassType.Player && isPlayer) { massNum++; }
                if (massEffectArray[i, j].massType == MassEffect.MassType.Enemy && !isPlayer) { massNum++; }
            }
        }

        return massNum;
    }

    /// <summary>
    /// The double-tap timer runs every frame; everything else waits while an animation is running
    /// or the game is over. Replays take no board input and only step when auto-play is on; live
    /// games read the mouse and advance the enemy attack-cover sweep.
    /// </summary>
    void Update()
    {
        UpdateDoubleTap();

        if (NowMoving())
        {
            return;
        }
        if (IsLoadKifu)
        {
            if (isKifuAuto && !menuObject.activeSelf)
            {
                KifuMove();
            }
            return;
        }

        UpdateRay();
        UpdateEnemyAttackCover();
    }

    /// <summary>
    /// True while gameInfo is animating, the game is over or nowAnimation is set; move coroutines
    /// and replay stepping wait on it.
    /// </summary>
    public bool NowMoving()
    {
        return gameInfo.NowAnimation() || gameSet || nowAnimation;
    }

    /// <summary>
    /// Turns mouse input into board actions. Dragging a hand unit previews it and its attack
    /// targets over the hovered square and places it on release; tapping a unit shows its reach or,
    /// on a double tap, its status window; tapping a placeable square places the selected hand
    /// unit. In the tutorial only the square approved by TutorialSetBoardCheck is accepted.
    /// </summary>
    void UpdateRay()
    {
        if (IsMiniStatusWindowActive())
        {
            return;
        }
        bool leftDown = Input.GetMouseButtonDown(0);
        bool middle = false;
        bool scroll = false;
        bool leftHold = Input.GetMouseButton(0);
        bool leftUp = Input.GetMouseButtonUp(0);
        // Frames with no left-button press, hold or release do nothing.
        if (!leftDown && !middle && !scroll && !leftHold && !leftUp) { return; }

        // While dragging, last frame's attack highlights are cleared so SetAttackSprite can draw
        // fresh ones; target arrows are reset on every input frame.
        if (handManager.IsDrag())
        {
            ClearAttack();
        }
        ResetTargetArrow();

        Ray ray = targetCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, 10, hitMask))
        {
            // A unit collider yields hitItem and a square collider yields massEffect; both are
            // read from the same collider.
            BoardItem hitItem = hit.collider.GetComponent<BoardItem>();
            MassEffect massEffect = hit.collider.GetComponent<MassEffect>();

            //駒を手に持っていたら、置ける場所に半透明表示
            if (handManager.IsDrag())
            {
                // When both components sit on the hit collider, the square's coordinates override
                // the unit's.
                if (handManager.currentHandItem != null)
                {
                    int x = 0;
                    int y = 0;

                    if (hitItem != null)
                    {
                        x = hitItem.x;
                        y = hitItem.y;
                    }
                    if (massEffect != null)
                    {
                        x = massEffect.x;
                        y = massEffect.y;
                    }
                    // The hovered square is written into the hand unit and it is marked as the
                    // player's, so CheckMove measures its reach from there with the local player's
                    // forward direction.
                    handManager.currentHandItem.unitManager.x = x;
                    handManager.currentHandItem.unitManager.y = y;
                    handManager.currentHandItem.unitManager.isPlayer = true;

                    SetHandPiece(handManager.currentHandItem.unitManager, hit.point);
                    // Placement needs the hovered square to accept a unit and the local side to be
                    // on move.
                    if (massEffect != null && handManager.currentHandItem != null && massEffect.GetCanPut() && MyTurn)
                    {
                        SetAttackSprite(handManager.currentHandItem.unitManager);
                        // The drop happens when the button is released over a valid square.
                        if (leftUp)
                        {
                            // A wrong tutorial square cancels the drag: the selection is dropped,
                            // the scripted hand item is reselected and the preview hidden.
                            if (Tutorial)
                            {
                                if (!TutorialSetBoardCheck(massEffect))
                                {
                                    handManager.currentHandItem = null;
                                    handManager.SelectHand(handManager.TutorialSelectPlayerHand());
                                    handPiece.enabled = false;
                                    return;
                                }
                            }
                            // Preview and enemy cover are cleared before placing; true tells
                            // SetBoardSuccess the local player placed the unit.
                            ResetHandPiece();
                            ResetEnemyAttackCover();
                            handManager.SetBoardSuccess(massEffect, true);
                        }
                    }
                    else
                    {
                        if (Tutorial)
                        {
                            if (leftUp)
                            {
                                handManager.currentHandItem = null;
                                handManager.SelectHand(handManager.TutorialSelectPlayerHand());
                                handPiece.enabled = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a drag, tapping a unit starts or completes a double tap and, on press,
                // shows the unit's reach.
                if (hitItem != null)
                {
                    DoubleTapCheck(hitItem, leftDown);

                    if (leftDown)
                    {
                        SetCoverSprite(hitItem.unitManager);
                    }
                }
                else
                {
                    // Tapping a square with no unit forgets the last tapped unit, which breaks a
                    // double-tap pair.
                    currentHitPiece = null;
                }

                // Tap-to-place for an already selected hand unit; the tutorial allows only the
                // drag path.
                if (massEffect != null && leftDown && handManager.currentHandItem != null && massEffect.GetCanPut() && !Tutorial && MyTurn)
                {
                    ResetHandPiece();
                    ResetEnemyAttackCover();
                    handManager.SetBoardSuccess(massEffect, true);
                }
            }
        }
        else
        {
            // The ray hit nothing: the drag preview is hidden, and in the tutorial a release also
            // cancels the selection.
            if (handManager.IsDrag())
            {
                ResetHandPiece();
            }
            if (Tutorial)
            {
                if (leftUp)
                {
                    if (handManager.currentHandItem != null)
                    {
                        handManager.currentHandItem = null;
                        handManager.SelectHand(handManager.TutorialSelectPlayerHand());
                        handPiece.enabled = false;
                    }
                }
            }
        }

        // Editor-only visual of the pick ray.
        Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);
    }

    /// <summary>
    /// Hides the preview and shows the hand item again.
    /// </summary>
    void ResetHandPiece()
    {
        SetHandPiece(null, Vector3.zero);
    }

    //選ばれた手を半透明に描写
    void SetHandPiece(UnitManager um, Vector3 hitPoint)
    {
        // A null unit hides the preview; otherwise the preview takes the unit's board sprite.
        bool flag = um != null;
        handPiece.enabled = flag;
        if (flag)
        {
            UnitManager.GetBoardSprite(um.unitId, handPiece);
            // The preview keeps its own height and only follows the hit point across the board.
            hitPoint.y = handPiece.transform.position.y;
            handPiece.transform.position = hitPoint;
        }
        //プレイヤー側の手札から選択したときの演出
        if (handManager.currentHandItem != null)
        {
            // The selected hand item turns invisible while the preview is shown and opaque again
            // when it is hidden.
            handManager.currentHandItem.SetAlpha(flag ? 0f : 1f);
        }
    }

    /// <summary>
    /// Uses the first touch position, or the zero vector when there is no touch, and converts that
    /// screen point into this object's local space.
    /// </summary>
    public Vector2 GetMousePosition()
    {
        Vector3 mousePos = Vector3.zero;

        if (Input.touchCount > 0)
        {
            mousePos = Input.GetTouch(0).position;
        }

        return transform.InverseTransformPoint(mousePos);
    }


    /// <summary>
    /// The last tapped unit, shared by DoubleTapCheck and cleared by UpdateRay when a tap misses
    /// every unit.
    /// </summary>
    BoardItem currentHitPiece;
    float holdTimer = 0f;
    const float HoldTime = .2f;
    void HoldCheck(BoardItem hitPiece, bool leftDown)
    {
        if (leftDown)
        {
            if (currentHitPiece == null || currentHitPiece != hitPiece)
            {
                currentHitPiece = hitPiece;
                holdTimer = 0;
            }
            holdTimer = 0;
        }
        if (currentHitPiece != hitPiece)
        {
            return;
        }
        if (!leftDown)
        {
            holdTimer += Time.deltaTime;
            if (holdTimer >= HoldTime)
            {
                holdTimer = 0;
                OpenMiniStatusWindow(currentHitPiece.unitManager);
            }
        }
    }

    /// <summary>
    /// Counts down from DoubleTapTime (0.3 s) in UpdateDoubleTap; a second tap on the same unit
    /// while it is above zero counts as a double tap.
    /// </summary>
    float doubleTapTimer = 0f;
    const float DoubleTapTime = .3f;

    void UpdateDoubleTap()
    {
        if (doubleTapTimer > 0f)
        {
            doubleTapTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Example: tap A at 0 s sets the timer to 0.3 and remembers A; tapping A again at 0.2 s opens
    /// A's status window and zeroes the timer. Tapping B at 0.2 s instead restarts the timer and
    /// remembers B. After a double tap A is remembered again but with the timer at zero, so a third
    /// tap starts a new pair.
    /// </summary>
    void DoubleTapCheck(BoardItem hitPiece, bool leftDown)
    {
        if (leftDown)
        {
            if (doubleTapTimer > 0f && currentHitPiece != null && currentHitPiece == hitPiece)
            {
                doubleTapTimer = 0;
                OpenMiniStatusWindow(currentHitPiece.unitManager);
                currentHitPiece = null;
            }
            else
            {
                doubleTapTimer = DoubleTapTime;
            }
            if (currentHitPiece == null || currentHitPiece != hitPiece)
            {
                currentHitPiece = hitPiece;
            }
        }
    }

    [SerializeField]
    MiniStatusWindow miniStatusWindow = null;

    /// <summary>
    /// Shows the status window for the given unit.
    /// </summary>
    public void OpenMiniStatusWindow(UnitManager unitManager)
    {
        miniStatusWindow.Disp(unitManager);
    }

    /// <summary>
    /// UpdateRay ignores all board input while this window is open.
    /// </summary>
    public bool IsMiniStatusWindowActive()
    {
        return miniStatusWindow.gameObject.activeSelf;
    }







    //マスのスプライトを一旦すべて非アクティブにする
    void ClearMassEffect()
    {
        for (int y = 0; y < MassNum; y++)
        {
            for (int x = 0; x < MassNum; x++)
            {
                massEffectArray[y, x].SetCanPutSprite(false);
                massEffectArray[y, x].SetCoverSprite(false);
                massEffectArray[y, x].SetPlayerAttackCoverSprite(false);
                massEffectArray[y, x].SetAttackTargetSprite(false);
            }
        }
    }

    //相手の設置可能場所の探索
    void SetMassEffect(bool reset)
    {
        // Re-evaluates every square for the colour to move; reset is passed through to each
        // square's SetMass.
        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                massEffectArray[i, j].SetMass(whiteTurn, MyTurn, reset);
            }
        }
    }

    /// <summary>
    /// Stops at the first square that accepts a unit; TurnChange treats false as the end of the
    /// game.
    /// </summary>
    bool GetMassEffectCanPut()
    {
        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                if (massEffectArray[i, j].GetCanPut())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True if any square's flag animator is active.
    /// </summary>
    public bool GetMassEffectFlagAnimatorActive()
    {
        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                if (massEffectArray[i, j].GetFlagAnimatorActive())
                {
                    return true;
                }
            }
        }
        return false;
    }

    //すべてのマスのパラメータ情報を初期化
    public void InitMassEffect()
    {
        // Restores every square to its starting state; Init runs it before SetMassEffect.
        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                massEffectArray[i, j].Init();
            }
        }
    }

    /// <summary>
    /// Hides every reach overlay drawn by SetCoverSprite.
    /// </summary>
    public void ClearCover()
    {
        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                massEffectArray[i, j].SetCoverSprite(false);
            }
        }
    }

    /// <summary>
    /// Hides the attack-range and attack-target overlays drawn by SetAttackSprite.
    /// </summary>
    public void ClearAttack()
    {
        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                massEffectArray[i, j].SetPlayerAttackCoverSprite(false);
                massEffectArray[i, j].SetAttackTargetSprite(false);
            }
        }
    }

    /// <summary>
    /// coverCheck switches CheckMass from changing the board to drawing reach overlays; it is
    /// cleared afterwards so later CheckMove calls change the board again. The old overlay is
    /// cleared first.
    /// </summary>
    void SetCoverSprite(UnitManager unitManager)
    {
        coverCheck = true;

        ClearCover();
        CheckMove(unitManager);

        coverCheck = false;
    }

    /// <summary>
    /// Same pattern with attackCheck for the drag preview; clearing is left to UpdateRay, which
    /// calls ClearAttack while dragging.
    /// </summary>
    void SetAttackSprite(UnitManager unitManager)
    {
        attackCheck = true;

        CheckMove(unitManager);

        attackCheck = false;
    }


    /// <summary>
    /// Set when a unit dies during the current step; InitBattle and TurnStartEffect reset it, and
    /// CheckCanPromote reads it.
    /// </summary>
    public bool isDead = false;
    /// <summary>
    /// Set by CheckCanPromote when the First attack killed a defender; SetUnit reads it after that
    /// attack.
    /// </summary>
    public bool canPromotion = false;
    /// <summary>
    /// Armed by CheckSkillAttack or CheckSkillPursue; SetUnit then runs a Pursue attack if the
    /// attacker is still alive.
    /// </summary>
    public bool isPursue = false;
    /// <summary>
    /// Damage percent handed to SetDefenceHP for the Pursue attack; the other categories pass 0.
    /// </summary>
    public float pursueDamagePercent = 0f;
    /// <summary>
    /// Resolves a newly placed unit in a fixed order: First attack with its counters, then
    /// promotion if that attack killed a defender, the attacker lives and its type can promote
    /// (followed by promotion skills and a Promote attack), then a Pursue attack if armed, then
    /// turn-end skills and TurnChange. The per-placement flags are reset first because they hold
    /// values from the previous placement.
    /// </summary>
    public IEnumerator SetUnit(UnitManager atk)
    {
        // No move sound while the AI is simulating.
        if (!AIManager.IsThinking)
        {
            SoundManager.PlaySe("move");
        }
        firstAttackUnitList.Clear();
        canPromotion = false;
        isPursue = false;
        pursueDamagePercent = 0f;
        if (IsAnimation)
        {
            yield return Attack(atk, AttackCategory.First);
        }
        else
        {
            StartCoroutine(Attack(atk, AttackCategory.First));
        }

        // CheckPromote excludes pieces that are already promoted, KI and OU.
        if (canPromotion)
        {
            if (atk.hp > 0)
            {
                if (CheckPromote(atk.pieceType))
                {
                    atk.boardItem.Promote();
                    if (IsAnimation)
                    {
                        // With animation the promotion effect plays out; without it only the
                        // promotion icon is set.
                        while (atk.boardItem.NowNariEffectAnimation())
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        atk.boardItem.SetNariIcon(true);
                    }
                    atk.boardItem.SetNariPieceIcon();
                    if (IsAnimation)
                    {
                        yield return CheckSkillPromote(atk);
                        yield return Attack(atk, AttackCategory.Promote);
                    }
                    else
                    {
                        StartCoroutine(CheckSkillPromote(atk));
                        StartCoroutine(Attack(atk, AttackCategory.Promote));
                    }
                }
            }
        }

        // Checks pursuit skills against the defenders of the First attack; isPursue may already be
        // set by CheckSkillAttack, and either path arms the Pursue attack.
        CheckSkillPursue(atk, firstAttackUnitList);
        if (isPursue)
        {
            if (atk.hp > 0)
            {
                if (IsAnimation)
                {
                    yield return Attack(atk, AttackCategory.Pursue);
                }
                else
                {
                    StartCoroutine(Attack(atk, AttackCategory.Pursue));
                }
            }
        }

        if (IsAnimation)
        {
            yield return PlayTurnEndSkillUnitAll(atk.isPlayer);
        }
        else
        {
            StartCoroutine(PlayTurnEndSkillUnitAll(atk.isPlayer));
        }
        // TurnChange runs after every effect, so square counts and the end-of-game check see the
        // final board.
        TurnChange();
        if (IsAnimation) { yield return null; }
    }

    /// <summary>
    /// How Attack behaves: First runs placement skills and can lead to promotion, Counter hits only
    /// the unit given as def and is not countered back, Promote and Pursue search the board again
    /// from the attacker's square.
    /// </summary>
    public enum AttackCategory
    {
        First,      //通常攻撃(通常 or 反射のみ)
        Counter,    //反撃
        Promote,    //動いて成った時
        Pursue,     //追撃
    }

    /// <summary>
    /// Defenders of the First attack, collected for CheckSkillPursue and cleared at the start of
    /// each SetUnit.
    /// </summary>
    public List<UnitManager> firstAttackUnitList = new List<UnitManager>();

    /// <summary>
    /// One attack step: reset battle state on all units, find defenders, show arrows, apply
    /// TurnStart field skills, apply placement skills on a First attack, then run attack skills, HP
    /// changes, reflection and counterattacks. A step with no defenders calls SetDamage(0) on the
    /// attacker.
    /// </summary>
    private IEnumerator Attack(UnitManager atk, AttackCategory category, UnitManager def = null)
    {
        // Clears battleUnitList and isDead and resets every unit for this category before
        // defenders are gathered.
        InitBattle(category);

        // A unit that cannot attack ends the step before any skill, damage or SetDamage call.
        if (!atk.CanAttack())
        {
            yield break;
        }

        // A counter targets the unit that attacked: it becomes the only defender, its square
        // becomes the counter's only attack square, and CheckSkillCounter may raise the
        // counterattacker's attack.
        if (category == AttackCategory.Counter)
        {
            battleUnitList.Add(def);
            atk.attackMassEffectList.Add(massEffectArray[def.y, def.x]);
            CheckSkillCounter(atk);
        }
        else
        {
            //色判定関係の処理

            pursueCheck = (category == AttackCategory.Pursue);
            // pursueCheck is passed to each square's SetUnit for the duration of this search;
            // battleUnitList is read afterwards as the defender list.
            CheckMove(atk);
            pursueCheck = false;
        }
        bool isBattle = battleUnitList != null && battleUnitList.Count > 0;
        if (isBattle)
        {
            if (IsAnimation)
            {
                // Arrows are only shown when animating.
                yield return ArrowAnimation(atk, battleUnitList, category == AttackCategory.Counter);
                ResetTargetArrow();
            }
        }

        if (IsAnimation)
        {
            // TurnStart field skills are applied on every attack step after InitBattle, so their
            // defence bonus is present for this battle.
            yield return PlayFieldSkillAll(FieldSkillCategory.TurnStart, null);
        }
        else
        {
            StartCoroutine(PlayFieldSkillAll(FieldSkillCategory.TurnStart, null));
        }

        // Only a First attack runs placement skills and registers the unit as a turn-end, range or
        // field skill holder, so each placed unit is registered once per placement.
        if (category == AttackCategory.First)
        {
            if (IsAnimation)
            {
                yield return CheckSkillSetBoard(atk);
            }
            else
            {
                StartCoroutine(CheckSkillSetBoard(atk));
            }


            SetTurnEndSkillUnit(atk);
            SetRangeSkillUnit(atk);


            if (IsAnimation)
            {
                yield return SetFieldSkillUnit(atk);
            }
            else
            {
                StartCoroutine(SetFieldSkillUnit(atk));
            }
        }


        // Damage is resolved only when at least one defender was found.
        if (isBattle)
        {
            if (category == AttackCategory.First)
            {
                firstAttackUnitList.AddRange(battleUnitList);
            }
            if (IsAnimation)
            {
                // Order with animation: attack skills, then the battle dialog (First), pursuit
                // dialog (Promote) or cut-in (Counter, Pursue), the hit animation, HP changes,
                // promotion check, reflection, a half-second pause after a death, and counters
                // unless this step is itself a counter.
                yield return CheckSkillAttack(atk, battleUnitList, category);
                if (category == AttackCategory.First)
                {
                    gameInfo.StartBattleDialogAnimation(atk, battleUnitList);
                    while (gameInfo.NowBattleDialogAnimation()) { yield return null; }
                }
                else if (category == AttackCategory.Promote)
                {
                    gameInfo.StartPursueDialogAnimation(atk, battleUnitList);
                    while (gameInfo.NowPursueDialogAnimation()) { yield return null; }
                }
                else if (category == AttackCategory.Counter || category == AttackCategory.Pursue)
                {
                    yield return CutInAnimation(atk);
                }
                // battleUnitList may have been shortened by skill 66 inside CheckSkillAttack, so
                // only the remaining defenders are hit.
                yield return BattleAnimation(battleUnitList);
                yield return SetDefenceHP(atk, battleUnitList
                    , category == AttackCategory.Pursue ? pursueDamagePercent : 0);

                // Must come after SetDefenceHP, which sets isDead.
                CheckCanPromote(category);
                yield return CheckSkillDamageReflection(atk, battleUnitList);
                if (isDead)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                // Counters are never countered, which keeps counter chains one level deep.
                if (category != AttackCategory.Counter)
                {
                    yield return CounterAttack(atk);
                }
            }
            else
            {
                // Same order without dialogs, animations or pauses.
                StartCoroutine(CheckSkillAttack(atk, battleUnitList, category));
                StartCoroutine(SetDefenceHP(atk, battleUnitList
                            , category == AttackCategory.Pursue ? pursueDamagePercent : 0));
                CheckCanPromote(category);
                StartCoroutine(CheckSkillDamageReflection(atk, battleUnitList));
                if (category != AttackCategory.Counter)
                {
                    StartCoroutine(CounterAttack(atk));
                }
            }

        }
        else
        {
            // No defender in range: the attacker still gets SetDamage(0).
            atk.SetDamage(0);
        }
    }

    /// <summary>
    /// Promotion is earned only by a First attack that killed at least one unit.
    /// </summary>
    void CheckCanPromote(AttackCategory category)
    {
        if (category == AttackCategory.First)
        {
            if (isDead)
            {
                canPromotion = true;
            }
        }
    }

    /// <summary>
    /// True for FU, KY, KE, GI, KA and HI; every other type returns false.
    /// </summary>
    bool CheckPromote(PieceType pt)
    {
        return
            pt == PieceType.FU
            || pt == PieceType.KY
            || pt == PieceType.KE
            || pt == PieceType.GI
            || pt == PieceType.KA
            || pt == PieceType.HI
        ;
    }

    /// <summary>
    /// Single-target form: wraps the target in a list and calls the list form.
    /// </summary>
    IEnumerator CutInAnimation(UnitManager um, UnitManager effectTarget, bool cutIn = true)
    {
        if (!IsAnimation) { yield break; }
        List<UnitManager> uList = new List<UnitManager>();
        uList.Add(effectTarget);
        yield return CutInAnimation(um, uList, cutIn);
    }

    [SerializeField]
    GameObject cutInObject = null;
    [SerializeField]
    Image cutInUnit = null;
    [SerializeField]
    Text cutInText = null;
    /// <summary>
    /// CutInTime is the portrait display time; BattleDefenceTime (0.1) is also used by
    /// CheckSkillSurvival as an HP ratio limit.
    /// </summary>
    const float CutInTime = 1.5f;
    const float BattleDefenceTime = .1f;
    const float BattleScaleTime = .2f;
    const float BattleAttackTime = .2f;

    /// <summary>
    /// Does nothing without animation. Otherwise it can show the portrait and localized skill name
    /// for 1.5 s, then plays the skill's effect on every target and waits until all have finished;
    /// extraString is passed to each effect.
    /// </summary>
    IEnumerator CutInAnimation(UnitManager um, List<UnitManager> uList = null, bool cutIn = true, string extraString = "")
    {
        if (!IsAnimation) { yield break; }
        if (um != null)
        {
            if (cutIn)
            {
                SoundManager.PlaySe("cutin");
                DataManager.SetUnitImage(cutInUnit, um.unitId, DataManager.ImageCategory.CutIn);
                cutInText.text = Localization.GetText(um.mstSkill.skill_name);
                cutInObject.SetActive(true);
                yield return new WaitForSeconds(CutInTime);
                cutInObject.SetActive(false);
            }
            if (uList != null)
            {
                // All effects start first and are then awaited one by one, so they overlap and the
                // wait lasts about as long as the longest one.
                for (int i = 0, iMax = uList.Count; i < iMax; i++)
                {
                    if (uList[i] == null) { continue; }
                    BoardItem bi = uList[i].boardItem;
                    if (bi != null)
                    {
                        bi.PlaySkillEffectAnimation(um.mstSkill.effect_id, extraString);
                    }
                }
                for (int i = 0, iMax = uList.Count; i < iMax; i++)
                {
                    if (uList[i] == null) { continue; }
                    BoardItem bi = uList[i].boardItem;
                    while (bi != null && bi.NowSkillEffectAnimation())
                    {
                        yield return null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same start-all-then-wait pattern for square effects.
    /// </summary>
    IEnumerator MassEffectAnimation(List<MassEffect> meList, int effectId)
    {
        if (meList != null)
        {
            MassEffect me = null;
            for (int i = 0, iMax = meList.Count; i < iMax; i++)
            {
                me = meList[i];
                if (me == null) { continue; }
                me.PlaySkillEffectAnimation(effectId);
            }
            for (int i = 0, iMax = meList.Count; i < iMax; i++)
            {
                me = meList[i];
                while (me != null && me.NowSkillEffectAnimation())
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Starts the hit animation on every defender and polls each frame until none is still playing;
    /// it yields at least one frame even with no defenders.
    /// </summary>
    IEnumerator BattleAnimation(List<UnitManager> defenceUnitList)
    {
        for (int i = 0, iMax = defenceUnitList.Count; i < iMax; i++)
        {
            if (defenceUnitList[i] != null)
            {
                defenceUnitList[i].boardItem.StartNormalAttackAnimation();
            }
        }
        bool now = true;
        while (now)
        {
            now = false;
            for (int i = 0, iMax = defenceUnitList.Count; i < iMax; i++)
            {
                if (defenceUnitList[i] != null && defenceUnitList[i].boardItem.NowNormalAttackAnimation())
                {
                    now = true;
                    break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Shows an arrow from each defender toward the attacker and waits until every arrow animation
    /// ends; the attacker is skipped if listed, and no frame passes when no arrow is active.
    /// </summary>
    IEnumerator ArrowAnimation(UnitManager atk, List<UnitManager> defenceUnitList, bool counter)
    {
        for (int i = 0, iMax = defenceUnitList.Count; i < iMax; i++)
        {
            UnitManager buDef = defenceUnitList[i];
            if (buDef != null && buDef != atk && buDef.boardItem != null)
            {
                buDef.boardItem.SetTargetArrow(buDef.isPlayer, atk.boardItemPos, true);
            }
        }
        while (true)
        {
            bool animation = false;
            for (int i = 0, iMax = defenceUnitList.Count; i < iMax; i++)
            {
                UnitManager buDef = defenceUnitList[i];
                if (buDef != null && buDef != atk && buDef.boardItem != null && buDef.boardItem.GetArrowAnimationActive())
                {
                    animation = true;
                    break;
                }
            }
            if (animation)
            {
                yield return null;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Clears arrows on active units only.
    /// </summary>
    void ResetTargetArrow()
    {
        for (int i = 0, iMax = boardItemList.Count; i < iMax; i++)
        {
            if (boardItemList[i] != null && boardItemList[i].gameObject.activeSelf)
            {
                boardItemList[i].ResetTargetArrow();
            }
        }
    }

    /// <summary>
    /// The attacker damages all defenders in one SetDamage call, with pursueDamagePercent for
    /// Pursue and 0 otherwise. Each defender at 0 HP or below is clamped to 0, its death skills run
    /// before Dead() with counters allowed, and isDead is set; survivors get survival skills.
    /// </summary>
    IEnumerator SetDefenceHP(UnitManager attackUnit, List<UnitManager> defenceUnitList, float pursueDamagePercent)
    {
        attackUnit.SetDamage(pursueDamagePercent, defenceUnitList);

        for (int i = 0, iMax = defenceUnitList.Count; i < iMax; i++)
        {
            if (defenceUnitList[i] != null)
            {
                if (defenceUnitList[i].hp <= 0)
                {
                    defenceUnitList[i].hp = 0;
                    if (IsAnimation)
                    {
                        yield return CheckSkillDead(defenceUnitList[i], true);
                    }
                    else
                    {
                        StartCoroutine(CheckSkillDead(defenceUnitList[i], true));
                    }
                    defenceUnitList[i].Dead();
                    isDead = true;
                }
                else
                {
                    if (IsAnimation)
                    {
                        yield return CheckSkillSurvival(defenceUnitList[i]);
                    }
                    else
                    {
                        StartCoroutine(CheckSkillSurvival(defenceUnitList[i]));
                    }
                }
            }
        }

        PlayDamageAnimation();
    }

    IEnumerator SetAttackerHP(UnitManager attackUnit, bool checkSurvival)
    {
        MassEffect me = null;
        // Calls SetDamage on every square the unit reaches, passing the opposing side's flag,
        // before HP is checked.
        for (int i = 0, iMax = attackUnit.massEffectList.Count; i < iMax; i++)
        {
            me = attackUnit.massEffectList[i];
            if (me == null) { continue; }
            me.SetDamage(null, !attackUnit.isPlayer, false);
        }
        // Death is handled like a defender's; checkSurvival decides whether death skills may queue
        // counters, whether survival skills run and whether the damage animation plays here.
        if (attackUnit.hp <= 0)
        {
            attackUnit.hp = 0;
            if (IsAnimation)
            {
                yield return CheckSkillDead(attackUnit, checkSurvival);
            }
            else
            {
                StartCoroutine(CheckSkillDead(attackUnit, checkSurvival));
            }
            attackUnit.Dead();
            isDead = true;
        }
        else
        {
            if (checkSurvival)
            {
                if (IsAnimation)
                {
                    yield return CheckSkillSurvival(attackUnit);
                }
                else
                {
                    StartCoroutine(CheckSkillSurvival(attackUnit));
                }
            }
        }
        if (checkSurvival)
        {
            PlayDamageAnimation();
        }
    }

    /// <summary>
    /// Calls SetDamageAnimation with false and then true for each of the 49 squares, then refreshes
    /// HP bars on active units.
    /// </summary>
    void PlayDamageAnimation()
    {
        for (int y = 0; y < MassNum; y++)
        {
            for (int x = 0; x < MassNum; x++)
            {
                gameInfo.SetDamageAnimation(x, y, false);
                gameInfo.SetDamageAnimation(x, y, true);
            }
        }
        for (int i = 0, iMax = boardItemList.Count; i < iMax; i++)
        {
            if (boardItemList[i] != null && boardItemList[i].gameObject.activeSelf)
            {
                boardItemList[i].SetHpBar();
            }
        }
    }

    float CalcTime(ref float time, float maxTime)
    {
        time += Time.deltaTime;
        if (time > maxTime)
        {
            time = maxTime;
        }

        return time / maxTime;
    }

    /// <summary>
    /// Clears defenders and the death flag, then resets every living unit for the given category.
    /// </summary>
    void InitBattle(AttackCategory category)
    {
        battleUnitList.Clear();

        isDead = false;

        BoardItem bi = null;
        for (int i = 0, iMax = boardItemList.Count; i < iMax; i++)
        {
            bi = boardItemList[i];
            if (bi == null || bi.unitManager == null)
            {
                continue;
            }
            bi.unitManager.InitBattle(category);
        }
    }

    /// <summary>
    /// Marks the squares a unit reaches, using the mode chosen by coverCheck, attackCheck or
    /// neither, then marks its own square with onUnit. In cover mode promoted pieces also draw
    /// their unpromoted pattern: for NY, NK and NG this adds squares outside the KI pattern (NK
    /// shows the two knight squares), while for TO, UM and RY it only repeats squares already
    /// marked.
    /// </summary>
    void CheckMove(UnitManager unitManager)
    {
        //移動出来るマスを探索
        switch (unitManager.pieceType)
        {
            case PieceType.FU:
                CheckFu(unitManager);
                break;
            case PieceType.KY:
                CheckKy(unitManager);
                break;
            case PieceType.KE:
                CheckKe(unitManager);
                break;
            case PieceType.GI:
                CheckGi(unitManager);
                break;
            case PieceType.KI:
            case PieceType.TO:
            case PieceType.NY:
            case PieceType.NK:
            case PieceType.NG:
                CheckKi(unitManager);
                if (coverCheck)
                {
                    switch (unitManager.pieceType)
                    {
                        case PieceType.TO:
                            CheckFu(unitManager);
                            break;
                        case PieceType.NY:
                            CheckKy(unitManager);
                            break;
                        case PieceType.NK:
                            CheckKe(unitManager);
                            break;
                        case PieceType.NG:
                            CheckGi(unitManager);
                            break;
                    }
                }
                break;
            case PieceType.KA:
                CheckKa(unitManager, false);
                break;
            case PieceType.HI:
                CheckHi(unitManager, false);
                break;
            case PieceType.OU:
                CheckOu(unitManager);
                break;

            case PieceType.UM://馬
                CheckKa(unitManager, true);
                if (coverCheck)
                {
                    CheckKa(unitManager, false);
                }
                break;
            case PieceType.RY://龍
                CheckHi(unitManager, true);
                if (coverCheck)
                {
                    CheckHi(unitManager, false);
                }
                break;
        }

        // The unit's own square is handled last; in board mode onUnit makes CheckMass call
        // SetOnUnit for it.
        CheckMass(unitManager, unitManager.x, unitManager.y, true);
    }

    /// <summary>
    /// Returns +1 for units of the White colour and -1 for the other. Example: local player not
    /// White, so player units get -1 and move toward lower y.
    /// </summary>
    public int GetDirection(bool isPlayer)
    {
        return (isPlayer == White ? 1 : -1);
    }

    /// <summary>
    /// One square forward.
    /// </summary>
    void CheckFu(UnitManager unitManager)
    {
        int direction = GetDirection(unitManager.isPlayer);
        CheckMass(unitManager, unitManager.x, unitManager.y + direction);
    }
    /// <summary>
    /// The two squares straight ahead, each checked on its own with no blocking test.
    /// </summary>
    void CheckKy(UnitManager unitManager)
    {
        int direction = GetDirection(unitManager.isPlayer);
        CheckMass(unitManager, unitManager.x, unitManager.y + direction);
        CheckMass(unitManager, unitManager.x, unitManager.y + direction + direction);
    }
    /// <summary>
    /// The two knight squares two rows forward and one column to either side.
    /// </summary>
    void CheckKe(UnitManager unitManager)
    {
        int direction = GetDirection(unitManager.isPlayer);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y + direction * 2);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y + direction * 2);
    }
    /// <summary>
    /// Three forward squares and the two rear diagonals.
    /// </summary>
    void CheckGi(UnitManager unitManager)
    {
        int direction = GetDirection(unitManager.isPlayer);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y + direction);
        CheckMass(unitManager, unitManager.x, unitManager.y + direction);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y + direction);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y - direction);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y - direction);
    }
    /// <summary>
    /// Three forward squares, both sides and straight back.
    /// </summary>
    void CheckKi(UnitManager unitManager)
    {
        int direction = GetDirection(unitManager.isPlayer);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y + direction);
        CheckMass(unitManager, unitManager.x, unitManager.y + direction);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y + direction);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y);
        CheckMass(unitManager, unitManager.x, unitManager.y - direction);
    }
    /// <summary>
    /// Diagonals at distance 1 and 2 regardless of what stands between; promotion adds the four
    /// orthogonal neighbours. Example from (0, 0): only (1, 1) and (2, 2) are on the board.
    /// Direction does not apply.
    /// </summary>
    void CheckKa(UnitManager unitManager, bool promoted)
    {
        CheckMass(unitManager, unitManager.x - 1, unitManager.y + 1);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y + 1);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y - 1);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y - 1);
        CheckMass(unitManager, unitManager.x - 2, unitManager.y + 2);
        CheckMass(unitManager, unitManager.x + 2, unitManager.y + 2);
        CheckMass(unitManager, unitManager.x - 2, unitManager.y - 2);
        CheckMass(unitManager, unitManager.x + 2, unitManager.y - 2);
        if (promoted)
        {
            CheckMass(unitManager, unitManager.x - 1, unitManager.y + 0);
            CheckMass(unitManager, unitManager.x + 1, unitManager.y + 0);
            CheckMass(unitManager, unitManager.x - 0, unitManager.y - 1);
            CheckMass(unitManager, unitManager.x - 0, unitManager.y + 1);
        }
    }
    /// <summary>
    /// Orthogonals at distance 1 and 2; promotion adds the four diagonal neighbours. Direction does
    /// not apply.
    /// </summary>
    void CheckHi(UnitManager unitManager, bool promoted)
    {
        CheckMass(unitManager, unitManager.x, unitManager.y + 1);
        CheckMass(unitManager, unitManager.x, unitManager.y + 2);
        CheckMass(unitManager, unitManager.x, unitManager.y - 1);
        CheckMass(unitManager, unitManager.x, unitManager.y - 2);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y + 0);
        CheckMass(unitManager, unitManager.x + 2, unitManager.y + 0);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y + 0);
        CheckMass(unitManager, unitManager.x - 2, unitManager.y + 0);
        if (promoted)
        {
            CheckMass(unitManager, unitManager.x - 1, unitManager.y + 1);
            CheckMass(unitManager, unitManager.x - 1, unitManager.y - 1);
            CheckMass(unitManager, unitManager.x + 1, unitManager.y + 1);
            CheckMass(unitManager, unitManager.x + 1, unitManager.y - 1);
        }
    }
    /// <summary>
    /// The eight neighbours.
    /// </summary>
    void CheckOu(UnitManager unitManager)
    {
        CheckMass(unitManager, unitManager.x - 1, unitManager.y + 1);
        CheckMass(unitManager, unitManager.x - 0, unitManager.y + 1);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y + 1);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y + 0);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y + 0);
        CheckMass(unitManager, unitManager.x - 1, unitManager.y - 1);
        CheckMass(unitManager, unitManager.x - 0, unitManager.y - 1);
        CheckMass(unitManager, unitManager.x + 1, unitManager.y - 1);
    }
    /// <summary>
    /// マスを探索して、自分が上に置けるかどうかを格納.
    /// </summary>
    bool CheckMass(UnitManager unitManager, int x, int y, bool onUnit = false)
    {
        // Off-board squares are skipped and return false; every caller here ignores the result.
        if (CheckMassOut(x, y)) { return false; }

        // Cover mode only draws the reach overlay; it does not change the board.
        if (coverCheck)
        {
            massEffectArray[y, x].SetCoverSprite(true);
        }
        else if (attackCheck)
        {
            // Attack-preview mode draws the range overlay and marks every target the square
            // reports for this side, with an arrow from the preview sprite; targets off the board
            // are skipped.
            massEffectArray[y, x].SetPlayerAttackCoverSprite(true);
            List<UnitManager> defenceList = massEffectArray[y, x].GetTarget(unitManager.isPlayer);
            UnitManager defenceUnit = null;
            for (int i = 0, iMax = defenceList.Count; i < iMax; i++)
            {
                defenceUnit = defenceList[i];
                if (defenceUnit == null || CheckMassOut(defenceUnit.x, defenceUnit.y)) { continue; }
                massEffectArray[defenceUnit.y, defenceUnit.x].SetAttackTargetSprite(true);
                massEffectArray[defenceUnit.y, defenceUnit.x].GetOnUnit().boardItem
                    .SetTargetArrow(defenceUnit.isPlayer, handPiece.transform.position, false);
            }
        }
        else
        {
            // Board mode: the own square records the unit as standing on it, and every reached
            // square receives the unit with its side and the pursuit flag.
            if (onUnit)
            {
                massEffectArray[y, x].SetOnUnit(unitManager);
            }
            massEffectArray[y, x].SetUnit(unitManager, unitManager.isPlayer, pursueCheck);
        }
        return true;
    }

    /// <summary>
    /// Example: (7, 0) and (-1, 3) are off, (6, 6) is on.
    /// </summary>
    public bool CheckMassOut(int x, int y)
    {
        if (x < 0 || x >= MassNum || y < 0 || y >= MassNum)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Waits a frame and until nothing is moving, then places the scripted hand item on x = 3, y =
    /// 3 if that square accepts it; it stops if GetRandomHand returns null.
    /// </summary>
    IEnumerator TutorialMove()
    {
        yield return new WaitForEndOfFrame();
        while (NowMoving())
        {
            yield return null;
        }



        List<MassEffect> meList = new List<MassEffect>();
        if (handManager.GetRandomHand(MyTurn) == null) { yield break; }
        handManager.currentHandItem = handManager.TutorialSelectPlayerHand();

        MassEffect hitMassEffect = massEffectArray[3, 3];

        if (hitMassEffect != null && handManager.currentHandItem != null && hitMassEffect.GetCanPut())
        {
            handManager.SetBoardSuccess(hitMassEffect, false);
        }
    }

    /// <summary>
    /// Waits a frame and until nothing is moving, collects every placeable square and picks one
    /// uniformly; integer Random.Range excludes its upper bound, so the index runs 0 to Count-1. It
    /// stops when no square is free or GetRandomHand returns null.
    /// </summary>
    IEnumerator RandomMove()
    {
        yield return new WaitForEndOfFrame();


        while (NowMoving())
        {
            yield return null;
        }



        List<MassEffect> meList = new List<MassEffect>();
        MassEffect me = null;
        for (int y = 0; y < MassNum; y++)
        {
            for (int x = 0; x < MassNum; x++)
            {
                me = massEffectArray[y, x];
                if (me != null && me.GetCanPut())
                {
                    meList.Add(me);
                }
            }
        }
        if (meList.Count <= 0) { yield break; }
        if (handManager.GetRandomHand(MyTurn) == null) { yield break; }
        MassEffect hitMassEffect = meList[Random.Range(0, meList.Count)];

        // The hand choice must have left currentHandItem set for the placement to happen.
        if (hitMassEffect != null && handManager.currentHandItem != null && hitMassEffect.GetCanPut())
        {
            handManager.SetBoardSuccess(hitMassEffect, false);
        }
    }

    /// <summary>
    /// Waits until no animation is running, then applies the move.
    /// </summary>
    public IEnumerator NetMoveCoroutine(int i, int x, int y, bool isPlayer)
    {
        while (NowMoving())
        {
            yield return null;
        }
        NetMove(i, x, y, isPlayer);
    }
    /// <summary>
    /// Applies one move given as hand index and square, used for network, replay and tutorial
    /// moves; off-board squares are ignored and an unplaceable square leaves the board unchanged.
    /// </summary>
    public void NetMove(int i, int x, int y, bool isPlayer)
    {
        if (CheckMassOut(x, y)) { return; }

        MassEffect me = massEffectArray[y, x];

        // Selects hand item i of the given side; isPlayer is then passed to SetBoardSuccess.
        handManager.SetNetHand(i, isPlayer);
        if (me != null && handManager.currentHandItem != null && me.GetCanPut())
        {
            handManager.SetBoardSuccess(me, isPlayer);
        }
    }



    /// <summary>
    /// True whenever LoadKifu holds text.
    /// </summary>
    public bool IsLoadKifu
    {
        get
        {
            return !string.IsNullOrEmpty(LoadKifu);
        }
    }

    public void ChangeEnemyAuto()
    {
    }
    public void ChangeDebugIsAnimation()
    {
    }




    /// <summary>
    /// Replay stepping flags: isPrev stops CheckEnemyMove, and both stop AddKifu from re-parsing.
    /// </summary>
    bool isNext = false;
    bool isPrev = false;

    /// <summary>
    /// Parses LoadKifu as "first player!player units and enemy units!moves" into kifuSente, the two
    /// DataManager unit lists, unitMoveList and kifu. It stops with false at the first malformed
    /// part, keeping what earlier parts filled. Example: moves "0_3_6&amp;2_3_0" become (0, 3, 6)
    /// and (2, 3, 0).
    /// </summary>
    private bool InitKifu()
    {
        // A non-empty DebugLoadKifu replaces LoadKifu; only a record arriving through LoadKifu
        // turns on auto-play.
        if (!string.IsNullOrEmpty(DebugLoadKifu))
        {
            LoadKifu = DebugLoadKifu;
        }
        else if (!string.IsNullOrEmpty(LoadKifu))
        {
            isKifuAuto = true;
        }

        // Live games stop here with true and leave the record data empty.
        if (!IsLoadKifu) { return true; }

        // At least three '!' parts are needed; any further parts are ignored.
        string[] kifuArray = LoadKifu.Split(SplitData);
        if (kifuArray.Length < 3)
        {
            return false;
        }
        if (!int.TryParse(kifuArray[0], out kifuSente))
        {
            return false;
        }

        // Unit strings are split by HandManager.SplitPlayer into player and enemy halves, then
        // each half by '&'.
        string[] unitArray = (kifuArray[1]).Split(HandManager.SplitPlayer);
        if (unitArray.Length < 2) { return false; }
        DataManager.PlayerKifuUnitList.Clear();
        DataManager.EnemyKifuUnitList.Clear();
        if (!ConvertUnitList(unitArray[0], DataManager.PlayerKifuUnitList)) { return false; }
        if (!ConvertUnitList(unitArray[1], DataManager.EnemyKifuUnitList)) { return false; }


        if (!ConvertUnitMoveList(kifuArray[2])) { return false; }

        // The loaded moves become the start of kifu, so AddKifu appends after them.
        kifu.Append(kifuArray[2]);
        if (string.IsNullOrEmpty(kifu.ToString())) { return false; }

        return true;
    }

    /// <summary>
    /// Parses a record's header without touching any state and returns the first unit id of each
    /// side; false if any part is malformed or a side has no unit.
    /// </summary>
    public static bool GetLeaderUnitId(string kifu, out int myLeader, out int enemyLeader)
    {
        myLeader = enemyLeader = 0;
        if (string.IsNullOrEmpty(kifu)) { return false; }

        string[] kifuArray = kifu.ToString().Split(SplitData);
        if (kifuArray.Length < 3) { return false; }
        int kifuSente = 0;
        if (!int.TryParse(kifuArray[0], out kifuSente)) { return false; }

        string[] unitArray = (kifuArray[1]).Split(HandManager.SplitPlayer);
        if (unitArray.Length < 2) { return false; }
        List<UnitManager> plist = new List<UnitManager>();
        List<UnitManager> elist = new List<UnitManager>();
        if (!ConvertUnitList(unitArray[0], plist)) { return false; }
        if (!ConvertUnitList(unitArray[1], elist)) { return false; }
        if (plist != null && plist.Count > 0 && plist[0] != null) { myLeader = plist[0].unitId; }
        else { return false; }
        if (elist != null && elist.Count > 0 && elist[0] != null) { enemyLeader = elist[0].unitId; }
        else { return false; }
        return true;

    }

    /// <summary>
    /// Each '&amp;' piece must parse through UnitManager.ConvertFromString or the whole call fails;
    /// units parsed before the failure stay in unitList.
    /// </summary>
    private static bool ConvertUnitList(string data, List<UnitManager> unitList)
    {
        string[] unitString = data.Split(SplitMove);
        if (unitString.Length <= 0) { return false; }

        UnitManager um = new UnitManager();

        for (int i = 0, iMax = unitString.Length; i < iMax; i++)
        {
            if (!UnitManager.ConvertFromString(unitString[i], out um))
            {
                return false;
            }
            unitList.Add(um);
        }

        return true;
    }

    /// <summary>
    /// One recorded move: hand index i and target square x, y.
    /// </summary>
    public struct UnitMove
    {
        public int i, x, y;
        public UnitMove(int i, int x, int y)
        {
            this.i = i;
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Rebuilds unitMoveList from an '&amp;'-separated move string; it stops at the first malformed
    /// entry, leaving the entries read so far.
    /// </summary>
    private bool ConvertUnitMoveList(string data)
    {
        string[] moveString = data.Split(SplitMove);
        if (moveString.Length <= 0) { return false; }

        unitMoveList.Clear();

        UnitMove um = new UnitMove();

        for (int i = 0, iMax = moveString.Length; i < iMax; i++)
        {
            if (!ConvertFromString(moveString[i], out um))
            {
                return false;
            }
            unitMoveList.Add(um);
        }

        return true;
    }

    /// <summary>
    /// Example: "3_4_1" gives i = 3, x = 4, y = 1; "3_4" fails; fields past the third are ignored.
    /// </summary>
    public static bool ConvertFromString(string data, out UnitMove um)
    {
        um = new UnitMove();

        string[] unitString = data.Split(SplitDetail);
        if (unitString.Length < 3) { return false; }

        if (!int.TryParse(unitString[0], out um.i)) { return false; }
        if (!int.TryParse(unitString[1], out um.x)) { return false; }
        if (!int.TryParse(unitString[2], out um.y)) { return false; }



        return true;
    }

    /// <summary>
    /// Separates the three parts of a record.
    /// </summary>
    public const char SplitData = '!';
    /// <summary>
    /// Moves of the current game, '&amp;'-separated.
    /// </summary>
    private StringBuilder kifu = new StringBuilder();
    /// <summary>
    /// Record header, "1!" or "0!" followed by the serialized hands and "!"; the upload sends it
    /// followed by kifu.
    /// </summary>
    StringBuilder kifuData = new StringBuilder();
    /// <summary>
    /// 1 means the local player is White during a replay; InitKifu overwrites it.
    /// </summary>
    int kifuSente = 1;
    /// <summary>
    /// Moves KifuMove replays by turn index; in live play AddKifu rebuilds it after every recorded
    /// move.
    /// </summary>
    List<UnitMove> unitMoveList = new List<UnitMove>();



    /// <summary>
    /// Separates moves, and units inside a side's list.
    /// </summary>
    public const char SplitMove = '&';

    /// <summary>
    /// Separates the three numbers of a move.
    /// </summary>
    public const char SplitDetail = '_';

    /// <summary>
    /// Writes the header from the current colour and hands; kifu is left untouched so moves can
    /// follow.
    /// </summary>
    private void CreateKifu()
    {
        kifuData.Append((White ? "1" : "0"));
        kifuData.Append(SplitData);

        kifuData.Append(handManager.ConvertHandToString());
        kifuData.Append(SplitData);
    }

    /// <summary>
    /// Appends one move, adding '&amp;' before every move but the first. Example: empty, then (2,
    /// 3, 5) gives "2_3_5", then (0, 1, 6) gives "2_3_5&amp;0_1_6".
    /// </summary>
    public void AddKifu(int i, int x, int y)
    {
        if (!string.IsNullOrEmpty(kifu.ToString()))
        {
            kifu.Append(SplitMove);
        }
        // The empty strings keep C# from adding the char to the int: 2 + '_' alone is the number
        // 97.
        kifu.Append(i + "" + SplitDetail + x + "" + SplitDetail + y);
        // Live games re-parse the whole string so unitMoveList matches what was played, except
        // while stepping.
        if (!IsLoadKifu)
        {
            if (!isNext && !isPrev)
            {
                ConvertUnitMoveList(kifu.ToString());
            }
        }
    }

    /// <summary>
    /// Plays the recorded move for the current turn, index gameInfo.turn - 1, so turn 1 plays the
    /// first entry; past the end it does nothing. The move goes to whichever side is on move.
    /// </summary>
    private void KifuMove()
    {
        int turn = (gameInfo.turn - 1);
        if (turn >= unitMoveList.Count)
        {
            return;
        }


        UnitMove um = unitMoveList[turn];
        NetMove(um.i, um.x, um.y, MyTurn);

    }
    /// <summary>
    /// One step forward, ignored while anything is moving.
    /// </summary>
    public void KifuNext()
    {
        if (NowMoving()) { return; }
        isNext = true;
        KifuMove();
        isNext = false;
    }
    /// <summary>
    /// Rebuilds the replay up to an earlier point: at turn 6 a single step back replays 4 moves
    /// from the start and a double step replays 3.
    /// </summary>
    public void KifuPrev(bool two)
    {
        if (NowMoving()) { return; }

        KifuPrev(gameInfo.turn - 2 - (two ? 1 : 0));
    }
    /// <summary>
    /// Resets the board, replays the first turn moves without animation, restores the animation
    /// setting and then lets a local opponent move if it is on move.
    /// </summary>
    public void KifuPrev(int turn)
    {
        bool IA = IsAnimation;
        Reset();
        IsAnimation = false;
        isPrev = true;
        for (int i = 0; i < turn; i++)
        {
            KifuMove();
        }
        isPrev = false;
        IsAnimation = IA;

        CheckEnemyMove();
    }

    /// <summary>
    /// Returns the live array itself, so callers see and change the real squares.
    /// </summary>
    public MassEffect[,] GetMassEffect()
    {
        return massEffectArray;
    }

    /// <summary>
    /// Ignored while anything is moving. Clears the move string but keeps the header, then
    /// reinitializes squares, hands, game info, units and skill lists.
    /// </summary>
    public void Reset()
    {
        if (NowMoving()) { return; }
        kifu = new StringBuilder();

        Init();
        gameInfo.Init();
        InitBoardItemList();
        InitSkill();
    }

    /// <summary>
    /// DestroyImmediate removes the objects at once, so a replay loop in the same frame starts from
    /// an empty board.
    /// </summary>
    void InitBoardItemList()
    {
        BoardItem bi = null;
        for (int i = 0, iMax = boardItemList.Count; i < iMax; i++)
        {
            bi = boardItemList[i];
            if (bi != null)
            {
                DestroyImmediate(bi.gameObject);
            }
        }
        boardItemList.Clear();
        playerBoardItemList.Clear();
        enemyBoardItemList.Clear();
    }


    /// <summary>
    /// Every square that currently accepts a unit, in row order.
    /// </summary>
    public List<MassEffect> GetCanPutMassEffectList()
    {
        List<MassEffect> ret = new List<MassEffect>();
        MassEffect me = null;
        for (int i = 0; i < MassNum; i++)
        {
            for (int j = 0; j < MassNum; j++)
            {
                me = massEffectArray[i, j];
                if (me != null && me.GetCanPut())
                {
                    ret.Add(me);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Bounds-checked access in (x, y) order; off-board returns null.
    /// </summary>
    public MassEffect GetMassEffect(int x, int y)
    {
        if (x < 0 || x >= MassNum || y < 0 || y >= MassNum)
        {
            return null;
        }

        return massEffectArray[y, x];
    }

    /// <summary>
    /// Hand entries of the side to move.
    /// </summary>
    public List<int> GetHandItemList()
    {
        return handManager.GetHandItemList(MyTurn);
    }

    public HandItem GetHandItemFromIndex(bool isPlayer, int index)
    {
        return handManager.GetHandItemFromIndex(isPlayer, index);
    }

    /// <summary>
    /// Places an AI move: selects hand item te.id of the side on move and places it on
    /// te.massEffect; logs the hand and returns false when the item is missing. Whether the square
    /// accepts a unit is not checked here.
    /// </summary>
    public bool MoveCall(AIManager.Te te)
    {
        handManager.currentHandItem = handManager.GetHandItemFromIndex(MyTurn, te.id);
        if (handManager.currentHandItem == null)
        {
            Debug.Log("handManager.currentHandItem == null" + te.id);
            string t = string.Empty;
            List<int> teList = GetHandItemList();
            foreach (int n in teList)
            {
                t += n + " ";
            }
            Debug.Log("teList\n" + t);
            return false;
        }
        // false tells SetBoardSuccess this is not the local player's placement.
        handManager.SetBoardSuccess(te.massEffect, false);
        return true;
    }

    /// <summary>
    /// The AI component used by CheckEnemyMove, AIMove and Start.
    /// </summary>
    public AIManager aiManager;
    /// <summary>
    /// Set for the whole of AIMove so CheckEnemyMove does not start a second one.
    /// </summary>
    public bool aiBoardMoving = false;

    /// <summary>
    /// Waits a frame and until idle, turns animation off, moves the existing units out of
    /// boardItemList, runs the AI search on aiManager and waits again until idle. It then restores
    /// animation, places the chosen move if its square accepts a unit, clears damage animation and
    /// destroys the moved-out units; when no move could be placed, a random move is played instead.
    /// </summary>
    IEnumerator AIMove()
    {
        aiBoardMoving = true;
        yield return new WaitForEndOfFrame();
        while (NowMoving())
        {
            yield return null;
        }
        // The animation setting is saved here and restored after the search.
        bool animaF = false;
        if (isAnimation)
        {
            animaF = true;
        }
        isAnimation = false;
        // From here until AIFinishEffect, boardItemList holds only units added after this call.
        AIStartEffect();

        bool success = false;
        AIManager.AIThinkResult result = new AIManager.AIThinkResult();
        // The search runs as a coroutine on aiManager and gameInfo.turn is passed in.
        yield return aiManager.StartCoroutine(aiManager.AIThink(gameInfo.turn, result));
        while (NowMoving())
        {
            yield return null;
        }
        Debug.Log(result.result[0].te);
        isAnimation = animaF;
        // The chosen hand item must exist and the square must accept it for the move to count as
        // placed.
        if (result != null && result.selectTe != null)
        {
            AIManager.Te te = result.selectTe.te;
            handManager.currentHandItem = handManager.GetHandItemFromIndex(MyTurn, te.id);

            MassEffect hitMassEffect = te.massEffect;

            if (hitMassEffect != null && handManager.currentHandItem != null && hitMassEffect.GetCanPut())
            {
                handManager.SetBoardSuccess(hitMassEffect, false);
                success = true;
            }
        }

        gameInfo.ResetDamageAnimation();
        AIFinishEffect();

        // Without a placed move the random fallback runs and is awaited before aiBoardMoving is
        // cleared.
        if (!success)
        {
            Debug.Log("sippai!!!");
            yield return StartCoroutine(RandomMove());
        }
        aiBoardMoving = false;
    }

    /// <summary>
    /// Units moved out of boardItemList by AIStartEffect.
    /// </summary>
    List<BoardItem> diffBoardItem = new List<BoardItem>();
    /// <summary>
    /// Copies boardItemList into diffBoardItem and empties boardItemList.
    /// </summary>
    public void AIStartEffect()
    {
        diffBoardItem = new List<BoardItem>(boardItemList);
        boardItemList.Clear();
    }

    /// <summary>
    /// Destroys every unit moved out by AIStartEffect and clears the holding list.
    /// </summary>
    public void AIFinishEffect()
    {
        if (diffBoardItem != null)
        {
            for (int i = 0; i < diffBoardItem.Count; i++)
            {
                if (diffBoardItem[i] != null)
                {
                    DestroyImmediate(diffBoardItem[i].gameObject);
                }
            }
            diffBoardItem.Clear();
        }
    }



    /// <summary>
    /// Mode flags read by CheckMass: coverCheck draws reach, attackCheck draws attack previews,
    /// neither changes the board; pursueCheck is set only around the CheckMove call in Attack.
    /// </summary>
    private bool coverCheck = false;
    private bool attackCheck = false;
    bool pursueCheck = false;

    /// <summary>
    /// Fixed seven-unit tutorial decks. The fifth entries carry 87 and 120 as their third argument,
    /// matching the two tutorial leader constants.
    /// </summary>
    private UserUnitDto[] tutorialUserDeck = new UserUnitDto[]
    {
        new UserUnitDto(1, 1, 16, 1, 0, string.Empty, 1),
        new UserUnitDto(1, 1, 18, 1, 0, string.Empty, 2),
        new UserUnitDto(1, 1, 40, 1, 0, string.Empty, 3),
        new UserUnitDto(1, 1, 32, 1, 0, string.Empty, 4),
        new UserUnitDto(1, 1, 87, 1, 0, string.Empty, 5),
        new UserUnitDto(1, 1, 26, 1, 0, string.Empty, 6),
        new UserUnitDto(1, 1, 28, 1, 0, string.Empty, 7),
    };
    private UserUnitDto[] tutorialEnemyDeck = new UserUnitDto[]
    {
        new UserUnitDto(1, 1, 42, 1, 0, string.Empty, 1),
        new UserUnitDto(1, 1, 5, 1, 0, string.Empty, 2),
        new UserUnitDto(1, 1, 13, 1, 0, string.Empty, 3),
        new UserUnitDto(1, 1, 9, 1, 0, string.Empty, 4),
        new UserUnitDto(1, 1, 120, 5, 0, string.Empty, 5),
        new UserUnitDto(1, 1, 35, 1, 0, string.Empty, 6),
        new UserUnitDto(1, 1, 36, 1, 0, string.Empty, 7),
    };

    /// <summary>
    /// Mode switches set before the scene starts; White, CheckEnemyMove and SetResult branch on
    /// them.
    /// </summary>
    public static bool Stage = false;
    public static bool Tutorial = false;
    /// <summary>
    /// Leader portraits used by SetResult in the tutorial.
    /// </summary>
    public const int TutorialEnemyLeaderID = 120;
    public const int TutorialUserLeaderID = 87;

    /// <summary>
    /// Tutorial deck for the requested side.
    /// </summary>
    public UserUnitDto[] GetTutorialDeck(bool isPlayer)
    {
        return (isPlayer ? tutorialUserDeck : tutorialEnemyDeck);
    }

    [SerializeField]
    GameObject tutorialDialog = null;

    /// <summary>
    /// Prompts used by index: 0 and 1 shown at turns 18 and 20, 2 and 3 hidden when the matching
    /// square is chosen.
    /// </summary>
    [SerializeField]
    GameObject[] tutorialObjes = null;

    /// <summary>
    /// Shows the tutorial dialog when Tutorial is set.
    /// </summary>
    void TutorialInit()
    {
        tutorialDialog.SetActive(Tutorial);
    }

    /// <summary>
    /// After the frame ends and nothing is moving, shows the prompt for turn 18 or 20.
    /// </summary>
    public IEnumerator TutorialTurnStart(int turn)
    {
        yield return new WaitForEndOfFrame();
        while (NowMoving())
        {
            yield return null;
        }
        if (turn == 18)
        {
            tutorialObjes[0].SetActive(true);
        }
        else if (turn == 20)
        {
            tutorialObjes[1].SetActive(true);
        }
    }

    /// <summary>
    /// Allows hand index 4 on turn 18 and hand index 5 on turn 20; every other choice is refused.
    /// </summary>
    public bool TutorialHandCheck(HandItem handItem)
    {
        if (gameInfo.turn == 18 && handItem.unitManager.index == 4)
        {
            return true;
        }
        if (gameInfo.turn == 20 && handItem.unitManager.index == 5)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Accepts x = 3, y = 4 on turn 18 and x = 4, y = 4 on turn 20, hiding the matching prompt; any
    /// other square or a null square is refused.
    /// </summary>
    public bool TutorialSetBoardCheck(MassEffect massEffect)
    {
        if (massEffect == null)
        {
            return false;
        }
        if (gameInfo.turn == 18 && massEffect.x == 3 && massEffect.y == 4)
        {
            tutorialObjes[2].SetActive(false);
            return true;
        }
        if (gameInfo.turn == 20 && massEffect.x == 4 && massEffect.y == 4)
        {
            tutorialObjes[3].SetActive(false);
            return true;
        }
        return false;
    }

    public void TutorialAction(int index)
    {
        if (!Tutorial) { return; }
        if (index == 0)
        {
        }
        else if (index == 1)
        {
            // Array order is [y, x], so index 1 places on x = 3, y = 4 and index 2 on x = 4, y =
            // 4, each only if the square accepts the selected unit.
            MassEffect hitMassEffect = massEffectArray[4, 3];
            if (hitMassEffect != null && handManager.currentHandItem != null && hitMassEffect.GetCanPut())
            {
                handManager.SetBoardSuccess(hitMassEffect, false);
            }
        }
        else if (index == 2)
        {
            MassEffect hitMassEffect = massEffectArray[4, 4];
            if (hitMassEffect != null && handManager.currentHandItem != null && hitMassEffect.GetCanPut())
            {
                handManager.SetBoardSuccess(hitMassEffect, false);
            }
        }
    }

    /// <summary>
    /// Units queued to counterattack; AddCounterAttack fills it without duplicates and
    /// CounterAttack drains and clears it.
    /// </summary>
    List<UnitManager> counterAttackList = new List<UnitManager>();
    /// <summary>
    /// Units with turn-end skills, registered on their First attack.
    /// </summary>
    List<UnitManager> turnEndSkillUnitList = new List<UnitManager>();
    /// <summary>
    /// Active board-wide skills; their turn counts run down in DecreaseTurnFieldSkillAll.
    /// </summary>
    List<FieldSkill> fieldSkillList = new List<FieldSkill>();
    /// <summary>
    /// Units whose skills react to board events (placements, deaths, turn starts).
    /// </summary>
    List<UnitManager> fieldSkillUnitList = new List<UnitManager>();
    /// <summary>
    /// Units whose skills affect units standing on squares they reach, tested with
    /// CheckOnMassEffect.
    /// </summary>
    public List<UnitManager> rangeSkillUnitList = new List<UnitManager>();

    /// <summary>
    /// Empties the skill lists on Reset; counterAttackList is emptied by CounterAttack instead.
    /// </summary>
    void InitSkill()
    {
        turnEndSkillUnitList.Clear();
        fieldSkillList.Clear();
        fieldSkillUnitList.Clear();
        rangeSkillUnitList.Clear();
    }

    /// <summary>
    /// Placement skills in three phases: the placed unit's own skill by id, then SetBoard field
    /// skills, then same-side field-skill units and range-skill units that buff it; finally its
    /// status icon is set and damage numbers refresh. Each branch sets cutIn so the portrait is
    /// shown once for all affected targets.
    /// </summary>
    private IEnumerator CheckSkillSetBoard(UnitManager um)
    {
        if (um.CanUseSkill())
        {
            List<UnitManager> effectTarget = new List<UnitManager>();
            bool cutIn = false;
            // 1/2: HP and permanent attack rise by power when this side owns more squares than the
            // other.
            if (um.mstSkill.id == 1 || um.mstSkill.id == 2)
            {
                if (GetMassNum(um.isPlayer) > GetMassNum(!um.isPlayer))
                {
                    um.HpUp(um.mstSkill.power);
                    um.PermanentAtkBuffUp(um.mstSkill.power);
                    effectTarget.Add(um);
                    cutIn = true;
                }
            }
            else if (um.mstSkill.id == 81 || um.mstSkill.id == 82)
            {
                // 81/82: the same bonus once the turn number reaches the skill's turn while this
                // side owns 10 squares or fewer.
                if (gameInfo.GetTurnNum() >= um.mstSkill.turn && GetMassNum(um.isPlayer) <= 10)
                {
                    um.HpUp(um.mstSkill.power);
                    um.PermanentAtkBuffUp(um.mstSkill.power);
                    effectTarget.Add(um);
                    cutIn = true;
                }
            }
            else if (um.mstSkill.id == 91 || um.mstSkill.id == 92)
            {
                // 91/92: attack rises when the own square's GetGradationNum for this side is above
                // 1.
                int amalgamationCount = massEffectArray[um.y, um.x].GetGradationNum(um.isPlayer);

                if (amalgamationCount > 1)
                {
                    um.PermanentAtkBuffUp(um.mstSkill.power);
                    effectTarget.Add(um);
                    cutIn = true;
                }
            }
            else if (um.mstSkill.id == 30)
            {
                // 30: attack rises by power per opposing unit; power 5 with 3 enemy units gives
                // +15.
                int boardItemNum = GetBoardItemNum(!um.isPlayer);
                if (boardItemNum > 0)
                {
                    um.PermanentAtkBuffUp(um.mstSkill.power * boardItemNum);
                    effectTarget.Add(um);
                    cutIn = true;
                }
            }
            else if (um.mstSkill.id == 67 || um.mstSkill.id == 68)
            {
                // 67/68: attack rises by power per FU on this side, e.g. 4 pawns at power 5 gives
                // +20.
                List<BoardItem> buList = GetMyBoardItemList(um.isPlayer);
                int pawnCount = 0;
                BoardItem bi = null;
                for (int i = 0, iMax = buList.Count; i < iMax; i++) {
                    bi = buList[i];
                    if (bi != null && bi.unitManager.pieceType == PieceType.FU)
                    {
                        pawnCount++;
                    }
                }
                if (pawnCount > 0)
                {
                    um.PermanentAtkBuffUp(um.mstSkill.power * pawnCount);
                    effectTarget.Add(um);
                    cutIn = true;
                }
            }
            else if (um.mstSkill.id == 57)
            {
                // 57: attack rises when no living ally stands on any square this unit reaches.
                if (GetMyMassEffectOnUnit(um, false, false).Count <= 0)
                {
                    um.PermanentAtkBuffUp(um.mstSkill.power);
                    effectTarget.Add(um);
                    cutIn = true;
                }
            }
            else if (um.mstSkill.id == 24)
            {
                // 24: adds DamageDown with power / 10 in integer division (35 gives 3) unless one
                // is present; the defence bonus is applied later in CheckSkillAttack.
                effectTarget.Add(um);
                if (um.GetStatusEffect(StatusEffectCategory.DamageDown) == null)
                {
                    um.AddStatusEffect(StatusEffectCategory.DamageDown, um.mstSkill.power / 10);
                }
                cutIn = true;
            }
            else if (um.mstSkill.id == 72)
            {
                effectTarget.Add(um);
                cutIn = true;
                // 72: invincible for the skill's turn count.
                um.AddStatusEffect(StatusEffectCategory.Invincible, um.mstSkill.turn);
            }
            else if (um.mstSkill.id == 63)
            {
                // 63: registers a finite TurnStart field skill and plays it at once;
                // PlayFieldSkill shows its own cut-in.
                if (IsAnimation)
                {
                    yield return SetFieldSkill
                        (um.mstSkill, um.unitId, um.isPlayer, false, true, FieldSkillCategory.TurnStart);
                }
                else
                {
                    StartCoroutine(SetFieldSkill
                        (um.mstSkill, um.unitId, um.isPlayer, false, true, FieldSkillCategory.TurnStart));
                }
            }
            else if (um.mstSkill.id == 77 || um.mstSkill.id == 78)
            {
                // 77/78: heals every living ally standing on a square this unit reaches.
                List<UnitManager> unitList = GetMyMassEffectOnUnit(um, false, false);
                for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                {
                    unitList[i].HpRecover(um.mstSkill.power);
                    effectTarget.Add(unitList[i]);
                    cutIn = true;
                }
            }
            // A second if chain; its ids differ from the first chain's, so at most one branch
            // across both runs for a unit.
            if (um.mstSkill.id == 61 || um.mstSkill.id == 62)
            {
                List<UnitManager> unitList = GetMyMassEffectOnUnit(um, false, false);
                for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                {
                    // The callback reports whether the status was applied; only applied targets
                    // are shown in the cut-in.
                    unitList[i].AddStatusEffect(StatusEffectCategory.StatusEffectCut, um.mstSkill.turn, um.mstSkill.power, (b) => {
                        if (b)
                        {
                            effectTarget.Add(unitList[i]);
                            cutIn = true;
                        }
                    });
                }
            }
            else if (um.mstSkill.id == 52)
            {
                // 52: cures allies on reached squares; 53 cures every unit on this side; only
                // units actually cured are shown.
                List<UnitManager> unitList = GetMyMassEffectOnUnit(um, false, false);
                for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                {
                    if (unitList[i].CureStatusEffect())
                    {
                        effectTarget.Add(unitList[i]);
                        cutIn = true;
                    }
                }
            }
            else if (um.mstSkill.id == 53)
            {
                List<BoardItem> buList = GetMyBoardItemList(um.isPlayer);
                BoardItem bi = null;
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    bi = buList[i];
                    if (bi == null) { continue; }
                    if (bi.unitManager.CureStatusEffect())
                    {
                        effectTarget.Add(bi.unitManager);
                        cutIn = true;
                    }
                }
            }
            else if (um.mstSkill.id == 75 || um.mstSkill.id == 76)
            {
                // 75/76: cures and heals allies on reached squares.
                List<UnitManager> unitList = GetMyMassEffectOnUnit(um, false, false);
                for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                {
                    unitList[i].CureStatusEffect();
                    unitList[i].HpRecover(um.mstSkill.power);
                    effectTarget.Add(unitList[i]);
                    cutIn = true;
                }
            }
            else if (um.mstSkill.id == 4 || um.mstSkill.id == 5)
            {
                // 4/5: while the turn number is at most power and this side leads in squares,
                // allies on reached squares become invincible.
                if (gameInfo.GetTurnNum() <= um.mstSkill.power
                    && GetMassNum(um.isPlayer) > GetMassNum(!um.isPlayer))
                {
                    List<UnitManager> unitList = GetMyMassEffectOnUnit(um, false, false);
                    for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                    {
                        unitList[i].AddStatusEffect(StatusEffectCategory.Invincible, um.mstSkill.turn, um.mstSkill.power, (b) => {
                            if (b)
                            {
                                effectTarget.Add(unitList[i]);
                                cutIn = true;
                            }
                        });
                    }
                }
            }
            else if (um.mstSkill.id == 12)
            {
                // 12: from turn 5 with the square lead, sets skillUse to 1 and adds DamageDown;
                // CheckSkillAttack's defence branch for 12 checks skillUse 1.
                if (gameInfo.GetTurnNum() >= 5 && GetMassNum(um.isPlayer) > GetMassNum(!um.isPlayer))
                {
                    um.skillUse = 1;
                    effectTarget.Add(um);
                    cutIn = true;
                    if (um.GetStatusEffect(StatusEffectCategory.DamageDown) == null)
                    {
                        um.AddStatusEffect(StatusEffectCategory.DamageDown, um.mstSkill.turn);
                    }
                }
            }
            else if (um.mstSkill.id == 97 || um.mstSkill.id == 98)
            {
                // 97/98: registers a field skill with no turn limit that later buffs each placed
                // ally, unless this is the last turn.
                if (GetMassNum(um.isPlayer) <= 10 
                    && gameInfo.GetTurnNum() >= um.mstSkill.turn
                    && !gameInfo.IsLastTurn())
                {
                    if (IsAnimation)
                    {
                        yield return SetFieldSkill
                            (um.mstSkill, um.unitId, um.isPlayer, true, false, FieldSkillCategory.SetBoard);
                    }
                    else
                    {
                        StartCoroutine(SetFieldSkill
                            (um.mstSkill, um.unitId, um.isPlayer, true, false, FieldSkillCategory.SetBoard));
                    }
                    cutIn = true;
                }
            }
            else if (um.mstSkill.id == 111 || um.mstSkill.id == 112)
            {
                // 111/112: registers a FieldBuff skill that DefenceBadStatusEffect reads; every
                // unit on this side is shown as affected.
                if (IsAnimation)
                {
                    yield return SetFieldSkill
                        (um.mstSkill, um.unitId, um.isPlayer, false, false, FieldSkillCategory.FieldBuff);
                }
                else
                {
                    StartCoroutine(SetFieldSkill
                        (um.mstSkill, um.unitId, um.isPlayer, false, false, FieldSkillCategory.FieldBuff));
                }
                effectTarget.AddRange(GetMyBoardItemUnitList(um.isPlayer));
                cutIn = true;
            }
            else if (um.mstSkill.id == 126)
            {
                // 126: registers a field skill on the opposing side with one extra turn;
                // PlayFieldSkill lowers the attack of each unit that side places.
                if (IsAnimation)
                {
                    yield return SetFieldSkill
                        (um.mstSkill, um.unitId, !um.isPlayer, false, false, FieldSkillCategory.SetBoard, 1);
                }
                else
                {
                    StartCoroutine(SetFieldSkill
                        (um.mstSkill, um.unitId, !um.isPlayer, false, false, FieldSkillCategory.SetBoard, 1));
                }
                cutIn = true;
            }
            else if (um.mstSkill.id == 130 || um.mstSkill.id == 131)
            {
                // 130/131: defence rises by power per unit on this side.
                int boardItemNum = GetBoardItemNum(um.isPlayer);
                if (boardItemNum > 0)
                {
                    um.PermanentDefBuffUp(um.mstSkill.power * boardItemNum);
                    effectTarget.Add(um);
                    cutIn = true;
                }
            }

            if (cutIn)
            {
                if (IsAnimation)
                {
                    yield return CutInAnimation(um, effectTarget);
                }
            }
        }

        UnitManager u = null;

        // SetBoard field skills act on the placed unit; PlayFieldSkill lets only skills whose side
        // is on move do so.
        if (IsAnimation)
        {
            yield return PlayFieldSkillAll(FieldSkillCategory.SetBoard, um);
        }
        else
        {
            StartCoroutine(PlayFieldSkillAll(FieldSkillCategory.SetBoard, um));
        }

        // Same-side field-skill units buff the newcomer: 49/50 attack, 124/125 HP.
        for (int i = 0, iMax = fieldSkillUnitList.Count; i < iMax; i++)
        {
            u = fieldSkillUnitList[i];

            if (u == null || !u.CanUseSkill()) { continue; }
            if (u.isPlayer != um.isPlayer) { continue; }
            if (u.mstSkill.id == 49 || u.mstSkill.id == 50)
            {
                um.PermanentAtkBuffUp(u.mstSkill.power);
                if (IsAnimation)
                {
                    yield return CutInAnimation(u, um);
                }
            }
            else if (u.mstSkill.id == 124 || u.mstSkill.id == 125)
            {
                um.HpUp(u.mstSkill.power);
                if (IsAnimation)
                {
                    yield return CutInAnimation(u, um);
                }
            }
        }

        // Same-side range-skill units that reach the newcomer's square buff it: 42 attack, 95/96
        // HP regeneration.
        for (int i = 0, iMax = rangeSkillUnitList.Count; i < iMax; i++)
        {
            u = rangeSkillUnitList[i];

            if (u == null || !u.CanUseSkill()) { continue; }
            if (u == um) { continue; }
            if (u.isPlayer != um.isPlayer) { continue; }
            bool cutIn = false;
            if (u.mstSkill.id == 42)
            {
                if (CheckOnMassEffect(u, um))
                {
                    um.PermanentAtkBuffUp(u.mstSkill.power);
                    cutIn = true;
                }
            }
            else if (u.mstSkill.id == 95 || u.mstSkill.id == 96)
            {
                if (CheckOnMassEffect(u, um))
                {
                    um.AddStatusEffect(StatusEffectCategory.HpRegenerate, u.mstSkill.turn, u.mstSkill.power, (b) => { if (b) { cutIn = true; } });
                }
            }
            if (cutIn)
            {
                if (IsAnimation)
                {
                    yield return CutInAnimation(u, um);
                }
            }
        }

        // Adds the icon status for this unit's skill, if it has one.
        SetStatusIcon(um);

        PlayDamageAnimation();

    }

    /// <summary>
    /// Counts non-null units on one side.
    /// </summary>
    private int GetBoardItemNum(bool isPlayer)
    {
        int num = 0;

        List<BoardItem> biList = isPlayer ? playerBoardItemList : enemyBoardItemList;
        BoardItem bi = null;
        for (int i = 0, iMax = biList.Count; i < iMax; i++)
        {
            bi = biList[i];
            if (bi != null)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Skills triggered by promotion: 107/108 raise its attack, 105/106 its defence, 64/65 raise
    /// every ally's defence and give each a DamageDown with no turn limit when none is present.
    /// </summary>
    private IEnumerator CheckSkillPromote(UnitManager um)
    {
        if (!um.CanUseSkill())
        {
            yield break;
        }
        List<UnitManager> effectTarget = new List<UnitManager>();

        bool cutIn = false;
        if (um.mstSkill.id == 107 || um.mstSkill.id == 108)
        {
            um.PermanentAtkBuffUp(um.mstSkill.power);
            effectTarget.Add(um);
            cutIn = true;
        }
        else if (um.mstSkill.id == 105 || um.mstSkill.id == 106)
        {
            um.PermanentDefBuffUp(um.mstSkill.power);
            effectTarget.Add(um);
            cutIn = true;
        }
        else if (um.mstSkill.id == 64 || um.mstSkill.id == 65)
        {
            List<UnitManager> uList = GetMyBoardItemUnitList(um.isPlayer);
            for (int i = 0, iMax = uList.Count; i < iMax; i++)
            {
                UnitManager u = uList[i];
                u.PermanentDefBuffUp(um.mstSkill.power);
                if (u.GetStatusEffect(StatusEffectCategory.DamageDown) == null)
                {
                    u.AddStatusEffect(StatusEffectCategory.DamageDown, UnitManager.Infinite);
                }
                effectTarget.Add(u);
                cutIn = true;
            }
        }

        if (cutIn)
        {
            if (IsAnimation)
            {
                yield return CutInAnimation(um, effectTarget);
            }
        }
    }

    /// <summary>
    /// Attack-time skills, applied in order: the attacker's own skill, First-only statuses on
    /// defenders, the attacker's range allies, defender 66 narrowing the target list, defender
    /// defence skills and First-only retaliation, defenders' range allies, and finally First-only
    /// pursuit arming. buList is the live battleUnitList, so removals here change who is hit.
    /// </summary>
    private IEnumerator CheckSkillAttack(UnitManager atk, List<UnitManager> buList, AttackCategory category)
    {
        UnitManager def = null;

        if (atk.CanUseSkill())
        {
            List<UnitManager> effectTarget = new List<UnitManager>();
            bool cutIn = false;

            List<MassEffect> skill113Target = new List<MassEffect>();

            // Most attacker branches call AttackerAtkBuffUp on the defenders that meet the
            // branch's condition.
            if (atk.mstSkill.id == 7 || atk.mstSkill.id == 8)
            {
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    def = buList[i];
                    // 7/8: defenders whose pieceType comes after OU in PieceType.
                    if (def != null && def.pieceType > PieceType.OU)
                    {
                        def.AttackerAtkBuffUp(atk.mstSkill.power);

                        effectTarget.Add(atk);
                        cutIn = true;
                    }
                }
            }
            else if (atk.mstSkill.id == 25 || atk.mstSkill.id == 26)
            {
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    def = buList[i];
                    if (def != null && def.atk > atk.atk)
                    {
                        def.AttackerAtkBuffUp(atk.mstSkill.power);
                        effectTarget.Add(atk);
                        cutIn = true;
                    }
                }
            }
            else if (atk.mstSkill.id == 36)
            {
                // 36: only when exactly one defender was found.
                if (buList.Count == 1)
                {
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            def.AttackerAtkBuffUp(atk.mstSkill.power);
                            effectTarget.Add(atk);
                            cutIn = true;
                        }
                    }
                }
            }
            else if (atk.mstSkill.id == 46 || atk.mstSkill.id == 47)
            {
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    def = buList[i];
                    if (def != null && def.pieceType == PieceType.OU)
                    {
                        def.AttackerAtkBuffUp(atk.mstSkill.power);
                        effectTarget.Add(atk);
                        cutIn = true;
                    }
                }
            }
            else if (atk.mstSkill.id == 60)
            {
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    def = buList[i];
                    if (def != null)
                    {
                        if (def.pieceType == PieceType.HI || def.pieceType == PieceType.RY)
                        {
                            def.AttackerAtkBuffUp(atk.mstSkill.power);
                            effectTarget.Add(atk);
                            cutIn = true;
                        }
                    }
                }
            }
            else if (atk.mstSkill.id == 99 || atk.mstSkill.id == 100)
            {
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    def = buList[i];
                    if (def != null && def.atk < atk.atk)
                    {
                        def.AttackerAtkBuffUp(atk.mstSkill.power);
                        effectTarget.Add(atk);
                        cutIn = true;
                    }
                }
            }
            else if (atk.mstSkill.id == 48)
            {
                // 48: fires once after CheckSkillSurvival set skillUse to -1; gives a one-time
                // attack bonus and removes the CounterAttack status.
                if (atk.skillUse == -1)
                {
                    atk.skillUse = 1;
                    atk.TemporaryAtkBuffUp(atk.mstSkill.power);
                    atk.DeleteStatusEffect(StatusEffectCategory.CounterAttack);
                    effectTarget.Add(atk);
                    cutIn = true;
                }
            }
            else if (atk.mstSkill.id == 18)
            {
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    def = buList[i];
                    if (def != null && def.pieceType == PieceType.KA)
                    {
                        def.AttackerAtkBuffUp(atk.mstSkill.power);
                        effectTarget.Add(atk);
                        cutIn = true;
                    }
                }
            }
            else if (atk.mstSkill.id == 79 || atk.mstSkill.id == 80)
            {
                // 79/80: lowers each defender's defence for this battle.
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    def = buList[i];
                    if (def != null)
                    {
                        def.TemporaryDefBuffUp(-atk.mstSkill.power);
                        effectTarget.Add(def);
                        cutIn = true;
                    }
                }
            }
            else if (atk.mstSkill.id == 127 || atk.mstSkill.id == 128)
            {
                // 127/128: once per unit, when at least two defenders are hit, defence rises
                // permanently.
                if (buList.Count >= 2 && atk.skillUse != 1)
                {
                    atk.skillUse = 1;
                    atk.PermanentDefBuffUp(atk.mstSkill.power);
                    effectTarget.Add(atk);
                    cutIn = true;
                }
            }

            // Statuses inflicted only by a First attack, not by counters, promotion or pursuit.
            if (category == AttackCategory.First)
            {
                if (atk.mstSkill.id == 6)
                {
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            // Each defender gets the status with the skill's turn and power; only
                            // defenders on whom it was applied are shown.
                            def.AddStatusEffect(StatusEffectCategory.Poizon, atk.mstSkill.turn, atk.mstSkill.power, (b) => { if (b) { effectTarget.Add(def); cutIn = true; } });
                        }
                    }
                }
                else if (atk.mstSkill.id == 9)
                {
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            def.AddStatusEffect(StatusEffectCategory.Silence, atk.mstSkill.turn, atk.mstSkill.power, (b) => { if (b) { effectTarget.Add(def); cutIn = true; } });
                        }
                    }
                }
                else if (atk.mstSkill.id == 19 || atk.mstSkill.id == 20)
                {
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            def.AddStatusEffect(StatusEffectCategory.DamageUp, atk.mstSkill.turn, atk.mstSkill.power, (b) => { if (b) { effectTarget.Add(def); cutIn = true; } });
                        }
                    }
                }
                else if (atk.mstSkill.id == 21)
                {
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            // 21: deadly poison with no turn limit.
                            def.AddStatusEffect(StatusEffectCategory.DeadlyPoison, UnitManager.Infinite, atk.mstSkill.power, (b) => { if (b) { effectTarget.Add(def); cutIn = true; } });
                        }
                    }
                }
                else if (atk.mstSkill.id == 27)
                {
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            def.AddStatusEffect(StatusEffectCategory.Weakness, atk.mstSkill.turn, atk.mstSkill.power, (b) => { if (b) { effectTarget.Add(def); cutIn = true; } });
                        }
                    }
                }
                else if (atk.mstSkill.id == 54)
                {
                    // 54 and 115/116: every living unit on a square a defender reaches and on the
                    // defender's side, the defender included, is collected once and then receives
                    // the debuff.
                    List<UnitManager> targetList = new List<UnitManager>();
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            List<UnitManager> ddList = GetMyMassEffectOnUnit(def, false, true);
                            for (int j = 0, jMax = ddList.Count; j < jMax; j++)
                            {
                                UnitManager um = ddList[j];
                                if (!targetList.Contains(um))
                                {
                                    targetList.Add(um);
                                }
                            }
                        }
                    }
                    for (int i = 0, iMax = targetList.Count; i < iMax; i++)
                    {
                        targetList[i].AddStatusEffect(StatusEffectCategory.AtkDown, UnitManager.Infinite, atk.mstSkill.power, (b) => { if (b) { effectTarget.Add(targetList[i]); cutIn = true; } });
                    }
                }
                else if (atk.mstSkill.id == 115 || atk.mstSkill.id == 116)
                {
                    List<UnitManager> targetList = new List<UnitManager>();
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            List<UnitManager> ddList = GetMyMassEffectOnUnit(def, false, true);
                            for (int j = 0, jMax = ddList.Count; j < jMax; j++)
                            {
                                UnitManager um = ddList[j];
                                if (!targetList.Contains(um))
                                {
                                    targetList.Add(um);
                                }
                            }
                        }
                    }
                    for (int i = 0, iMax = targetList.Count; i < iMax; i++)
                    {
                        targetList[i].AddStatusEffect(StatusEffectCategory.Emptiness, atk.mstSkill.turn, atk.mstSkill.power, 
                        (b) => { if (b) { effectTarget.Add(targetList[i]); cutIn = true; } });
                    }
                }
                else if(atk.mstSkill.id == 113 || atk.mstSkill.id == 114)
                {
                    // 113/114: the squares left and right of each defender are blocked for the
                    // defender's side for the skill's turn count; empty squares owned by that side
                    // are then animated with effect 14.
                    List<MassEffect> meList = new List<MassEffect>();
                    for (int i = 0, iMax = buList.Count; i < iMax; i++)
                    {
                        def = buList[i];
                        if (def != null)
                        {
                            MassEffect me = GetMassEffect(def.x - 1, def.y);
                            if (me != null && !meList.Contains(me))
                            {
                                meList.Add(me);
                            }

                            me = GetMassEffect(def.x + 1, def.y);
                            if (me != null && !meList.Contains(me))
                            {
                                meList.Add(me);
                            }
                        }
                    }
                    for (int i = 0, iMax = meList.Count; i < iMax; i++)
                    {
                        MassEffect me = meList[i];

                        if (atk.isPlayer)
                        {
                            me.cantPutEnemy = atk.mstSkill.turn;
                            if (me.massType == MassEffect.MassType.Enemy && me.GetOnUnit() == null)
                            {
                                skill113Target.Add(me);
                            }
                        }
                        else
                        {
                            me.cantPutPlayer = atk.mstSkill.turn;
                            if (me.massType == MassEffect.MassType.Player && me.GetOnUnit() == null)
                            {
                                skill113Target.Add(me);
                            }
                        }
                        
                    }
                    effectTarget.Add(atk);
                    cutIn = true;
                }
            }



            // Square animations play only after the portrait, and only when animating.
            if (cutIn)
            {
                if (IsAnimation)
                {
                    yield return CutInAnimation(atk, effectTarget);
                    if (skill113Target.Count > 0)
                    {
                        yield return MassEffectAnimation(skill113Target, 14);
                    }
                }
            }
        }

        // Walked backward so branch 119/120 can remove its unit without skipping the next one.
        for (int i = rangeSkillUnitList.Count - 1; i >= 0; i--)
        {
            UnitManager u = rangeSkillUnitList[i];

            if (u == null || !u.CanUseSkill()) { continue; }
            if (u == atk) { continue; }
            if (u.isPlayer != atk.isPlayer) { continue; }
            if (u.mstSkill.id == 33)
            {
                if (CheckOnMassEffect(u, atk))
                {
                    atk.TemporaryAtkBuffUp(u.mstSkill.power);
                    if (IsAnimation)
                    {
                        yield return CutInAnimation(u, atk);
                    }
                }
            }
            else if (u.mstSkill.id == 58 || u.mstSkill.id == 59)
            {
                if (CheckOnMassEffect(u, atk))
                {
                    atk.TemporaryAtkBuffUp(u.mstSkill.power);
                    if (IsAnimation)
                    {
                        yield return CutInAnimation(u, atk);
                    }
                }
            }
            else if (u.mstSkill.id == 119 || u.mstSkill.id == 120)
            {
                if (u.hp > 1)
                {
                    if (CheckOnMassEffect(u, atk))
                    {
                        // 119/120: the ally loses max(1, ceil(hp × power / 100)) HP and the
                        // attacker gains that much attack permanently. Example: hp 7 and power 30
                        // give ceil(2.1) = 3, leaving 4 HP and +3 attack. It is then removed from
                        // the range list, so it fires once.
                        int lostHp = Mathf.Max(1, Mathf.CeilToInt((float)u.hp * (float)u.mstSkill.power / 100f));
                        if (lostHp > 0)
                        {

                            u.hp -= lostHp;
                            u.boardItem.SetHpBar();
                            gameInfo.SetDamage(u.x, u.y, lostHp, false);
                            gameInfo.SetDamageAnimation(u.x, u.y, false);
                            
                            atk.PermanentAtkUp(lostHp);
                            if (IsAnimation)
                            {
                                yield return CutInAnimation(u, atk);
                            }

                            rangeSkillUnitList.RemoveAt(i);
                        }
                    }
                }
            }
            else if (u.mstSkill.id == 40 || u.mstSkill.id == 41)
            {
                // 40/41: records a damage-absorb entry from this ally on the attacker.
                if (CheckOnMassEffect(u, atk))
                {
                    atk.damageAbsorbList.Add(new UnitManager.DamageAbsorb(u, u.mstSkill.power));
                    if (IsAnimation)
                    {
                        yield return CutInAnimation(u, atk);
                    }
                }
            }
        }

        // Skill 66: when more than one defender is hit, the first defender with it keeps only
        // itself in buList, marks the others obstructed, and sets its damage debuff to the
        // original count. Example: A, B (66), C leaves [B] with damageUpDebuff 3.
        for (int i = 0, iMax = buList.Count; i < iMax; i++)
        {
            def = buList[i];
            if (def == null || !def.CanUseSkill()) { continue; }
            if (def.mstSkill.id == 66 && buList.Count > 1)
            {
                List<UnitManager> effectTarget = new List<UnitManager>();
                def.damageUpDebuff = buList.Count;
                for (int j = buList.Count - 1; j >= 0; j--)
                {
                    if (buList[j] != def)
                    {
                        buList[j].isObstruct = true;
                        effectTarget.Add(buList[j]);
                        buList.RemoveAt(j);
                    }
                }
                if (IsAnimation)
                {
                    yield return CutInAnimation(def, def);
                    yield return CutInAnimation(def, effectTarget, false, "_1");
                }
                break;
            }
        }
        // Set when a defence bonus applied; pursuit skills 70/71 read it below.
        bool useDefBuff = false;
        for (int i = 0, iMax = buList.Count; i < iMax; i++)
        {
            def = buList[i];
            if (def == null || !def.CanUseSkill()) { continue; }
            if (def.mstSkill.id == 13 || def.mstSkill.id == 14)
            {
                if (GetBoardItemNum(def.isPlayer) < GetBoardItemNum(!def.isPlayer))
                {
                    def.TemporaryDefBuffUp(def.mstSkill.power);
                    useDefBuff = true;
                    if (IsAnimation)
                    {
                        yield return CutInAnimation(def, def);
                    }
                }
            }
            else if (def.mstSkill.id == 24)
            {
                // 24: the bonus fades by 10 per turn the defender has been on the board: power 50
                // at turn 2 gives 30, and from turn 5 on nothing.
                int value = def.mstSkill.power - (def.turn * 10);
                if (value > 0)
                {
                    def.TemporaryDefBuffUp(value);
                    useDefBuff = true;
                }
            }
            else if (def.mstSkill.id == 72)
            {
                // 72: a flat 100 while turns remain; it does not set useDefBuff.
                if ((def.mstSkill.turn - def.turn) > 0)
                {
                    def.TemporaryDefBuffUp(100);
                }
            }
            else if (def.mstSkill.id == 87 || def.mstSkill.id == 88)
            {
                // 87/88: power times every unit on the board.
                int buCount = GetBoardItemNum(def.isPlayer) + GetBoardItemNum(!def.isPlayer);
                def.TemporaryDefBuffUp(def.mstSkill.power * buCount);
                useDefBuff = true;
                if (IsAnimation)
                {
                    yield return CutInAnimation(def, def);
                }
            }
            else if (def.mstSkill.id == 69)
            {
                // 69: allowed while skillUse is below 2, each use costing 20 attack permanently.
                if (2 - def.skillUse > 0)
                {
                    def.skillUse++;
                    def.PermanentAtkBuffUp(-20);
                    def.TemporaryDefBuffUp(def.mstSkill.power);
                    useDefBuff = true;
                    if (IsAnimation)
                    {
                        yield return CutInAnimation(def, def);
                    }
                }
            }
            else if (def.mstSkill.id == 101 || def.mstSkill.id == 102)
            {
                // 101/102: active after CheckSkillDead armed it (turn reset to 0, skillUse 1)
                // until its turn passes the skill's turn.
                if (def.mstSkill.turn >= def.turn && def.skillUse == 1)
                {
                    def.TemporaryDefBuffUp(def.mstSkill.power);
                }
            }
            else if (def.mstSkill.id == 12)
            {
                if (def.turn < def.mstSkill.turn && def.skillUse == 1)
                {
                    def.TemporaryDefBuffUp(def.mstSkill.power);
                    useDefBuff = true;
                    if (IsAnimation)
                    {
                        yield return CutInAnimation(def, def);
                    }
                }
            }

            // 18 is checked with a separate if, so a defender with 18 also gets defence against a
            // KA attacker.
            if (def.mstSkill.id == 18 && atk != null && atk.pieceType == PieceType.KA)
            {
                def.TemporaryDefBuffUp(def.mstSkill.power);
                useDefBuff = true;
                if (IsAnimation)
                {
                    yield return CutInAnimation(def, def);
                }
            }

            // Retaliation on First attacks only: 51 poisons the attacker, 123 adds DamageUp to it,
            // with a cut-in only when the status was applied.
            if (category == AttackCategory.First)
            {
                if (def.mstSkill.id == 51)
                {
                    bool success = false;
                    atk.AddStatusEffect(StatusEffectCategory.Poizon, def.mstSkill.turn, def.mstSkill.power, (b) => { if (b) { success = true; } });
                    if (success)
                    {
                        if (IsAnimation)
                        {
                            yield return CutInAnimation(def, atk);
                        }
                    }
                }
                else if (def.mstSkill.id == 123)
                {
                    bool success = false;
                    atk.AddStatusEffect(StatusEffectCategory.DamageUp, def.mstSkill.turn, def.mstSkill.power, (b) => { if (b) { success = true; } });
                    if (success)
                    {
                        if (IsAnimation)
                        {
                            yield return CutInAnimation(def, atk);
                        }
                    }
                }
            }
        }
        // The side is taken from def, which after the previous loop holds the last defender in
        // buList.
        for (int i = rangeSkillUnitList.Count - 1; i >= 0; i--)
        {
            UnitManager u = rangeSkillUnitList[i];

            if (u == null || !u.CanUseSkill()) { continue; }
            if (u == def) { continue; }
            if (u.isPlayer != def.isPlayer) { continue; }
            // 16/17 protect defenders on reached squares at half HP or below; 73/74 protect all of
            // them.
            if (u.mstSkill.id == 16 || u.mstSkill.id == 17)
            {
                List<UnitManager> effectTarget = new List<UnitManager>();
                for (int j = 0, jMax = buList.Count; j < jMax; j++)
                {
                    def = buList[j];
                    if (def == null) { continue; }
                    if (def != u && CheckOnMassEffect(u, def) && (float)def.hp / (float)def.hpMax <= .5f)
                    {
                        def.TemporaryDefBuffUp(u.mstSkill.power);
                        effectTarget.Add(def);
                    }
                }
                if (IsAnimation && effectTarget.Count > 0)
                {
                    yield return CutInAnimation(u, effectTarget);
                }
            }
            else if (u.mstSkill.id == 73 || u.mstSkill.id == 74)
            {
                List<UnitManager> effectTarget = new List<UnitManager>();
                for (int j = 0, jMax = buList.Count; j < jMax; j++)
                {
                    def = buList[j];
                    if (def == null) { continue; }
                    if (def != u && CheckOnMassEffect(u, def))
                    {
                        def.TemporaryDefBuffUp(u.mstSkill.power);
                        effectTarget.Add(def);
                    }
                }
                if (IsAnimation && effectTarget.Count > 0)
                {
                    yield return CutInAnimation(u, effectTarget);
                }
            }
        }

        // First attacks may arm pursuit here: 70/71 when any defence bonus was used, 22/23 when a
        // defender's type comes after OU; the damage percent is the skill's power.
        if (category == AttackCategory.First && atk.CanUseSkill())
        {
            if (atk.mstSkill.id == 70 || atk.mstSkill.id == 71)
            {
                if (useDefBuff)
                {
                    pursueDamagePercent = atk.mstSkill.power;
                    isPursue = true;
                }
            }
            else if (atk.mstSkill.id == 22 || atk.mstSkill.id == 23)
            {
                bool attackFlag = false;
                for (int i = 0, iMax = buList.Count; i < iMax; i++)
                {
                    def = buList[i];
                    if (def != null && def.pieceType > PieceType.OU)
                    {
                        attackFlag = true;
                    }
                }
                if (attackFlag)
                {
                    pursueDamagePercent = atk.mstSkill.power;
                    isPursue = true;
                }
            }
        }
    }

    /// <summary>
    /// Death reactions in three phases: the dead unit's own skill (15 raises allies' defence,
    /// 109/110 heals allies, 3 queues the dead unit as a counterattacker), then range allies
    /// reaching its square, then field-skill units. isCounter allows counters to be queued.
    /// </summary>
    public IEnumerator CheckSkillDead(UnitManager dead, bool isCounter)
    {
        UnitManager u = null;

        if (dead.CanUseDeadSkill())
        {
            List<UnitManager> effectTarget = new List<UnitManager>();
            bool cutIn = false;

            if (dead.mstSkill.id == 15)
            {
                List<UnitManager> unitList = GetMyMassEffectOnUnit(dead, false, false);
                for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                {
                    unitList[i].PermanentDefBuffUp(dead.mstSkill.power);
                    effectTarget.Add(unitList[i]);
                    cutIn = true;
                }
            }
            else if (dead.mstSkill.id == 109 || dead.mstSkill.id == 110)
            {
                List<UnitManager> unitList = GetMyMassEffectOnUnit(dead, false, false);
                for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                {
                    unitList[i].HpRecover(dead.mstSkill.power);
                    effectTarget.Add(unitList[i]);
                    cutIn = true;
                }
            }
            else if (dead.mstSkill.id == 3)
            {
                // hpCheck false lets CounterAttack use this unit even at 0 HP.
                if (isCounter)
                {
                    dead.hpCheck = false;
                    AddCounterAttack(dead);
                }
            }

            if (cutIn)
            {
                if (IsAnimation)
                {
                    yield return CutInAnimation(dead, effectTarget);
                }
            }
        }


        // 101/102 arm the ally's defence bonus; 103/104 and 117/118 (while turns remain) queue a
        // counter when allowed.
        for (int i = 0, iMax = rangeSkillUnitList.Count; i < iMax; i++)
        {
            u = rangeSkillUnitList[i];
            if (u == null || !u.CanUseSkill()) { continue; }
            if (u == dead) { continue; }
            if (u.isPlayer != dead.isPlayer) { continue; }
            if (u.mstSkill.id == 101 || u.mstSkill.id == 102)
            {
                if (CheckOnMassEffect(u, dead))
                {
                    u.turn = 0;
                    u.skillUse = 1;
                    if (u.GetStatusEffect(StatusEffectCategory.DamageDown) == null)
                    {
                        u.AddStatusEffect(StatusEffectCategory.DamageDown, u.mstSkill.turn + 1);
                    }
                    if (IsAnimation)
                    {
                        yield return CutInAnimation(u, u);
                    }
                }
            }
            else if (u.mstSkill.id == 103 || u.mstSkill.id == 104)
            {
                if (isCounter && CheckOnMassEffect(u, dead))
                {
                    AddCounterAttack(u);
                }
            }
            else if (u.mstSkill.id == 117 || u.mstSkill.id == 118)
            {
                if (isCounter && CheckOnMassEffect(u, dead) && (u.mstSkill.turn - u.turn) > 0)
                {
                    AddCounterAttack(u);
                }
            }
        }

        // 28/29 heal when an enemy FU dies, 39 heals when an ally dies, 10/11 queue a counter
        // while turns remain.
        for (int i = 0, iMax = fieldSkillUnitList.Count; i < iMax; i++)
        {
            u = fieldSkillUnitList[i];

            if (u == null || !u.CanUseSkill()) { continue; }

            if (u.mstSkill.id == 28 || u.mstSkill.id == 29)
            {
                if (u.isPlayer != dead.isPlayer && u.hp > 0)
                {
                    if (dead.pieceType == PieceType.FU)
                    {
                        u.HpRecover(u.mstSkill.power);
                        // u.cutIn limits the portrait to the first time; the healing still applies
                        // each time.
                        if (!u.cutIn)
                        {
                            u.cutIn = true;
                            if (IsAnimation)
                            {
                                yield return CutInAnimation(u, u);
                            }
                        }
                    }
                }
            }
            else if (u.mstSkill.id == 39)
            {
                if (u.isPlayer == dead.isPlayer && u != dead && u.hp > 0)
                {
                    u.HpRecover(u.mstSkill.power);
                    if (!u.cutIn)
                    {
                        u.cutIn = true;
                        if (IsAnimation)
                        {
                            yield return CutInAnimation(u, u);
                        }
                    }
                }
            }
            else if (u.mstSkill.id == 10 || u.mstSkill.id == 11)
            {
                if (u.isPlayer == dead.isPlayer && u != dead && u.hp > 0 && (u.mstSkill.turn - u.turn) > 0 && isCounter)
                {
                    AddCounterAttack(u);
                }
            }
        }
    }

    /// <summary>
    /// 103/104 gain attack for this counter only.
    /// </summary>
    public void CheckSkillCounter(UnitManager um)
    {
        if (um.mstSkill.id == 103 || um.mstSkill.id == 104)
        {
            um.TemporaryAtkBuffUp(um.mstSkill.power);
        }
    }

    /// <summary>
    /// Each queued unit counterattacks the original attacker while the attacker lives and the unit
    /// is alive or exempt from the HP check; counters do not trigger further counters. The queue is
    /// cleared afterwards.
    /// </summary>
    private IEnumerator CounterAttack(UnitManager atk)
    {
        UnitManager cUnit = null;
        for (int i = 0, iMax = counterAttackList.Count; i < iMax; i++)
        {
            cUnit = counterAttackList[i];
            if (cUnit == null) { continue; }
            if (atk != null && atk.hp > 0)
            {
                if (!cUnit.hpCheck || cUnit.hp > 0)
                {
                    if (IsAnimation)
                    {
                        yield return Attack(cUnit, AttackCategory.Counter, atk);
                    }
                    else
                    {
                        StartCoroutine(Attack(cUnit, AttackCategory.Counter, atk));
                    }
                    continue;
                }
            }
            
            // A 48 unit armed but unable to counter is marked used, so its one-time bonus cannot
            // fire later.
            if (cUnit.mstSkill.id == 48 && cUnit.skillUse == -1)
            {
                cUnit.skillUse = 1;
            }
        }
        counterAttackList.Clear();
    }

    /// <summary>
    /// Queues a unit only once per battle.
    /// </summary>
    private void AddCounterAttack(UnitManager um)
    {
        if (!counterAttackList.Contains(um))
        {
            counterAttackList.Add(um);
        }
    }

    /// <summary>
    /// UnitにかかっているエフェクトのUnitのリストを渡す
    /// </summary>
    /// <param name="um"></param>
    /// <param name="enemyCheck"></param>
    /// <returns></returns>
    private List<UnitManager> GetMyMassEffectOnUnit(UnitManager um, bool enemyCheck, bool includeYourself = false)
    {
        // Collects living units on squares um reaches, same side by default or opposing side with
        // enemyCheck; um itself only with includeYourself, and each unit once.
        List<UnitManager> uList = new List<UnitManager>();
        UnitManager u = null;
        MassEffect me = null;
        for (int i = 0, iMax = um.massEffectList.Count; i < iMax; i++)
        {
            me = um.massEffectList[i];
            if (me == null) { continue; }
            u = me.GetOnUnit();
            if (u != null)
            {
                if (u != um || includeYourself)
                {
                    if (u.hp > 0)
                    {
                        if ((enemyCheck ? u.isPlayer != um.isPlayer : u.isPlayer == um.isPlayer)
                            && !uList.Contains(u))
                        {
                            uList.Add(u);
                        }
                    }
                }
            }
        }
        return uList;
    }

    /// <summary>
    /// True when unit2 stands on a square unit1 reaches.
    /// </summary>
    private bool CheckOnMassEffect(UnitManager unit1, UnitManager unit2)
    {
        MassEffect me = null;
        for (int i = 0, iMax = unit1.massEffectList.Count; i < iMax; i++)
        {
            me = unit1.massEffectList[i];
            if (me == null) { continue; }
            if (me.x == unit2.x && me.y == unit2.y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A copy without destroyed units, so callers can loop while the original lists change.
    /// </summary>
    private List<BoardItem> GetMyBoardItemList(bool isPlayer)
    {
        List<BoardItem> biList = new List<BoardItem>();
        biList.AddRange(isPlayer ? playerBoardItemList : enemyBoardItemList);
        for (int i = biList.Count - 1; i >= 0; i--)
        {
            if (biList[i] == null)
            {
                biList.RemoveAt(i);
            }
        }
        return biList;
    }

    /// <summary>
    /// Units of one side, skipping destroyed items and items without a unit.
    /// </summary>
    private List<UnitManager> GetMyBoardItemUnitList(bool isPlayer)
    {
        List<BoardItem> biList = new List<BoardItem>();
        biList.AddRange(isPlayer ? playerBoardItemList : enemyBoardItemList);
        List<UnitManager> uList = new List<UnitManager>();
        for (int i = 0, iMax = biList.Count; i < iMax; i++)
        {
            if (biList[i] != null && biList[i].unitManager != null)
            {
                uList.Add(biList[i].unitManager);
            }
        }
        return uList;
    }

    /// <summary>
    /// 48: when HP falls to 10% or less (compared against BattleDefenceTime) and the skill is
    /// unused, it is armed (skillUse -1) and a counter is queued. Example: 1 of 12 HP is about
    /// 0.083 and qualifies.
    /// </summary>
    private IEnumerator CheckSkillSurvival(UnitManager survival)
    {
        if (!survival.CanUseSkill())
        {
            yield break;
        }
        bool cutIn = false;
        if (survival.mstSkill.id == 48)
        {
            if (((float)survival.hp / (float)survival.hpMax <= BattleDefenceTime) && survival.skillUse == 0)
            {
                survival.skillUse = -1;
                AddCounterAttack(survival);
            }
        }


        if (cutIn)
        {
            if (IsAnimation)
            {
                yield return CutInAnimation(survival);
            }
        }
    }

    /// <summary>
    /// Arms pursuit from the defenders' HP after the First attack: 43/44 if any is at 60% or more,
    /// 45 at 30% or less, 93/94 at power% or less, 129 at 50% or less. Example: 93 with power 40
    /// and a defender at 3/10 gives pursuit at 40%.
    /// </summary>
    private void CheckSkillPursue(UnitManager atk, List<UnitManager> buList)
    {
        if (!atk.CanUseSkill())
        {
            return;
        }

        UnitManager def = null;

        bool attackFlag = false;
        if (atk.mstSkill.id == 43 || atk.mstSkill.id == 44)
        {
            for (int i = 0, iMax = buList.Count; i < iMax; i++)
            {
                def = buList[i];
                if (def != null &&
                    (float)def.hp / (float)def.hpMax >= .6f)
                {
                    attackFlag = true;
                }
            }

            if (attackFlag)
            {
                pursueDamagePercent = atk.mstSkill.power;
                isPursue = true;
            }
        }
        else if (atk.mstSkill.id == 45)
        {
            for (int i = 0, iMax = buList.Count; i < iMax; i++)
            {
                def = buList[i];
                if (def != null &&
                    (float)def.hp / (float)def.hpMax <= .3f)
                {
                    attackFlag = true;
                }
            }

            if (attackFlag)
            {
                pursueDamagePercent = atk.mstSkill.power;
                isPursue = true;
            }
        }
        else if (atk.mstSkill.id == 93 || atk.mstSkill.id == 94)
        {
            for (int i = 0, iMax = buList.Count; i < iMax; i++)
            {
                def = buList[i];
                if (def != null && (float)def.hp / (float)def.hpMax <= atk.mstSkill.power / 100f)
                {
                    attackFlag = true;
                }
            }

            if (attackFlag)
            {
                pursueDamagePercent = atk.mstSkill.power;
                isPursue = true;
            }
        }
        else if (atk.mstSkill.id == 129)
        {
            for (int i = 0, iMax = buList.Count; i < iMax; i++)
            {
                def = buList[i];
                if (def != null && (float)def.hp / (float)def.hpMax <= .5f)
                {
                    attackFlag = true;
                }
            }

            if (attackFlag)
            {
                pursueDamagePercent = atk.mstSkill.power;
                isPursue = true;
            }
        }
    }

    /// <summary>
    /// Set when any reflection damaged the attacker in this step.
    /// </summary>
    bool reflection = false;

    /// <summary>
    /// Each defender may reflect damage; if any did, the attacker's HP is settled with survival
    /// checks and death handling.
    /// </summary>
    private IEnumerator CheckSkillDamageReflection(UnitManager atk, List<UnitManager> buList)
    {
        reflection = false;

        UnitManager def = null;
        for (int i = 0, iMax = buList.Count; i < iMax; i++)
        {
            def = buList[i];
            if (def != null)
            {
                if (IsAnimation)
                {
                    yield return PlayDamageReflection(atk, def);
                }
                else
                {
                    StartCoroutine(PlayDamageReflection(atk, def));
                }
            }
        }

        if (reflection)
        {
            if (IsAnimation)
            {
                yield return SetAttackerHP(atk, true);
            }
            else
            {
                StartCoroutine(SetAttackerHP(atk, true));
            }
        }
    }

    private IEnumerator PlayDamageReflection(UnitManager atk, UnitManager def)
    {
        // Only defenders that actually took damage reflect.
        if (atk != null && def != null && def.damage > 0)
        {
            int damage = 0;
            if (def.CanUseSkill())
            {
                if (def.mstSkill.id == 34 || def.mstSkill.id == 35)
                {
                    if (gameInfo.GetTurnNum() >= def.mstSkill.turn
                        && GetMassNum(def.isPlayer) > GetMassNum(!def.isPlayer))
                    {
                        damage = GetReflectionDamage(def.damage, def.mstSkill.power);
                    }
                }
                else if (def.mstSkill.id == 37 || def.mstSkill.id == 38)
                {
                    if (GetMyMassEffectOnUnit(def, false, false).Count <= 0)
                    {
                        damage = GetReflectionDamage(def.damage, def.mstSkill.power);
                    }
                }
                else if (def.mstSkill.id == 55 || def.mstSkill.id == 56)
                {
                    if (def.atk < atk.atk)
                    {
                        damage = GetReflectionDamage(def.damage, def.mstSkill.power);
                    }
                }
                else if (def.mstSkill.id == 89 || def.mstSkill.id == 90)
                {
                    if (GetMyMassEffectOnUnit(def, false, false).Count >= 2)
                    {
                        damage = GetReflectionDamage(def.damage, def.mstSkill.power);
                    }
                }
                else if (def.mstSkill.id == 132)
                {
                    // 132: reflects 10% plus power per opposing unit; power 5 with 4 enemy units
                    // reflects 30%.
                    damage = GetReflectionDamage(def.damage, 10 + def.mstSkill.power * GetBoardItemNum(!def.isPlayer));
                }
            }
            // The cut-in plays only when damage was reflected and animation is on.
            if (DamageReflection(atk, damage))
            {
                yield return CutInAnimation(def, atk);
            }
            // Same-side range allies 121/122 reaching the defender's square reflect their own
            // share of its damage.
            for (int i = 0, iMax = rangeSkillUnitList.Count; i < iMax; i++)
            {
                UnitManager u = rangeSkillUnitList[i];
                if (u == null || !u.CanUseSkill()) { continue; }
                if (u == def) { continue; }
                if (u.isPlayer != def.isPlayer) { continue; }
                if (u.mstSkill.id == 121 || u.mstSkill.id == 122)
                {
                    if (CheckOnMassEffect(u, def))
                    {
                        damage = GetReflectionDamage(def.damage, u.mstSkill.power);
                        if (DamageReflection(atk, damage))
                        {
                            yield return CutInAnimation(u, atk);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subtracts reflected damage from the attacker and shows it; returns IsAnimation so the caller
    /// plays a cut-in only when animating.
    /// </summary>
    private bool DamageReflection(UnitManager atk, int damage)
    {
        if (damage > 0)
        {
            atk.hp -= damage;
            gameInfo.SetDamage(atk.x, atk.y, damage, false);
            reflection = true;
            return IsAnimation;
        }
        return false;
    }

    /// <summary>
    /// Rounds up: damage 7 at 30% is 2.1, giving 3.
    /// </summary>
    private int GetReflectionDamage(int damage, int refPower)
    {
        return Mathf.CeilToInt((float)damage / 100f * refPower);
    }

    /// <summary>
    /// 85/86 units are remembered for turn-end healing.
    /// </summary>
    private void SetTurnEndSkillUnit(UnitManager um)
    {
        if (!um.CanUseSkill()) { return; }
        if (um.mstSkill.id == 85 || um.mstSkill.id == 86)
        {
            turnEndSkillUnitList.Add(um);
        }
    }

    /// <summary>
    /// Walked newest first; each unit acts only at the end of its own side's placement.
    /// </summary>
    private IEnumerator PlayTurnEndSkillUnitAll(bool isPlayer)
    {
        for (int i = turnEndSkillUnitList.Count - 1; i >= 0; i--)
        {
            if (IsAnimation)
            {
                yield return CheckSkillTurnEnd(turnEndSkillUnitList[i], isPlayer);
            }
            else
            {
                StartCoroutine(CheckSkillTurnEnd(turnEndSkillUnitList[i], isPlayer));
            }
        }
    }

    private IEnumerator CheckSkillTurnEnd(UnitManager um, bool isPlayer)
    {
        if (um != null && um.CanUseSkill())
        {
            List<UnitManager> effectTarget = new List<UnitManager>();
            bool cutIn = false;
            if (um.mstSkill.id == 85 || um.mstSkill.id == 86)
            {
                // Heals living allies on reached squares when the placing side is this unit's
                // side.
                if (isPlayer == um.isPlayer)
                {
                    List<UnitManager> unitList = GetMyMassEffectOnUnit(um, false, false);
                    for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                    {
                        unitList[i].HpRecover(um.mstSkill.power);
                        effectTarget.Add(unitList[i]);
                        cutIn = true;
                    }
                }
            }
            if (cutIn)
            {
                if (IsAnimation)
                {
                    yield return CutInAnimation(um, effectTarget);
                }
                PlayDamageAnimation();
            }
        }
    }

    /// <summary>
    /// An active board-wide effect; turnCount falls at the start of its owner's turn unless
    /// isInfinite, and unitId supplies the cut-in portrait.
    /// </summary>
    public class FieldSkill
    {
        public MstSkill mstSkill;
        public int unitId;
        public bool isPlayer;
        public bool isInfinite;
        public int turnCount;
    }

    /// <summary>
    /// Which phase PlayFieldSkill handles: turn start, a unit placement, or a passive buff.
    /// </summary>
    public enum FieldSkillCategory
    {
        TurnStart,
        SetBoard,
        FieldBuff
    }

    /// <summary>
    /// Normal is decided by squares; the others carry the winner in notNormalResult. The upload
    /// sends the numeric value.
    /// </summary>
    public enum ResultType
    {
        Normal,
        TimeUp,
        Resign,
        DisConnect
    }

    /// <summary>
    /// Builds a field skill and adds it to the active list, optionally playing it first.
    /// </summary>
    private IEnumerator SetFieldSkill(MstSkill mstSkill, int unitId, bool isPlayer, bool isInfinite, bool play, FieldSkillCategory category, int extraTurn = 0)
    {
        FieldSkill skill = new FieldSkill();
        skill.mstSkill = mstSkill;
        skill.unitId = unitId;
        skill.isPlayer = isPlayer;
        skill.isInfinite = isInfinite;
        // turnCount is the skill's turn plus extraTurn; a skill with turn 2 from id 126 gets 3.
        skill.turnCount = mstSkill.turn + extraTurn;
        if (play)
        {
            if (IsAnimation)
            {
                yield return PlayFieldSkill(skill, category, null);
            }
            else
            {
                StartCoroutine(PlayFieldSkill(skill, category, null));
            }
        }
        fieldSkillList.Add(skill);
    }

    /// <summary>
    /// Plays active field skills newest first.
    /// </summary>
    private IEnumerator PlayFieldSkillAll(FieldSkillCategory category, UnitManager um)
    {
        for (int i = fieldSkillList.Count - 1; i >= 0; i--)
        {
            if (IsAnimation)
            {
                yield return PlayFieldSkill(fieldSkillList[i], category, um);
            }
            else
            {
                StartCoroutine(PlayFieldSkill(fieldSkillList[i], category, um));
            }
        }
    }

    /// <summary>
    /// Runs at turn start: finite skills of the side on move lose one turn and are removed at 0, so
    /// a count of 2 survives this turn start and is removed at the next.
    /// </summary>
    private void DecreaseTurnFieldSkillAll()
    {
        for (int i = fieldSkillList.Count - 1; i >= 0; i--)
        {
            if (fieldSkillList[i].isPlayer == MyTurn && !fieldSkillList[i].isInfinite)
            {
                fieldSkillList[i].turnCount--;
                if (fieldSkillList[i].turnCount <= 0)
                {
                    fieldSkillList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// TurnStart handling for 63 always applies; after that, nothing happens unless the skill's
    /// side is on move. SetBoard handling needs the placed unit: 97/98 buff it once the turn number
    /// passes the skill's turn, 126 lowers its attack.
    /// </summary>
    private IEnumerator PlayFieldSkill(FieldSkill skill, FieldSkillCategory category, UnitManager um)
    {
        List<UnitManager> effectTarget = new List<UnitManager>();

        if (category == FieldSkillCategory.TurnStart)
        {
            if (skill.mstSkill.id == 63)
            {
                List<BoardItem> biList = GetMyBoardItemList(skill.isPlayer);
                BoardItem bi = null;
                for (int i = 0, iMax = biList.Count; i < iMax; i++)
                {
                    bi = biList[i];
                    if (bi != null)
                    {
                        // The bonus shrinks with the remaining turns in integer math: power 30,
                        // turn 3, 2 left gives 30 / 3 × 2 = 20. DamageDown and the cut-in apply
                        // only on the owner's turn.
                        bi.unitManager.TemporaryDefBuffUp(skill.mstSkill.power / skill.mstSkill.turn * skill.turnCount);
                        if (MyTurn == skill.isPlayer)
                        {
                            if (bi.unitManager.GetStatusEffect(StatusEffectCategory.DamageDown) == null)
                            {
                                bi.unitManager.AddStatusEffect(StatusEffectCategory.DamageDown, skill.turnCount);
                            }
                            effectTarget.Add(bi.unitManager);
                        }
                    }
                }
                if (effectTarget.Count > 0)
                {
                    if (IsAnimation)
                    {
                        yield return CutInAnimation
                            (new UnitManager(0, skill.unitId, 1), effectTarget);
                    }
                }
            }
        }
        // Field skills of the side not on move stop here.
        if (MyTurn != skill.isPlayer)
        {
            yield break;
        }

        if (category == FieldSkillCategory.SetBoard)
        {
            if (um == null) { yield break; }
            if (skill.mstSkill.id == 97 || skill.mstSkill.id == 98)
            {
                // 97/98 need the turn number to be past the skill's turn.
                if (gameInfo.GetTurnNum() >= skill.mstSkill.turn + 1)
                {
                    um.HpUp(skill.mstSkill.power);
                    um.PermanentAtkBuffUp(skill.mstSkill.power);
                    effectTarget.Add(um);
                    if (IsAnimation)
                    {
                        yield return CutInAnimation
                            (new UnitManager(0, skill.unitId, 1), effectTarget);
                    }
                }
            }
            else if (skill.mstSkill.id == 126)
            {
                // 126 lowers the placed unit's attack permanently.
                um.PermanentAtkBuffUp(-skill.mstSkill.power);
                effectTarget.Add(um);
                if (IsAnimation)
                {
                    yield return CutInAnimation
                        (new UnitManager(0, skill.unitId, 1), effectTarget);
                }
            }
        }
    }

    /// <summary>
    /// Reports true through result when a 111/112 field skill protects the unit's side or the unit
    /// has a status cut; otherwise it returns without calling result.
    /// </summary>
    public void DefenceBadStatusEffect(UnitManager um, System.Action<bool> result)
    {
        for (int i = fieldSkillList.Count - 1; i >= 0; i--)
        {
            FieldSkill skill = fieldSkillList[i];
            if (skill.mstSkill.id == 111 || skill.mstSkill.id == 112)
            {
                if (um.isPlayer == skill.isPlayer)
                {
                    if (result != null)
                    {
                        result(true);
                    }
                    return;
                }
            }
        }
        if (um.IsStatusEffectCut())
        {
            if (result != null)
            {
                result(true);
            }
            return;
        }
    }

    /// <summary>
    /// Lets field-skill units act at turn start, newest first.
    /// </summary>
    private IEnumerator PlayFieldSkillUnitAll()
    {
        for (int i = fieldSkillUnitList.Count - 1; i >= 0; i--)
        {
            if (IsAnimation)
            {
                yield return PlayFieldSkillUnit(fieldSkillUnitList[i]);
            }
            else
            {
                StartCoroutine(PlayFieldSkillUnit(fieldSkillUnitList[i]));
            }
        }
    }

    private IEnumerator PlayFieldSkillUnit(UnitManager um)
    {
        if (um == null || !um.CanUseSkill()) { yield break; }

        List<UnitManager> effectTarget = new List<UnitManager>();
        UnitManager u = null;
        // Acts only for units on the side on move.
        if (um.isPlayer == MyTurn)
        {
            if (um.mstSkill.id == 31 || um.mstSkill.id == 32)
            {
                List<UnitManager> unitList = GetMyMassEffectOnUnit(um, false, false);
                for (int i = 0, iMax = unitList.Count; i < iMax; i++)
                {
                    u = unitList[i];
                    if (u != um)
                    {
                        effectTarget.Add(u);
                    }
                }
                if (IsAnimation && effectTarget.Count > 0)
                {
                    yield return CutInAnimation(um, effectTarget);
                }
                for (int i = 0, iMax = effectTarget.Count; i < iMax; i++)
                {
                    u = effectTarget[i];
                    if (u != um)
                    {
                        // 31/32 heal every living ally on a reached square other than the unit
                        // itself.
                        u.HpRecover(um.mstSkill.power, true);
                    }
                }
            }
            else if (um.mstSkill.id == 83 || um.mstSkill.id == 84)
            {
                int biNum = GetBoardItemNum(um.isPlayer);
                if (biNum > 0)
                {
                    if (IsAnimation)
                    {
                        yield return CutInAnimation(um, um);
                    }
                    // 83/84 heal the unit by power per unit on its side.
                    um.HpRecover(um.mstSkill.power * biNum, true);
                }
            }
        }
    }

    /// <summary>
    /// Registers placed units whose skills react to board events; 10/11 also gets a CounterAttack
    /// status for its turn count.
    /// </summary>
    private IEnumerator SetFieldSkillUnit(UnitManager um)
    {
        if (um.mstSkill.id == 49 || um.mstSkill.id == 50)
        {
            fieldSkillUnitList.Add(um);
        }
        else if (um.mstSkill.id == 28 || um.mstSkill.id == 29)
        {
            fieldSkillUnitList.Add(um);
        }
        else if (um.mstSkill.id == 31 || um.mstSkill.id == 32)
        {
            fieldSkillUnitList.Add(um);
        }
        else if (um.mstSkill.id == 39)
        {
            fieldSkillUnitList.Add(um);
        }
        else if (um.mstSkill.id == 83 || um.mstSkill.id == 84)
        {
            fieldSkillUnitList.Add(um);
        }
        else if (um.mstSkill.id == 10 || um.mstSkill.id == 11)
        {
            fieldSkillUnitList.Add(um);
            um.AddStatusEffect(StatusEffectCategory.CounterAttack, um.mstSkill.turn, 0);
            if (IsAnimation)
            {
                yield return CutInAnimation(um);
            }
        }
        else if (um.mstSkill.id == 124 || um.mstSkill.id == 125)
        {
            fieldSkillUnitList.Add(um);
        }
    }

    /// <summary>
    /// Registers units whose skills reach their squares' occupants.
    /// </summary>
    private void SetRangeSkillUnit(UnitManager um)
    {
        if (um.mstSkill.id == 33 || um.mstSkill.id == 42 || um.mstSkill.id == 119 || um.mstSkill.id == 120
            || um.mstSkill.id == 16 || um.mstSkill.id == 17 || um.mstSkill.id == 101 || um.mstSkill.id == 102
            || um.mstSkill.id == 95 || um.mstSkill.id == 96
            || um.mstSkill.id == 103 || um.mstSkill.id == 104 || um.mstSkill.id == 117 || um.mstSkill.id == 118
            || um.mstSkill.id == 58 || um.mstSkill.id == 59
            || um.mstSkill.id == 40 || um.mstSkill.id == 41
            || um.mstSkill.id == 73 || um.mstSkill.id == 74
            || um.mstSkill.id == 121 || um.mstSkill.id == 122
            )
        {
            rangeSkillUnitList.Add(um);
        }
    }

    /// <summary>
    /// Adds the status icon for the unit's skill; most use the no-limit duration and -1 power,
    /// while 10/11 and 117/118 last for the skill's turn count.
    /// </summary>
    private void SetStatusIcon(UnitManager um)
    {
        //Animaterに紐づけ
        if (um.mstSkill.id == 66)
        {
            um.AddStatusEffect(StatusEffectCategory.Obstruct, UnitManager.Infinite, -1);
        }
        else if (um.mstSkill.id == 22 || um.mstSkill.id == 23 || um.mstSkill.id == 43 || um.mstSkill.id == 44 || um.mstSkill.id == 45
            || um.mstSkill.id == 70 || um.mstSkill.id == 71 || um.mstSkill.id == 93 || um.mstSkill.id == 94)
        {
            um.AddStatusEffect(StatusEffectCategory.Pursue, UnitManager.Infinite, -1);
        }
        else if (um.mstSkill.id == 37 || um.mstSkill.id == 38 || um.mstSkill.id == 34 || um.mstSkill.id == 48 || um.mstSkill.id == 55 || um.mstSkill.id == 56
            || um.mstSkill.id == 89 || um.mstSkill.id == 90
            || um.mstSkill.id == 121 || um.mstSkill.id == 122 || um.mstSkill.id == 132)
        {
            um.AddStatusEffect(StatusEffectCategory.CounterAttack, UnitManager.Infinite, -1);
        }
        else if (um.mstSkill.id == 3 || um.mstSkill.id == 103 || um.mstSkill.id == 104)
        {
            um.AddStatusEffect(StatusEffectCategory.CounterAttack, UnitManager.Infinite, -1);
        }
        else if (um.mstSkill.id == 10 || um.mstSkill.id == 11 || um.mstSkill.id == 117 || um.mstSkill.id == 118)
        {
            um.AddStatusEffect(StatusEffectCategory.CounterAttack, um.mstSkill.turn, -1);
        }
    }

    /// <summary>
    /// Next enemy unit for the cover sweep; wraps to 0 when past the end.
    /// </summary>
    int enemyIndex = 0;

    /// <summary>
    /// On the local turn, one enemy unit per frame draws its attack cover, stopping once any square
    /// shows it. Example: with three enemy units that draw nothing, frames visit indices 0, 1, 2, 0
    /// and so on.
    /// </summary>
    void UpdateEnemyAttackCover()
    {
        if (!MyTurn) { return; }
        if (CheckEnemyAttackCover()) { return; }
        if (enemyBoardItemList.Count <= 0) { return; }
        if (enemyIndex >= enemyBoardItemList.Count) { enemyIndex = 0; }

        BoardItem bi = enemyBoardItemList[enemyIndex];
        if (bi != null && bi.unitManager != null)
        {
            bi.unitManager.SetEnemyAttackCover();
        }

        enemyIndex++;
    }

    /// <summary>
    /// Clears the enemy cover on every square so the sweep starts over.
    /// </summary>
    void ResetEnemyAttackCover()
    {
        MassEffect me = null;
        for (int y = 0; y < MassNum; y++)
        {
            for (int x = 0; x < MassNum; x++)
            {
                me = massEffectArray[y, x];
                if (me != null)
                {
                    me.SetEnemyAttackCoverSprite(false);
                }
            }
        }
    }

    /// <summary>
    /// True as soon as any square shows enemy cover.
    /// </summary>
    bool CheckEnemyAttackCover()
    {
        MassEffect me = null;
        for (int y = 0; y < MassNum; y++)
        {
            for (int x = 0; x < MassNum; x++)
            {
                me = massEffectArray[y, x];
                if (me != null)
                {

                    if (me.GetEnemyAttackCoverSpriteActive())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
