/*
 * Each board square carries one of these components, which tracks which side holds the square, the
 * player and enemy units that have claimed it, per-side cooldown counters and the unit standing on
 * it, and drives the square's visuals (colour tint, flag, place/no-place markers, cover and attack
 * markers, skill effects). SetUnit registers claiming units and queues the opposing units on the
 * board manager's battle list. SetDamage resolves combat against the opposing units and decides
 * who holds the square next. SetMass runs per turn: it ticks the counters, calls CheckMass to
 * reconcile control with the unit lists, then refreshes markers and the flag. Visual setters
 * return early while AIManager.IsThinking, but game state such as canPut and massType still
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 各Massにつけるエフェクト
/// </summary>
public class MassEffect : MonoBehaviour
{
    public enum MassType
    {
        None = 0, // なし
        Player = 1, // プレイヤー
        Enemy = -1, // 敵
    }
    public MassType massType = MassType.None;
    /// <summary>
    /// Written at the end of SetMass; SetFlag compares the current massType against it to tell a
    /// newly raised flag from a side change or a lost square.
    /// </summary>
    public MassType prevMassType = MassType.None;

    [HideInInspector] public BoardManager boardManager = null; // 盤面管理

    [SerializeField] private SpriteRenderer colorSprite = null; // ユニットの色スプライト
    [SerializeField] private Animator colorSpriteAnimator = null; // ユニットの色スプライトのアニメーション
    [SerializeField] private SpriteRenderer canPutSprite = null; // 置けることを示すスプライト
    [SerializeField] private SpriteRenderer cantPutSprite = null; // 置けないことを示すスプライト
    [SerializeField] private SpriteRenderer coverSprite = null; // かばうスプライト
    [SerializeField] private SpriteRenderer playerAttackCoverSprite = null; // プレイヤー攻撃時かばうスプライト
    [SerializeField] private SpriteRenderer enemyAttackCoverSprite = null; // 敵攻撃時かばうスプライト
    [SerializeField] private SpriteRenderer attackTargetSprite = null; // 攻撃を可能とするスプライト

    [SerializeField] private Sprite cover1Sprite = null; // かばいスプライト黄色
    [SerializeField] private Sprite cover2Sprite = null; // かばいスプライト緑色

    /// <summary>Mass X軸</summary>
    public int x = 0;
    /// <summary>Mass Y軸</summary>
    public int y = 0;

    /// <summary>
    /// Separate from the two claim lists; while set, the square is never placeable and no flag is
    /// drawn.
    /// </summary>
    private UnitManager onUnit = null; // 乗っているユニット
    /// <summary>
    /// A unit can appear more than once in a list, so the count (used as the gradation number for
    /// colour, flag size and cover power) counts entries, not distinct units.
    /// </summary>
    private List<UnitManager> playerUnitList = new List<UnitManager>(); // 自陣ユニットリスト
    private List<UnitManager> enemyUnitList = new List<UnitManager>(); // 敵陣ユニットリスト

    /// <summary>プレイヤーユニットに置けないターン数。0の時はすぐに置けるという意味になる</summary>
    public int cantPutPlayer;
    /// <summary>敵ユニットに置けないターン数。0の時はすぐに置けるという意味になる</summary>
    public int cantPutEnemy;
    /// <summary>置けるかどうか</summary>
    private bool canPut = false;

    // 交戦状態の色のリスト
    private readonly List<Color> PlayerColorList = new List<Color>()
    {
        new Color(0f, 0.31f, 1f), new Color(0f, 0.23f, 1f), new Color(0f, 0.16f, 1f), new Color(0f, 0.08f, 1f), new Color(0f, 0f, 1f, 1f)
    };
    /// <summary>
    /// Both colour lists hold five shades, indexed by unit count minus one in SetColorSprite(int);
    /// CheckMass clamps the count to ColorMax, so the index stays within 0..4.
    /// </summary>
    private readonly List<Color> EnemyColorList = new List<Color>()
    {
        new Color(1f, 0f, 0f), new Color(0.92f, 0f, 0f), new Color(0.84f, 0f, 0f), new Color(0.76f, 0f, 0f), new Color(0.69f, 0f, 0f)
    };

    // 色の最大交戦状態
    private const int ColorMax = 5;
    // 1体の交戦率
    private const float EngagementRate = 0.15f;

    [SerializeField] private Animator flagAnimator = null; // 旗アニメーション
    [SerializeField] private RuntimeAnimatorController flagAnimation = null; // 旗アニメーションコントローラ
    [SerializeField] private RuntimeAnimatorController flagBreakAnimation = null; // 旗破壊アニメーションコントローラ
    [SerializeField] private SpriteRenderer flagUpImage = null; // 旗スプライト上部
    [SerializeField] private SpriteRenderer flagDownImage = null; // 旗スプライト下部
    [SerializeField] private Sprite flagUpPlayerSprite = null; // 旗スプライトのプレイヤー上部
    [SerializeField] private Sprite flagDownPlayerSprite = null; // 旗スプライトのプレイヤー下部
    [SerializeField] private Sprite flagUpEnemySprite = null; // 旗スプライトの敵上部
    [SerializeField] private Sprite flagDownEnemySprite = null; // 旗スプライトの敵下部
    /// <summary>
    /// Flag scale is FlagScale + FlagAddScale * (count - 1); for example, 3 units give 0.4 + 0.05 *
    /// 2 = 0.5 and the capped 5 units give 0.6.
    /// </summary>
    private const float FlagScale = 0.4f; // 旗の基本スケール
    private const float FlagAddScale = 0.05f; // 旗のスケールの増加分

    /// <summary>
    /// Parent transform for instantiated skill effects.
    /// </summary>
    [SerializeField] private GameObject animations = null;
    /// <summary>
    /// At most one skill effect exists per square; PlaySkillEffectAnimation destroys the previous
    /// one before creating another.
    /// </summary>
    EffectAnimation skillEffectAnimation = null;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // Clears control, markers, claim lists and the standing unit, but leaves the cooldown
        // counters, coordinates and flag object as they are.
        massType = MassType.None;
        prevMassType = MassType.None;

        SetColorSprite(false);
        SetCoverSprite(false);
        SetPlayerAttackCoverSprite(false);
        SetEnemyAttackCoverSprite(false);
        SetAttackTargetSprite(false);
        playerUnitList.Clear();
        enemyUnitList.Clear();
        onUnit = null;
    }
    /// <summary>
    /// 端だったらまたは再配置時に陣地をセットする
    /// </summary>
    /// <param name="whiteTurn"></param>
    /// <param name="playerTurn"></param>
    /// <param name="reset">再配置か</param>
    public void SetMass(bool whiteTurn, bool playerTurn, bool reset)
    {
        // Collects whether the can-put marker should show; later steps can only turn it off.
        bool active = false;
        // カウントを減らしていく
        if (reset)
        {
            // A reset zeroes both counters instead of ticking them.
            cantPutPlayer = 0;
            cantPutEnemy = 0;
        }
        else if (playerTurn)
        {
            // On the player's turn only the enemy counter ticks down, and on the enemy's turn only
            // the player counter does; both stop at zero.
            if (cantPutEnemy > 0)
                cantPutEnemy--;
        }
        else
        {
            if (cantPutPlayer > 0)
                cantPutPlayer--;
        }

        // Runs before the switch so massType reflects the current claim lists.
        CheckMass();
        switch (massType)
        {
            case MassType.None:
                // An unclaimed square is placeable only on the edge row chosen by whiteTurn: y ==
                // 0 when it is true, y == 6 otherwise.
                active = whiteTurn ? y == 0 : y == 6;
                SetColorSprite(false);
                break;
            case MassType.Player:
                // A held square is placeable only for the side holding it, on that side's turn.
                active = playerTurn;
                SetColorSprite(true);
                break;
            case MassType.Enemy:
                active = !playerTurn;
                SetColorSprite(true);
                break;
        }
        // 自分のカウントが溜まっていない場合は×マークを表示し、エフェクトは出さない
        if (playerTurn ? cantPutPlayer > 0 : cantPutEnemy > 0)
        {
            // The cross marker appears only where the square would otherwise be placeable. active
            // is cleared even while the AI is thinking, so canPut stays correct for the AI.
            if (!AIManager.IsThinking)
                cantPutSprite.enabled = active;
            active = false;
        }
        else
        {
            if (!AIManager.IsThinking)
                cantPutSprite.enabled = false;
        }
        // An occupied square is never placeable.
        if (onUnit != null)
            active = false;
        // This records canPut even when the sprite update is skipped for AI thinking.
        SetCanPutSprite(active);

        // 旗の設定
        SetFlag();
        // Updated after SetFlag so the next call compares against this turn's state.
        prevMassType = massType;
    }
    /// <summary>
    /// 旗設定
    /// </summary>
    private void SetFlag()
    {
        // A flag is drawn only on a held, unoccupied square.
        bool flagDraw = massType != MassEffect.MassType.None && onUnit == null;
        bool flagPlayer = massType == MassEffect.MassType.Player;

        bool before = prevMassType != MassEffect.MassType.None;//既に陣地を取っていたか
        if (before)
        {
            if (flagDraw)
            {
                // Same side as before means the flag already shows and nothing changes; a switch
                // re-raises it with the new side's sprites.
                if (massType != prevMassType)
                {
                    SetFlagSprite(flagPlayer);
                }
            }
            else
            {
                // Reached when the square was held and is now either unheld or occupied; only the
                // unoccupied case plays the break animation, and an occupied square is left
                // untouched.
                if (onUnit == null)
                {
                    // 旗を破壊する
                    flagAnimator.runtimeAnimatorController = flagBreakAnimation;
                    // Toggling the Animator off and on restarts it so the newly assigned break
                    // controller plays from the beginning.
                    flagAnimator.enabled = false;
                    flagAnimator.enabled = true;
                    SetFlagAnimator(true);
                }
            }
        }
        else
        {
            // For a square that was not held before, the flag object is shown only when a flag
            // should be drawn. If a unit stands there, only the sprites are chosen, so they are
            // ready once the unit leaves.
            SetFlagAnimator(flagDraw);
            if (flagDraw)
            {
                SetFlagSprite(flagPlayer);
            }
            else if (onUnit != null)
            {
                SetFlagSpriteOnly(flagPlayer);
            }
        }
    }
    /// <summary>
    /// 旗を見せる
    /// </summary>
    /// <param name="flagPlayer"></param>
    private void SetFlagSprite(bool flagPlayer)
    {
        if (!AIManager.IsThinking)
        {
            // The capture sound plays only outside AI thinking.
            SoundManager.PlaySe("position", false);
        }

        // 色とエフェクトを一旦消してから再設定
        SetColorSprite(false);
        // Switching off then on restarts the colour sprite's object and its animation.
        SetColorSprite(true);
        // 旗を消してから再設定
        SetFlagAnimator(false);
        // Deactivating then reactivating restarts the flag animation; SetFlagAnimator keeps it
        // hidden when board animations are off.
        SetFlagAnimator(true);
        // RuntimeAnimatorControllerを設定
        flagAnimator.runtimeAnimatorController = flagAnimation;
        // 旗のスプライトを設定
        SetFlagSpriteOnly(flagPlayer);
    }
    /// <summary>
    /// 色スプライトを有効にする（思考中は処理しない）
    /// </summary>
    /// <param name="active"></param>
    private void SetColorSprite(bool active)
    {
        if (AIManager.IsThinking)
            return;

        // The colour animator runs only when board animations are enabled; otherwise any alpha
        // below 1 left on the sprite is forced back to fully opaque.
        colorSpriteAnimator.enabled = boardManager.IsAnimation;
        colorSprite.gameObject.SetActive(active);
        if (active && !boardManager.IsAnimation)
        {
            // 非アニメーション時は、色(alpha)を設定し直す
            if (colorSprite.color.a < 1f)
            {
                colorSprite.color = new Color(colorSprite.color.r, colorSprite.color.g, colorSprite.color.b, 1f);
            }
        }
    }
    /// <summary>
    /// 旗だけスプライトを変更
    /// </summary>
    /// <param name="flagPlayer"></param>
    private void SetFlagSpriteOnly(bool flagPlayer)
    {
        // Chooses the upper and lower flag halves together from the same side.
        flagUpImage.sprite = flagPlayer ? flagUpPlayerSprite : flagUpEnemySprite;
        flagDownImage.sprite = flagPlayer ? flagDownPlayerSprite : flagDownEnemySprite;
    }
    /// <summary>
    /// 置けるかどうかスプライトを有効にする（思考中は処理しない）
    /// </summary>
    /// <param name="enable"></param>
    public void SetCanPutSprite(bool enable)
    {
        // Stored before the AI-thinking check so GetCanPut is valid during AI simulation.
        canPut = enable;

        if (AIManager.IsThinking)
            return;
        canPutSprite.enabled = enable;
    }
    /// <summary>
    /// 置けるかどうか
    /// </summary>
    /// <returns></returns>
    public bool GetCanPut()
    {
        return canPut;
    }
    /// <summary>
    /// かばうスプライトを有効にする（思考中は処理しない）
    /// </summary>
    /// <param name="enable"></param>
    public void SetCoverSprite(bool enable)
    {
        if (AIManager.IsThinking)
            return;

        // かばい状態にする
        if (coverSprite.enabled && enable)
        {
            // 黄色スプライトから緑色スプライトにする
            coverSprite.sprite = cover2Sprite;
            // Enabling an already enabled cover marker moves it to the green second stage; any
            // other call, including a first enable or a disable, resets it to the yellow first
            // stage.
            coverSprite.color = Color.green;
        }
        else
        {
            // 緑色スプライトから黄色スプライトにする
            coverSprite.sprite = cover1Sprite;
            coverSprite.color = Color.yellow;
        }
        coverSprite.enabled = enable;
    }
    /// <summary>
    /// プレイヤー攻撃時かばうスプライトを有効にする
    /// </summary>
    /// <param name="enable"></param>
    public void SetPlayerAttackCoverSprite(bool enable)
    {
        if (AIManager.IsThinking)
            return;

        // The player-attack marker toggles the renderer, while the enemy-attack marker below
        // toggles its GameObject.
        playerAttackCoverSprite.enabled = enable;
    }
    /// <summary>
    /// 敵攻撃時かばうスプライトを有効にする
    /// </summary>
    /// <param name="active"></param>
    public void SetEnemyAttackCoverSprite(bool active)
    {
        if (AIManager.IsThinking)
            return;

        // GetEnemyAttackCoverSpriteActive reads this GameObject's activeSelf, so it reports the
        // last value set outside AI thinking.
        enemyAttackCoverSprite.gameObject.SetActive(active);
    }
    /// <summary>
    /// 敵攻撃時かばうスプライトが有効か
    /// </summary>
    public bool GetEnemyAttackCoverSpriteActive()
    {
        return enemyAttackCoverSprite.gameObject.activeSelf;
    }
    /// <summary>
    /// 敵につけ攻撃できる事を知らせるスプライトを有効にする
    /// </summary>
    /// <param name="enable"></param>
    public void SetAttackTargetSprite(bool enable)
    {
        if (AIManager.IsThinking)
            return;

        attackTargetSprite.enabled = enable;
    }
    /// <summary>
    /// 乗っているユニットを設定する
    /// </summary>
    /// <param name="unitManager"></param>
    public void SetOnUnit(UnitManager unitManager)
    {
        // Links both ways by setting the unit's onMassEffect; passing null clears only this side,
        // and the previous unit keeps its link.
        onUnit = unitManager;
        if (unitManager != null)
        {
            // onMassEffectを設定する
            unitManager.onMassEffect = this;
        }
    }
    /// <summary>
    /// 乗っているユニットを取得する
    /// </summary>
    /// <returns></returns>
    public UnitManager GetOnUnit()
    {
        return onUnit;
    }
    /// <summary>
    /// 乗っているユニットの陣のユニット数を取得
    /// </summary>
    /// <returns></returns>
    public int GetGradationNum()
    {
        // Returns 0 for an empty square; otherwise counts the list of the standing unit's own
        // side.
        if (onUnit == null)
            return 0;
        return GetGradationNum(onUnit.isPlayer);
    }
    /// <summary>
    /// 陣のユニット数を取得
    /// </summary>
    /// <returns></returns>
    public int GetGradationNum(bool isPlayer)
    {
        // Duplicate entries are counted.
        List<UnitManager> umList = isPlayer ? playerUnitList : enemyUnitList;
        return umList.Count;
    }
    /// <summary>
    /// ユニットを陣から外す。外した数を返す
    /// </summary>
    /// <param name="unitManager"></param>
    /// <returns></returns>
    public int RemoveUnit(UnitManager unitManager)
    {
        if (unitManager == null)
            return 0;

        List<UnitManager> umList = unitManager.isPlayer ? playerUnitList : enemyUnitList;
        int removeCount = 0;
        // Iterates backwards so RemoveAt does not shift entries still to be checked; every
        // occurrence is removed.
        for (int i = umList.Count - 1; i >= 0; i--)
        {
            if (umList[i] == unitManager)
            {
                umList.RemoveAt(i);
                removeCount++;
            }
        }

        return removeCount;
    }
    /// <summary>
    /// 陣設定
    /// </summary>
    /// <param name="unitManager"></param>
    /// <param name="isPlayer"></param>
    public void SetUnit(UnitManager unitManager, bool isPlayer, bool isPursue)
    {
        // A pursue call does not add the unit to this square's claim list, but the square is still
        // added to the unit's two square lists every time.
        if (!isPursue)
        {
            if (isPlayer)
                playerUnitList.Add(unitManager);
            else
                enemyUnitList.Add(unitManager);
        }

        unitManager.massEffectList.Add(this);
        unitManager.attackMassEffectList.Add(this);

        // Each live unit of the opposing side on this square goes onto the board's battle list, at
        // most once thanks to the Contains check.
        List<UnitManager> umList = !isPlayer ? playerUnitList : enemyUnitList;
        UnitManager um = null;
        for (int i = umList.Count - 1; i >= 0; i--)
        {
            um = umList[i];
            if (um == null)
                continue;
            // 戦闘リストを登録
            if (!boardManager.battleUnitList.Contains(um))
                boardManager.battleUnitList.Add(um);
        }
    }

    /// <summary>
    /// 指定陣地の対戦相手にダメージを指示する
    /// </summary>
    /// <param name="atk">攻撃者</param>
    /// <param name="isPlayer">攻撃者がプレイヤーか</param>
    /// <param name="damageCalc">ダメージ計算を行うか</param>
    /// <param name="pursueDamagePercent">追撃のダメージ％</param>
    /// <param name="battleUnitList">戦闘するユニットリスト。nullの場合は相手のユニット全員で戦闘を行う</param>
    public void SetDamage(UnitManager atk, bool isPlayer, bool damageCalc, float pursueDamagePercent = 0f, List<UnitManager> battleUnitList = null)
    {
        // With no explicit list, this iterates the live opposing claim list, which RemoveUnit can
        // shrink mid-loop.
        List<UnitManager> tgUmList = battleUnitList != null ? battleUnitList : (!isPlayer ? playerUnitList : enemyUnitList);
        UnitManager df = null;
        // Set when any defender survives, or is skipped with hp above zero; it decides who holds
        // the square afterwards.
        bool evasion = false; // どれか1体以上生存か

        int damage = 0;
        float def = 0f;

        for (int i = tgUmList.Count - 1; i >= 0; i--)
        {
            df = tgUmList[i];
            if (df == null)
                continue;

            // Defenders that already fought, are obstructing, or are not being calculated take no
            // damage and only count toward survival.
            if (df.isBattle || df.isObstruct || !damageCalc)
            {
                if (df.hp > 0)
                    evasion = true;
                continue;
            }

            if (df.IsInvincible())
            {
                damage = 0;
            }
            else
            {
                if (pursueDamagePercent > 0)
                {
                    // Pursuit deals a percentage of the defender's last recorded damage; for
                    // example, 40 damage at 50 gives ceil(20) = 20.
                    damage = Mathf.CeilToInt((df.damage / 100f) * pursueDamagePercent);
                    if (damage <= 0) damage = 0;
                }
                else
                {
                    // Attack times a multiplier built from the attacker's buff, cover power from
                    // the attacker's own square count and the defender's attackerAtkBuff; for
                    // example, 100 * (1.0 + 0.07 + 0) = 107 with 3 units.
                    damage = Mathf.CeilToInt(atk.GetAtk()
                       * (atk.GetAtkBuff() + GetCoverPower(atk.onMassEffect.GetGradationNum()) + df.attackerAtkBuff));

                    // 交戦中の味方のダメージ分を加える
                    damage += atk.onMassEffect.GetOtherAttackerDamage(atk, isPlayer);

                    // def is a percentage cut; for example, 107 damage with def 10 loses
                    // ceil(10.7) = 11, leaving 96, and a negative def raises damage.
                    def = df.permanentDefBuff + df.temporaryDefBuff + GetCoverPower(df.gradationNum) + df.GetDamageUp();
                    if (def != 0f)
                        damage -= Mathf.CeilToInt((damage / 100f) * def);

                    // Clamped at zero first, then multiplied only by a debuff above 1; for
                    // example, 96 * 1.5 gives 144.
                    if (damage <= 0) damage = 0;
                    if (df.damageUpDebuff > 1f)
                        damage = Mathf.CeilToInt(damage * df.damageUpDebuff);
                }

            }

            // Marks the defender so later calls this turn skip it.
            df.isBattle = true; // 戦闘ユニットに設定

            df.hp -= damage;
            // Kept so a later pursuit can take a percentage of it.
            df.damage = damage; // 追撃用のダメージを保存しておく

            // ダメージログ追加
            boardManager.gameInfo.SetDamage(df.x, df.y, damage, false);

            if (df.hp <= 0)
            {
                df.hp = 0; // 0未満にならないように

                // 敵を消滅リストに登録（同じユニットが1度に複数居るので複数繰り返し消す）
                int removeCount = RemoveUnit(df);
                if (removeCount > 1)
                {
                    // Every occurrence has index at most i, so i moves back past the extra
                    // removals. For example, [A, B, A] with A dying at i = 2 leaves [B] with
                    // removeCount 2, so i becomes 1 and the loop then handles B at 0.
                    i -= removeCount - 1;
                }
            }
            else
            {
                evasion = true;
            }

            if (damage > 0)
            {
                // 回復者がいれば回復させる
                UnitManager.DamageAbsorb da = null;
                // Each living absorber linked to the attacker heals ceil(damage * percent / 100);
                // for example, 96 damage at 20% heals 20.
                for (int j = 0, max = atk.damageAbsorbList.Count; j < max; j++)
                {
                    da = atk.damageAbsorbList[j];
                    if (da == null || da.unit == null || da.unit.hp <= 0)
                        continue;

                    // ダメージ％回復
                    if (da.damagePercent > 0)
                    {
                        int healAmount = Mathf.CeilToInt(damage / 100f * da.damagePercent);
                        if (healAmount > 0)
                            da.unit.HpRecoverInt(healAmount, false);
                    }
                }
            }
        }

        // If the attacker's side already holds the square, control is left unchanged.
        if (isPlayer && massType == MassType.Player || !isPlayer && massType == MassType.Enemy)
            return;

        // Any survivor hands the square to the defending side, even if it was unheld before; a
        // full wipe gives it to the attacker.
        if (evasion) // どれか1ユニットでも生存していた場合陣取り返し
            SetMassType(isPlayer ? MassType.Enemy : MassType.Player);
        else
            SetMassType(isPlayer ? MassType.Player : MassType.Enemy);
    }
    /// <summary>
    /// 同じ陣にいる他の味方の交戦ダメージを取得
    /// </summary>
    /// <param name="um">攻撃者</param>
    /// <param name="isPlayer">攻撃者がプレイヤーか</param>
    private int GetOtherAttackerDamage(UnitManager um, bool isPlayer)
    {
        // Sums the engagement damage of the attacker's allies on this square. Each ally adds 15%
        // of its own buffed attack; for example, 80 * (1.0 + 0.05) = 84, and ceil(84 * 0.15) = 13.
        List<UnitManager> tgUmList = isPlayer ? playerUnitList : enemyUnitList;
        int damage = 0;
        UnitManager df = null;
        for (int i = tgUmList.Count - 1; i >= 0; i--)
        {
            df = tgUmList[i];
            if (df == null || df == um)
                continue;

            int dmg = Mathf.CeilToInt(df.GetAtk()
                       * (df.GetAtkBuff() + GetCoverPower(df.gradationNum)));
            dmg = Mathf.CeilToInt(dmg * EngagementRate); //交戦力（固定）
            if (dmg > 0)
            {
                damage += dmg;
            }
        }

        return damage;
    }
    /// <summary>
    /// 陣によるパワー効果を取得
    /// </summary>
    /// <param name="gradationNum"></param>
    private float GetCoverPower(int gradationNum)
    {
        // 陣攻防効果
        if (gradationNum == 2) return 0.05f;
        // Counts below 2 give no bonus, and 6 or more cap at 0.2.
        if (gradationNum == 3) return 0.07f;
        if (gradationNum == 4) return 0.1f;
        if (gradationNum == 5) return 0.15f;
        if (gradationNum >= 6) return 0.2f;
        return 0f;
    }
    /// <summary>
    /// MassTypeをセットする
    /// </summary>
    /// <param name="massType"></param>
    private void SetMassType(MassType massType)
    {
        // Only writes the field; visuals catch up on the next SetMass.
        this.massType = massType;
    }
    /// <summary>
    /// 色の段階をセットする（思考中は処理しない）
    /// </summary>
    /// <param name="unitNum"></param>
    private void SetColorSprite(int unitNum)
    {
        if (AIManager.IsThinking)
            return;
        if (massType == MassType.None)
            return;

        // unitNum must be 1..5; CheckMass calls this only when the holding side has at least one
        // unit and clamps the count to ColorMax.
        colorSprite.color = massType == MassType.Player ? PlayerColorList[unitNum - 1] : EnemyColorList[unitNum - 1];
    }
    /// <summary>
    /// 陣をチェックする
    /// </summary>
    private void CheckMass()
    {
        int playerNum = playerUnitList.Count;
        int enemyNum = enemyUnitList.Count;

        // A side loses the square when its list empties, and control passes to the other side if
        // it has units, otherwise to None. An unheld square is never claimed here, only by
        // SetDamage.
        if (massType == MassType.Player && playerNum <= 0)
            SetMassType(enemyNum > 0 ? MassType.Enemy : MassType.None);
        else if (massType == MassType.Enemy && enemyNum <= 0)
            SetMassType(playerNum > 0 ? MassType.Player : MassType.None);

        if (massType == MassType.None)
            return;

        int num = massType == MassType.Player ? playerNum : enemyNum;

        // 陣のゲージを設定する
        if (num > ColorMax)
        {
            num = ColorMax;
        }
        else if (num < 0)
        {
            num = 0;
        }
        SetColorSprite(num);
        float scale = FlagScale + FlagAddScale * (num - 1);
        flagAnimator.transform.localScale = new Vector3(scale, scale, scale);
    }
    /// <summary>
    ///  相手陣地ユニットリストを取得
    /// </summary>
    /// <returns></returns>
    public List<UnitManager> GetTarget(bool isPlayer)
    {
        // Returns the live list, so callers that modify it change this square's state.
        return !isPlayer ? playerUnitList : enemyUnitList;
    }
    /// <summary>
    /// 自陣ユニットリストを取得
    /// </summary>
    /// <returns></returns>
    public List<UnitManager> GetFriend(bool isPlayer)
    {
        return isPlayer ? playerUnitList : enemyUnitList;
    }
    /// <summary>
    /// 旗アニメーションを有効または無効にする
    /// </summary>
    /// <param name="active"></param>
    public void SetFlagAnimator(bool active)
    {
        // With board animations off, the flag is always hidden.
        if (!boardManager.IsAnimation)
            active = false;
        flagAnimator.gameObject.SetActive(active);
    }
    /// <summary>
    /// 旗アニメーションが有効か
    /// </summary>
    public bool GetFlagAnimatorActive()
    {
        return flagAnimator.gameObject.activeSelf;
    }
    /// <summary>
    /// スキル演出を表示
    /// </summary>
    /// <param name="skillId"></param>
    public void PlaySkillEffectAnimation(int skillId)
    {
        // 演出を削除
        if (skillEffectAnimation != null)
        {
            Destroy(skillEffectAnimation.gameObject);
            skillEffectAnimation = null;
        }

        // The prefab is looked up by a path ending in the skill id.
        GameObject go = Instantiate(Resources.Load("Skill Effect/Prefabs/Skill Effect " + skillId)) as GameObject;
        if (go != null)
        {
            skillEffectAnimation = go.GetComponent<EffectAnimation>();
            if (skillEffectAnimation != null)
            {
                // Parented to the animations transform with zero local rotation and position, so
                // it plays centred on the square.
                skillEffectAnimation.transform.parent = animations.transform;
                skillEffectAnimation.transform.localEulerAngles = Vector3.zero;
                skillEffectAnimation.transform.localPosition = Vector3.zero;
                skillEffectAnimation.Play();
            }
        }
    }
    /// <summary>
    /// スキル演出が動いているか
    /// </summary>
    /// <returns></returns>
    public bool NowSkillEffectAnimation()
    {
        // True while an instance exists and its object is active.
        return skillEffectAnimation != null && skillEffectAnimation.gameObject.activeSelf;
    }
}
