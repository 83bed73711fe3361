/// <summary>
/// 状態効果(値は MstSkill.effect_id とアイコン番号)
/// </summary>
public enum StatusEffectCategory
{
	/// <summary>
	/// None = 0 matches the default effect_id, so an unset skill maps to no effect.
	/// </summary>
	None = 0,
	AtkUp = 1,
	AtkDown = 2,
	DamageDown = 3,
	DamageUp = 4,
	Invincible = 5,
	CounterAttack = 6,
	Poizon = 7,
	Sick = 8,
	DeadlyPoison = 9,
	Emptiness = 10,
	Silence = 11,
	Weakness = 12,
	Isolation = 13,
	NotInstallable = 14,
	HpRecover = 15,
	HpRegenerate = 16,
	HpLimitUp = 17,
	StatusEffectCure = 18,
	StatusEffectCut = 19,
	Pursue = 20,
	HpAtkUp = 21,
	AtkUpDamageDown = 22,
	Obstruct = 23,
	Injured = 24,
}
