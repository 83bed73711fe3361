/*
 * Builds and runs both players' hands of unit cards. Create fills the player's deck source, then
 * CreateHand and CreateUnit build a row of HandItem clones from a template for each side, and
 * InitTurn enables the side to move; the item lists stay empty until Create runs. SelectHand and
 * UpdateCatch let the player pick a card and drag it with the pointer. SetBoardSuccess records the
 * move, sends the card to the board and closes the gap in the row. The remaining methods look
 * cards up or turn the hands into strings for network and record use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Text;

/// <summary>
/// 盤面情報へと流し込む手札を管理する
/// </summary>
public class HandManager : MonoBehaviour
{
    // ボードへの入力を管理する
    public BoardManager boardManager;

    /// <summary>プレイヤー側の手札のひな形</summary>
    [SerializeField] private HandItem baseHandItemPlayer;

    /// <summary>敵側の手札のひな形</summary>
    [SerializeField] private HandItem baseHandItemEnemy;

    /// <summary>プレイヤー側の手札のリスト</summary>
    [SerializeField] private List<HandItem> handItemListPlayer = new List<HandItem>();

    /// <summary>敵側の手札のリスト</summary>
    [SerializeField] private List<HandItem> handItemListEnemy = new List<HandItem>();

    /// <summary>プレイヤー側にあるユニット情報のリスト</summary>
    [SerializeField] private List<UnitManager> unitManagerListPlayer = new List<UnitManager>();

    /// <summary>敵側にあるユニット情報のリスト</summary>
    [SerializeField] private List<UnitManager> unitManagerListEnemy = new List<UnitManager>();

    /// <summary>今選択している手札</summary>
    [HideInInspector] public HandItem currentHandItem;

    /// <summary>手札をCreateしているか</summary>
    private bool create = false;

    /// <summary>デッキ内に何枚のカードが入っているか</summary>
    public const int DeckNum = 12;

    /// <summary>手札の枚数</summary>
    private const int HandNum = 5;

    /// <summary>手札の表示の左右の間隔</summary>
    private const float HandDiffX = 90f;

    /// <summary>手札を表示の上下の間隔</summary>
    private const float HandDiffY = 30f;

    /// <summary>ユニットManagerに情報を持たせるためのIndex</summary>
    private int index = 0;
    
    /// <summary>(仮)DB上のユニット情報のリスト</summary>
    private List<UserUnitDto> unitList = new List<UserUnitDto>();

    /// <summary>デバッグ用のユニットIDを使うか</summary>
    private bool debug = true;

    /// <summary>(仮)デバッグ用に各ユニットの出現度を任意で決めるやつ</summary>
    private readonly List<int> DebugUnitIdList = new List<int>()
    {
        121, 122, 123, 124, 125, 126, 127, 128, 129, 27, 41, 44,
    };

    /// <summary>手札の’ドラッグ’を実装するのなら真</summary>
    private bool useDrag = true;


    // タッチ座標管理
    private Touch touch;

    // ドラッグ成功を管理する用
    private bool isDrag = false;
    
    /// <summary>通信対戦で送るやーつ</summary>
    public const char SplitHand = '&';

    /// <summary>通信対戦で送るやーつ</summary>
    public const char SplitPlayer = '~';

    /// <summary>(仮)DBから引っ張ってきたデータをごちゃごちゃして渡す</summary>
    public void Create()
    {
        // NetPlay takes the units from the received data and Stage takes them from the user's
        // deck; in any other mode unitList keeps whatever it already holds.
        if (BoardManager.NetPlay)
        {
            unitList.Clear();
            unitList.AddRange(DataManager.DataJson.userUnitList);
        }
        else if (BoardManager.Stage)
        {
            unitList.Clear();
            unitList.AddRange(DataManager.UserDeckDto.ConvertUnit());
        }

        // The player side is built first, and unitList is shuffled inside that call before any
        // unit is drawn. create is set only after both sides exist, so both use the first-build
        // branches of CreateUnit.
        CreateHand(true);
        CreateHand(false);
        InitTurn(boardManager.MyTurn);
        create = true;
    }

    /// <summary>
    /// 指定した手札をつかんで移動する
    /// </summary>
    private void Update()
    {
        // 駒の移動中は操作不能
        if (boardManager.NowMoving()) { return; }

        // 棋譜再生中は操作禁止
        if (boardManager.IsLoadKifu) { return; }

        // つかんで移動する
        UpdateCatch();
    }

    /// <summary>
    /// 引数のリストの先頭以外をシャッフルする
    /// </summary>
    /// <param name="list">手札</param>
    /// <returns>シャッフルされた手札</returns>
    private List<UserUnitDto> DeckShuffle(List<UserUnitDto> list)
    {
        // Shuffles everything except element 0 in place with a Fisher–Yates pass, so the first
        // unit stays on top. With three units only elements 1 and 2 can swap, and a list of one or
        // two comes back unchanged. The same list object is returned.
        if (list == null || list.Count <= 0) { return list; }
        var topData = list[0];
        list.RemoveAt(0);
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            var data = list[i];
            list[i] = list[j];
            list[j] = data;
        }
        list.Insert(0, topData);

        return list;
    }

    /// <summary>
    /// このクラスのCreateの処理のサブルーチン
    /// </summary>
    /// <param name="isPlayer">プレイヤーか</param>
    private void CreateHand(bool isPlayer)
    {
        // 生成するための下策
        List<HandItem> handItemList = isPlayer ? handItemListPlayer : handItemListEnemy; // 操作する手札のリスト
        HandItem baseHandItem = isPlayer ? baseHandItemPlayer : baseHandItemEnemy; // 操作する手札のひな形

        // 情報の生成
        // 棋譜再生でないのなら
        if (!boardManager.IsLoadKifu)
        {
            // 敵限定 デッキがあるのなら
            if (!isPlayer && DataManager.EnemyJson != null && DataManager.EnemyJson.enemyUnitList != null)
            {
                // Shuffling is skipped during record playback. Otherwise the enemy list is
                // shuffled only when enemy data exists, while the player list is always shuffled.
                DataManager.EnemyJson.enemyUnitList = DeckShuffle(DataManager.EnemyJson.enemyUnitList);
            }

            if (isPlayer) { unitList = DeckShuffle(unitList); }
        }

        // 手札を初期化
        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            // Existing cards are destroyed immediately, so a rebuild starts from an empty row and
            // the list keeps no destroyed objects.
            DestroyImmediate(handItemList[i].gameObject);
        }
        handItemList.Clear();
        // The template is switched on so its clones start active, and it is switched off again
        // once all clones are made.
        baseHandItem.gameObject.SetActive(true);

        // 変数は宣言していく
        HandItem handItem = null;
        Vector3 createPos = Vector3.zero;
        // pow flips the row direction: the player's card i sits at template x + i × 90 and the
        // enemy's at template x − i × 90, so card 3 lands 270 units to the right or to the left.
        float pow = isPlayer ? 1f : -1f;

        int deckNum = DeckNum;
        if (BoardManager.Tutorial)
        {
            // In the tutorial the deck length comes from the tutorial deck instead of DeckNum
            // (12).
            deckNum = boardManager.GetTutorialDeck(isPlayer).Length;
        }

        // 手札のひな形から、デッキの枚数分の手札を作る
        for (int i = 0; i < deckNum; i++)
        {
            handItem = Instantiate(baseHandItem);
            handItem.transform.SetParent(baseHandItem.transform.parent);
            handItem.transform.localScale = baseHandItem.transform.localScale;
            handItem.transform.localEulerAngles = baseHandItem.transform.localEulerAngles;
            createPos = baseHandItem.transform.localPosition;
            createPos.x += i * HandDiffX * pow;
            handItem.transform.localPosition = createPos;
            handItem.name = "Hand" + i;
            // Only the first HandNum (5) player cards are shown, and the rest wait hidden as the
            // draw pile; every enemy card stays active.
            handItem.gameObject.SetActive(i < HandNum || !isPlayer);
            handItem.SetAlpha(1f);

            // 手札の情報を登録する
            handItem.Init(this, CreateUnit(i, isPlayer), isPlayer);

            // 生成した情報を登録する
            handItemList.Add(handItem);
        }

        // ひな形を非アクティブにして終了
        baseHandItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// ユニットを生成する
    /// </summary>
    /// <param name="i">何枚目か</param>
    /// <param name="isPlayer">プレイヤー側のユニットか</param>
    /// <returns>生成したユニットの情報</returns>
    private UnitManager CreateUnit(int i, bool isPlayer)
    {
        // index rises on every call, including rebuilds, but only the fallback branch uses it as
        // the unit's number.
        index++;
        List<UnitManager> unitManagerList = isPlayer ? unitManagerListPlayer : unitManagerListEnemy;
        UnitManager unit = null;

        // 二回目以降生成する場合
        if (create)
        {
            // On a rebuild, the unit recorded at position i during the first build is recreated,
            // so the hand comes back in the same order. Record playback also carries over atk and
            // hp; other modes rebuild from level.
            UnitManager topUnit = unitManagerList[i];
            // 棋譜再生の場合は攻撃力も受け継ぐ
            if (boardManager.IsLoadKifu)
            {
                unit = new UnitManager(topUnit.index, topUnit.unitId, topUnit.atk, topUnit.hp);
            }
            else
            {
                unit = new UnitManager(topUnit.index, topUnit.unitId, topUnit.level);
            }
        }

        // ネット対戦での生成
        else if (BoardManager.NetPlay)
        {
            // The player side draws from the front of the shuffled unitList, while the enemy side
            // reads position i directly.
            UserUnitDto userUnit = isPlayer ? GetPlayerUnit() : DataManager.DataJson.enemyUnitList[i];
            var mstUnitData = DataManager.GetMstUnit(userUnit.unitId);
            unit = new UnitManager(userUnit.index, mstUnitData.id, userUnit.level);
        }

        // チュートリアルでの生成
        else if (BoardManager.Tutorial)
        {
            // Tutorial units come from position i of that side's tutorial deck, which is not
            // shuffled.
            UserUnitDto userUnit = GetTopUnit(i, boardManager.GetTutorialDeck(isPlayer));
            var mstUnitData = DataManager.GetMstUnit(userUnit.unitId);
            unit = new UnitManager(userUnit.index, mstUnitData.id, userUnit.level);
        }

        // コンピュータとのゲーム(ステージ進行)での生成
        else if (BoardManager.Stage)
        {
            // As in network play, the player draws from unitList and the enemy reads position i of
            // the shuffled enemy deck, so that deck needs at least deckNum entries.
            UserUnitDto userUnit = isPlayer ? GetPlayerUnit() : DataManager.EnemyJson.enemyUnitList[i];
            var mstUnitData = DataManager.GetMstUnit(userUnit.unitId);
            unit = new UnitManager(userUnit.index, mstUnitData.id, userUnit.level);
        }

        // 棋譜再生
        else if (boardManager.IsLoadKifu)
        {
            // Playback units come from the recorded lists at position i and keep their recorded
            // atk and hp.
            UnitManager kifuUnit = isPlayer ? DataManager.PlayerKifuUnitList[i] : DataManager.EnemyKifuUnitList[i];
            // ステータスも受け継ぐ
            unit = new UnitManager(kifuUnit.index, kifuUnit.unitId, kifuUnit.atk, kifuUnit.hp);
        }

        // DBにマスターデータに登録したいがDB環境をいじると
        // 他が壊れるかもしれんので問題が発覚するまでの仮処置
        else
        {
            // Random.Range with ints excludes the upper bound, so the id falls between 1 and the
            // master count inclusive. While debug is set, this id is replaced by entry i of
            // DebugUnitIdList, which holds 12 ids, the same as DeckNum. The level is drawn from 1
            // to 10.
            int unitId = Random.Range(1, DataManager.MstUnitList.Count + 1);
            if (debug)
            {
                unitId = DebugUnitIdList[i];
            }
            unit = new UnitManager(index, unitId, Random.Range(1, 11));
        }

        // Only the first build records a separate copy of each unit, in creation order, and later
        // rebuilds read these back by position.
        if (!create)
        {
            // ユニットの情報を登録しておく
            // したが棋譜再生だったら攻撃力もとっておく
            if (boardManager.IsLoadKifu)
            {
                unitManagerList.Add(new UnitManager(unit.index, unit.unitId, unit.atk, unit.hp));
            }
            else
            {
                unitManagerList.Add(new UnitManager(unit.index, unit.unitId, unit.level));
            }
        }

        return unit;
    }

    /// <summary>
    /// ユニットの情報を取得する
    /// </summary>
    /// <returns>ユニットの情報</returns>
    private UserUnitDto GetPlayerUnit()
    {
        // Takes and removes the first entry, so successive calls walk down the shuffled list and
        // the unit that DeckShuffle kept on top is drawn first; an empty list throws.
        int i = 0;
        var unitData = unitList[i];
        unitList.RemoveAt(i);
        return unitData;
    }

    /// <summary>
    /// ユニットの情報を取得する
    /// </summary>
    /// <param name="i">取得する要素数</param>
    /// <param name="unitList">ユニット情報の配列</param>
    /// <returns>指定した要素のユニットの情報</returns>
    private UserUnitDto GetTopUnit(int i, UserUnitDto[] unitList)
    {
        // Returns element i of the given array.
        var topData = unitList[i];
        var temp = new List<UserUnitDto>(unitList);
        unitList = temp.ToArray();
        return topData;
    }

    /// <summary>
    /// ターンの経過時に盤面にあるマスの情報を初期化する
    /// </summary>
    /// <param name="isPlayer">プレイヤー側のターンか</param>
    public bool InitTurn(bool isPlayer)
    {
        // The side whose turn it is gets full-color cards and the other side gets gray ones; the
        // result is true only when both hands are empty.
        SetButtons(handItemListPlayer, isPlayer);
        SetButtons(handItemListEnemy, !isPlayer);
        return handItemListPlayer.Count + handItemListEnemy.Count <= 0;
    }

    /// <summary>
    /// 手札のボタンの有効無効を切り替える
    /// </summary>
    /// <param name="handItemList">手札のリスト</param>
    /// <param name="enable">有効か</param>
    private void SetButtons(List<HandItem> handItemList, bool enable)
    {
        HandItem item = null;
        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            item = handItemList[i];
            // Null entries are skipped, and Unity's equality also treats destroyed cards as null.
            if (item == null) { continue; }
            item.SetButton(enable);
        }
    }
    
    /// <summary>
    /// チュートリアル用
    /// 手番側の先頭の手札を選ぶ
    /// </summary>
    /// <returns>選ばれた手札</returns>
    public HandItem TutorialSelectPlayerHand()
    {
        // Returns position 0 of the hand on the side to move, with no check for an empty list.
        HandItem ret = boardManager.MyTurn ? handItemListPlayer[0] : handItemListEnemy[0];
        return ret;
    }

    /// <summary>
    /// 指定した手札をつかんで移動する
    /// </summary>
    /// <param name="handItem">つかんで移動する手札</param>
    public void SelectHand(HandItem handItem)
    {
        // アニメーション中又は自分のユニットじゃないとできない
        if (boardManager.nowAnimation || !handItem.isPlayer) { return; }

        // sameFlag is true when no card was selected or a different one is picked, and false when
        // the current card is touched again; only a new pick clears the attack highlights.
        bool sameFlag = currentHandItem == null || currentHandItem != handItem;

       // 強制被弾でこのコマを選択しなかったら移動可能枠をなくす
        if (sameFlag)
        {
            boardManager.ClearAttack();
        }
        // 現在の手札を変数にもたせておく
        currentHandItem = handItem;

        // 手札の情報
        List<HandItem> handItemList = handItem.isPlayer ? handItemListPlayer : handItemListEnemy;
        HandItem baseHandItem = handItem.isPlayer ? baseHandItemPlayer : baseHandItemEnemy;
        HandItem checkItem = null;
        Vector3 createPos = Vector3.zero;
        float pow = handItem.isPlayer ? 1f : -1f;

        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            checkItem = handItemList[i];
            if (checkItem == null) { continue; }
            bool sameItem = checkItem == handItem;

            // Each card goes back to its row slot at full alpha, and a newly selected card is
            // raised by HandDiffY (30) in its side's direction; a reselected card is left where it
            // is.
            if (!sameItem || sameFlag)
            {
                // 手札の場所をすごろくみたいな見た目にする
                createPos = baseHandItem.transform.localPosition;
                createPos.x += i * HandDiffX * pow;
                createPos.y = baseHandItem.transform.localPosition.y;
                if (sameItem)
                {
                    createPos.y += HandDiffY * pow;
                }

                checkItem.transform.localPosition = createPos;
                checkItem.SetAlpha(1f);
            }
            // Only the selected card stays white and all others are grayed; all of them are gray
            // while the AI is thinking.
            checkItem.SetImageColor(sameItem);
        }

        // Setting isDrag lets UpdateCatch move this card with the pointer until the touch or
        // button is released; making it the last sibling draws it above the other cards.
        isDrag = true;
        currentHandItem.transform.SetAsLastSibling(); // 表示順序を最後にして全面に持ってくる
    }

    /// <summary>
    /// ドラッグ判定を返す(強制被弾用)
    /// </summary>
    /// <returns>ドラッグ中か</returns>
    public bool IsDrag()
    {
        // Both the per-selection flag and the useDrag setting must be true.
        return isDrag && useDrag;
    }

    /// <summary>
    /// 選択した手札を指定の場所までマウスとともに動かす
    /// </summary>
    private void UpdateCatch()
    {
        // 配置できるマスが見えていない
        if (currentHandItem == null || !IsDrag() || boardManager.IsMiniStatusWindowActive()) { return; }

        // While a touch or the left mouse button is held, the card follows boardManager's pointer
        // position and keeps its own z. On the first frame with no input, isDrag turns off and the
        // card stops following.
        bool touchFlag = false;
        var mousePos = GetMousePosition(ref touchFlag);

        // タッチ or クリックしていたら、
        if (touchFlag)
        {
            // カメラから見えてるオブジェクトに向かうRayを飛ばし、
            // hit で受ける。レイヤーで判定しているのでUILayerのみで判定可能
            Vector3 screenPosition = boardManager.GetMousePosition();

            // マウスの座標のz軸を手札の座標に合わせる
            screenPosition.z = currentHandItem.gameObject.transform.position.z;
            currentHandItem.gameObject.transform.position = screenPosition;
        }
        else
        {
            isDrag = false;
        }
    }


    /// <summary>
    /// マウスのポジションを取得する
    /// </summary>
    /// <param name="touchFlag">マウス/タッチどちらで判定を行ったか</param>
    /// <returns>ポジション</returns>
    private Vector3 GetMousePosition(ref bool touchFlag)
    {
        // Touch takes priority over the mouse. touchFlag is true for either input, and false with
        // the zero vector when nothing is pressed.
        Vector3 position = Vector3.zero;
        touchFlag = false;

        // タッチ入力を判定
        if (Input.touchCount > 0)
        {
            touch = Input.GetTouch(0);
            position = touch.position;
            touchFlag = true;
        }
        // マウス入力を判定
        else if (Input.GetMouseButton(0))
        {
            position = Input.mousePosition;
            touchFlag = true;
        }

        return position;
    }

    /// <summary>
    /// 選択中の手札をボード上に展開する
    /// </summary>
    /// <param name="massEffect">盤上の座標</param>
    /// <param name="myMove">ユーザーのターンか</param>
    public void SetBoardSuccess(MassEffect massEffect, bool myMove)
    {
        // Ignored while an animation runs; the flag set below makes later calls to this method and
        // to SelectHand return early.
        if (boardManager.nowAnimation) { return; }

        // ボードの情報を流し込む
        // ネットの場合は通信相手にも送る
        if (BoardManager.NetPlay)
        {
            // The move is sent, recorded and counted for the AI before currentHandItem is cleared
            // at the end, since all three read the selected card's unit.
            NetworkPlayer.SetMove(currentHandItem.unitManager.index, massEffect.x, massEffect.y, myMove);
        }

        // 盤面への展開が完了した段階で手を記録する
        boardManager.AddKifu(currentHandItem.unitManager.index, massEffect.x, massEffect.y);
        boardManager.aiManager.AddKomaCount(myMove, currentHandItem.unitManager);

        // アニメーションをするかどうかはBoardManagerが持っている
        // ここでアニメーションフラグをON
        boardManager.nowAnimation = true;
        boardManager.ClearCover();
        boardManager.ClearAttack();

        HandItem handItem = null;
        Vector3 createPos = Vector3.zero;

        // ユニットのアニメーションでユニットを生成させるならここでやる
        currentHandItem.SetBoard(massEffect);

        // 手札の情報
        List<HandItem> handItemList = currentHandItem.isPlayer ? handItemListPlayer : handItemListEnemy;
        HandItem baseHandItem = currentHandItem.isPlayer ? baseHandItemPlayer : baseHandItemEnemy;

        // 配置した手札をリストから外す
        handItemList.Remove(currentHandItem);

        float pow = currentHandItem.isPlayer ? 1f : -1f;
        // After the placed card is removed, every later card shifts down one position and is laid
        // out again. With 12 player cards, placing card 2 moves old card 5 to position 4, which
        // now becomes active, so the hand shows five cards again while the deck lasts.
        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            handItem = handItemList[i];
            if (handItem == null) { continue; }

            // 配置した手札以外のものは開始位置にリセットする
            handItem.SetImageColor(true);
            createPos = baseHandItem.transform.localPosition;
            createPos.x += i * HandDiffX * pow;
            handItem.gameObject.SetActive(i < HandNum || !handItem.isPlayer);
            handItem.SetAlpha(1f);
            // Visible cards slide to their slot with SetPos; hidden ones are placed directly.
            if (handItem.gameObject.activeSelf)
            {
                handItem.SetPos(createPos);
            }
            else
            {
                handItem.transform.localPosition = createPos;
            }
        }

        // 配置した手札の場所を保管しておくために保持していたものをリセットする
        currentHandItem = null;
        // Clearing the selection and the drag flag stops UpdateCatch from moving any card.
        isDrag = false;

        massEffect.SetFlagAnimator(false);
    }

    /// <summary>
    /// ランダムに手札を選ぶ force被弾で使う
    /// </summary>
    /// <returns>選ばれた手札</returns>
    public HandItem GetRandomHand(bool isPlayer)
    {
        // Tries random positions from a copy of the list and removes each one that is null or
        // hidden, so each card is tried at most once and the real hand is untouched. It returns
        // null when no active card is found, and the result also becomes the current selection.
        currentHandItem = null;

        // 手札の情報 リストを切らないようにディープコピーしておく
        List<HandItem> handItemList = new List<HandItem>();
        handItemList.AddRange(isPlayer ? handItemListPlayer : handItemListEnemy);

        HandItem handItem = null;
        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            int index = Random.Range(0, handItemList.Count);
            handItem = handItemList[index];
            if (handItem != null && handItem.gameObject.activeSelf)
            {
                currentHandItem = handItem;
                break;
            }
            handItemList.RemoveAt(index);
        }
        return currentHandItem;
    }

    /// <summary>
    /// 記録として登録するための手札
    /// </summary>
    /// <param name="isPlayer">プレイヤー側のユニットか</param>
    /// <returns>手札のユニット番号のリスト</returns>
    public List<int> GetHandItemList(bool isPlayer)
    {
        // 手札の情報 リストを切らないようにディープコピーしておく
        List<HandItem> handItemList = new List<HandItem>();
        List<int> handIndexList = new List<int>();
        handItemList.AddRange(isPlayer ? handItemListPlayer : handItemListEnemy);

        HandItem handItem = null;
        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            handItem = handItemList[i];
            // 記録は5枚まで <- ルール上ユニットは最大5枚まで
            if (i >= HandNum) { break; }

            if (handItem != null && handItem.gameObject.activeSelf && !handIndexList.Contains(handItem.unitManager.index))
            {
                handIndexList.Add(handItem.unitManager.index);
            }
        }
        return handIndexList;
    }

    /// <summary>
    /// 欲しい駒を指定して記録に沿った動きを取る
    /// もし盤面に既にあっても例外スルー処理を行うため注意されたし
    /// </summary>
    /// <param name="isPlayer">プレイヤーか</param>
    /// <param name="index">欲しい駒の番号</param>
    /// <returns>指定した番号の手札</returns>
    public HandItem GetHandItemFromIndex(bool isPlayer, int index)
    {
        // 手札の情報 リストを切らないようにディープコピーしておく
        List<HandItem> handItemList = new List<HandItem>();
        handItemList.AddRange(isPlayer ? handItemListPlayer : handItemListEnemy);

        HandItem handItem = null;
        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            handItem = handItemList[i];
            // Returns the first active card whose unit index matches, or null; hidden cards are
            // never matched.
            if (handItem != null && handItem.gameObject.activeSelf && handItem.unitManager.index == index)
            {
                return handItem;
            }
        }
        return null;
    }

    /// <summary>
    /// ネットで受け取った手札のインデックスを指定
    /// </summary>
    /// <param name="index">指定するやつ</param>
    /// <param name="isPlayer">プレイヤーか</param>
    /// <returns>指定されたインデックスの手札</returns>
    public HandItem SetNetHand(int index, bool isPlayer)
    {
        currentHandItem = null;

        // 手札の情報
        List<HandItem> handItemList = isPlayer ? handItemListPlayer : handItemListEnemy;

        HandItem handItem = null;
        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            handItem = handItemList[i];
            // Unlike GetHandItemFromIndex, hidden cards can match here; the found card, or null,
            // becomes the current selection.
            if (handItem != null && handItem.unitManager.index == index)
            {
                currentHandItem = handItem;
                break;
            }
        }
        return currentHandItem;
    }

    /// <summary>
    /// 手札にあるユニット情報を文字列に変換する
    /// </summary>
    /// <returns>ユニット情報</returns>
    public string ConvertHandToString()
    {
        // The result is the player's cards, a '~', then the enemy's cards, with each hand joined
        // by '&'. Two player units A and B and one enemy unit C give A&B~C, where each letter is
        // that unit's ConvertToString text.
        StringBuilder stb = new StringBuilder();
        stb.Append(ConvertHandToString(handItemListPlayer));
        stb.Append(SplitPlayer);
        stb.Append(ConvertHandToString(handItemListEnemy));
        return stb.ToString();
    }

    /// <summary>
    /// 手札にあるユニット情報を文字列に変換する
    /// </summary>
    /// <param name="handItemList">ユニット情報</param>
    /// <returns>ユニット情報</returns>
    public string ConvertHandToString(List<HandItem> handItemList)
    {
        StringBuilder stb = new StringBuilder();
        for (int i = 0, imax = handItemList.Count; i < imax; i++)
        {
            // The separator goes before every element except the first, so an empty hand gives an
            // empty string and a single card gives no '&'.
            if (i != 0)
            {
                stb.Append(SplitHand);
            }
            UnitManager unit = handItemList[i].unitManager;
            stb.Append(unit.ConvertToString());
        }
        return stb.ToString();
    }
}
