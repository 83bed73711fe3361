/*
 * Holds owned-unit records and the data of newly obtained or updated units. Convert copies an
 * AddUnitDto into an owned record, and Equal compares records field by field, with an all-default
 * record standing for an empty slot. InsertDatetime parses the stored string on every read.
 */
using System;

/// <summary>
/// ユーザーの所持ユニット
/// 値型: 強化・進化のプレビューはコピーを書き換えて元を残す(UpgradeDialog, EvolutionController)
/// </summary>
[Serializable]
public struct UserUnitDto
{
	public int id;
	public int userId;
	public int unitId;
	public int level;
	public int favorite;
	public string insertDatetime;

	/// <summary>対戦中のユニット番号(棋譜・通信で使う)</summary>
	public int index;

	public UserUnitDto(int id, int userId, int unitId, int level, int favorite, string insertDatetime, int index)
	{
		this.id = id;
		this.userId = userId;
		this.unitId = unitId;
		this.level = level;
		this.favorite = favorite;
		this.insertDatetime = insertDatetime;
		this.index = index;
	}

	/// <summary>
	/// 入手日時(insertDatetime を読めなければ最小値)
	/// </summary>
	public DateTime InsertDatetime
	{
		get
		{
			DateTime dateTime;
			// An unparsable or null string gives DateTime.MinValue, so such units sort as the
			// oldest.
			return DateTime.TryParse(insertDatetime, out dateTime) ? dateTime : DateTime.MinValue;
		}
	}

	/// <summary>
	/// 入手したユニットの情報を写す
	/// </summary>
	public void Convert(AddUnitDto dto)
	{
		// userId and index are kept from this record, not taken from dto.
		id = dto.id;
		unitId = dto.unitId;
		level = dto.level;
		favorite = dto.favorite;
		// A default DateTime means no date was given, so the previous insertDatetime stays.
		if (dto.insertDateTime != new DateTime())
		{
			insertDatetime = dto.insertDateTime.ToString();
		}
	}

	/// <summary>
	/// 同じユニットか(空との比較で空きスロットを調べる)
	/// </summary>
	public bool Equal(UserUnitDto other)
	{
		// insertDatetime is not compared, so two records that differ only in date count as equal.
		return id == other.id && userId == other.userId && unitId == other.unitId
			&& level == other.level && favorite == other.favorite && index == other.index;
	}
}

/// <summary>
/// 入手・更新するユニット(ガチャ、プレゼント、ステージ、強化、進化)
/// AddNewUnit では level が個数になる
/// </summary>
[Serializable]
public struct AddUnitDto
{
	public int id;
	public int unitId;
	public int level;

	/// <summary>1:新規入手 0:既に所持 -1:表示済み</summary>
	public int newGet;
	public int favorite;

	/// <summary>入手日時(JSON からは入らない)</summary>
	public DateTime insertDateTime;

	public AddUnitDto(int id, int unitId, int level, int newGet, int favorite)
	{
		this.id = id;
		this.unitId = unitId;
		this.level = level;
		this.newGet = newGet;
		this.favorite = favorite;
		// Sets the default value that Convert reads as no date.
		insertDateTime = new DateTime();
	}
}
