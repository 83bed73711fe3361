using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class DataJson : JALNEDOR.Json.JsonBase
{
	public DataDto dataDto;
	public UserDeckDto userDeck;
	public int myRank;
	public int myBukun;
	public int enemyId;
	public string enemyName;
	public int enemyRank;
	public int enemyBukun;
	public int enemyExp;

	/// <summary>
	/// Both lists start empty, so a new instance fails IsDeck until it is filled, whenever
	/// HandManager.DeckNum is above zero.
	/// </summary>
	public List<UserUnitDto> userUnitList = new List<UserUnitDto>();
	public List<UserUnitDto> enemyUnitList = new List<UserUnitDto>();

	/// <summary>
	/// Returns true only when both unit lists are non-null and each holds at least
	/// HandManager.DeckNum entries. A null list returns false rather than throwing, and longer
	/// lists still pass. For example, with DeckNum 5, four user units and six enemy units give
	/// false.
	/// </summary>
	public bool IsDeck()
	{
		if(userUnitList == null || userUnitList.Count < HandManager.DeckNum){
			return false;
		}
		if(enemyUnitList == null || enemyUnitList.Count < HandManager.DeckNum) {
			return false;
		}
		return true;
	}
}

[Serializable]
public class StageDto
{
	public int id;
	public int active;
	public string name;
	public string spriteName;
	public int sente;

	public int category;
	public int stageType;
	public int treasureType;
	public int enemyId;
	public int itemCategory;
	public int itemId;
	public int needTicket;
	public int dropUp;

	public int displayTime;		// 季節イベントの日
	public string startTime;	//開始時間
	public string endTime;		//終了時間
	public int sortId;

	public int aiLevel;

	// ステージ内の取得状態
	public int restCount;
	public int newStage;
	public int getTreasure;
}

[Serializable]
public class StageEnemyJson : JALNEDOR.Json.JsonBase
{
    public List<UserUnitDto> userUnitList = new List<UserUnitDto>();
	public List<UserUnitDto> enemyUnitList = new List<UserUnitDto>();
}

[Serializable]
public class EnemyDto {
    /// <summary>
    /// Holds only the enemy side, unlike StageEnemyJson, which carries both unit lists.
    /// </summary>
    public List<UserUnitDto> enemyUnitList = new List<UserUnitDto>();
}


[Serializable]
public class ShopDto {

    public int id;
	public int active;
	public int buyType;
	public int buyLimit;
	public int itemCategory;
	public int itemId;
	public int volume;
	public int salesType;
	public int price;
	public int dailyLimit;
    public string startTime;	//開始時間
	public string endTime;		//終了時間
    public int sortId;
}

[Serializable]
public struct MstItem
{
	public int id;
	public string name;
	public string sprite_name;
	public int jump;

	/// <summary>
	/// Sets every field in one call. A default MstItem leaves name and sprite_name null.
	/// </summary>
	public MstItem(int id, string name, string sprite_name, int jump)
	{
		this.id = id;
		this.name = name;
		this.sprite_name = sprite_name;
		this.jump = jump;
	}

	/// <summary>
	/// Ignores the stored name and looks up localized text under the key "i" followed by the id, so
	/// id 12 reads the key "i12".
	/// </summary>
	public string GetName(){
		return Localization.GetText("i" + id);
	}
}

[Serializable]
public class GachaDto
{
	public int id;
	public int gachaId;
	public int volume;
	public int active;
	public int salesType;
	public int price;
	public string spriteName;
	public string title;

	public string titleEn;
	public string description;
	public string descriptionEn;

	public int firstDiscount;
	public int dispTime; //日数表示時間
	public string endTime;		//終了時間
	public int sortId;
	public int isFirst;

	private const int RareNum = 8;
	public int disPrice;
}
[Serializable]
public class GachaItemDto
{
	public int id;
	public int gachaId;
	public int rare;
	public int weight;
	public int itemCategory;
	public int itemId;
	public int itemVolume;
}
