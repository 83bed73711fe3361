/// <summary>
/// コインショップの商品(ダイヤ price 個でコイン volume 枚)
/// </summary>
public class MstCoin
{
	public int id;
	public int price;
	public int volume;
	public string spriteName;

	public MstCoin(int id, int price, int volume, string spriteName)
	{
		this.id = id;
		this.price = price;
		this.volume = volume;
		this.spriteName = spriteName;
	}
}

/// <summary>
/// レア度マスタ
/// </summary>
public struct RareDto
{
	/// <summary>ユニットの上限レベル</summary>
	public int maxLevel;

	/// <summary>売却額(スピリット)</summary>
	public int num;

	/// <summary>
	/// Both declared fields are assigned here, as a struct constructor must assign every field.
	/// </summary>
	public RareDto(int id, int maxLevel, int num)
	{
		this.maxLevel = maxLevel;
		this.num = num;
	}
}

/// <summary>
/// ユーザーレベルマスタ
/// </summary>
public struct UserLevelDto
{
	/// <summary>
	/// MatchingManager shows this id as the player's level.
	/// </summary>
	public int id;

	/// <summary>このレベルになる経験値</summary>
	public int exp;

	/// <summary>ユニットをこのレベルに強化したときの経験値
	/// (3列目: exp と同じく等比で伸びる列、残り3列は 5,75,50 ずつ増える報酬らしき列で参照されない)</summary>
	public int kyouka;

	public UserLevelDto(int id, int exp, int kyouka, int value4, int value5, int value6)
	{
		this.id = id;
		this.exp = exp;
		this.kyouka = kyouka;
	}
}

/// <summary>
/// 進化素材マスタ(itemType 0:ユニット 1:アイテム)
/// </summary>
public struct EvolutionItemDto
{
	public int id;
	public int itemType1;
	public int itemId1;
	public int itemNum1;
	public int itemType2;
	public int itemId2;
	public int itemNum2;
	public int itemType3;
	public int itemId3;
	public int itemNum3;

	/// <summary>
	/// Holds up to three materials, each as a type, id and count triple; itemType uses the numbers
	/// of the Category enum (Unit = 0, Item = 1).
	/// </summary>
	public EvolutionItemDto(int id, int itemType1, int itemId1, int itemNum1, int itemType2, int itemId2, int itemNum2, int itemType3, int itemId3, int itemNum3)
	{
		this.id = id;
		this.itemType1 = itemType1;
		this.itemId1 = itemId1;
		this.itemNum1 = itemNum1;
		this.itemType2 = itemType2;
		this.itemId2 = itemId2;
		this.itemNum2 = itemNum2;
		this.itemType3 = itemType3;
		this.itemId3 = itemId3;
		this.itemNum3 = itemNum3;
	}
}

/// <summary>
/// 駒の種類ごとのデッキ配置制限マスタ
/// </summary>
public struct DeckRestrictionDto
{
	public int id;

	/// <summary>デッキに入れられる数(0:制限なし)</summary>
	public int limit;

	/// <summary>
	/// A default DeckRestrictionDto has limit 0, which the limit comment reads as no restriction.
	/// </summary>
	public DeckRestrictionDto(int id, int type, int limit)
	{
		this.id = id;
		this.limit = limit;
	}
}

/// <summary>
/// ユニット所持数上限の解放マスタ
/// </summary>
public struct UnitHaveMaxDto
{
	/// <summary>所持できるユニット数</summary>
	public int max;

	/// <summary>
	/// A default UnitHaveMaxDto has max 0. PossessionManager warns whenever the count is not below
	/// max, so it would then warn even with no units owned.
	/// </summary>
	public UnitHaveMaxDto(int id, int max, int price)
	{
		this.max = max;
	}
}
