/*
 * Runs the in-match HUD and clock for a two-sided board game: turn counter, per-side mass counts,
 * time bar, turn, battle and pursue dialogs, per-cell damage and recover popups, game speed, enemy
 * header and the league result screen. Start sets mode visibility, applies the speed, starts the
 * opening animations, clones the popup grids, resets the turn state and fills the header.
 * TurnChange advances the turn and starts the TurnAnimation coroutine, which pauses Update's clock
 * through NowAnimation. When that coroutine ends it clears initNetTime, so UpdateNetPlay waits for
 * network readiness and then sets a fresh deadline. Most display setters return early while
 * AIManager.IsThinking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using JALNEDOR;
using JALNEDOR.Json;

public class GameInfo : MonoBehaviour
{
    /// <summary>
    /// Counts single moves starting at 1; TurnChange adds one per move, GetTurnNum folds two moves
    /// into one displayed round, and IsFinish ends the match at 20.
    /// </summary>
    public int turn = 1;
    [SerializeField] BoardManager boardManager;

    [SerializeField] Animator turnAnimationWhite;
    [SerializeField] Animator turnAnimationBlack;
    const string TurnAnimationNormalStateName = "Turn Animation_Nomal";
    const string TurnAnimationStateName = "Turn Animation";

    [SerializeField] Text turnText;
    public const int TurnMax = 10;

    public float gameTime;

    /// <summary>
    /// Mass counts from the previous SetGetMass call, kept so each call can measure how much
    /// changed since the last one.
    /// </summary>
    public int prevWhiteMass;
    public int prevBlackMass;
    /// <summary>
    /// Filled only in displayed rounds 9 and 10 by SetGetMass with the total mass change of that
    /// move; they stay 0 otherwise.
    /// </summary>
    public int senteTurn9;
    public int senteTurn10;
    public int goteTurn9;
    public int goteTurn10;
    /// <summary>
    /// 文明タイム表示バー
    /// </summary>
    [SerializeField] Image timeBar;
    [SerializeField] Sprite timeBarSpriteWhite;
    [SerializeField] Sprite timeBarSpriteBlack;

    /// <summary>
    /// 文明タイム表示
    /// </summary>
    [SerializeField] Text restTimeText;

    [SerializeField] Text whiteText;
    [SerializeField] Text blackText;

    public enum GameSpeed
    {
        Slow,
        Normal,
        Fast,
        SFast,
        SSFast,
        SSSFast,

        Max,
    }
    /// <summary>
    /// Current speed step, applied by SetGameSpeed and changed by ChangeGameSpeed or ChangeSpeed.
    /// </summary>
    GameSpeed gameSpeed = GameSpeed.Normal;
    /// <summary>
    /// Indexed by (int)gameSpeed in ChangeSpeed, which only selects Normal (1) or SFast (3), so at
    /// least four entries are needed.
    /// </summary>
    [SerializeField] Sprite[] speedSprite;
    [SerializeField] Image speedImage;

    [SerializeField] GameObject[] normalModeActiveObjes;
    [SerializeField] GameObject[] movieModeActiveObjes;
    public GameObject notificationEffect;

    /// <summary>
    /// ネットの時だけ
    /// ネット対戦の時間
    /// </summary>
    const float NetPlayTime = 30f;

    /// <summary>
    /// ネット対戦時はラグがあるので相手はちょっと長く
    /// </summary>
    const float OpponentWaitTime = 0.5f;

    /// <summary>
    /// ネットプレイ時の終了時間
    /// </summary>
    float netPlayEndTime;

    /// <summary>
    /// ネットプレイ時
    /// </summary>
    bool initNetTime = false;

    /// <summary>
    /// Set from outside by NetResign or NetDisconnect and acted on in UpdateNetPlay; both share the
    /// single playerWin value, so the last call decides the winner.
    /// </summary>
    bool netResign = false;
    bool netDisconnect = false;
    bool playerWin = false;


    [SerializeField] GameObject gameStartAnimation;
    [SerializeField] GameObject tutorialGameStartAnimation;
    [SerializeField] GameObject turnDialogAnimation;
    [SerializeField] Image animationTurnImage;

    [SerializeField] Image attackImage;
    [SerializeField] Sprite attackPlayerSprite;
    [SerializeField] Sprite attackEnemySprite;

    [SerializeField] List<Sprite> animationTurnSpriteList = new List<Sprite>();

    [SerializeField] Animator battleStartDialogAnimation;
    [SerializeField] GridLayoutGroup battleStartLayout;
    [SerializeField] RuntimeAnimatorController battleStart1;
    [SerializeField] RuntimeAnimatorController battleStart2;

    [SerializeField] Image battleDialogAttackChara;
    [SerializeField] List<Image> battleDialogDefenceCharaList;

    [SerializeField] Animator pursueStartDialogAnimation;
    [SerializeField] GridLayoutGroup pursueStartLayout;
    [SerializeField] RuntimeAnimatorController pursueStart1;
    [SerializeField] RuntimeAnimatorController pursueStart2;

    [SerializeField] Image pursueDialogAttackChara;
    [SerializeField] List<Image> pursueDialogDefenceCharaList;


    /// <summary>
    /// True while TurnAnimation is running, or waiting on the flag effect; NowAnimation reads them
    /// to pause the clock.
    /// </summary>
    bool flagAnimation = false;
    bool turnAnimation = false;


    [SerializeField] DamageAnimation damageAnimation;
    [SerializeField] DamageAnimation recoverAnimation;
    /// <summary>
    /// Indexed [y, x] and filled in Start by CreateDamageAnimation; until then the entries are
    /// null.
    /// </summary>
    [SerializeField] DamageAnimation[,] damageAnimationList = new DamageAnimation[ BoardManager.MassNum, BoardManager.MassNum ];
    [SerializeField] DamageAnimation[,] recoverAnimationList = new DamageAnimation[ BoardManager.MassNum, BoardManager.MassNum ];

    /// <summary>
    /// Local-space distance between neighbouring cells, used to place each cloned popup.
    /// </summary>
    const float Offset = 62.9f;

    /// <summary>
    /// The order matters: popups must be cloned before any SetDamage call, and Init resets the turn
    /// display after the opening animation coroutine has started.
    /// </summary>
    void Start()
    {
        // In tutorial mode the scene's active states are left as they are; otherwise kifu
        // auto-play shows the movie objects and hides the normal ones.
        if ( !BoardManager.Tutorial )
        {
            foreach ( var obj in normalModeActiveObjes )
            {
                obj.SetActive( !boardManager.IsKifuAuto );
            }
            foreach ( var obj in movieModeActiveObjes )
            {
                obj.SetActive( boardManager.IsKifuAuto );
            }
        }

        SetGameSpeed();

        // お飾りのアニメーション
        InitAnimations();
        CreateDamageAnimation();

        Init();

        InitHeader();
    }

    [SerializeField] UnitInfoDialog headerInfo;
    [SerializeField] Image headerCharacter;
    [SerializeField] Text enemyName;

    /// <summary>
    /// Resets to round 1, shows 0 for both mass counts and a full time bar.
    /// </summary>
    public void Init()
    {
        //ターン
        turn = 1;
        SetTurn();

        //文明度
        SetAdvantageText( 0, 0 );

        // 文明度バー
        SetTimeBar( true );
    }

    /// <summary>
    /// ターン更新
    /// myTurnは直前の手番がプレイヤーならtrue
    /// </summary>
    public void TurnChange( bool myTurn, int whiteMass, int blackMass, bool finish )
    {
        // Incremented before SetTurn so the counter shows the new round; the turn dialog is
        // skipped on the finishing move, but the mass text and tutorial step still update.
        turn++;
        SetTurn();
        if ( !finish )
        {
            SetTurnAnimation( true, myTurn, true );
        }
        SetAdvantageText( whiteMass, blackMass );

        boardManager.StartCoroutine( boardManager.TutorialTurnStart( turn ) );
    }


    /// <summary>
    /// type is true when myTurn differs from boardManager.White, for example myTurn true and White
    /// false gives false == false, which is true and counts for sente. total sums both sides'
    /// changes: a previous 10/8 and a new 12/7 give 2 + 1 = 3.
    /// </summary>
    public void SetGetMass( bool myTurn, int whiteMass, int blackMass )
    {
        bool type = !myTurn == boardManager.White;
        int total = Mathf.Abs( whiteMass - prevWhiteMass ) + Mathf.Abs( blackMass - prevBlackMass );

        int num = GetTurnNum();
        if ( num == 9 )
        {
            if ( type )
            {
                senteTurn9 = total;
            }
            else
            {
                goteTurn9 = total;
            }
        }
        else if ( num == TurnMax )
        {
            if ( type )
            {
                senteTurn10 = total;
            }
            else
            {
                goteTurn10 = total;
            }
        }

        // Stored on every call, not just in rounds 9 and 10, so the next difference covers only
        // one move.
        prevWhiteMass = whiteMass;
        prevBlackMass = blackMass;
    }

    /// <summary>
    /// Does nothing during AI thinking, so the labels only change outside an AI search.
    /// </summary>
    void SetAdvantageText( int whiteMass, int blackMass )
    {
        if ( AIManager.IsThinking )
        {
            return;
        }

        whiteText.text = whiteMass.ToString();
        blackText.text = blackMass.ToString();
    }

    /// <summary>
    /// ターン表示設定
    /// </summary>
    void SetTurn()
    {
        if ( AIManager.IsThinking )
        {
            return;
        }

        turnText.text = GetTurnNum() + "/" + TurnMax;
    }

    /// <summary>
    /// 表示用ターン数
    /// 11局目は10と表示
    /// </summary>
    public int GetTurnNum()
    {
        // Two moves make one round: turn 1 and 2 give 1, 3 and 4 give 2, 19 and 20 give 10, and 21
        // would give 11 but is clamped to TurnMax.
        return Mathf.Min( ( turn - 1 ) / 2 + 1, TurnMax );
    }

    /// <summary>
    /// 最終ターンならtrue
    /// </summary>
    public bool IsLastTurn()
    {
        return GetTurnNum() == TurnMax;
    }

    /// <summary>
    /// Turn 20 is the second move of round 10, reached by the 19th TurnChange.
    /// </summary>
    public bool IsFinish()
    {
        return turn >= 20;
    }
    #region ゲーム時間

    /// <summary>
    /// During AI thinking in net play the player's clock still advances and the AI bar is
    /// refreshed, so it looks like waiting on a network opponent. Otherwise the clock stops during
    /// animations or after the game is set. gameTime advances before the board-animation check, so
    /// it still grows while timeouts are not checked.
    /// </summary>
    void Update()
    {
        // AIの思考時間
        if ( AIManager.IsThinking && BoardManager.NetPlay )
        {
            // AIの時計を見てTimeUpさせる手間が面倒
            // プレイヤー側の時計を進めて表示できるようにすれば
            // 通信処理と同じ見え方が出来る
            gameTime += Time.deltaTime;
            // プレイヤーは現在時間をもとに計算しているが
            // AIは前回計算時のままなので。
            AISetTimeBar( false );
            return;
        }

        if ( NowAnimation() || boardManager.gameSet )
        {
            return;
        }

        // これがないと一瞬でターン開始と同時にtimeupしているように見える
        gameTime += Time.deltaTime;

        if ( boardManager.nowAnimation )
        {
            return;
        }

        UpdateNetPlay();

    }

    /// <summary>
    /// max=true shows a full bar without reading the deadline. In net play the seconds are rounded
    /// up and capped at 30, for example 12.3 left shows "13sec" with a fill of 0.41. Offline the
    /// bar is full and shows "∞". The sprite follows whose turn it is.
    /// </summary>
    void SetTimeBar( bool max )
    {
        if ( AIManager.IsThinking )
        {
            return;
        }

        if ( BoardManager.NetPlay )
        {
            float restTime = max ? NetPlayTime : GetRestTime();
            int displayRestTime = Mathf.CeilToInt( restTime );
            if ( displayRestTime > 30 )
            {
                displayRestTime = 30;
            }
            restTimeText.text = displayRestTime + "sec";
            timeBar.fillAmount = restTime / NetPlayTime;
        }
        else
        {
            restTimeText.text = "∞";
            timeBar.fillAmount = 1;
            timeBar.sprite = boardManager.MyTurn ? timeBarSpriteWhite : timeBarSpriteBlack;
        }
        timeBar.sprite = boardManager.MyTurn ? timeBarSpriteWhite : timeBarSpriteBlack;
    }

    /// <summary>
    /// Used only while the AI is thinking: it waits for network readiness before setting the
    /// deadline, then draws the net-play bar without SetTimeBar's IsThinking early return.
    /// </summary>
    void AISetTimeBar( bool max )
    {
        if ( !initNetTime )
        {
            if ( NetworkManagerCustom.GetReady() )
            {
                initNetTime = true;
                InitNetTime();
            }
            return;
        }

        float restTime = max ? NetPlayTime : GetRestTime();
        int displayRestTime = Mathf.CeilToInt( restTime );
        if ( displayRestTime > 30 )
        {
            displayRestTime = 30;
        }

        restTimeText.text = displayRestTime + "sec";
        timeBar.fillAmount = restTime / NetPlayTime;
    }

    /// <summary>
    /// 時間初期化
    /// </summary>
    void InitNetTime()
    {
        // Offline there is no deadline, so netPlayEndTime keeps its old value.
        if ( !BoardManager.NetPlay )
        {
            return;
        }

        // For example, at realtime 100 the deadline becomes 130 on the player's turn, or 130.5 on
        // the opponent's turn because of the extra lag allowance.
        netPlayEndTime = Time.realtimeSinceStartup + NetPlayTime;
        if ( !boardManager.MyTurn )
        {
            netPlayEndTime += OpponentWaitTime;
        }
    }

    /// <summary>
    /// 残り時間取得
    /// </summary>
    float GetRestTime()
    {
        // Clamped at 0, so the bar fill and the timeout check never see a negative value.
        float restTime = netPlayEndTime - Time.realtimeSinceStartup;
        if ( restTime < 0f )
        {
            restTime = 0f;
        }
        return restTime;
    }

    /// <summary>
    /// Offline this only refreshes the bar. In net play nothing is checked until the network is
    /// ready and the deadline is set, which happens in the first ready frame; the checks start on
    /// the frame after that.
    /// </summary>
    void UpdateNetPlay()
    {
        if ( !BoardManager.NetPlay )
        {
            SetTimeBar( false );
            return;
        }

        if ( !initNetTime )
        {
            if ( NetworkManagerCustom.GetReady() )
            {
                initNetTime = true;
                InitNetTime();
            }
            return;
        }

        float restTime = GetRestTime();
        // The side whose turn ran out loses: Lose when it is the player's turn, Win otherwise.
        if ( restTime <= 0f )
        {
            boardManager.SetResult( BoardManager.ResultType.TimeUp, boardManager.MyTurn ? Result.Lose : Result.Win );
        }

        // 投了 切断 でも内部処理で終わる
        if ( netResign )
        {
            boardManager.SetResult( BoardManager.ResultType.Resign, playerWin ? Result.Win : Result.Lose );
        }

        if ( netDisconnect )
        {
            boardManager.SetResult( BoardManager.ResultType.DisConnect, playerWin ? Result.Win : Result.Lose );
        }

        SetTimeBar( false );
    }

    /// <summary>
    /// Only records the outcome; the result is applied by the next UpdateNetPlay that gets past the
    /// deadline setup.
    /// </summary>
    public void NetResign( bool playerWin )
    {
        netResign = true;
        this.playerWin = playerWin;
    }

    public void NetDisconnect( bool playerWin )
    {
        netDisconnect = true;
        this.playerWin = playerWin;
    }

    /// <summary>
    /// Returns false offline or before the network is ready, leaving the caller to handle it;
    /// otherwise it records a local loss before calling NetworkPlayer.Resign.
    /// </summary>
    public bool Resign()
    {
        if ( !BoardManager.NetPlay )
        {
            return false;
        }

        if ( !NetworkManagerCustom.GetReady() )
        {
            return false;
        }

        // Win登録
        boardManager.SetResult( BoardManager.ResultType.Resign, Result.Lose );
        // 切断
        NetworkPlayer.Resign();

        return true;
    }

    #endregion

    /// <summary>
    /// The tutorial shows its own start object and starts no turn coroutine here; other modes go
    /// through GameStartAnimation.
    /// </summary>
    void InitAnimations()
    {
        if ( BoardManager.Tutorial )
        {
            tutorialGameStartAnimation.SetActive( true );
        }
        else
        {
            GameStartAnimation();
        }
    }

    /// <summary>
    /// Sound and the start object depend on IsAnimation, but the turn coroutine always starts with
    /// disp=false, so the turn dialog is not shown for the first move.
    /// </summary>
    public void GameStartAnimation()
    {
        if ( boardManager.IsAnimation )
        {
            SoundManager.PlaySe( "kaisen", false );
            gameStartAnimation.SetActive( true );
        }
        SetTurnAnimation( false, boardManager.MyTurn, false );
    }

    void SetTurnAnimation( bool disp, bool myTurn, bool flagCheck )
    {
        StartCoroutine( TurnAnimation( disp, myTurn, flagCheck ) );
    }
    /// <summary>
    /// Waits for the board's flag effect when asked, picks the round sprite, optionally shows the
    /// turn dialog, fills the time bar, waits for the dialog to close and for TurnStartEffect, then
    /// clears the flags. Clearing initNetTime at the end makes the next deadline start only after
    /// all of this.
    /// </summary>
    IEnumerator TurnAnimation( bool disp, bool myTurn, bool flagCheck )
    {
        turnAnimation = true;
        if ( boardManager.IsAnimation )
        {
            if ( flagCheck )
            {
                flagAnimation = true;
                while ( boardManager.GetMassEffectFlagAnimatorActive() )
                {
                    yield return null;
                }
                flagAnimation = false;
            }
            SoundManager.PlaySe( "turn", false );
            // Same fold as GetTurnNum but zero-based and clamped to the last sprite: turn 21 gives
            // 10, and with ten sprites it uses index 9.
            int index = ( turn - 1 ) / 2;
            if ( index >= animationTurnSpriteList.Count )
            {
                index = animationTurnSpriteList.Count - 1;
            }
            animationTurnImage.sprite = animationTurnSpriteList[ index ];
            attackImage.sprite = myTurn ? attackPlayerSprite : attackEnemySprite;

            if ( disp )
            {
                turnDialogAnimation.SetActive( true );
                PlayTurnAnimation( false );
            }
        }

        // バトル時間を反映
        SetTimeBar( true );

        // The dialog object is expected to deactivate itself; until it does, the coroutine and the
        // paused clock stay waiting.
        while ( turnDialogAnimation.activeSelf )
        {
            yield return null;
        }
        yield return boardManager.TurnStartEffect();

        turnAnimation = false;
        if ( !AIManager.IsThinking )
        {
            initNetTime = false;
        }
    }

    /// <summary>
    /// Only sends the ready state in net play; offline it does nothing.
    /// </summary>
    public void NetPlaySetReady()
    {
        if ( BoardManager.NetPlay )
        {
            NetworkPlayer.SetReady( true );
        }
    }

    public void PlayTurnAnimation()
    {
        PlayTurnAnimation( true );
    }
    /// <summary>
    /// false puts both animators back to the normal state at time 0; true plays the turn animation
    /// on the white animator on the player's turn and on the black one otherwise.
    /// </summary>
    void PlayTurnAnimation( bool play )
    {
        if ( play )
        {
            if ( boardManager.MyTurn )
            {
                turnAnimationWhite.Play( TurnAnimationStateName, 0, 0 );
            }
            else
            {
                turnAnimationBlack.Play( TurnAnimationStateName, 0, 0 );
            }
        }
        else
        {
            turnAnimationWhite.Play( TurnAnimationNormalStateName, 0, 0 );
            turnAnimationBlack.Play( TurnAnimationNormalStateName, 0, 0 );
        }
    }

    /// <summary>
    /// Any of these being true pauses Update's clock and the net-play checks.
    /// </summary>
    public bool NowAnimation()
    {
        return gameStartAnimation.activeSelf || turnDialogAnimation.activeSelf || flagAnimation || turnAnimation || tutorialGameStartAnimation.activeSelf;
    }

    /// <summary>
    /// The attacker's side picks the controller and the layout alignment. All defender slots are
    /// hidden first, then the first defList.Count slots are shown, so defList must not hold more
    /// units than there are slots or the indexing throws.
    /// </summary>
    public void StartBattleDialogAnimation( UnitManager atk, List<UnitManager> defList )
    {
        SoundManager.PlaySe( "kassen", false );
        battleStartDialogAnimation.runtimeAnimatorController = atk.isPlayer ? battleStart2 : battleStart1;
        battleStartLayout.childAlignment = atk.isPlayer ? TextAnchor.LowerCenter : TextAnchor.UpperCenter;
        battleStartDialogAnimation.gameObject.SetActive( true );
        UnitManager.GetDeckIconSprite( atk.unitId, battleDialogAttackChara );
        for ( int i = 0, cnt = battleDialogDefenceCharaList.Count; i < cnt; i++ )
        {
            battleDialogDefenceCharaList[ i ].gameObject.SetActive( false );
        }
        Image chara = null;
        for ( int i = 0, cnt = defList.Count; i < cnt; i++ )
        {
            UnitManager unit = defList[ i ];
            chara = battleDialogDefenceCharaList[ i ];
            chara.gameObject.SetActive( true );
            UnitManager.GetDeckIconSprite( unit.unitId, chara );
        }
    }

    public bool NowBattleDialogAnimation()
    {
        return battleStartDialogAnimation.gameObject.activeSelf;
    }

    /// <summary>
    /// Works like StartBattleDialogAnimation, but the attacker image comes from DataManager's
    /// Pursue category instead of the deck icon.
    /// </summary>
    public void StartPursueDialogAnimation( UnitManager atk, List<UnitManager> defList )
    {
        SoundManager.PlaySe( "chase", false );
        pursueStartDialogAnimation.runtimeAnimatorController = atk.isPlayer ? pursueStart2 : pursueStart1;
        pursueStartLayout.childAlignment = atk.isPlayer ? TextAnchor.LowerCenter : TextAnchor.UpperCenter;
        pursueStartDialogAnimation.gameObject.SetActive( true );
        DataManager.SetUnitImage( pursueDialogAttackChara, atk.unitId, DataManager.ImageCategory.Pursue );
        for ( int i = 0, cnt = pursueDialogDefenceCharaList.Count; i < cnt; i++ )
        {
            pursueDialogDefenceCharaList[ i ].gameObject.SetActive( false );
        }
        Image chara = null;
        for ( int i = 0, cnt = defList.Count; i < cnt; i++ )
        {
            UnitManager unit = defList[ i ];
            chara = pursueDialogDefenceCharaList[ i ];
            chara.gameObject.SetActive( true );
            UnitManager.GetDeckIconSprite( unit.unitId, chara );
        }
    }

    public bool NowPursueDialogAnimation()
    {
        return pursueStartDialogAnimation.gameObject.activeSelf;
    }

    /// <summary>
    /// Clones both templates once per cell. Viewing as black mirrors the grid, and the hidden
    /// templates stay only as the clone source.
    /// </summary>
    void CreateDamageAnimation()
    {
        bool reverse = !boardManager.White;
        for ( var y = 0; y < BoardManager.MassNum; y++ )
        {
            for ( var x = 0; x < BoardManager.MassNum; x++ )
            {
                CreateDamageAnimation( reverse, x, y, damageAnimation, damageAnimationList );
                CreateDamageAnimation( reverse, x, y, recoverAnimation, recoverAnimationList );
            }
        }

        // オリジナルを元に生成したので
        // 指定マス数の待機モーション(damageAnimation or recoverAnim)を設定しなおす
        damageAnimation.gameObject.SetActive( false );
        recoverAnimation.gameObject.SetActive( false );
    }

    /// <summary>
    /// Each clone copies the template's parent, scale and rotation and is offset from it. Without
    /// reverse, x=2 adds 125.8; with reverse it uses 6 - x, so x=0 adds 377.4 and x=6 adds 0. The
    /// clone starts hidden and is stored at [y, x].
    /// </summary>
    void CreateDamageAnimation( bool reverse, int x, int y, DamageAnimation baseAnimation, DamageAnimation[,] animationList )
    {
        DamageAnimation damage = Instantiate( baseAnimation );
        damage.transform.SetParent( baseAnimation.transform.parent );
        damage.transform.localScale = baseAnimation.transform.localScale;
        damage.transform.localEulerAngles = baseAnimation.transform.localEulerAngles;
        var pos = baseAnimation.transform.localPosition;
        if ( reverse )
        {
            pos.x += ( 6 - x ) * Offset;
            pos.y += ( 6 - y ) * Offset;
        }
        else
        {
            pos.x += x * Offset;
            pos.y += y * Offset;
        }
        damage.transform.localPosition = pos;
        damage.name = baseAnimation.name + "_X" + x + "_Y" + y;
        damage.gameObject.SetActive( false );
        animationList[ y, x ] = damage;
    }

    /// <summary>
    /// x and y must be inside the grid; during AI thinking no popup value is set.
    /// </summary>
    public void SetDamage( int x, int y, int damage, bool isRecover )
    {
        // デバック
        if ( AIManager.IsThinking )
        {
            return;
        }

        if ( isRecover )
        {
            recoverAnimationList[ y, x ].SetDamage( damage );
        }
        else
        {
            damageAnimationList[ y, x ].SetDamage( damage );
        }
    }

    public void SetDamageAnimation( int x, int y, bool isRecover )
    {
        // デバック
        if ( AIManager.IsThinking )
        {
            return;
        }

        // Guards against calls before Start has filled the grids.
        if ( recoverAnimationList[ 0, 0 ] == null || damageAnimationList[ 0, 0 ] == null )
        {
            return;
        }
        if ( boardManager.IsAnimation )
        {
            if ( isRecover )
            {
                recoverAnimationList[ y, x ].SetAnimation();
            }
            else
            {
                damageAnimationList[ y, x ].SetAnimation();
            }
        }
    }

    /// <summary>
    /// Expects both grids to be filled; a call before Start would hit null entries.
    /// </summary>
    public void ResetDamageAnimation()
    {
        for ( int y = 0; y < BoardManager.MassNum; y++ )
        {
            for ( int x = 0; x < BoardManager.MassNum; x++ )
            {
                recoverAnimationList[ y, x ].ResetAnimation();
                damageAnimationList[ y, x ].ResetAnimation();
            }
        }
    }

    /// <summary>
    /// Cycles Slow, Normal, Fast, SFast, SSFast, SSSFast and back to Slow when it reaches Max;
    /// speedImage is not updated here.
    /// </summary>
    public void ChangeGameSpeed()
    {
        int speedIndex = (int)gameSpeed + 1;
        if ( speedIndex >= (int)GameSpeed.Max )
        {
            speedIndex = 0;
        }
        gameSpeed = (GameSpeed)speedIndex;

        SetGameSpeed();
    }

    /// <summary>
    /// ユーザーによる速度コントロール
    /// </summary>
    public void ChangeSpeed()
    {
        // Toggles between Normal and SFast; any other current speed goes to SFast.
        gameSpeed = gameSpeed == GameSpeed.Normal ? GameSpeed.SFast : GameSpeed.Normal;
        SetGameSpeed();
        speedImage.sprite = speedSprite[ (int)gameSpeed ];
    }

    [SerializeField] Text gameSpeedText;

    /// <summary>
    /// Net play always forces 1x and shows Normal, whatever gameSpeed holds. Time.timeScale also
    /// scales Time.deltaTime, so gameTime grows faster at higher speeds.
    /// </summary>
    void SetGameSpeed()
    {
        if ( BoardManager.NetPlay )
        {
            Time.timeScale = 1f;
            gameSpeedText.text = GameSpeed.Normal.ToString();
            return;
        }

        gameSpeedText.text = gameSpeed.ToString();
        switch ( gameSpeed )
        {
            case GameSpeed.Slow:
                Time.timeScale = 0.5f;
                break;
            case GameSpeed.Normal:
                Time.timeScale = 1f;
                break;
            case GameSpeed.Fast:
                Time.timeScale = 1.5f;
                break;
            case GameSpeed.SFast:
                Time.timeScale = 2f;
                break;
            case GameSpeed.SSFast:
                Time.timeScale = 4f;
                break;
            case GameSpeed.SSSFast:
                Time.timeScale = 8f;
                break;
        }
    }

    void InitHeader()
    {
        // The header data is built from a DTO that carries only the enemy unit id.
        int enemyUserId = GetEnemyLeaderUnitId();
        enemyName.text = GetEnemyName();

        UserUnitDto enemyUser = new UserUnitDto();
        enemyUser.unitId = enemyUserId;

        headerInfo.SetInfo( enemyUser );
        DataManager.SetUnitImage( headerCharacter, enemyUserId, DataManager.ImageCategory.EnemyHeader );
    }

    public int GetEnemyLeaderUnitId()
    {
        // Checked in order tutorial, net play, stage, loaded kifu, each taking the first unit of
        // its enemy list, with 3 as the fallback.
        return BoardManager.Tutorial ? BoardManager.TutorialEnemyLeaderID :
            BoardManager.NetPlay ? DataManager.DataJson.enemyUnitList[0].unitId :
            BoardManager.Stage ? DataManager.EnemyJson.enemyUnitList[ 0 ].unitId :
            BoardManager.Instance.IsLoadKifu ? DataManager.EnemyKifuUnitList[ 0 ].unitId : 3;
    }

    /// <summary>
    /// Empty outside net play.
    /// </summary>
    public string GetEnemyName()
    {
        // 通信対戦・リーグ戦の場合
        return BoardManager.NetPlay ? DataManager.DataJson.enemyName : string.Empty;
    }

    [SerializeField] GameObject leagueResult;
    [SerializeField] Image resultImage;
    [SerializeField] Image rankImage;
    [SerializeField] Text bukunText;
    [SerializeField] Text addBukunText;
    [SerializeField] Text upBorderText;
    [SerializeField] Text downBorderText;

    [SerializeField] GameObject rewardObject;
    [SerializeField] Text addCoinText;
    [SerializeField] Text addSoulText;

    /// <summary>
    /// Change from the last league response, used later by BukkunAnimation as the count target.
    /// </summary>
    int addBukun;

    /// <summary>
    /// Disconnects before sending the result, then posts the result, the season and enemy ids, and
    /// gameTime truncated to whole seconds; the screen is filled only in the response callback.
    /// </summary>
    public void OpenLeagueResult()
    {
        // 切断
        NetworkManagerCustom.Instance.Disconnect();

        // ポイント処理
        new JsonController<LeagueManager.SeasonJson>(
            JALNEDOR.Url.Season("SetSeasonRank"), true,
            ( LeagueManager.SeasonJson j ) =>
            {
                // A response with addCoin of -1 skips the result screen and fades back to Home.
                if ( j.addCoin == -1 )
                {
                    SceneChange.FadeInOut( "Home" );
                    return;
                }

                resultImage.sprite = boardManager.GetResultSprite( true );

                //順位
                rankImage.sprite = DataManager.GetRankSprite( DataManager.Data.rank );

                //部訓
                bukunText.text = DataManager.Data.bukun.ToString();      //部訓

                addBukun = j.addBukun;
                addBukunText.text = "(" + j.addBukun.ToString() + ")";      //増減
                // A border that is 0 or below shows "-".
                upBorderText.text = j.upBorder > 0 ? j.upBorder.ToString() : "-";
                downBorderText.text = j.downBorder > 0 ? j.downBorder.ToString() : "-";

                // The reward panel and history rows appear only when coin or soul went up. Each
                // row records the currency value before and after adding the reward.
                bool flag = j.addCoin > 0 || j.addSoul > 0;
                rewardObject.SetActive( flag );
                if ( flag )
                {
                    //リワード
                    addCoinText.text = "x" + j.addCoin;
                    addSoulText.text = "x" + j.addSoul;
                    if ( j.addCoin > 0 )
                    {
                        DataManager.InsertHstItem(
                            DataManager.GetType.League, Category.Item,
                            1, DataManager.GetCurrencyValue( Currency.Coin ),
                            DataManager.GetCurrencyValue( Currency.Coin ) + j.addCoin,
                            Currency.None, 0 );
                    }
                    if ( j.addSoul > 0 )
                    {
                        DataManager.InsertHstItem(
                            DataManager.GetType.League, Category.Item,
                            3, DataManager.GetCurrencyValue( Currency.Soul ),
                            DataManager.GetCurrencyValue( Currency.Soul ) + j.addSoul,
                            Currency.None, 0 );
                    }
                }
                leagueResult.SetActive( true );
            },
            null,
            "generate_id", MainManager.User.GenerateId,
            "seasonId", LeagueManager.SeasonId,
            "enemyId", DataManager.DataJson.enemyId,
            "result", (int)boardManager.GetResult( true ),
            "startBattle", 0,
            "battleCount", 0,
            "battleTime", (int)gameTime );
    }

    /// <summary>
    /// Delay between single count steps; WaitForSeconds uses scaled time, so the game speed affects
    /// it.
    /// </summary>
    const float BukkunTime = 0.1f;

    public void StartBukunAnimation()
    {
        StartCoroutine( BukkunAnimation() );
    }
    /// <summary>
    /// Counts the shown value one step at a time from the stored bukun toward bukun + addBukun.
    /// Only one loop runs, depending on direction: 50 with -3 shows 49, 48 and 47. Going down it
    /// stops at 0, so 2 with -5 shows 1 and then 0.
    /// </summary>
    IEnumerator BukkunAnimation()
    {
        int bukun = DataManager.Data.bukun;

        while ( ( DataManager.Data.bukun + addBukun ) > bukun )
        {
            bukun += 1;
            bukunText.text = bukun.ToString();
            yield return new WaitForSeconds( BukkunTime );
        }

        while ( ( DataManager.Data.bukun + addBukun ) < bukun )
        {
            bukun -= 1;
            bukunText.text = bukun.ToString();
            if ( bukun <= 0 )
            {
                bukun = 0;
                bukunText.text = bukun.ToString();
                break;
            }
            yield return new WaitForSeconds( BukkunTime );
        }
    }
}
