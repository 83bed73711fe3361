/// <summary>
/// ユニットマスタ
/// </summary>
public class MstUnit
{
	public int id;

	/// <summary>キャラID(進化しても同じ、デッキに同キャラは一体)</summary>
	public int chara_id;

	/// <summary>名前のキー(u+ID)</summary>
	public string name;

	/// <summary>駒の種類(PieceType 1～8)</summary>
	public int type;
	public int rare;
	public int skill_id;

	/// <summary>レベル1のHP</summary>
	public int hp;

	/// <summary>レベル1の攻撃力</summary>
	public int atk;

	/// <summary>通常進化先のユニットIDと進化素材ID(0:なし)</summary>
	public int evolution_unit_id_1;
	public int evolution_item_id_1;

	/// <summary>異端進化先のユニットIDと進化素材ID(0:なし)</summary>
	public int evolution_unit_id_2;
	public int evolution_item_id_2;

	/// <summary>画像の位置と拡大率(%)、DataManager.ImageCategory 順</summary>
	public int[] p_x = new int[5];
	public int[] p_y = new int[5];
	public int[] p_s = new int[5];

	/// <summary>
	/// Keeps the zero-filled five-element arrays from the field initializers, so indexes 0 to 4
	/// work on an empty unit.
	/// </summary>
	public MstUnit()
	{
	}

	public MstUnit(int id, int chara_id, string name, int type, int rare, int skill_id, int hp, int atk,
		int evolution_unit_id_1, int evolution_item_id_1, int evolution_unit_id_2, int evolution_item_id_2,
		int x0, int y0, int s0, int x1, int y1, int s1, int x2, int y2, int s2, int x3, int y3, int s3, int x4, int y4, int s4)
	{
		this.id = id;
		this.chara_id = chara_id;
		this.name = name;
		this.type = type;
		this.rare = rare;
		this.skill_id = skill_id;
		this.hp = hp;
		this.atk = atk;
		this.evolution_unit_id_1 = evolution_unit_id_1;
		this.evolution_item_id_1 = evolution_item_id_1;
		this.evolution_unit_id_2 = evolution_unit_id_2;
		this.evolution_item_id_2 = evolution_item_id_2;
		// The arguments are interleaved per category; x0, y0, s0 all land at index 0, x4, y4, s4
		// at index 4.
		p_x = new int[] { x0, x1, x2, x3, x4 };
		p_y = new int[] { y0, y1, y2, y3, y4 };
		p_s = new int[] { s0, s1, s2, s3, s4 };
	}

	// レベルごとのステータス: レベル1の値に、1レベルごとにその5%を足す。
	// ・強化の費用(UpgradeDialog.NeedUpgradeValues)はレベルに比例して増え、強化画面(UpgradeAnimation)は
	//   1レベルごとの増分(+N)を出すので、毎レベル一定量ずつ伸びる式にした(攻撃力220でも+11)。
	// ・進化するとレベル1に戻り(EvolutionController.GetEvolutionUnit)、進化先のレベル1の値は進化前より
	//   2～11%高いだけなので、伸びは数%/レベルで、上限レベル(レア度で5～25)まで育てると約1.2～2.2倍になる。
	// ・レベル0(GameInfo が空のユニットで呼ぶ)でも例外にならない。

	/// <summary>
	/// そのレベルのHP
	/// </summary>
	public int GetStatusHp(int level)
	{
		// Integer arithmetic with truncation. For example, hp 150 at level 3 gives 150 +
		// 150*2*5/100 = 165. At level 0 it gives 150 - 7 = 143, since -750/100 truncates to -7.
		return hp + hp * (level - 1) * 5 / 100;
	}

	/// <summary>
	/// そのレベルの攻撃力
	/// </summary>
	public int GetStatusAtk(int level)
	{
		// Small values can gain nothing for a level: atk 10 at level 2 gives 10 + 50/100 = 10; it
		// takes level 3 to reach 11.
		return atk + atk * (level - 1) * 5 / 100;
	}

	/// <summary>
	/// 上限レベル(レア度マスタの値、最大25はユーザーレベルマスタの行数と同じ)
	/// </summary>
	public int GetMaxLevel()
	{
		// Looks up the rarity master by this unit's rare value on every call; nothing is cached.
		return DataManager.GetMstRare(rare).maxLevel;
	}
}
