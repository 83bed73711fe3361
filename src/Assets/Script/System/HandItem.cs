/*
 * Shows one unit card in a hand and carries it onto the board. HandManager sets up each card with
 * Init, which fills the images and the hp/atk texts from the given UnitManager. Click forwards a
 * touch to HandManager.SelectHand, while SetPos and SetBoard move the card. Both movements run as
 * coroutines started on BoardManager.Instance, and each keeps its handle in its own field so that
 * a new request stops the previous one of the same kind. SetBoard ends by creating the board piece
 * and destroying this card.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 盤面情報へと流し込む手札からのユニット
/// </summary>
public class HandItem : MonoBehaviour
{
    /// <summary>この手札を操作するためのマネージャ</summary>
    private HandManager handManager;

    /// <summary>保持しているユニットの情報</summary>
    public UnitManager unitManager;

    /// <summary>手札全体の透明度を管理するCanvasGroup</summary>
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>ユニットのキャラ画像(飛び出してるやつ)</summary>
    [SerializeField]
    private Image image;

    /// <summary>駒の種類の画像</summary>
    [SerializeField]
    private Image pieceImage;

    /// <summary>提灯部分の画像</summary>
    [SerializeField]
    private Image areaImage;

    /// <summary>提灯部分に表示してるステータス(そのユニットの体力)</summary>
    [SerializeField]
    private Text hpText;

    /// <summary>提灯部分に表示してるステータス(そのユニットの攻撃力)</summary>
    [SerializeField]
    private Text atkText;

    /// <summary>ユニット自身のボタン</summary>
    [SerializeField]
    private ButtonExtention button;

    /// <summary>プレイヤー駒か</summary>
    public bool isPlayer;
    
    /// <summary>長押しと判定する時間</summary>
    private const float LongPressTime = 0.15f;
    
    /// <summary>ボード上に配置するアニメーションコルーチン</summary>
    private Coroutine moveBoard;

    /// <summary>もとの場所に戻るアニメーションコルーチン</summary>
    private Coroutine movePos;

    /// <summary>移動にかかる時間</summary>
    private const float MoveTime = 0.2f;

    /// <summary>Y軸方向に移動する量</summary>
    private const float MovePosY = 10;

    /// <summary>
    /// 手札の情報を登録する
    /// </summary>
    /// <param name="handManager">操作するためのマネージャ</param>
    /// <param name="unitManager">保持しているユニットの情報</param>
    /// <param name="isPlayer">プレイヤーか</param>
    public void Init(HandManager handManager, UnitManager unitManager, bool isPlayer)
    {
        this.handManager = handManager;
        this.unitManager = unitManager;
        this.isPlayer = isPlayer;

        UnitManager.GetDeckIconSprite(unitManager.unitId, image);
        pieceImage.sprite = UnitManager.GetPieceSpriteWithRare(unitManager.unitId);
        areaImage.sprite = UnitManager.GetAreaSprite(unitManager.pieceType);
        hpText.text = unitManager.hp.ToString();
        atkText.text = unitManager.atk.ToString();

        // 棋譜自動再生中だったら終了
        if (BoardManager.Instance.IsKifuAuto) { return; }

        // 詳細を開くイベントを登録
        button.onDoubleTap.AddListener(OpenMiniStatusWindow);
    }

    /// <summary>
    /// 手札に触れたことを知らせる
    /// </summary>
    public void Click()
    {
        // Touches are ignored during automatic record playback, while a board piece is moving,
        // and, in the tutorial, for any card that TutorialHandCheck rejects.
        if (BoardManager.Instance.IsKifuAuto) { return; }
        if (handManager.boardManager.NowMoving())
        {
            return;
        }

        // チュートリアルで指定外の手札は選べない
        if (BoardManager.Tutorial && !handManager.boardManager.TutorialHandCheck(this)) { return; }

        handManager.SelectHand(this);
    }

    /// <summary>
    /// ドラッグ開始を検知する force被弾用
    /// </summary>
    public void BeginDrag()
    {
        if (handManager.currentHandItem == this) { return; }
    }

    /// <summary>
    /// ダブルタップで開く ステータス確認画面
    /// </summary>
    public void OpenMiniStatusWindow()
    {
        handManager.boardManager.OpenMiniStatusWindow(unitManager);
    }

    /// <summary>
    /// このコマを表示するかを決める
    /// </summary>
    public void SetImageColor(bool disp)
    {
        // The AI flag overrides disp, so every card is gray while AIManager.IsThinking is set;
        // otherwise disp true gives white and false gives gray.
        image.color = AIManager.IsThinking ? Color.gray : (disp ? Color.white : Color.gray);
    }
    
    /// <summary>
    /// ボタンのオンオフをここでゴリ押しで制御するためのやつ
    /// </summary>
    /// <param name="enable">有効か</param>
    public void SetButton(bool enable)
    {
        // Enabling is only visual: it tints the character image through SetImageColor and does not
        // change the button component.
        SetImageColor(enable);
    }

    /// <summary>
    /// ユニットをボードに展開する
    /// </summary>
    /// <param name="massEffect">展開する先</param>
    public void SetBoard(MassEffect massEffect)
    {
        // Any earlier placement coroutine is stopped first, so one card never runs two placements
        // at once.
        StopStartCoroutineNull(ref moveBoard, MoveBoard(massEffect));
    }

    /// <summary>
    /// 移動アニメーション付きで盤面に展開するコルーチン
    /// </summary>
    /// <param name="massEffect">展開する先</param>
    private IEnumerator MoveBoard(MassEffect massEffect)
    {
        // The animation flag is read once into a local, so the initial wait and the slide below
        // use the same value.
        bool isAnimation = handManager.boardManager.IsAnimation;
        if (isAnimation)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The board piece is created before the slide, so the card rises and fades while the piece
        // is already on the board; without animation the card is destroyed in this same step.
        handManager.boardManager.CreateBoardItem(unitManager, massEffect.x, massEffect.y);

        // 移動アニメーション
        if (isAnimation)
        {
            var time = 0f;
            Vector3 startPos = this.transform.localPosition;
            Vector3 endPos = startPos + Vector3.up * MovePosY;
            while (time < MoveTime)
            {
                time += Time.deltaTime;
                // Clamping makes the last frame land exactly at t = 1. For example, at time 0.1 of
                // 0.2, t = 0.5 and the card sits 5 units up with alpha 0.5; the final frame puts
                // it 10 units up with alpha 0.
                if (time > MoveTime) { time = MoveTime; }

                var t = time / MoveTime;
                this.transform.localPosition = Vector3.Lerp(startPos, endPos, t);
                SetAlpha(1.0f - t);

                yield return null;
            }
        }

        // 移動終了後に破棄
        DestroyImmediate(this.gameObject);
    }

    /// <summary>
    /// 透明度を変更する
    /// </summary>
    /// <param name="a">透明度</param>
    public void SetAlpha(float a)
    {
        canvasGroup.alpha = a;
    }

    /// <summary>
    /// 指定の位置に移動する
    /// </summary>
    /// <param name="pos">移動先</param>
    public void SetPos(Vector3 pos)
    {
        StopStartCoroutineNull(ref movePos, MovePos(pos));
    }

    /// <summary>
    /// 指定の位置に移動するコルーチン
    /// </summary>
    /// <param name="endPos">移動先</param>
    private IEnumerator MovePos(Vector3 endPos)
    {
        // Animated moves wait 0.1 s and then slide from the current position over MoveTime;
        // without animation the card jumps to endPos at once.
        if (handManager.boardManager.IsAnimation)
        {
            yield return new WaitForSeconds(0.1f);

            var time = 0f;
            Vector3 startPos = this.transform.localPosition;
            while (time < MoveTime)
            {
                time += Time.deltaTime;
                if (time > MoveTime) { time = MoveTime; }

                this.transform.localPosition = Vector3.Lerp(startPos, endPos, time / MoveTime);

                yield return null;
            }
        }
        else
        {
            this.transform.localPosition = endPos;
        }
    }

    /// <summary>
    /// 指定したコルーチンを一旦とめて新しくスタートするやつ
    /// </summary>
    /// <param name="c">指定したコルーチン</param>
    /// <param name="ie">新しくスタートするやつ</param>
    private void StopStartCoroutineNull(ref Coroutine c, IEnumerator ie)
    {
        StopCoroutineNull(ref c);
        // Coroutines are started on BoardManager.Instance rather than on this card, so they belong
        // to that object and are also stopped through it.
        c = BoardManager.Instance.StartCoroutine(ie);
    }

    /// <summary>
    /// 引数のコルーチンをとめる
    /// </summary>
    /// <param name="c">とめるやつ</param>
    private void StopCoroutineNull(ref Coroutine c)
    {
        if (c != null)
        {
            BoardManager.Instance.StopCoroutine(c);
        }
        c = null;
    }
}
