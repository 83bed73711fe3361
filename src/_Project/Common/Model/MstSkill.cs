/// <summary>
/// スキルマスタ
/// </summary>
public class MstSkill
{
	/// <summary>スキルID(0:スキルなし)</summary>
	public int id;

	/// <summary>名前のキー(s+ID)</summary>
	public string skill_name;

	/// <summary>説明のキー(sd+ID)</summary>
	public string skill_description;

	public int turn;
	public int power;

	/// <summary>演出の番号(StatusEffectCategory)</summary>
	public int effect_id;

	/// <summary>
	/// Leaves id at 0, which marks no skill, and effect_id at 0, StatusEffectCategory.None.
	/// </summary>
	public MstSkill()
	{
	}

	public MstSkill(int id, string skill_name, string skill_description, int skill_type, int turn, int power, int effect_id)
	{
		this.id = id;
		this.skill_name = skill_name;
		this.skill_description = skill_description;
		this.turn = turn;
		this.power = power;
		this.effect_id = effect_id;
	}
}
