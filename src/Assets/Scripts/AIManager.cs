/*
 * Chooses the CPU's next placement by running an alpha-beta search as a coroutine over the live
 * board. AIThink starts DeepThink. For each candidate from GetAllTe, thinned by CutMinusMove,
 * DeepThink plays the move with boardManager.MoveCall, recurses, scores leaves with the evaluation
 * delegate chosen by SetAIParameter, and rewinds with KifuPrev. A parallel timer coroutine ends
 * the wait after the think-time limit. The recorded root moves are then sorted best first and one
 * is picked by the level's teIndex. Init must run before any scoring, because BoardEvo and
 * UsedPieceEvo read the piece limits and per-side used counts it prepares, and AddKomaCount keeps
 * those counts current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// AIクラス
/// とりあえず総当たり探索できりゃいいんでないかな
/// </summary>
public class AIManager : MonoBehaviour
{
    public BoardManager boardManager;

    /// <summary>AI思考開始ターン</summary>
    public static int ThinkStartTurn;

    /// <summary>思考時最大候補手</summary>
    const int readMaxTeCount = 15;

    /// <summary>コマの種類数</summary>
    const int PieceTypeLength = 9;

    /// <summary>AIモードでの思考中状態</summary>
    public static bool IsThinking = false;

    /// <summary>
    /// One difficulty level's search settings; GetAIParameter picks one by AiLevel.
    /// </summary>
    public class AIParameters
    {
        /// <summary>最大深さ</summary>
        public int depthMax;
        /// <summary>選択候補手</summary>
        public int teIndex;
        /// <summary>思考時読む手</summary>
        public int readMax;
        /// <summary>王手の時の動かない手を切る</summary>
        public bool cutBatTe;
        /// <summary>AI戦術</summary>
        public AITactics aiTactics;

        public AIParameters(int depthMax, int teIndex, int readMax, bool cutBatTe, AITactics aiTactics)
        {
            this.depthMax = depthMax;
            this.teIndex = teIndex;
            this.readMax = readMax;
            this.cutBatTe = cutBatTe;
            this.aiTactics = aiTactics;
        }
    }
    /// <summary>
    /// Levels 0 to 3 in AiLevel order. Every level uses depthMax 2, so DeepThink expands only the
    /// moves at the root and scores the board right after each. teIndex is the zero-based rank
    /// taken from the sorted results, so 1 takes the second-best move. readMax caps how many
    /// candidates survive CutMinusMove.
    /// </summary>
    public AIParameters[] aiParameters = new AIParameters[4]
    { 
        new AIParameters(2, 1, 10, false, AITactics.minus),
        new AIParameters(2, 3, 7, true, AITactics.defense),
        new AIParameters(2, 2, 7, true, AITactics.attack),
        new AIParameters(2, 1, 15, true, AITactics.attackOrDefense)
    };

    /// <summary>
    /// Which evaluation SetAIParameter installs; attackOrDefense chooses attack or defense at
    /// random.
    /// </summary>
    public enum AITactics
    {
        attack,
        defense,
        minus,
        attackOrDefense,
    }

    /// <summary>評価値計算関数</summary>
    System.Func<float> evo;


    /// <summary>使用済みのコマカウント ミラーモード用 [プレイヤー:0/CPU:1,コマId]</summary>
    int[,] usedPieceCount = new int[2,PieceTypeLength];

    /// <summary>制限数保存用</summary>
    int[] pieceLimit;

    /// <summary>CPUかどうか</summary>
    public readonly bool aiMode = true;

    /// <summary>1ターンの最大思考時間</summary>
    const float maxThinkTime = 7.0f;

    /// <summary>AIのレベル調整で変えるよーん</summary>
    public static int AiLevel;

    /// <summary>
    /// コマごとの敵影響範囲<br />
    /// 僧侶と商人しかみてねえ~~~
    /// </summary>
    public int[,] EnemyRange = new int[,] { {1, 1, 1, 1, 1},
                                            {0, 1, 1, 1, 0},
                                            {1, 1, 0, 1, 1},
                                            {0, 1, 1, 1, 0},
                                            {1, 0, 1, 0, 1} };

    /// <summary>
    /// コマごとのテーブル
    /// 使用数 * この値で盤上バランスを見る
    /// </summary>
    int[] TefudaPieceValue = new int[]
    {
        0,  //何もしない
        0,  //歩
        0,  //桂馬
        0,  //角
        1,  //王
        1,  //飛車
        12, //金
        12, //王将
        1   //影
    };

    /// <summary>動ける場所の方向</summary>
    KomaDir[][] moveDirection = new KomaDir[][]
    {
        new KomaDir[0],  //[0]削除用に方向なしを残してる
		new KomaDir[1] {new KomaDir(1, 0)},                   //[1]歩[前]
		new KomaDir[2] {new KomaDir(1, 0), new KomaDir(2, 0)},//[2]桂[前][前前]
		new KomaDir[2] {new KomaDir(2, 1), new KomaDir(2, -1)}, //[3]角[右上][左上]

        //####################################
        //[0]がない1だからInnnだとコマのidはそのままでいいことになる
        new KomaDir[5] {new KomaDir(1, 1), new KomaDir(1, 0), new KomaDir(1, -1), new KomaDir(-1, 1), new KomaDir(-1, -1)},    //[4]王[前][左右前][左右後]
		new KomaDir[6] {new KomaDir(1, 1), new KomaDir(1, 0), new KomaDir(1, -1), new KomaDir(0, 1), new KomaDir(0, -1), new KomaDir(-1, 0)},//[5]金[前][左右前][左右][後]
        new KomaDir[8] {new KomaDir(1, 1), new KomaDir(2, 2), new KomaDir(1, -1), new KomaDir(2, -2), new KomaDir(-1, 1), new KomaDir(-2, 2), new KomaDir(-1, -1), new KomaDir(-2, -2)},//[6]飛車[前/後/横][前前/後後/横横]
        new KomaDir[8] {new KomaDir(1, 0), new KomaDir(2, 0), new KomaDir(-1, 0), new KomaDir(-2,0), new KomaDir(0, 1), new KomaDir(0, 2), new KomaDir(0, -1), new KomaDir(0,  -2)},//[7]角行[斜ひだり/右+前/後/横][斜ひだり/右]
        new KomaDir[8] {new KomaDir(1, 1), new KomaDir(1, 0), new KomaDir(1, -1), new KomaDir(0, 1), new KomaDir(0, -1), new KomaDir(-1, 0), new KomaDir(-1, 1), new KomaDir(-1, -1)},//[8]王将[前][左右前]左右][左右後]
    };

    /// <summary>方向を保存する、x・yは-1~1のみ</summary>
    public class KomaDir
    {
        public int x;
        public int y;
        /// <summary>
        /// Arguments are (y, x), row offset first; callers multiply y by the side's GetDirection so
        /// that forward flips for each side, while x is used as is.
        /// </summary>
        public KomaDir(int y, int x)
        {
            this.y = y;
            this.x = x;
        }
    }


    public void Init()
    {
        // The used-piece counts are cleared on every call, but the per-piece limits are loaded
        // from DataManager only once; index 0 stays 0.
        usedPieceCount = new int[2, PieceTypeLength];
        if (pieceLimit == null)
        {
            pieceLimit = new int[PieceTypeLength];
            for (int i = 1; i < PieceTypeLength; ++i)
            {
                DeckRestrictionDto deckRestriction = DataManager.GetDeckRestrictionDto(i);
                pieceLimit[i] = deckRestriction.limit;
            }
        }
    }

    public AIParameters GetAIParameter()
    {
        // Out-of-range levels are clamped, so AiLevel 5 uses index 3 and a negative level uses
        // index 0.
        int parameterIndex = Mathf.Clamp(AiLevel, 0, aiParameters.Length - 1);
        return aiParameters[parameterIndex];
    }

    public void SetAIParameter()
    {
        // Must be called before AIThink to choose the evaluation; if it never is, AIThink falls
        // back to EvaluationDefense.
        AIParameters parameter = GetAIParameter();
        if (parameter.aiTactics == AITactics.attack)
        {
            evo = EvaluationAttack;
        }
        else if (parameter.aiTactics == AITactics.defense)
        {
            evo = EvaluationDefense;
        }
        else if (parameter.aiTactics == AITactics.minus)
        {
            evo = EvaluationMinus;
        }
        else if (parameter.aiTactics == AITactics.attackOrDefense)
        {
            // The coin flip happens once per call, so a whole search uses a single tactic.
            if (Random.value < 0.5f)
            {
                evo = EvaluationAttack;
            }
            else
            {
                evo = EvaluationDefense;
            }
        }
    }

    /// <summary>
    /// ミラーモードの使用済みカウントにコマを追加
    /// </summary>
    /// <param name="myMove"></param>
    /// <param name="unitManager"></param>
    public void AddKomaCount(bool myMove, UnitManager unitManager)
    {
        // Row 0 counts the player's placements and row 1 the CPU's, indexed by piece type; these
        // counts lower the remaining stock seen by BoardEvo and UsedPieceEvo.
        usedPieceCount[myMove ? 0 : 1, (int)unitManager.pieceType]++;
    }

    /// <summary>
    /// 全ての選択手を取得
    /// </summary>
    /// <returns></returns>
    public List<Te> GetAllTe()
    {
        List<Te> list = new List<Te>();

        List<MassEffect> massEffectList = boardManager.GetCanPutMassEffectList();
        List<int> handItemList = boardManager.GetHandItemList();

        // Every placeable square is paired with every hand item, so 4 squares and 3 hand items
        // give 12 candidates; candidates that MoveCall rejects are skipped later in DeepThink.
        for (int i = 0; i < massEffectList.Count; i++)
        {
            for (int j = 0; j < handItemList.Count; j++)
            {
                list.Add(new Te(massEffectList[i], handItemList[j]));
            }
        }
        return list;
    }

    /// <summary>
    /// 再帰的に思考を行い、最善手を返す
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    public IEnumerator AIThink(int startTurn, AIThinkResult result)
    {
        // Set first so that BoardItem objects created by the search's trial moves start inactive.
        IsThinking = true;
        ThinkStartTurn = startTurn;

        //AIのパラメータを取得する
        AIParameters parameter = GetAIParameter();
        int depthMax = parameter.depthMax;

        //結果データを初期化
        if (result == null)
        {
            result = new AIThinkResult();
        }

        boardManager.gameInfo.ResetDamageAnimation();

        {
            //***計算部分***
            Coroutine c = null;
            if (evo == null)
            {
                evo = EvaluationDefense;
            }
            // Depth is passed as 0 and DeepThink raises it to 1 on entry, which is the level whose
            // moves are recorded; the window starts fully open.
            c = StartCoroutine(DeepThink(new DeepThinkValue(0.0f), result, startTurn, 0, depthMax, evo, float.MinValue, float.MaxValue));

            //思考時間の限界チェック
            bool wait = true;
            // Runs alongside the search and clears wait once maxThinkTime of unscaled time has
            // passed.
            StartCoroutine(AIThinkTimeCheck(
                () =>
                {
                    wait = false;
                }
            ));

            //もし時間制限に達成して返ってきた場合計算終了を待つ
            while (wait && !result.finish)
            {
                // Resumes as soon as the root DeepThink marks the result finished or the timer
                // fires, whichever comes first.
                yield return null;
            }

            //中途だったやつを止める
            if (c != null) //MEMO:カツカツすぎるとnullに…
            {
                // Stops a search that is still running at timeout; root moves recorded so far stay
                // in result.result, so a timed-out search picks from a partial list.
                StopCoroutine(c);
            }
        }

        if (result != null)
        {
            // Sorted by descending value so that index 0 is the best-scoring root move.
            result.result.Sort((a, b) =>
            {
                return b.value.CompareTo(a.value);
            });
        }

        boardManager.gameInfo.ResetDamageAnimation();

        int selectI = parameter.teIndex;
        if (result.result.Count > 0)
        {
            // teIndex is clamped to the list, e.g. teIndex 3 with two results picks index 1; with
            // no results, selectTe is left unset.
            selectI = Mathf.Clamp(selectI, 0, result.result.Count - 1);
            result.selectTe = result.result[selectI];
        }

        IsThinking = false;

        yield return null;
        // Rewinds the board to the state before the search's first move, which also covers a
        // search stopped partway through a move.
        boardManager.KifuPrev(startTurn - 1);
        yield return null;
    }

    /// <summary>
    /// 時間が経つと強制終了を呼ぶチェック
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    IEnumerator AIThinkTimeCheck(System.Action action)
    {
        // Uses unscaled delta time so the limit holds whatever Time.timeScale is; the callback
        // fires once and the coroutine ends.
        float time = 0.0f;
        while (true)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            if (time >= maxThinkTime)
            {
                if (action != null)
                {
                    action();
                }
                break;
            }
        }
    }

    /// <summary>
    /// 深さ優先探索・再帰関数
    /// </summary>
    /// <param name="state"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    IEnumerator DeepThink(DeepThinkValue dtValue, AIThinkResult aiThinkResult, int startTurn, int depth, int depthMax, System.Func<float> EvaluationFunc, float alpha, float beta)
    {
        // Depth counts plies from 1 at the root. With depthMax 2, the root call (passed 0) becomes
        // 1 and expands its moves; each child call becomes 2, hits the leaf test and evaluates at
        // once.
        depth++;//深さを1上げとく

        //もし深さの最大か、20手以上考えていた場合評価値を返す
        if (depth >= depthMax || startTurn + depth - 1 > 20)
        {
            // The turn cap also ends the search past turn 20 regardless of depth, e.g. startTurn
            // 20 at depth 2 gives 21.
            float value = EvaluationFunc();

            dtValue.value = value;
            yield break;
        }
        // Candidates are read from the live board, so the position must already include every move
        // played above this level.
        List<Te> allTe = CutMinusMove(GetAllTe());

        //もし候補手がない場合・・・これ詰む直前じゃね？なんで戻したん？
        if (allTe.Count <= 0)
        {
            // With no candidate left, the current position is scored as a leaf.
            float value = EvaluationFunc();

            dtValue.value = value;
            yield break;
        }

        //For Debug
        string re = string.Empty;
        List<int> used = boardManager.GetHandItemList();
        foreach (int i in used)
        {
            re += i.ToString() + ' ';
        }

        // The loop stops once alpha reaches beta; alpha and beta are passed down, so a child's
        // window reflects the siblings already searched.
        for (int i = 0; i < allTe.Count && alpha < beta; i++)
        {
            //利きを進めてみる
            if (!boardManager.MoveCall(allTe[i]))
            {
                continue;
            }

            // Each child writes into its own holder because an iterator cannot return a value;
            // yielding the nested IEnumerator makes Unity run it to completion before this loop
            // continues.
            DeepThinkValue clone = dtValue.Clone();
            yield return DeepThink(clone, aiThinkResult, startTurn, depth, depthMax, EvaluationFunc, alpha, beta);
            float nextValue = clone.value;
            yield return null;
            // Rewinds to the record before this level's move; at depth 1 that is startTurn - 1,
            // the starting state, so the next sibling is tried on the same board.
            boardManager.KifuPrev(startTurn + depth - 2);
            yield return null;

            //深さ奇数なら最大値が必要になる
            if (depth % 2 == 1 && nextValue > alpha)
            {
                // Odd depths take the maximum into alpha and even depths the minimum into beta,
                // and the value passed back is the one for this depth's parity.
                alpha = nextValue;
            }
            //深さ偶数なら最小値が必要になる
            else if (depth % 2 == 0 && nextValue < beta)
            {
                beta = nextValue;
            }

            //最大深さはデータを残しとく
            if (depth == 1)
            {
                // Every tried root move is recorded with its backed-up value for AIThink to sort.
                aiThinkResult.result.Add(new DeepThinkResult(allTe[i], nextValue));
            }
        }

        //深さ奇数なら最大値が必要になる
        dtValue.value = depth % 2 == 1 ? alpha : beta;
        if (depth == 1)
        {
            // Set only when the root loop finishes, which lets AIThink stop waiting before the
            // timeout.
            aiThinkResult.finish = true;
        }
    }

    /// <summary>
    /// コマIDをDebugログだすためのあれ
    /// </summary>
    /// <param name="state"></param>
    void TeDebug(string state)
    {
        // Logs the state label followed by the current hand item ids, separated by spaces.
        List<int> used = boardManager.GetHandItemList();
        string re = state + '\n';
        for (int i = 0; i < used.Count; i++)
        {
            re += used[i].ToString() + ' ';
        }
        Debug.Log(re);
    }

    [ContextMenu("DebugTest2")]
    void DebugTest2()
    {
        // Lets the thinning be run from the component's context menu in the editor.
        CutMinusMove(GetAllTe());
    }
    List<Te> CutMinusMove(List<Te> allTe)
    {
        // Lists of 15 or fewer candidates are returned untouched, so readMax only applies to
        // larger lists.
        if (allTe.Count <= readMaxTeCount)
        {
            return allTe;
        }

        AIParameters parameter = GetAIParameter();

        MassEffect[,] massEffectArray = boardManager.GetMassEffect();
        List<Te> cutTe = new List<Te>();

        //マイナス要素を削る
        if (parameter.cutBatTe)
        {
            for (int i = 0; i < allTe.Count; i++)
            {
                // The id is resolved for the side to move; candidates whose hand item is not found
                // are dropped.
                HandItem te = boardManager.GetHandItemFromIndex(boardManager.MyTurn, allTe[i].id);

                if (te == null)
                {
                    continue;
                }

                PieceType pieceType = te.unitManager.pieceType;

                // Forward sign for the side to move, applied to each offset's y as in BoardEvo.
                int y = boardManager.GetDirection(boardManager.MyTurn);
                KomaDir[] dir = moveDirection[(int)pieceType];
                int blankCount = 0;
                int effectCount = 0;
                int friendsCount = 0;

                for (int j = 0; j < dir.Length; j++)
                {
                    int ey = allTe[i].massEffect.y + dir[j].y * y;
                    int ex = allTe[i].massEffect.x + dir[j].x;

                    if (boardManager.CheckMassOut(ex, ey))
                    {
                        // Offsets that fall off the board count toward no total.
                        continue;
                    }

                    if (massEffectArray[ey, ex].massType == MassEffect.MassType.None)
                    {
                        blankCount++;
                    }
                    else
                    {
                        bool isPlayer = massEffectArray[ey, ex].massType == MassEffect.MassType.Player;
                        if (isPlayer == boardManager.MyTurn)
                        {
                            friendsCount++;
                        }
                        else
                        {
                            effectCount++;
                        }
                    }
                }

                if (effectCount <= 0)
                {
                    float blankLimit = 1.1f;
                    if (blankCount * blankLimit <= dir.Length)
                    {
                        // With no enemy square in reach, a move is kept only when blankCount * 1.1
                        // exceeds the offset count, which for these tables means every offset is
                        // on the board and blank. For example, 5 offsets with 4 blank gives 4.4 <=
                        // 5 and is cut, while 5 blank gives 5.5 and is kept.
                        continue;
                    }
                }
                cutTe.Add(allTe[i]);
            }
        }
        if (cutTe.Count <= 0)
        {
            // If cutBatTe is off or thinning removed everything, the full list is used instead.
            cutTe.AddRange(allTe);
        }

        while (cutTe.Count >= parameter.readMax)
        {
            // Random candidates are dropped until fewer than readMax remain, e.g. readMax 7 leaves
            // 6.
            cutTe.RemoveAt(Random.Range(0, cutTe.Count));
        }

        return cutTe;
    }

    float EvaluationAttack()
    {
        int playerNum = boardManager.GetMassNum(true);
        int enemyNum = boardManager.GetMassNum(false);

        // The two flips cancel, so the result is always GetMassNum(false) minus GetMassNum(true)
        // whatever MyTurn is, e.g. 5 and 3 for the player gives -2.
        float evaluation = boardManager.MyTurn ?
            (playerNum - enemyNum) : (enemyNum - playerNum);

        return boardManager.MyTurn ? -evaluation : evaluation;
    }

    float EvaluationMinus()
    {
        // Exact negation of EvaluationAttack.
        return -EvaluationAttack();
    }

    float EvaluationDefense()
    {
        float evaluation = 0.0f;

        if (boardManager.gameInfo.IsFinish())
        {
            // A finished game is scored by the square difference times 1000, set against the
            // unscaled positional terms used otherwise.
            int playerNum = boardManager.GetMassNum(true);
            int enemyNum = boardManager.GetMassNum(false);
            evaluation = boardManager.MyTurn ? (playerNum - enemyNum) : (enemyNum - playerNum);

            evaluation *= 1000.0f;
        }
        else
        {
            // Both terms are computed from the side to move's view; with the final flip, the total
            // ends up from the Enemy side's view whichever side is to move.
            evaluation += BoardEvo(boardManager.MyTurn, boardManager.GetMassEffect());
            evaluation += UsedPieceEvo(boardManager.MyTurn);
        }

        evaluation *= 100.0f; //評価点が小さいのでとりあえずスケールを変更

        //元々の評価が自分視点ではない場合反転を行う
        return boardManager.MyTurn ? -evaluation : evaluation;
    }

    /// <summary>
    /// 使用済みリストから残り手札のリスト取得
    /// </summary>
    /// <param name="unitList"></param>
    /// <param name="used"></param>
    /// <returns></returns>
    public List<UserUnitDto> EnemyHand(List<UserUnitDto> unitList, List<int> used)
    {
        List<UserUnitDto> re = new List<UserUnitDto>();

        // For each used index, the first unit with that index is collected, so duplicates in used
        // map to the same unit; if any index has no match, the counts differ and null is returned.
        for (int i = 0; i < used.Count; i++)
        {
            for (int j = 0; j < unitList.Count; j++)
            {
                if (used[i] == unitList[j].index)
                {
                    re.Add(unitList[j]);
                    break;
                }
            }
        }

        if (used.Count != re.Count)
        {
            Debug.Log("数が一致しないよ" + used.Count + ' ' + re.Count);
            return null;
        }
        return re;
    }

    [ContextMenu("DebugTest")]
    void DebugTest()
    {
        BoardEvo(boardManager.MyTurn, boardManager.GetMassEffect());
    }

    /// <summary>
    /// 盤面評価<br />
    /// 自分の数、敵を攻撃できるコマの数、上限解放ターンだけ攻撃できるコマの数
    /// </summary>
    /// <param name="isPlayer"></param>
    /// <param name="massEffectArray"></param>
    /// <returns></returns>
    public float BoardEvo(bool isPlayer, MassEffect[,] massEffectArray)
    {
        // myEvo and enEvo keep each side's best single-square attack score; the ActiveCount values
        // count the squares each side may place on.
        float myEvo = 0.0f;
        float enEvo = 0.0f;

        float myActiveCount = 0;
        float enActiveCount = 0;

        int myOnUnit = 0;
        int enOnUnit = 0;
        for (int y = 0; y < BoardManager.MassNum; y++)
        {
            for (int x = 0; x < BoardManager.MassNum; x++)
            {

                //自分・敵ごとの置ける場所の数を加算
                if (MoveableMassEffect(massEffectArray[y, x], true, false))
                {
                    // A square counts for at most one side, and occupied squares still count here
                    // because onUnitIgnore is false.
                    myActiveCount++;
                }
                else if (MoveableMassEffect(massEffectArray[y, x], false, false))
                {
                    enActiveCount++;
                }

                //各マスのオンユニットを見る
                UnitManager onUnit = massEffectArray[y, x].GetOnUnit();
                // Units on the board per side; their difference is added to the player's count at
                // the end.
                if (onUnit != null)
                {
                    if (onUnit.isPlayer)
                    {
                        myOnUnit++;
                    }
                    else
                    {
                        enOnUnit++;
                    }
                }

                //置かれていない場所の自分の目を見る
                //オンユニットは相手のコマの目を見ねえといけねえ

                //このマスのきりを見る
                MassEffect.MassType massType = massEffectArray[y, x].massType;

                // Only empty, placeable squares of the side being evaluated are scored further, so
                // check equals isPlayer past this point and only that side's evo can become
                // nonzero.
                if (!MoveableMassEffect(massEffectArray[y, x], isPlayer, true))
                {
                    continue;
                }

                bool check = massType == MassEffect.MassType.Player;

                //自分視点
                int direction = boardManager.GetDirection(check);

                //攻撃できるコマ数
                float nowAttackCount = 0;
                // Row into usedPieceCount: 0 for the player, 1 for the CPU.
                int nowIndex = check ? 0 : 1;

                //コマのIDループ 1~ で登録されているコマを
                for (int i = 1; i <= 8; i++)
                {
                    float pieceAttackRange = 0;

                    //制限数がない場合もしくはコマ数制限に達していない場合計算する
                    if (pieceLimit[i] > 0 && pieceLimit[i] - usedPieceCount[nowIndex, i] <= 0)
                    {
                        // A piece with a positive limit and no stock left is skipped; a limit of 0
                        // means no cap, so that piece is always scored.
                        continue;
                    }

                    KomaDir[] dir = moveDirection[i];

                    for (int j = 0; j < dir.Length; j++)
                    {
                        // Offsets are projected from this square as if piece i were placed here,
                        // with y flipped by the side's direction.
                        int iy = y + dir[j].y * direction;
                        int ix = x + dir[j].x;

                        if (boardManager.CheckMassOut(ix, iy))
                        {
                            continue;
                        }

                        bool check2 = massEffectArray[iy, ix].massType == MassEffect.MassType.Player;

                        //範囲内に敵かつ存在したら評価値を上げる
                        if (massEffectArray[iy, ix].massType != MassEffect.MassType.None && check2 != check)
                        {
                            List<UnitManager> unit = massEffectArray[iy, ix].GetTarget(check);

                            float hpRate = 0.0f;

                            for (int k = 0; k < unit.Count; k++)
                            {
                                if (unit[k] == null)
                                {
                                    continue;
                                }

                                // Each opposing unit adds 1 plus 3 times its damage fraction, e.g.
                                // a unit at 4 of 10 HP adds 1 + 3 * 0.6 = 2.8; null entries are
                                // skipped.
                                float damageRate = 1.0f - ((float)unit[k].hp / unit[k].hpMax);

                                hpRate += damageRate * 3 + 1;
                            }

                            //pieceCountすると2つ居た場合がおかしくなる
                            pieceAttackRange += hpRate;
                        }
                    }
                    // Each square keeps only its best piece, and each side only its best square,
                    // so the bonus reflects one strongest placement rather than a sum.
                    if (nowAttackCount < pieceAttackRange)
                    {
                        nowAttackCount = pieceAttackRange;
                    }
                }

                if (check)
                {
                    if (nowAttackCount > myEvo)
                    {
                        myEvo = nowAttackCount;
                    }
                }
                else
                {
                    if (nowAttackCount > enEvo)
                    {
                        enEvo = nowAttackCount;
                    }
                }
            }
        }

        // The unit difference adds to the player's count, and the attack bonuses are weighted by a
        // factor that falls from 1 at turn 0 to 0.5 at turn 20 (turn 10 gives 0.75; Mathf.Lerp
        // holds it at 0.5 later), with the player's bonus halved again.
        myActiveCount += myOnUnit - enOnUnit;
        float activeCountMax = Mathf.Lerp(1.0f, 0.5f, (boardManager.gameInfo.turn / 20f));
        myActiveCount += myEvo * activeCountMax * 0.5f;
        enActiveCount += enEvo * activeCountMax;

        // Returned from isPlayer's side, so true gives player minus enemy.
        return isPlayer ? (myActiveCount - enActiveCount) : (enActiveCount - myActiveCount);
    }

    /// <summary>
    /// 未使用コマ計算用
    /// </summary>
    /// <param name="isPlayer"></param>
    /// <returns></returns>
    public float UsedPieceEvo(bool isPlayer)
    {

        //戦力を表すもののつもりなので終盤で消す
        if (boardManager.gameInfo.turn >= 16)
        {
            return 0.0f;
        }

        float playerNewPiece = 0;
        float enemyNewPiece = 0;

        for (int i = 1; i < PieceTypeLength; i++)
        {
            // Only capped pieces count; each adds its remaining stock times its table value, e.g.
            // limit 2 with 0 used and value 12 adds 24.
            if (pieceLimit[i] > 0)
            {
                playerNewPiece += (pieceLimit[i] - usedPieceCount[0, i]) * TefudaPieceValue[i];
                enemyNewPiece += (pieceLimit[i] - usedPieceCount[1, i]) * TefudaPieceValue[i];
            }
        }

        // The weight falls linearly with the turn, so at turn 10 the stock counts half; from turn
        // 16 on, the function has already returned 0.
        float remainTurn = 1.0f - boardManager.gameInfo.turn / 20f;

        playerNewPiece *= remainTurn;
        enemyNewPiece *= remainTurn;

        return isPlayer ? (playerNewPiece - enemyNewPiece) : (enemyNewPiece - playerNewPiece);
    }

    /// <summary>
    /// マスに自由にアクセスできるかどうか
    /// </summary>
    /// <param name="massEffect"></param>
    /// <returns></returns>
    bool MoveableMassEffect(MassEffect massEffect, bool isPlayer, bool onUnitIgnore)
    {
        // A square is usable for a side when its type matches that side and its cantPut counter
        // for that side is 0; when onUnitIgnore is set, it must also be empty.
        if (isPlayer)
        {
            return massEffect.massType == MassEffect.MassType.Player
                && massEffect.cantPutPlayer == 0
                && (!onUnitIgnore || massEffect.GetOnUnit() == null);
        }
        return massEffect.massType == MassEffect.MassType.Enemy
            && massEffect.cantPutEnemy == 0
            && (!onUnitIgnore || massEffect.GetOnUnit() == null);
    }

    /// <summary>
    /// select手データ
    /// </summary>
    public class Te
    {
        /// <summary>
        /// A candidate placement: the target square and the hand item id that GetHandItemFromIndex
        /// resolves for the side to move.
        /// </summary>
        public MassEffect massEffect;
        public int id;

        public Te(MassEffect massEffect, int id)
        {
            this.massEffect = massEffect;
            this.id = id;
        }
    }

    /// <summary>
    /// 思考用読み込みTeクラス
    /// </summary>
    public class AIThinkResult
    {
        /// <summary>
        /// finish is set when the root search loop ends; result holds one entry per root move
        /// tried, and selectTe is filled by AIThink after sorting.
        /// </summary>
        public bool finish;
        public DeepThinkResult selectTe;
        public List<DeepThinkResult> result = new List<DeepThinkResult>();
    }

    public class DeepThinkResult
    {
        public Te te;
        public float value;
        public DeepThinkResult(Te te, float value)
        {
            this.te = te;
            this.value = value;
        }
    }

    /// <summary>
    /// 値を共有するためのクラス
    /// </summary>
    public class DeepThinkValue
    {
        /// <summary>
        /// Holder through which a nested DeepThink hands its score back to its caller.
        /// </summary>
        public float value;

        public DeepThinkValue(float value)
        {
            this.value = value;
        }

        public DeepThinkValue Clone()
        {
            // Gives each child its own holder, seeded with the parent's value.
            return new DeepThinkValue(this.value);
        }
    }
}
