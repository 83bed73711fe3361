/*
 * Holds one board unit's battle state: identity, level, position, HP, attack with layered buffs,
 * square effects and status effects. A unit is built either from master data at a level, where
 * Init derives HP and attack, or from explicit HP and attack values, including the
 * "index_unitId_hp_atk" string that ConvertToString writes and ConvertFromString reads back.
 * InitBattle clears per-attack values before each attack, and GetAtk and GetAtkBuff then combine
 * flat and multiplier bonuses, which Weakness suppresses. AddStatusEffect keeps one entry per
 * category, and UpdateStatusEffect applies regeneration, then poison, then counts each entry down
 * once per turn. Static helpers build sprite resource paths from unit ids, piece types and rarity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
 * ユニットデータ
 */
[Serializable]
public class UnitManager
{
    /// <summary>
    /// Separator between fields in the string form; ConvertFromString splits on the same char, so
    /// changing it breaks strings already produced.
    /// </summary>
    public const char SplitStatus = '_';

    public bool isPlayer;
    public int level = 1;
    public int index;
    public int unitId;
    public int x;
    public int y;
    public int hpMax;
    public int hp;
    public bool hpCheck = true;
    public int atk;

    /// <summary>
    /// Flat bonus added to atk in GetAtk; it is ignored while Weakness is active.
    /// </summary>
    [SerializeField]
    private int permanentAtk;
    /// <summary>
    /// Fraction added to the attack multiplier in GetAtkBuff, e.g. 0.25 for a 25 percent buff;
    /// ignored under Weakness.
    /// </summary>
    [SerializeField]
    private float permanentAtkBuff;
    /// <summary>
    /// Holds a negative fraction, because PermanentAtkBuffUp stores power / 100 with power below
    /// zero, so it is added rather than subtracted; it still applies under Weakness.
    /// </summary>
    [SerializeField]
    private float permanentAtkDeBuff;
    /// <summary>
    /// Multiplier bonus for the current attack only; InitBattle resets it to zero.
    /// </summary>
    [SerializeField]
    private float temporaryAtkBuff;

    /// <summary>
    /// Per-attack fraction reset by InitBattle; nothing in this class reads it.
    /// </summary>
    public float attackerAtkBuff;

    /// <summary>
    /// Raw values added without dividing by 100, unlike the attack buffs; the temporary one is
    /// reset by InitBattle.
    /// </summary>
    public float permanentDefBuff;
    public float temporaryDefBuff;

    public int turn;

    //スキルプロパティ
    public MstSkill mstSkill = new MstSkill();
    public int skillUse;
    public bool cutIn;

    //攻撃時ダメージ
    public int damage;

    //ダメージアップデバフ
    public float damageUpDebuff;

    //マスタ情報
    public PieceType pieceType;

    //ボードアイテム
    public BoardItem boardItem;
    public Vector3 boardItemPos = new Vector3();

    //マス効果
    public MassEffect onMassEffect;
    /// <summary>
    /// Squares linked to this unit; Dead and SetEnemyAttackCover walk this list and skip null
    /// entries.
    /// </summary>
    public List<MassEffect> massEffectList = new List<MassEffect>();
    //押し出し
    public List<MassEffect> attackMassEffectList = new List<MassEffect>();

    //マス効果グラデーション時
    public int gradationNum = 1;

    //ダメージ軽減
    public List<DamageAbsorb> damageAbsorbList = new List<DamageAbsorb>();

    //状態異常
    [SerializeField]
    private List<StatusEffect> statusEffectList = new List<StatusEffect>();

    //対戦状況
    public bool isBattle;
    //進行状況
    public bool isObstruct;

    /// <summary>
    /// Pairs a unit with a damage percentage; the list of these is emptied at each InitBattle.
    /// </summary>
    public class DamageAbsorb
    {
        public UnitManager unit;
        public float damagePercent;

        public DamageAbsorb(UnitManager unit, float damagePercent)
        {
            this.unit = unit;
            this.damagePercent = damagePercent;
        }
    }

    /// <summary>
    /// One active effect; turn is counted down by UpdateStatusEffect and the entry is removed when
    /// it reaches zero, and isBad is fixed at creation from CheckIsBad.
    /// </summary>
    [Serializable]
    public class StatusEffect
    {
        public StatusEffectCategory category;
        public int turn;
        public int power;
        public bool isBad;//バッドステータスか    

        public StatusEffect(StatusEffectCategory category, int turn, int power, bool isBad)
        {
            this.category = category;
            this.turn = turn;
            this.power = power;
            this.isBad = isBad;
        }

        public int GetEffectId()
        {
            return GetEffectId(category);
        }

        /// <summary>
        /// Groups categories into icon ids 1 to 6 for cycling in GetNextEffectId; grouped
        /// categories without an icon and any category not listed both give -1.
        /// </summary>
        public static int GetEffectId(StatusEffectCategory category)
        {
            switch (category)
            {
                case StatusEffectCategory.AtkUp:
                case StatusEffectCategory.DamageDown:
                case StatusEffectCategory.HpAtkUp:
                case StatusEffectCategory.AtkUpDamageDown:
                    return 1;
                case StatusEffectCategory.AtkDown:
                case StatusEffectCategory.DamageUp:
                    return 2;
                case StatusEffectCategory.Poizon:
                case StatusEffectCategory.Sick:
                case StatusEffectCategory.DeadlyPoison:
                case StatusEffectCategory.Emptiness:
                case StatusEffectCategory.Silence:
                case StatusEffectCategory.Weakness:
                case StatusEffectCategory.Isolation:
                    return 3;
                case StatusEffectCategory.HpRecover:
                case StatusEffectCategory.HpRegenerate:
                    return 4;
                case StatusEffectCategory.Invincible:
                case StatusEffectCategory.CounterAttack:
                case StatusEffectCategory.Pursue:
                case StatusEffectCategory.Obstruct:
                    return 5;
                case StatusEffectCategory.StatusEffectCure:
                case StatusEffectCategory.StatusEffectCut:
                    return 6;
                case StatusEffectCategory.Injured:
                case StatusEffectCategory.NotInstallable:
                case StatusEffectCategory.HpLimitUp:
                    return -1;
            }
            return -1;
        }
    }

    /// <summary>
    /// Turn count given to permanent buffs; UpdateStatusEffect still decrements it, so it sets a
    /// long but finite lifetime.
    /// </summary>
    public const int Infinite = 999;

    /// <summary>
    /// Leaves every field at its default; ConvertFromString fills the fields afterwards and then
    /// calls Init itself.
    /// </summary>
    public UnitManager()
    {

    }

    /// <summary>
    /// Init(false) overwrites hp, hpMax and atk with master values for this level.
    /// </summary>
    public UnitManager(int index, int unitId, int level)
    {
        this.index = index;
        this.unitId = unitId;
        this.level = level;
        Init(false);
    }

    /// <summary>
    /// Keeps the given atk and hp, and Init(true) makes that hp the maximum; level stays at its
    /// default of 1.
    /// </summary>
    public UnitManager(int index, int unitId, int atk, int hp)
    {
        this.index = index;
        this.unitId = unitId;
        this.atk = atk;
        this.hp = hp;
        Init(true);
    }

    public static string GetName(int unitId)
    {
        var mst = DataManager.GetMstUnit(unitId);
        return Localization.GetText(mst.name);
    }

    //スキル名取得
    public string GetSkillName()
    {
        return Localization.GetText(mstSkill.skill_name);
    }

    //スキル説明取得
    public string GetSkillDescription()
    {
        return Localization.GetText(mstSkill.skill_description);
    }

    static public Sprite GetPieceSpriteFromType(int type)
    {
        // Example: type 3 loads "Piece/Type/piece_3".
        return Resources.Load<Sprite>("Piece/Type/piece_" + type);
    }

    static public Sprite GetPieceSpriteWithRare(int unitId)
    {
        var mst = DataManager.GetMstUnit(unitId);
        // Example: type 2 with rare 3 loads "Piece/Type/piece_2_3", while rare 1 loads
        // "Piece/Type/piece_2".
        return Resources.Load<Sprite>("Piece/Type/piece_" + mst.type + GetRareSpriteName(mst.rare));
    }

    static public Sprite GetPieceSpriteWithRareAndNari(int unitId)
    {
        var mst = DataManager.GetMstUnit(unitId);
        return Resources.Load<Sprite>("Piece/Type/piece_back_" + mst.type + GetRareSpriteName(mst.rare));
    }

    static string GetRareSpriteName(int rare)
    {
        // Rarities below 2 share the plain sprite, so they get no suffix.
        return rare >= 2 ? "_" + rare : string.Empty;
    }

    /// <summary>
    /// Each SpriteRenderer overload has an Image twin with the same name key; a change to a key
    /// must be made in both.
    /// </summary>
    static public void GetBoardSprite(int unitId, SpriteRenderer spriteRenderer)
    {
        SpriteLoader.Load(spriteRenderer, "chara_piece_" + unitId);
    }

    static public void GetCutInSprite(int unitId, SpriteRenderer spriteRenderer)
    {
        SpriteLoader.Load(spriteRenderer, "chara_" + unitId);
    }

    static public void GetDeckIconSprite(int unitId, SpriteRenderer spriteRenderer)
    {
        SpriteLoader.Load(spriteRenderer, "chara_deckicon_" + unitId);
    }

    static public void GetBoardSprite(int unitId, Image image)
    {
        SpriteLoader.Load(image, "chara_piece_" + unitId);
    }

    static public void GetCutInSprite(int unitId, Image image)
    {
        SpriteLoader.Load(image, "chara_" + unitId);
    }

    static public void GetDeckIconSprite(int unitId, Image image)
    {
        SpriteLoader.Load(image, "chara_deckicon_" + unitId);
    }

    static public Sprite GetAreaSprite(PieceType pt)
    {
        // Example: piece type 11 loads "Area/area_back_3".
        return Resources.Load<Sprite>("Area/area_" + GetIndexString(pt));
    }

    static public string GetIndexString(PieceType pt)
    {
        // Values above 8 map to the back variant offset by 8, e.g. 11 gives "back_3" and 5 gives
        // "5".
        var val = (int)pt;
        if (val > 8)
        {
            val -= 8;
            return "back_" + val;
        }
        return val.ToString();
    }

    //サーバー送信用文字列出力
    public string ConvertToString()
    {
        // Example: index 2, unitId 105, hp 300 and atk 50 give "2_105_300_50". Level, buffs,
        // status effects and position are not included.
        return index + SplitStatus.ToString() + unitId + SplitStatus.ToString() + hp + SplitStatus.ToString() + atk;
    }

    //サーバー送信用文字列から生成
    public static bool ConvertFromString(string data, out UnitManager um)
    {
        // um is always assigned, even on failure, but Init only runs on success, so a rejected
        // result lacks hpMax, skill and piece type. The method returns false for fewer than four
        // parts or any non-integer part; parts after the fourth are ignored.
        um = new UnitManager();
        string[] statusData = data.Split(new char[] { UnitManager.SplitStatus });
        if (statusData.Length < 4)
        {
            return false;
        }
        if (!int.TryParse(statusData[0], out um.index))
        {
            return false;
        }
        if (!int.TryParse(statusData[1], out um.unitId))
        {
            return false;
        }
        if (!int.TryParse(statusData[2], out um.hp))
        {
            return false;
        }
        if (!int.TryParse(statusData[3], out um.atk))
        {
            return false;
        }
        um.Init(true);
        return true;
    }

    /// <summary>
    /// With kifu true, the caller's hp and atk are kept and hp becomes the maximum; otherwise both
    /// come from master data at level. Position and isPlayer are reset, so callers must set them
    /// after construction.
    /// </summary>
    void Init(bool kifu)
    {
        var mst = DataManager.GetMstUnit(unitId);

        isPlayer = false;
        x = 0;
        y = 0;

        if (kifu)
        {
            hpMax = hp;
        }
        else
        {
            hpMax = hp = mst.GetStatusHp(level);
            atk = mst.GetStatusAtk(level);
        }

        mstSkill = DataManager.GetMstSkill(unitId);
        pieceType = (PieceType)mst.type;
    }

    /// <summary>
    /// Call before each attack to clear per-attack buffs, absorb entries and pushed square effects.
    /// SetGradationNum keeps the old value when no square is set.
    /// </summary>
    public void InitBattle(BoardManager.AttackCategory category)
    {
        temporaryAtkBuff = 0;
        attackerAtkBuff = 0;
        temporaryDefBuff = 0;

        damageAbsorbList.Clear();
        attackMassEffectList.Clear();
        SetGradationNum();

        isBattle = false;
        isObstruct = false;
        cutIn = false;
        //再攻撃の場合は値をリセットしない。
        if (category != BoardManager.AttackCategory.Pursue)
        {
            damage = 0;
        }
        damageUpDebuff = 0;
    }

    public float GetAtk()
    {
        // Example: atk 100 with permanentAtk 20 gives 120, or 100 under Weakness.
        float atk = this.atk;
        if (!IsWeakness())
        {
            atk += permanentAtk;
        }
        return atk;
    }

    public float GetAtkBuff()
    {
        // Starts from 1.0 and subtracts AtkDown. Example: AtkDown power 20, permanentAtkDeBuff
        // -0.1, permanentAtkBuff 0.3 and temporaryAtkBuff 0.1 give 1 - 0.2 - 0.1 + 0.3 + 0.1 =
        // 1.1, or 0.7 under Weakness.
        float atkBuff = 1 - GetAtkDown() + permanentAtkDeBuff;
        if (!IsWeakness())
        {
            atkBuff += permanentAtkBuff + temporaryAtkBuff;
        }
        return atkBuff;
    }

    public void PermanentAtkUp(int power)
    {
        permanentAtk += power;
        // Adds a long-lived AtkUp entry for display, replacing any existing AtkUp entry; AtkUp is
        // not a bad status, so no defence check runs.
        AddStatusEffect(StatusEffectCategory.AtkUp, Infinite, -1);
    }

    public void PermanentAtkBuffUp(float power)
    {
        // power is a percentage: 25 adds 0.25, and -10 adds -0.1 to the debuff and records
        // AtkDown. That entry has power 0, so GetAtkDown reads no extra reduction from it, and the
        // value change does not depend on whether the entry is accepted.
        if (power >= 0)
        {
            permanentAtkBuff += power / 100;
            AddStatusEffect(StatusEffectCategory.AtkUp, Infinite, -1);
        }
        else
        {
            permanentAtkDeBuff += power / 100;
            AddStatusEffect(StatusEffectCategory.AtkDown, Infinite);
        }
    }

    public void TemporaryAtkBuffUp(int power)
    {
        // Divides by 100f so integer powers become fractions, e.g. 15 becomes 0.15; no status
        // entry is added.
        temporaryAtkBuff += power / 100f;
    }

    public void AttackerAtkBuffUp(int power)
    {
        attackerAtkBuff += power / 100f;
    }

    public void PermanentDefBuffUp(float power)
    {
        permanentDefBuff += power;
        AddStatusEffect(StatusEffectCategory.DamageDown, Infinite, -1);
    }

    public void TemporaryDefBuffUp(float power)
    {
        temporaryDefBuff += power;
    }

    public void HpUp(int power)
    {
        // Raises current and maximum HP by the same truncated amount, e.g. hpMax 250 with power 10
        // adds 25 to both.
        var addHp = (int)(hpMax * (power / 100f));
        hp += addHp;
        hpMax += addHp;
        AddStatusEffect(StatusEffectCategory.HpLimitUp, Infinite, -1);
    }

    public void HpRecover(float percent, bool nowAnimation = false)
    {
        // Rounds up, e.g. hpMax 250 at 3 percent is 7.5, so 8; HP is capped at hpMax, but the
        // popup shows the full uncapped amount.
        var recoverValue = Mathf.CeilToInt(hpMax / 100.0f * percent);
        hp += recoverValue;
        if (hp > hpMax)
        {
            hp = hpMax;
        }
        BoardManager.Instance.gameInfo.SetDamage(x, y, recoverValue, true);
        if (nowAnimation)
        {
            BoardManager.Instance.gameInfo.SetDamageAnimation(x, y, true);
        }
    }

    public void HpRecoverInt(int recover, bool nowAnimation)
    {
        // Same as HpRecover, but with a fixed amount instead of a percentage of hpMax.
        hp += recover;
        if (hp > hpMax)
        {
            hp = hpMax;
        }
        BoardManager.Instance.gameInfo.SetDamage(x, y, recover, true);
        if (nowAnimation)
        {
            BoardManager.Instance.gameInfo.SetDamageAnimation(x, y, true);
        }
    }
    //アタック時のマス効果ダメージ割り当て
    public void SetDamage(float pursueDamagePercent, List<UnitManager> battleUnitList = null)
    {
        // Passes this unit and its side to each pushed square effect; the list is cleared by
        // InitBattle.
        MassEffect massEffect = null;
        for (int i = 0, max = attackMassEffectList.Count; i < max; i++)
        {
            massEffect = attackMassEffectList[i];
            if (massEffect == null)
            {
                continue;
            }
            massEffect.SetDamage(this, isPlayer, true, pursueDamagePercent, battleUnitList);
           
        }
    }

    public void SetGradationNum()
    {
        // gradationNum starts at 1 and keeps its last value while the unit is on no square.
        if (onMassEffect != null)
        {
            gradationNum = onMassEffect.GetGradationNum();
        }
    }
    
    public void Dead()
    {
        // Expects onMassEffect and boardItem to be set; it frees the square the unit stands on,
        // unlinks the unit from each listed square, then removes the board item.
        onMassEffect.SetOnUnit(null);
        MassEffect massEffect = null;
        for (int i = 0, max = massEffectList.Count; i < max; i++)
        {
            massEffect = massEffectList[i];
            if (massEffect == null)
            {
                continue;
            }
            massEffect.RemoveUnit(this);
        }
        boardItem.Dead();
    }

    public void AddStatusEffect(StatusEffectCategory category, int turn, int power = 0, Action<bool> result = null)
    {
        // Bad categories first go through the board's defence check. success is read right after
        // that call, so only a refusal reported during the call blocks the effect.
        bool success = true;
        bool isBad = CheckIsBad(category);
        if (isBad)
        {
            BoardManager.Instance.DefenceBadStatusEffect(this, r =>
            {
                if (r)
                {
                    success = false;                   
                    //状態異常発動なし
                    if (result != null)
                    {
                        result(false);
                    }
                }
            });
        }

        if (success)
        {
            StatusEffect status = new StatusEffect(category, turn, power, isBad);
            StatusEffect current = null;
            // Scans from the end, dropping null or expired entries until it finds the same
            // category, which is replaced in place with the new turn and power. Entries before the
            // match are not scanned.
            for (int i = statusEffectList.Count - 1; i >= 0; i--)
            {
                current = statusEffectList[i];
                if (current == null || current.turn <= 0)
                {
                    statusEffectList.RemoveAt(i);
                }
                else if (current.category == category)
                {
                    statusEffectList[i] = status;
                    status = null;
                    break;
                }
            }
            if (status != null)
            {
                statusEffectList.Add(status);
            }

            if (result != null)
            {
                result(true);
            }
        }
    }

    public UnitManager UpdateStatusEffect()
    {
        // Order matters: regeneration from good effects comes first, then poison damage from bad
        // ones, then every turn count drops. An effect with one turn left still acts this turn.
        UnitManager damageUnit = null;
        for (int i = statusEffectList.Count - 1; i >= 0; i--)
        {
            StatusEffect status = statusEffectList[i];
            //存在しない、バッドステータス、またはターン数が切れているものはスキップ
            if (status == null || status.isBad || status.turn <= 0)
            {
                continue;
            }
            if (status.category == StatusEffectCategory.HpRegenerate)
            {
                HpRecover(status.power, false);
            }
        }

        for (int i = statusEffectList.Count - 1; i >= 0; i--)
        {
            StatusEffect status = statusEffectList[i];
            //存在しない、バッドステータスでない、またはターン数が切れているものはスキップ
            if (status == null || (!status.isBad) || status.turn <= 0)
            {
                continue;
            }
            if (status.category == StatusEffectCategory.Poizon)
            {
                // Rounds up, e.g. hpMax 200 with power 5 deals 10. HP is not clamped at zero here,
                // so the caller must check for death using the returned unit.
                var damageValue = Mathf.CeilToInt(hpMax / 100.0f * status.power);
                hp -= damageValue;
                damageUnit = this;
                BoardManager.Instance.gameInfo.SetDamage(x, y, damageValue, false);
            }
            else if (status.category == StatusEffectCategory.DeadlyPoison)
            {
                var damageValue = Mathf.CeilToInt(hpMax / 100.0f * status.power);
                hp -= damageValue;
                // Deadly poison also lowers the maximum by the same amount, so later percentage
                // effects shrink.
                hpMax -= damageValue;
                damageUnit = this;
                BoardManager.Instance.gameInfo.SetDamage(x, y, damageValue, false);
            }
        }

        for (int i = statusEffectList.Count - 1; i >= 0; i--)
        {
            StatusEffect status = statusEffectList[i];
            if (status == null)
            {
                statusEffectList.RemoveAt(i);
            }
            else
            {
                status.turn--;
                if (status.turn <= 0)
                {
                    statusEffectList.RemoveAt(i);
                }
            }
        }

        // Returns this unit if any poison dealt damage this turn, otherwise null.
        return damageUnit;
    }

    public StatusEffect GetStatusEffect(StatusEffectCategory category)
    {
        // Returns the last live entry of the category and expects no null entries in the list.
        for (int i = statusEffectList.Count - 1; i >= 0; i--)
        {
            StatusEffect status = statusEffectList[i];
            if (status.category == category && status.turn > 0)
            {
                return status;
            }
        }
        return null;
    }

    public float GetDamageUp()
    {
        var status = GetStatusEffect(StatusEffectCategory.DamageUp);
        if (status == null)
        {
            return 0;
        }
        // Returns the negated raw power, not a fraction, e.g. power 20 gives -20.
        return -status.power;
    }

    public float GetAtkDown()
    {
        var status = GetStatusEffect(StatusEffectCategory.AtkDown);
        if (status == null)
        {
            return 0;
        }
        // Example: power 30 gives 0.3, which GetAtkBuff subtracts from the multiplier.
        return status.power / 100f;
    }

    public bool IsWeakness()
    {
        return GetStatusEffect(StatusEffectCategory.Weakness) != null;
    }

    public bool IsInvincible()
    {
        return GetStatusEffect(StatusEffectCategory.Invincible) != null;
    }

    public bool IsStatusEffectCut()
    {
        return GetStatusEffect(StatusEffectCategory.StatusEffectCut) != null;
    }

    public bool CanAttack()
    {
        return GetStatusEffect(StatusEffectCategory.Emptiness) == null;
    }

    public bool CanUseSkill()
    {
        // Requires living HP, while CanUseDeadSkill skips the HP check so on-death skills can
        // still fire.
        return GetStatusEffect(StatusEffectCategory.Silence) == null && hp > 0;
    }

    public bool CanUseDeadSkill()
    {
        return GetStatusEffect(StatusEffectCategory.Silence) == null;
    }

    public List<StatusEffect> GetStatusEffectAll()
    {
        // Returns the live list, so changes made by callers change this unit's state.
        return statusEffectList;
    }

    /// <summary>
    /// This flag decides the defence check in AddStatusEffect, which pass UpdateStatusEffect uses,
    /// and what CureStatusEffect removes.
    /// </summary>
    bool CheckIsBad(StatusEffectCategory category)
    {
        switch (category)
        {
            case StatusEffectCategory.AtkDown:
            case StatusEffectCategory.DamageUp:
            case StatusEffectCategory.Poizon:
            case StatusEffectCategory.Sick:
            case StatusEffectCategory.DeadlyPoison:
            case StatusEffectCategory.Emptiness:
            case StatusEffectCategory.Silence:
            case StatusEffectCategory.Weakness:
            case StatusEffectCategory.Injured:
            case StatusEffectCategory.NotInstallable:
                return true;
        }
        return false;
    }

    public bool CureStatusEffect()
    {
        bool result = false;
        for (int i = statusEffectList.Count - 1; i >= 0; i--)
        {
            // Removes every bad entry and returns whether any was removed.
            if (statusEffectList[i].isBad)
            {
                statusEffectList.RemoveAt(i);
                result = true;
            }
        }

        return result;
    }

    public void DeleteStatusEffect(StatusEffectCategory category)
    {
        // Removes only the last match; AddStatusEffect keeps one entry per category.
        for (int i = statusEffectList.Count - 1; i >= 0; i--)
        {
            if (statusEffectList[i].category == category)
            {
                statusEffectList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Cycles through the icon ids present, with 7 meaning none or start. Example: ids {1,3,5}: 7
    /// gives 1, 1 gives 3, 5 wraps to 1, and an id not present gives 7.
    /// </summary>
    public int GetNextEffectId(int effectId)
    {
        // ステータス強化効果が無い場合
        if (statusEffectList.Count <= 0)
        {
            return 7;
        }

        // ステータス強化効果がある場合
        List<int> ids = new List<int>();
        // 0が無効IDなのでループから除外
        for (int i = 1, max = 7; i < max; i++)
        {
            if (HasEffectId(i))
            {
                ids.Add(i);
            }
        }

        if (ids.Count <= 0)
        {
            return 7;
        }
        if (ids.Count == 1)
        {
            return ids[0];
        }

        if (ids.Count > 1 && effectId == 7)
        {
            return ids[0];
        }

        int max1 = ids.Count;
        for (int i = 0; i < max1; i++)
        {
            if (ids[i] == effectId)
            {
                if (i + 1 == max1)
                {
                    return ids[0];
                }
                else
                {
                    return ids[i + 1];
                }
            }
        }
        return 7;
    }

    /// <summary>
    /// Does not check turn counts, so an expired entry not yet removed still counts.
    /// </summary>
    public bool HasEffectId(int effectId)
    {
        for (int i = 0, max = statusEffectList.Count; i < max; i++)
        {
            StatusEffect s = statusEffectList[i];
            if (s.GetEffectId() == effectId)
            {
                return true;
            }
        }
        return false;
    }

    public void SetEnemyAttackCover()
    {
        // Only enemy units mark their squares with the attack-cover sprite.
        if (isPlayer)
        {
            return;
        }
        MassEffect massEffect = null;
        for (int i = 0, max = massEffectList.Count; i < max; i++)
        {
            massEffect = massEffectList[i];
            if (massEffect == null)
            {
                continue;
            }
            massEffect.SetEnemyAttackCoverSprite(true);
        }
    }
}
