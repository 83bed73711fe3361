/*
 * Holds the game's shared client-side state and master tables in one static class. The state
 * covers the player's currency balances (Data), the owned units and items, and fixed master lists
 * that are looked up by id minus one. Adding units turns each request entry into single copies.
 * Entries without an id get a random id; a positive id either updates the stored units with that
 * id or appends a new one. Items 1–5 are credited to Data's balance fields rather than the item
 * list, and the currency helpers read, test and deduct those same balances. The id-based lookups
 * return a newly constructed default object instead of null when nothing matches, and
 * InsertHstItem derives the pre-spend balance from the current one, so it belongs after any
 * deduction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Json = JALNEDOR.Json;

/// <summary>
/// All members are static, so every caller reads and writes the same lists and the same DataDto
/// instance.
/// </summary>
public static class DataManager
{
  ///////////////
  // DataDto //
  ///////////////

  private static DataDto _Data = null;
  /// <summary>
  /// The balances coin, diamond, soul, spirit and ticket live on this object, and AddItem,
  /// GetUserItemNum and the currency helpers all read or change them.
  /// </summary>
  public static DataDto Data
  {
    get
    {
      // The first read creates a DataDto, so callers never get null from this property.
      if (_Data == null)
      {
        _Data = new DataDto();
      }

      return _Data;
    }
    set
    {
      // A null assignment is dropped silently and the previous object stays in place; to reset the
      // record, assign a new DataDto instead.
      if (value != null)
      {
        _Data = value;
      }
    }
  }

  /// <summary>
  /// Builds the Resources path from the rank number: rank 3 loads "League Rank Icon/league_rank_3".
  /// Resources.Load returns null when no sprite sits at that path.
  /// </summary>
  public static Sprite GetRankSprite(int rank)
  {
    return Resources.Load<Sprite>("League Rank Icon/league_rank_" + rank);
  }

  ////////////////////////////////////////////
  // カテゴリー・IDから持っている数を取得する //
  ////////////////////////////////////////////

  public static int GetItemNum(Category category, int itemId)
  {
    // Units are counted as individual UserUnit entries, and items go through GetUserItemNum, which
    // reads Data for ids 1–5; any other category yields 0.
    if (category == Category.Unit)
    {
      return GetUserUnitNum(itemId);
    }
    else if (category == Category.Item)
    {
      return GetUserItemNum(itemId);
    }

    return 0;
  }

  ///////////////
  // ユニット //
  ///////////////

  public static List<UserUnitDto> UserUnit = new List<UserUnitDto>(); // ユーザーのユニットリスト

  /// <summary>
  /// Wraps the arguments in a one-entry list for the list overload, where the level argument
  /// decides how many single copies of unitId are added.
  /// </summary>
  public static void AddNewUnit(int id, int unitId, int level)
  {
    AddNewUnit(
        new List<AddUnitDto>
        {
          new AddUnitDto(id, unitId, level, 0, 0)
        });
  }

  /// <summary>
  /// Each request entry is expanded into separate entries, one per unit of its level field, and the
  /// result is handed to AddUnit. Example: {unitId 5, level 3} becomes three entries for unitId 5,
  /// and GetUserUnitNum(5) later rises by 3.
  /// </summary>
  public static void AddNewUnit(List<AddUnitDto>addList)
  {
    // Null or empty input returns before any list is built.
    if(addList == null || addList.Count <= 0)
    {
      return;
    }

    List<AddUnitDto> list = new List<AddUnitDto>();

    for(int i = 0, l = addList.Count; i < l; i++)
    {
      //ユニットの個数分追加
      int count = 0;
      // A level of 0 or below adds nothing for that entry.
      while(count < addList[i].level){
        // Each copy starts with id 0 and level 1, so AddUnit gives it a fresh random id and
        // appends it as a new unit.
        list.Add(new AddUnitDto(0, addList[i].unitId, 1, 0, 0));
        count++; 
      }

    }
    
    AddUnit(list);
  }

  /// <summary>
  /// Handles each entry in turn. An id of 0 or below draws a random id and always appends a new
  /// unit. A positive id overwrites every stored unit with that id, or appends a new unit carrying
  /// that id when none match.
  /// </summary>
  public static void AddUnit(List<AddUnitDto> addList)
  {
    // 渡されたリストが空なら中止
    if (addList == null || addList.Count <= 0)
    {
      return;
    }

    // nullならnewしとく
    if (UserUnit == null)
    {
      // Recreated as empty, so a list set to null elsewhere doesn't make the loops below throw.
      UserUnit = new List<UserUnitDto>()
      {
      };
    }

    for (int i = 0, l = addList.Count; i < l; i++)
    {
      AddUnitDto list = addList[i];

      // フラグ・idランダム変数
      bool isAdd = false;
      int id = 0;
      bool isRetry;

      if (list.id <= 0)
      {
        // Makes up to 50 draws. Random.Range with int arguments excludes the maximum, so ids fall
        // in 1..999998, and a draw is accepted as soon as no stored unit already uses it.
        for (int r1 = 0, rl1 = 50; r1 < rl1; r1++)
        {
          id = Random.Range(1, 999999);
          // Starts true and is cleared when a stored unit already has this id; if it stays true,
          // the loop below ends the retries.
          isRetry = true;
          for (int r2 = 0, rl2 = UserUnit.Count; r2 < rl2; r2++)
          {
            if (UserUnit[r2].id == id)
            {
              isRetry = false;
              break;
            }
          }

          // The id is written back into the entry on every round, so the unit appended below takes
          // the last id drawn.
          list.id = id;

          if (isRetry)
          {
            break;
          }
        }
      }
      else
      {
        // The loop doesn't break, so if several stored units share this id, all of them are
        // overwritten.
        for (int j = 0, m = UserUnit.Count; j < m; j++)
        {
          // 指定したidをすでに所持しているなら更新する
          if (addList[i].id == UserUnit[j].id)
          {
            UserUnitDto dto = UserUnit[j];
            dto.id = list.id;
            dto.unitId = list.unitId;
            dto.level = list.level;
            // userId is kept from the stored unit rather than taken from the request.
            dto.userId = UserUnit[j].userId;
            dto.favorite = list.favorite;
            // A default DateTime (DateTime.MinValue) marks "not provided" and leaves the stored
            // time untouched; any other value is stored in its ToString form.
            if (list.insertDateTime != new System.DateTime())
            {
              dto.insertDatetime = list.insertDateTime.ToString();
            }

            // Writing the dto back at index j keeps the list holding the updated values, whether
            // UserUnitDto is a class or a struct.
            UserUnit[j] = dto;
            isAdd = true;
          }
        }
      }

      // idを指定したのに所持していないなら追加する
      if (!isAdd)
      {
        // Reached for random ids and for positive ids that matched no stored unit.
        UserUnitDto dto2 = new UserUnitDto();
        dto2.id = list.id;
        dto2.unitId = list.unitId;
        dto2.level = list.level;
        if(UserUnit.Count > 0){
          // userId is copied from the first stored unit; when the list is empty, the new unit
          // keeps the userId a new UserUnitDto starts with.
          dto2.userId = UserUnit[0].userId;
        }
        if (list.insertDateTime != new System.DateTime())
        {
          dto2.insertDatetime = list.insertDateTime.ToString();
        } else {
          // Without a supplied time, DateTime.Now.ToString() is stored, so the text follows the
          // device's current culture format.
          dto2.insertDatetime = System.DateTime.Now.ToString();
        }
        UserUnit.Add(dto2);
      }
    }
  }

  /// <summary>
  /// For each request entry, removes the first stored unit whose id matches; the request's other
  /// fields are ignored. Duplicate ids in removeList each remove one stored unit.
  /// </summary>
  public static void RemoveUnit(List<UserUnitDto> removeList)
  {
    if (removeList == null || removeList.Count <= 0)
    {
      return;
    }

    if(UserUnit == null)
    {
      // Recreated as empty so the search below can run; every request is then reported as missing.
      UserUnit = new List<UserUnitDto>();
    }

    for (int i = 0, l = removeList.Count; i < l; i++)
    {
      UserUnitDto list = removeList[i];

      bool isFound = false;

      for (int j = 0, m = UserUnit.Count; j < m; j++)
      {
        // 指定したidをいるなら削除
        if (list.id == UserUnit[j].id)
        {
          // Breaking right after RemoveAt matters because m was captured before the removal, and
          // continuing would index past the shortened list.
          UserUnit.RemoveAt(j);
          isFound = true;
          break;
        }
      }

      // 見つからないならログで教えてくれる
      if (!isFound)
      {
        // A missing id is only logged; no exception is thrown and the remaining entries are still
        // processed.
        Debug.Log("存在しないユニットを削除しようとしたよ!\n id = " + list.id);
      }
    }
  }

  /// <summary>
  /// Searches the list it is given rather than UserUnit, so it works on copies or filtered lists
  /// too. Ids of 0 or below short-circuit to a new UserUnitDto, as does a miss; dtoList must not be
  /// null when id is positive.
  /// </summary>
  public static UserUnitDto GetUserUnitDto(List<UserUnitDto>dtoList, int id)
  {
    if (id <= 0) return new UserUnitDto();

    for (int i = 0, l = dtoList.Count; i < l; i++)
    {
      if (dtoList[i].id == id)
      {
        return dtoList[i];
      }
    }

    return new UserUnitDto();
  }

  /// <summary>
  /// Collects every entry with this unitId in list order; with no match the result is an empty new
  /// list, not null.
  /// </summary>
  public static List<UserUnitDto> GetUserUnitListFromUnitID(List<UserUnitDto> dtoList, int unitId)
  {
    List<UserUnitDto> list = new List<UserUnitDto>();
    for (int i = 0, l = dtoList.Count; i < l; i++)
    {
      if (dtoList[i].unitId == unitId)
      {
        list.Add(dtoList[i]);
      }
    }

    return list;
  }

  // 指定したユニットを何体持っているかを返す
  public static int GetUserUnitNum(int unitId)
  {
    // Each owned copy is its own UserUnit entry (see AddNewUnit), so counting the entries that
    // match gives the number held.
    int ret = 0;
    for (int j = 0, m = UserUnit.Count; j < m; j++)
    {
      if (UserUnit[j].unitId == unitId)
      {
        ret++;
      }
    }

    return ret;
  }

	/// <summary>
	/// The integer value of each member indexes MstUnit's p_x, p_y and p_s arrays in SetUnitImage.
	/// Reordering members changes which entry is used, and a new member needs arrays long enough
	/// for its index.
	/// </summary>
	public enum ImageCategory
	{
		Home,
		EnemyHeader,
		Pursue,
		CutIn,
		Result,
	}

	/// <summary>
	/// Loads the unit's cut-in sprite into image, then places and scales it using per-category
	/// values from the unit master. Example: p_x[2]=40, p_y[2]=-10 and p_s[2]=90 give localPosition
	/// (40, -10, 0) and a uniform localScale of 0.9.
	/// </summary>
	public static void SetUnitImage(Image image, int unitId, ImageCategory imageCategory)
	{
		int category = (int)imageCategory;
		MstUnit mst = GetMstUnit(unitId);

		// Unity's bool conversion is false for a null or destroyed Image, so in that case nothing
		// is loaded or moved.
		if (image)
		{
			UnitManager.GetCutInSprite(mst.id, image);
			image.transform.localPosition = new Vector3(mst.p_x[category], mst.p_y[category], 0f);
			// p_s is a percentage: 100 keeps the original size and 80 gives a scale of 0.8.
			image.transform.localScale = Vector3.one * (mst.p_s[category] / 100f);
		}
	}

	///////////////
	// アイテム //
	///////////////

	public static List<UserItemDto> UserItem = new List<UserItemDto>();                        // ユーザーのアイテムリスト

	/// <summary>
	/// One-entry wrapper around the list overload; a negative addNum subtracts.
	/// </summary>
	public static void AddItem(int itemId, int addNum)
	{
		AddItem(new List<AddItemDto>()
		{
			new AddItemDto(itemId, addNum)
		});
	}

	/// <summary>
	/// Item ids 1–5 change Data's balances directly and never touch the inventory. Any other id
	/// raises num on every UserItem entry with that itemId, or appends a new entry when none
	/// exists. Example: with {itemId 6, num 3} stored, AddItem(6, 2) leaves num 5, while AddItem(2,
	/// 10) adds 10 to Data.diamond and leaves UserItem alone.
	/// </summary>
	public static void AddItem(List<AddItemDto> addList)
  {
    // 渡されたリストが空なら中止
    if (addList == null || addList.Count <= 0)
    {
      return;
    }
    // nullならnewしとく
    if (UserItem == null)
    {
      UserItem = new List<UserItemDto>()
      {
      };
    }
    for (int i = 0, l = addList.Count; i < l; i++)
    {
      AddItemDto list = addList[i];
      // These five cases must stay aligned with GetUserItemNum, GetCurrencyValue and
      // CheckCurrency(int), which treat the same ids as currencies.
      switch (list.itemId)
      {
        case 1:
          Data.coin += list.addNum;
          // continue moves on to the next request entry, skipping the inventory update below.
          continue;
        case 2:
          Data.diamond += list.addNum;
          continue;
        case 3:
          Data.soul += list.addNum;
          continue;
        case 4:
          Data.spirit += list.addNum;
          continue;
        case 5:
          Data.ticket += list.addNum;
          continue;
        default:
          break;
      }

      bool flag = false;

      for (int j = 0, m = UserItem.Count; j < m; j++)
      {
        // 指定したidをすでに所持しているなら更新する
        if (list.itemId == UserItem[j].itemId)
        {
          // A new dto is built rather than edited in place, and only id, itemId and num are
          // carried over from the stored entry.
          UserItemDto dto = new UserItemDto();
          dto.id = UserItem[j].id;
          dto.itemId = list.itemId;
          // No clamping is applied, so num moves by exactly addNum in either direction.
          dto.num = UserItem[j].num + list.addNum;
          UserItem[j] = dto;
          flag = true;
        }
      }

      // idを指定したのに所持していないなら追加する
      if (!flag)
      {
        // The new entry's id is left at its default; only itemId and num are set.
        UserItemDto dto2 = new UserItemDto();
        dto2.itemId = list.itemId;
        dto2.num = list.addNum;
        UserItem.Add(dto2);
      }
    }
  }

  // アイテムを何個持っているかを返す
  public static int GetUserItemNum(int id)
  {
    // Ids 1–5 read the balance from Data; every other id falls through to the inventory list.
    switch (id)
    {
      // コイン
      case 1:
        {
          return Data.coin;
        }
      // ダイヤ
      case 2:
        {
          return Data.diamond;
        }
      // 魂
      case 3:
				{
					return Data.soul;
				}
			//スピリッツ
			case 4:
				{
					return Data.spirit;
				}
			//チケット
			case 5:
				{
					return Data.ticket;
				}
			default:break;
		}

		// A missing item yields a new UserItemDto, so the count is whatever num a fresh instance
		// holds.
		UserItemDto dto = GetUserItemDto(UserItem, id);
		return dto.num;
	}

	public static UserItemDto GetUserItemDto(List<UserItemDto> dtoList, int itemId)
	{
		// Returns the first entry with a matching itemId; dtoList must not be null.
		for (int i = 0, l = dtoList.Count; i < l; i++)
		{
			if (dtoList[i].itemId == itemId)
			{
				return dtoList[i];
			}
		}

    // どうしても見つからないなら空でリターンする...
    return new UserItemDto();
  }

  /// <summary>
  /// Matches on the id field rather than on position, unlike the Mst getters below, so
  /// EvolutionItemDtoList doesn't need to be ordered; a miss returns a new EvolutionItemDto.
  /// </summary>
  public static EvolutionItemDto GetEvolutionItemDto(int itemId)
  {
    for (int i = 0, l = EvolutionItemDtoList.Count; i < l; i++)
    {
      if (EvolutionItemDtoList[i].id == itemId)
      {
        return EvolutionItemDtoList[i];
      }
    }
		return new EvolutionItemDto();
	}


  /// <summary>
  /// A single shared deck object, created when the class loads and replaceable by assignment.
  /// </summary>
  public static UserDeckDto UserDeckDto = new UserDeckDto();

  // マスタユニット
  public static void AddUnit()
  {
  }

  /// <summary>
  /// Master ids double as list positions, with id 1 at index 0. This holds because MstUnitList runs
  /// from id 1 to 132 without gaps, so inserting or reordering entries would shift every lookup.
  /// Example: id 132 maps to index 131, the last entry; id 0 or 133 returns a new MstUnit.
  /// </summary>
  public static MstUnit GetMstUnit(int id)
  {
    int index = id - 1;
    if (index >= 0 && MstUnitList.Count > index)
    {
      return MstUnitList[index];
    }

    // どうしても見つからないなら空でリターンする...
    return new MstUnit();
  }

  /// <summary>
  /// Same id-minus-one rule over the 47 item entries; ids outside 1–47 give a new MstItem.
  /// </summary>
  public static MstItem GetMstItem(int id)
  {
    int index = id - 1;
    if (index >= 0 && MstItemList.Count > index)
    {
      return MstItemList[index];
    }

    return new MstItem();
  }

  // アイテムのスプライト取得
  public static Sprite GetItemSprite(int itemId)
  {
    // Resolves the sprite through the master entry's sprite_name, so an unknown itemId falls back
    // to the sprite_name of a new MstItem.
    MstItem item = GetMstItem(itemId);
    return GetItemSprite(item.sprite_name);
  }

  // アイテムのスプライト取得
  public static Sprite GetItemSprite(string name)
  {
    // Sprites are loaded from the Resources folder "Item": the name "coin" loads "Item/coin".
    return Resources.Load<Sprite>("Item/" + name);
  }

  // レア度マスタ取得
  public static RareDto GetMstRare(int id)
  {
    // Id-minus-one lookup over the eight rarity entries; ids outside 1–8 give a new RareDto.
    int index = id - 1;
    if (index >= 0 && MstRareList.Count > index)
    {
      return MstRareList[index];
    }

    return new RareDto();
  }

  // ユニット配置制限マスタ取得
  public static DeckRestrictionDto GetDeckRestrictionDto(int id)
  {
    // Same rule over the eight restriction entries; ids outside 1–8 give a new DeckRestrictionDto.
    int index = id - 1;
    if (index >= 0 && DeckRestrictionDtoList.Count > index)
    {
      return DeckRestrictionDtoList[index];
    }

    return new DeckRestrictionDto();
  }

  // 経験値からユーザーレベルマスタ取得
  public static UserLevelDto GetMstUserLevel(int exp)
  {
    // Scans from the last entry down and returns the first whose exp threshold is at or below exp,
    // which is the highest level reached; this needs the thresholds sorted in ascending order.
    // Example: with thresholds 0, 10 and 30, an exp of 25 skips 30 and returns the entry with 10.
    // An exp below every threshold returns a new UserLevelDto.
    List<UserLevelDto> list = UserLevelDtoList;
    if (list != null && list.Count > 0)
    {
      for (int i = list.Count - 1; i >= 0; i--)
      {
        if (list[i].exp <= exp)
        {
          return list[i];
        }
      }
    }

    return new UserLevelDto();
  }

  // IDからユーザーレベルマスタ取得
  public static UserLevelDto GetMstUserLevelFromID(int id)
  {
    // Position lookup over the 25 level entries, unlike GetMstUserLevel, which searches by exp.
    int index = id - 1;
    if (index >= 0 && UserLevelDtoList.Count > index)
    {
      return UserLevelDtoList[index];
    }

    return new UserLevelDto();
  }

  /// <summary>
  /// Resolves in two steps: the unit id gives the unit master, whose skill_id is then used as
  /// position skill_id − 1. A unit with skill_id 0, or one beyond the 132 skills, gets a new
  /// MstSkill.
  /// </summary>
  public static MstSkill GetMstSkill(int unitId)
  {
    MstUnit mstUnit = GetMstUnit(unitId);
    int skillIndex = mstUnit.skill_id - 1;
    if (skillIndex >= 0 && MstSkillList.Count > skillIndex)
    {
      return MstSkillList[skillIndex];
    }

    // どうしても見つからないなら空でリターンする...
    return new MstSkill();
  }

  /////////////
  // その他 //
  /////////////
  public static StageEnemyJson EnemyJson = null;
  /// <summary>
  /// Shared static list that starts empty.
  /// </summary>
  public static List<string> BattleHistoryList = new List<string>();

  /// <summary>
  /// readonly only fixes the reference; callers can still add, remove or replace the six entries.
  /// </summary>
  public static readonly List<MstCoin> MstCoinList = new List<MstCoin>
  {
    new MstCoin(1, 7 , 1000 , "s_icon_coin_1" ),
    new MstCoin(2, 14, 2200 , "s_icon_coin_2" ),
    new MstCoin(3, 30, 5000 , "s_icon_coin_3" ),
    new MstCoin(4, 125,23000, "s_icon_coin_4" ),
    new MstCoin(5, 265,55000, "s_icon_coin_5" ),
    new MstCoin(6, 325,80000, "s_icon_coin_6" ),
  };

  /////////////////
  // スキルマスタ //
  /////////////////

  private static readonly List<MstSkill> MstSkillList = new List<MstSkill>
  {

	new MstSkill(1, "s1", "sd1", 7, 0, 20, 21),
	new MstSkill(2, "s2", "sd2", 7, 0, 50, 21),
	new MstSkill(3, "s3", "sd3", 3, 0, 0, 6),
	new MstSkill(4, "s4", "sd4", 7, 1, 5, 5),
	new MstSkill(5, "s5", "sd5", 7, 1, 6, 5),
	new MstSkill(6, "s6", "sd6", 3, 3, 5, 7),
	new MstSkill(7, "s7", "sd7", 1, 0, 20, 1),
	new MstSkill(8, "s8", "sd8", 1, 0, 30, 1),
	new MstSkill(9, "s9", "sd9", 4, 3, 100, 11),
	new MstSkill(10, "s10", "sd10", 3, 1, 0, 6),
	new MstSkill(11, "s11", "sd11", 3, 2, 0, 6),
	new MstSkill(12, "s12", "sd12", 7, 2, 60, 3),
	new MstSkill(13, "s13", "sd13", 2, 0, 20, 3),
	new MstSkill(14, "s14", "sd14", 2, 0, 40, 3),
	new MstSkill(15, "s15", "sd15", 2, 0, 20, 3),
	new MstSkill(16, "s16", "sd16", 2, 0, 20, 3),
	new MstSkill(17, "s17", "sd17", 2, 0, 30, 3),
	new MstSkill(18, "s18", "sd18", 6, 0, 50, 3),
	new MstSkill(19, "s19", "sd19", 4, 3, 10, 4),
	new MstSkill(20, "s20", "sd20", 4, 3, 20, 4),
	new MstSkill(21, "s21", "sd21", 4, 0, 5, 9),
	new MstSkill(22, "s22", "sd22", 4, 0, 25, 6),
	new MstSkill(23, "s23", "sd23", 4, 0, 35, 6),
	new MstSkill(24, "s24", "sd24", 2, 0, 50, 3),
	new MstSkill(25, "s25", "sd25", 1, 0, 30, 1),
	new MstSkill(26, "s26", "sd26", 1, 0, 60, 1),
	new MstSkill(27, "s27", "sd27", 4, 2, 0, 12),
	new MstSkill(28, "s28", "sd28", 5, 0, 10, 16),
	new MstSkill(29, "s29", "sd29", 5, 0, 20, 16),
	new MstSkill(30, "s30", "sd30", 1, 0, 4, 1),
	new MstSkill(31, "s31", "sd31", 5, 0, 4, 16),
	new MstSkill(32, "s32", "sd32", 5, 0, 7, 16),
	new MstSkill(33, "s33", "sd33", 1, 0, 15, 1),
	new MstSkill(34, "s34", "sd34", 3, 5, 40, 6),
	new MstSkill(35, "s35", "sd35", 3, 5, 50, 6),
	new MstSkill(36, "s36", "sd36", 6, 0, 30, 22),
	new MstSkill(37, "s37", "sd37", 3, 0, 40, 6),
	new MstSkill(38, "s38", "sd38", 3, 0, 60, 6),
	new MstSkill(39, "s39", "sd39", 5, 0, 10, 15),
	new MstSkill(40, "s40", "sd40", 5, 0, 10, 15),
	new MstSkill(41, "s41", "sd41", 5, 0, 15, 15),
	new MstSkill(42, "s42", "sd42", 1, 0, 50, 1),
	new MstSkill(43, "s43", "sd43", 6, 0, 30, 20),
	new MstSkill(44, "s44", "sd44", 6, 0, 40, 20),
	new MstSkill(45, "s45", "sd45", 3, 0, 50, 6),
	new MstSkill(46, "s46", "sd46", 6, 0, 30, 1),
	new MstSkill(47, "s47", "sd47", 6, 0, 60, 1),
	new MstSkill(48, "s48", "sd48", 3, 0, 100, 6),
	new MstSkill(49, "s49", "sd49", 1, 0, 10, 1),
	new MstSkill(50, "s50", "sd50", 1, 0, 15, 1),
	new MstSkill(51, "s51", "sd51", 4, 3, 5, 7),
	new MstSkill(52, "s52", "sd52", 5, 0, 0, 18),
	new MstSkill(53, "s53", "sd53", 5, 0, 0, 18),
	new MstSkill(54, "s54", "sd54", 4, 0, 20, 8),
	new MstSkill(55, "s55", "sd55", 3, 0, 50, 6),
	new MstSkill(56, "s56", "sd56", 3, 0, 70, 6),
	new MstSkill(57, "s57", "sd57", 1, 0, 50, 1),
	new MstSkill(58, "s58", "sd58", 6, 0, 10, 1),
	new MstSkill(59, "s59", "sd59", 6, 0, 20, 1),
	new MstSkill(60, "s60", "sd60", 1, 0, 15, 1),
	new MstSkill(61, "s61", "sd61", 4, 1, 0, 19),
	new MstSkill(62, "s62", "sd62", 4, 2, 0, 19),
	new MstSkill(63, "s63", "sd63", 2, 3, 30, 3),
	new MstSkill(64, "s64", "sd64", 3, 0, 5, 3),
	new MstSkill(65, "s65", "sd65", 3, 0, 10, 3),
	new MstSkill(66, "s66", "sd66", 3, 0, 0, 23),
	new MstSkill(67, "s67", "sd67", 1, 0, 3, 1),
	new MstSkill(68, "s68", "sd68", 1, 0, 5, 1),
	new MstSkill(69, "s69", "sd69", 2, 0, 20, 2),
	new MstSkill(70, "s70", "sd70", 6, 0, 30, 6),
	new MstSkill(71, "s71", "sd71", 6, 0, 40, 6),
	new MstSkill(72, "s72", "sd72", 2, 1, 0, 5),
	new MstSkill(73, "s73", "sd73", 2, 0, 20, 3),
	new MstSkill(74, "s74", "sd74", 2, 0, 30, 3),
	new MstSkill(75, "s75", "sd75", 5, 0, 10, 15),
	new MstSkill(76, "s76", "sd76", 5, 0, 20, 15),
	new MstSkill(77, "s77", "sd77", 5, 0, 15, 15),
	new MstSkill(78, "s78", "sd78", 5, 0, 30, 15),
	new MstSkill(79, "s79", "sd79", 6, 0, 10, 20),
	new MstSkill(80, "s80", "sd80", 6, 0, 20, 20),
	new MstSkill(81, "s81", "sd81", 7, 8, 50, 21),
	new MstSkill(82, "s82", "sd82", 7, 8, 100, 21),
	new MstSkill(83, "s83", "sd83", 5, 0, 1, 16),
	new MstSkill(84, "s84", "sd84", 5, 0, 2, 16),
	new MstSkill(85, "s85", "sd85", 5, 0, 3, 16),
	new MstSkill(86, "s86", "sd86", 5, 0, 5, 16),
	new MstSkill(87, "s87", "sd87", 2, 0, 2, 3),
	new MstSkill(88, "s88", "sd88", 2, 0, 4, 3),
	new MstSkill(89, "s89", "sd89", 6, 0, 40, 6),
	new MstSkill(90, "s90", "sd90", 6, 0, 50, 6),
	new MstSkill(91, "s91", "sd91", 1, 0, 10, 1),
	new MstSkill(92, "s92", "sd92", 1, 0, 15, 1),
	new MstSkill(93, "s93", "sd93", 6, 0, 15, 20),
	new MstSkill(94, "s94", "sd94", 6, 0, 25, 20),
	new MstSkill(95, "s95", "sd95", 5, 3, 10, 16),
	new MstSkill(96, "s96", "sd96", 5, 3, 15, 16),
	new MstSkill(97, "s97", "sd97", 7, 8, 50, 21),
	new MstSkill(98, "s98", "sd98", 7, 8, 100, 21),
	new MstSkill(99, "s99", "sd99", 1, 0, 35, 1),
	new MstSkill(100, "s100", "sd100", 1, 0, 50, 1),
	new MstSkill(101, "s101", "sd101", 2, 1, 20, 3),
	new MstSkill(102, "s102", "sd102", 2, 1, 30, 3),
	new MstSkill(103, "s103", "sd103", 3, 0, 0, 6),
	new MstSkill(104, "s104", "sd104", 3, 0, 25, 6),
	new MstSkill(105, "s105", "sd105", 2, 0, 20, 3),
	new MstSkill(106, "s106", "sd106", 2, 0, 30, 3),
	new MstSkill(107, "s107", "sd107", 1, 0, 20, 1),
	new MstSkill(108, "s108", "sd108", 1, 0, 30, 1),
	new MstSkill(109, "s109", "sd109", 5, 0, 20, 15),
	new MstSkill(110, "s110", "sd110", 5, 0, 25, 15),
	new MstSkill(111, "s111", "sd111", 3, 1, 0, 19),
	new MstSkill(112, "s112", "sd112", 3, 2, 0, 19),
	new MstSkill(113, "s113", "sd113", 4, 1, 0, 24),
	new MstSkill(114, "s114", "sd114", 4, 2, 0, 24),
	new MstSkill(115, "s115", "sd115", 4, 1, 0, 10),
	new MstSkill(116, "s116", "sd116", 4, 2, 0, 10),
	new MstSkill(117, "s117", "sd117", 3, 2, 0, 6),
	new MstSkill(118, "s118", "sd118", 3, 3, 0, 6),
	new MstSkill(119, "s119", "sd119", 1, 0, 10, 1),
	new MstSkill(120, "s120", "sd120", 1, 0, 20, 1),
	new MstSkill(121, "s121", "sd121", 3, 0, 40, 6),
	new MstSkill(122, "s122", "sd122", 3, 0, 50, 6),
	new MstSkill(123, "s123", "sd123", 5, 1, 30, 4),
	new MstSkill(124, "s124", "sd124", 5, 0, 10, 17),
	new MstSkill(125, "s125", "sd125", 5, 0, 15, 17),
	new MstSkill(126, "s126", "sd126", 2, 2, 10, 2),
	new MstSkill(127, "s127", "sd127", 6, 0, 30, 3),
	new MstSkill(128, "s128", "sd128", 6, 0, 50, 3),
	new MstSkill(129, "s129", "sd129", 2, 0, 25, 20),
	new MstSkill(130, "s130", "sd130", 3, 0, 4, 3),
	new MstSkill(131, "s131", "sd131", 3, 0, 5, 3),
	new MstSkill(132, "s132", "sd132", 6, 0, 5, 6),
  };

///////////////
// ユニットマスタ //
///////////////

public static readonly List<MstUnit> MstUnitList = new List<MstUnit>
  {
		new MstUnit(1, 1, "u1", 1, 1, 119, 695, 250, 49, 1, 0, 0, 35, -45, 80, 50, -33, 100, 16, 0, 90, 64, -58, 100, 13, -10, 90),
		new MstUnit(2, 2, "u2", 1, 1, 77, 644, 237, 50, 1, 0, 0, -10, -95, 90, -1, -63, 100, 50, -55, 100, 5, -52, 100, 4, -62, 100),
		new MstUnit(3, 3, "u3", 2, 1, 115, 649, 218, 51, 2, 0, 0, 0, -40, 90, 16, -27, 110, 41, 2, 100, -3, 2, 100, 10, -7, 100),
		new MstUnit(4, 4, "u4", 3, 1, 113, 614, 241, 52, 2, 0, 0, 30, -15, 100, 45, 92, 100, 57, 83, 100, 54, 89, 100, 16, 68, 100),
		new MstUnit(5, 5, "u5", 4, 1, 111, 634, 248, 53, 3, 0, 0, 10, -45, 85, 45, 46, 90, 15, 20, 100, 23, 44, 90, -5, 30, 90),
		new MstUnit(6, 6, "u6", 5, 1, 109, 664, 245, 54, 3, 0, 0, 20, -30, 80, 70, 47, 90, 54, 20, 100, 124, 13, 100, 37, 29, 90),
		new MstUnit(7, 7, "u7", 6, 1, 107, 673, 253, 55, 4, 0, 0, 20, -15, 90, 19, 68, 90, 11, 62, 90, 16, 71, 90, 0, 63, 90),
		new MstUnit(8, 8, "u8", 7, 1, 105, 685, 262, 56, 4, 0, 0, 35, -20, 85, 95, 44, 90, 73, 55, 90, 90, 14, 100, 44, 32, 90),
		new MstUnit(9, 9, "u9", 8, 1, 101, 679, 251, 57, 5, 0, 0, 20, -40, 90, 11, 34, 90, 44, 55, 90, 57, 7, 100, 24, 32, 90),
		new MstUnit(10, 10, "u10", 8, 1, 103, 705, 234, 58, 5, 0, 0, 75, -80, 100, 115, -20, 100, 80, 23, 90, 0, -15, 100, 70, -20, 100),
		new MstUnit(11, 11, "u11", 1, 3, 99, 740, 253, 59, 6, 0, 0, -6, -35, 90, 3, 93, 90, -3, 96, 90, 12, 74, 90, -35, 88, 85),
		new MstUnit(12, 12, "u12", 1, 3, 97, 733, 241, 60, 6, 0, 0, -100, -20, 100, -122, 94, 100, -151, 83, 100, -54, 94, 90, -176, 80, 100),
		new MstUnit(13, 13, "u13", 2, 3, 95, 666, 232, 61, 7, 0, 0, 0, -20, 85, -9, 22, 100, -13, 19, 100, 37, 14, 100, -41, 10, 100),
		new MstUnit(14, 14, "u14", 3, 3, 117, 718, 248, 62, 7, 0, 0, 0, -65, 90, -19, -43, 100, -6, -29, 100, -16, -41, 100, -36, -45, 100),
		new MstUnit(15, 15, "u15", 4, 3, 91, 751, 257, 63, 8, 0, 0, 15, -60, 90, -32, 3, 100, -40, -5, 100, 6, 7, 100, -55, -11, 100),
		new MstUnit(16, 16, "u16", 4, 3, 89, 744, 256, 64, 8, 0, 0, 0, -35, 90, -38, 44, 100, -28, 46, 100, 20, 35, 100, -55, 32, 100),
		new MstUnit(17, 17, "u17", 5, 3, 87, 682, 228, 65, 8, 0, 0, 0, -55, 90, 15, 8, 100, 12, 6, 100, 16, 2, 100, -31, 6, 100),
		new MstUnit(18, 18, "u18", 5, 3, 85, 701, 235, 66, 8, 0, 0, -30, -35, 90, -41, 22, 100, -23, 26, 100, 18, 27, 100, -36, 10, 100),
		new MstUnit(19, 19, "u19", 6, 3, 83, 729, 249, 67, 9, 0, 0, 10, -35, 80, -9, -38, 100, -3, -38, 100, 78, -41, 100, -24, -47, 100),
		new MstUnit(20, 20, "u20", 6, 3, 81, 767, 261, 68, 9, 0, 0, 10, 15, 80, 70, 58, 100, 90, 55, 100, 104, 60, 100, 53, 45, 100),
		new MstUnit(21, 21, "u21", 7, 3, 79, 691, 248, 69, 9, 0, 0, -3, -37, 90, -12, -5, 100, -27, 7, 100, -27, -4, 100, -60, -10, 100),
		new MstUnit(22, 22, "u22", 7, 3, 93, 729, 253, 70, 9, 0, 0, 0, -90, 90, 13, -55, 100, -9, -42, 100, 11, -49, 100, -41, -51, 100),
		new MstUnit(23, 23, "u23", 8, 3, 73, 763, 260, 71, 10, 0, 0, -22, -83, 100, 0, 0, 100, -15, 0, 100, -30, 0, 100, -30, -15, 100),
		new MstUnit(24, 24, "u24", 8, 3, 75, 736, 273, 72, 10, 0, 0, -20, -30, 80, -17, 21, 100, -24, 30, 100, -11, 30, 100, -55, 20, 100),
		new MstUnit(25, 25, "u25", 1, 5, 67, 758, 274, 73, 11, 97, 16, -20, -30, 85, 0, -6, 100, -19, 33, 90, -8, -5, 100, -45, 0, 95),
		new MstUnit(26, 26, "u26", 1, 5, 70, 755, 293, 74, 11, 98, 16, -5, -45, 85, -14, -37, 100, -19, 2, 90, 56, -23, 100, -40, -16, 90),
		new MstUnit(27, 27, "u27", 2, 5, 64, 730, 259, 75, 12, 99, 17, -15, -35, 90, 7, 7, 100, 9, 31, 95, 3, 9, 100, -14, 21, 95),
		new MstUnit(28, 28, "u28", 2, 5, 61, 715, 250, 76, 12, 100, 17, -15, 0, 90, 2, 50, 100, -11, 43, 110, -19, 34, 110, -28, 26, 110),
		new MstUnit(29, 29, "u29", 3, 5, 55, 757, 266, 77, 12, 101, 17, -5, -55, 100, -15, 25, 100, -19, 24, 100, 0, 30, 100, -29, 26, 95),
		new MstUnit(30, 30, "u30", 3, 5, 58, 734, 283, 78, 12, 102, 17, -5, -65, 90, -2, -15, 100, -19, 0, 100, 0, -7, 100, -32, -14, 100),
		new MstUnit(31, 31, "u31", 4, 5, 52, 708, 266, 79, 13, 103, 18, 20, -35, 85, 16, 17, 95, 7, 0, 100, 18, 9, 100, -5, 3, 100),
		new MstUnit(32, 32, "u32", 5, 5, 49, 735, 271, 80, 13, 104, 19, -5, -35, 85, 9, 6, 90, -13, 2, 90, 0, 14, 90, -35, -3, 90),
		new MstUnit(33, 33, "u33", 6, 5, 46, 750, 261, 81, 14, 105, 20, 0, -85, 100, -9, 39, 90, -13, 22, 100, -2, 20, 100, -35, 3, 100),
		new MstUnit(34, 34, "u34", 6, 5, 43, 731, 306, 82, 14, 106, 20, -20, 15, 70, 12, 88, 80, -13, 86, 85, 0, 77, 85, -35, 74, 85),
		new MstUnit(35, 35, "u35", 7, 5, 40, 767, 273, 83, 14, 107, 21, 20, 0, 70, 12, 0, 90, 9, 8, 90, 29, 13, 90, -16, 15, 85),
		new MstUnit(36, 36, "u36", 7, 5, 37, 734, 247, 84, 14, 108, 21, 20, -30, 90, 8, 53, 90, 6, 43, 100, 8, 26, 100, -16, 31, 100),
		new MstUnit(37, 37, "u37", 8, 5, 31, 788, 292, 85, 15, 109, 22, 10, -40, 80, 17, 20, 90, -7, 32, 90, 48, 20, 90, -60, 8, 90),
		new MstUnit(38, 38, "u38", 8, 5, 34, 724, 273, 86, 15, 110, 22, -7, -25, 90, -10, 45, 90, -15, 21, 100, -17, 19, 100, -55, 13, 100),
		new MstUnit(39, 39, "u39", 1, 7, 25, 771, 293, 87, 23, 111, 28, 20, -20, 90, 5, 1, 110, -20, -3, 110, 48, 3, 110, -37, -15, 110),
		new MstUnit(40, 40, "u40", 1, 7, 28, 760, 295, 88, 23, 112, 28, 25, -17, 80, 68, 82, 90, 35, 92, 85, -3, 80, 90, 13, 80, 85),
		new MstUnit(41, 41, "u41", 2, 7, 22, 760, 282, 89, 24, 113, 29, 25, 17, 80, 25, 110, 100, 16, 123, 100, 50, 102, 100, 0, 106, 100),
		new MstUnit(42, 42, "u42", 3, 7, 19, 756, 296, 90, 24, 114, 30, -18, 15, 80, -50, 104, 100, -62, 123, 100, 9, 102, 100, -85, 106, 100),
		new MstUnit(43, 43, "u43", 4, 7, 16, 712, 269, 91, 25, 115, 31, 0, -47, 90, -16, -10, 100, -22, -4, 100, -16, 5, 100, -61, -24, 100),
		new MstUnit(44, 44, "u44", 5, 7, 13, 729, 298, 92, 25, 116, 31, 0, -47, 90, 17, 27, 90, -21, 37, 90, -13, 4, 100, -35, 18, 90),
		new MstUnit(45, 45, "u45", 6, 7, 10, 807, 311, 93, 26, 117, 32, -27, -25, 85, 2, 70, 85, -23, 67, 85, -10, 66, 90, -35, 59, 85),
		new MstUnit(46, 46, "u46", 7, 7, 7, 767, 293, 94, 26, 118, 33, -27, 45, 85, 0, 134, 90, -28, 162, 85, -22, 146, 90, -32, 150, 85),
		new MstUnit(47, 47, "u47", 8, 7, 1, 778, 286, 95, 27, 119, 34, 30, -60, 90, 66, 10, 90, 53, -13, 100, 60, -10, 100, 34, -27, 100),
		new MstUnit(48, 48, "u48", 8, 7, 4, 791, 267, 96, 27, 120, 34, -20, -30, 80, -41, 38, 90, -13, 44, 90, -13, 46, 90, -57, 8, 100),
		new MstUnit(49, 1, "u49", 1, 2, 120, 712, 256, 0, 0, 0, 0, 35, -45, 80, 50, -33, 100, 16, 0, 90, 64, -58, 100, 13, -10, 90),
		new MstUnit(50, 2, "u50", 1, 2, 78, 660, 243, 0, 0, 0, 0, -10, -95, 90, -1, -63, 100, 50, -55, 100, 5, -52, 100, 4, -62, 100),
		new MstUnit(51, 3, "u51", 2, 2, 116, 665, 224, 0, 0, 0, 0, 0, -40, 90, 16, -27, 110, 41, 2, 100, -3, 2, 100, 10, -7, 100),
		new MstUnit(52, 4, "u52", 3, 2, 114, 630, 247, 0, 0, 0, 0, 30, -15, 100, 45, 92, 100, 57, 83, 100, 54, 89, 100, 16, 68, 100),
		new MstUnit(53, 5, "u53", 4, 2, 112, 650, 254, 0, 0, 0, 0, 10, -45, 85, 45, 46, 90, 15, 20, 100, 23, 44, 90, -5, 30, 90),
		new MstUnit(54, 6, "u54", 5, 2, 110, 681, 251, 0, 0, 0, 0, 20, -30, 80, 70, 47, 90, 54, 20, 100, 124, 13, 100, 37, 29, 90),
		new MstUnit(55, 7, "u55", 6, 2, 108, 690, 260, 0, 0, 0, 0, 20, -15, 90, 19, 68, 90, 11, 62, 90, 16, 71, 90, 0, 63, 90),
		new MstUnit(56, 8, "u56", 7, 2, 106, 702, 268, 0, 0, 0, 0, 35, -20, 85, 95, 44, 90, 73, 55, 90, 90, 14, 100, 44, 32, 90),
		new MstUnit(57, 9, "u57", 8, 2, 102, 696, 258, 0, 0, 0, 0, 20, -40, 90, 11, 34, 90, 44, 55, 90, 57, 7, 100, 24, 32, 90),
		new MstUnit(58, 10, "u58", 8, 2, 104, 723, 240, 0, 0, 0, 0, 75, -80, 100, 115, -20, 100, 80, 23, 90, 0, -15, 100, 70, -20, 100),
		new MstUnit(59, 11, "u59", 1, 4, 100, 751, 257, 0, 0, 0, 0, -6, -35, 90, 3, 93, 90, -3, 96, 90, 12, 74, 90, -35, 88, 85),
		new MstUnit(60, 12, "u60", 1, 4, 98, 744, 245, 0, 0, 0, 0, -100, -20, 100, -122, 94, 100, -151, 83, 100, -54, 94, 90, -176, 80, 100),
		new MstUnit(61, 13, "u61", 2, 4, 96, 676, 235, 0, 0, 0, 0, 0, -20, 85, -9, 22, 100, -13, 19, 100, 37, 14, 100, -41, 10, 100),
		new MstUnit(62, 14, "u62", 3, 4, 118, 729, 252, 0, 0, 0, 0, 0, -65, 90, -19, -43, 100, -6, -29, 100, -16, -41, 100, -36, -45, 100),
		new MstUnit(63, 15, "u63", 4, 4, 92, 762, 261, 0, 0, 0, 0, 15, -60, 90, -32, 3, 100, -40, -5, 100, 6, 7, 100, -55, -11, 100),
		new MstUnit(64, 16, "u64", 4, 4, 90, 755, 259, 0, 0, 0, 0, 0, -35, 90, -38, 44, 100, -28, 46, 100, 20, 35, 100, -55, 32, 100),
		new MstUnit(65, 17, "u65", 5, 4, 88, 692, 231, 0, 0, 0, 0, 0, -55, 90, 15, 8, 100, 12, 6, 100, 16, 2, 100, -31, 6, 100),
		new MstUnit(66, 18, "u66", 5, 4, 86, 712, 239, 0, 0, 0, 0, -30, -35, 90, -41, 22, 100, -23, 26, 100, 18, 27, 100, -36, 10, 100),
		new MstUnit(67, 19, "u67", 6, 4, 84, 740, 253, 0, 0, 0, 0, 10, -35, 80, -9, -38, 100, -3, -38, 100, 78, -41, 100, -24, -47, 100),
		new MstUnit(68, 20, "u68", 6, 4, 82, 778, 265, 0, 0, 0, 0, 10, 15, 80, 70, 58, 100, 90, 55, 100, 104, 60, 100, 53, 45, 100),
		new MstUnit(69, 21, "u69", 7, 4, 80, 701, 252, 0, 0, 0, 0, -3, -37, 90, -12, -5, 100, -27, 7, 100, -27, -4, 100, -60, -10, 100),
		new MstUnit(70, 22, "u70", 7, 4, 94, 740, 257, 0, 0, 0, 0, 0, -90, 90, 13, -55, 100, -9, -42, 100, 11, -49, 100, -41, -51, 100),
		new MstUnit(71, 23, "u71", 8, 4, 74, 774, 264, 0, 0, 0, 0, -22, -83, 100, 0, 0, 100, -15, 0, 100, -30, 0, 100, -30, -15, 100),
		new MstUnit(72, 24, "u72", 8, 4, 76, 747, 277, 0, 0, 0, 0, -20, -30, 80, -17, 21, 100, -24, 30, 100, -11, 30, 100, -55, 20, 100),
		new MstUnit(73, 25, "u73", 1, 6, 68, 769, 278, 0, 0, 0, 0, -20, -30, 85, 0, -6, 100, -19, 33, 90, -8, -5, 100, -45, 0, 95),
		new MstUnit(74, 26, "u74", 1, 6, 71, 766, 298, 0, 0, 0, 0, -5, -45, 85, -14, -37, 100, -19, 2, 90, 56, -23, 100, -40, -16, 90),
		new MstUnit(75, 27, "u75", 2, 6, 65, 741, 263, 0, 0, 0, 0, -15, -35, 90, 7, 7, 100, 9, 31, 95, 3, 9, 100, -14, 21, 95),
		new MstUnit(76, 28, "u76", 2, 6, 62, 726, 254, 0, 0, 0, 0, -15, 0, 90, 2, 50, 100, -11, 43, 110, -19, 34, 110, -28, 26, 110),
		new MstUnit(77, 29, "u77", 3, 6, 56, 768, 270, 0, 0, 0, 0, -5, -55, 100, -15, 25, 100, -19, 24, 100, 0, 30, 100, -29, 26, 95),
		new MstUnit(78, 30, "u78", 3, 6, 59, 745, 287, 0, 0, 0, 0, -5, -65, 90, -2, -15, 100, -19, 0, 100, 0, -7, 100, -32, -14, 100),
		new MstUnit(79, 31, "u79", 4, 6, 53, 718, 270, 0, 0, 0, 0, 20, -35, 85, 16, 17, 95, 7, 0, 100, 18, 9, 100, -5, 3, 100),
		new MstUnit(80, 32, "u80", 5, 6, 50, 746, 275, 0, 0, 0, 0, -5, -35, 85, 9, 6, 90, -13, 2, 90, 0, 14, 90, -35, -3, 90),
		new MstUnit(81, 33, "u81", 6, 6, 47, 761, 265, 0, 0, 0, 0, 0, -85, 100, -9, 39, 90, -13, 22, 100, -2, 20, 100, -35, 3, 100),
		new MstUnit(82, 34, "u82", 6, 6, 44, 742, 310, 0, 0, 0, 0, -20, 15, 70, 12, 88, 80, -13, 86, 85, 0, 77, 85, -35, 74, 85),
		new MstUnit(83, 35, "u83", 7, 6, 41, 778, 277, 0, 0, 0, 0, 20, 0, 70, 12, 0, 90, 9, 8, 90, 29, 13, 90, -16, 15, 85),
		new MstUnit(84, 36, "u84", 7, 6, 38, 745, 251, 0, 0, 0, 0, 20, -30, 90, 8, 53, 90, 6, 43, 100, 8, 26, 100, -16, 31, 100),
		new MstUnit(85, 37, "u85", 8, 6, 32, 800, 296, 0, 0, 0, 0, 10, -40, 80, 17, 20, 90, -7, 32, 90, 48, 20, 90, -60, 8, 90),
		new MstUnit(86, 38, "u86", 8, 6, 35, 735, 277, 0, 0, 0, 0, -7, -25, 90, -10, 45, 90, -15, 21, 100, -17, 19, 100, -55, 13, 100),
		new MstUnit(87, 39, "u87", 1, 8, 26, 780, 297, 0, 0, 0, 0, 20, -20, 90, 5, 1, 110, -20, -3, 110, 48, 3, 110, -37, -15, 110),
		new MstUnit(88, 40, "u88", 1, 8, 29, 770, 299, 0, 0, 0, 0, 25, -17, 80, 68, 82, 90, 35, 92, 85, -3, 80, 90, 13, 80, 85),
		new MstUnit(89, 41, "u89", 2, 8, 23, 769, 286, 0, 0, 0, 0, 25, 17, 80, 25, 110, 100, 16, 123, 100, 50, 102, 100, 0, 106, 100),
		new MstUnit(90, 42, "u90", 3, 8, 20, 765, 301, 0, 0, 0, 0, -18, 15, 80, -50, 104, 100, -62, 123, 100, 9, 102, 100, -85, 106, 100),
		new MstUnit(91, 43, "u91", 4, 8, 17, 721, 273, 0, 0, 0, 0, 0, -47, 90, -16, -10, 100, -22, -4, 100, -16, 5, 100, -61, -24, 100),
		new MstUnit(92, 44, "u92", 5, 8, 14, 737, 302, 0, 0, 0, 0, 0, -47, 90, 17, 27, 90, -21, 37, 90, -13, 4, 100, -35, 18, 90),
		new MstUnit(93, 45, "u93", 6, 8, 11, 817, 315, 0, 0, 0, 0, -27, -25, 85, 2, 70, 85, -23, 67, 85, -10, 66, 90, -35, 59, 85),
		new MstUnit(94, 46, "u94", 7, 8, 8, 777, 297, 0, 0, 0, 0, -27, 45, 85, 0, 134, 90, -28, 162, 85, -22, 146, 90, -32, 150, 85),
		new MstUnit(95, 47, "u95", 8, 8, 2, 787, 290, 0, 0, 0, 0, 30, -60, 90, 66, 10, 90, 53, -13, 100, 60, -10, 100, 34, -27, 100),
		new MstUnit(96, 48, "u96", 8, 8, 5, 800, 271, 0, 0, 0, 0, -20, -30, 80, -41, 38, 90, -13, 44, 90, -13, 46, 90, -57, 8, 100),
		new MstUnit(97, 25, "u97", 5, 6, 69, 846, 292, 0, 0, 0, 0, -20, -30, 85, 0, -6, 100, -19, 33, 90, -8, -5, 100, -45, 0, 95),
		new MstUnit(98, 26, "u98", 4, 6, 72, 843, 313, 0, 0, 0, 0, -5, -45, 85, -14, -37, 100, -19, 2, 90, 56, -23, 100, -40, -16, 90),
		new MstUnit(99, 27, "u99", 1, 6, 66, 815, 276, 0, 0, 0, 0, -15, -35, 90, 7, 7, 100, 9, 31, 95, 3, 9, 100, -14, 21, 95),
		new MstUnit(100, 28, "u100", 4, 6, 63, 798, 266, 0, 0, 0, 0, -15, 0, 90, 2, 50, 100, -11, 43, 110, -19, 34, 110, -28, 26, 110),
		new MstUnit(101, 29, "u101", 5, 6, 57, 845, 283, 0, 0, 0, 0, -5, -55, 100, -15, 25, 100, -19, 24, 100, 0, 30, 100, -29, 26, 95),
		new MstUnit(102, 30, "u102", 2, 6, 60, 819, 301, 0, 0, 0, 0, -5, -65, 90, -2, -15, 100, -19, 0, 100, 0, -7, 100, -32, -14, 100),
		new MstUnit(103, 31, "u103", 3, 6, 54, 790, 284, 0, 0, 0, 0, 20, -35, 85, 16, 17, 95, 7, 0, 100, 18, 9, 100, -5, 3, 100),
		new MstUnit(104, 32, "u104", 2, 6, 51, 820, 289, 0, 0, 0, 0, -5, -35, 85, 9, 6, 90, -13, 2, 90, 0, 14, 90, -35, -3, 90),
		new MstUnit(105, 33, "u105", 7, 6, 48, 837, 278, 0, 0, 0, 0, 0, -85, 100, -9, 39, 90, -13, 22, 100, -2, 20, 100, -35, 3, 100),
		new MstUnit(106, 34, "u106", 8, 6, 45, 816, 326, 0, 0, 0, 0, -20, 15, 70, 12, 88, 80, -13, 86, 85, 0, 77, 85, -35, 74, 85),
		new MstUnit(107, 35, "u107", 8, 6, 42, 856, 291, 0, 0, 0, 0, 20, 0, 70, 12, 0, 90, 9, 8, 90, 29, 13, 90, -16, 15, 85),
		new MstUnit(108, 36, "u108", 6, 6, 39, 819, 263, 0, 0, 0, 0, 20, -30, 90, 8, 53, 90, 6, 43, 100, 8, 26, 100, -16, 31, 100),
		new MstUnit(109, 37, "u109", 7, 6, 33, 880, 311, 0, 0, 0, 0, 10, -40, 80, 17, 20, 90, -7, 32, 90, 48, 20, 90, -60, 8, 90),
		new MstUnit(110, 38, "u110", 7, 6, 36, 808, 291, 0, 0, 0, 0, -7, -25, 90, -10, 45, 90, -15, 21, 100, -17, 19, 100, -55, 13, 100),
		new MstUnit(111, 39, "u111", 3, 8, 27, 858, 312, 0, 0, 0, 0, 20, -20, 90, 5, 1, 110, -20, -3, 110, 48, 3, 110, -37, -15, 110),
		new MstUnit(112, 40, "u112", 2, 8, 30, 847, 314, 0, 0, 0, 0, 25, -17, 80, 68, 82, 90, 35, 92, 85, -3, 80, 90, 13, 80, 85),
		new MstUnit(113, 41, "u113", 5, 8, 24, 845, 301, 0, 0, 0, 0, 25, 17, 80, 25, 110, 100, 16, 123, 100, 50, 102, 100, 0, 106, 100),
		new MstUnit(114, 42, "u114", 2, 8, 21, 842, 316, 0, 0, 0, 0, -18, 15, 80, -50, 104, 100, -62, 123, 100, 9, 102, 100, -85, 106, 100),
		new MstUnit(115, 43, "u115", 5, 8, 18, 793, 286, 0, 0, 0, 0, 0, -47, 90, -16, -10, 100, -22, -4, 100, -16, 5, 100, -61, -24, 100),
		new MstUnit(116, 44, "u116", 4, 8, 15, 811, 317, 0, 0, 0, 0, 0, -47, 90, 17, 27, 90, -21, 37, 90, -13, 4, 100, -35, 18, 90),
		new MstUnit(117, 45, "u117", 7, 8, 12, 899, 331, 0, 0, 0, 0, -27, -25, 85, 2, 70, 85, -23, 67, 85, -10, 66, 90, -35, 59, 85),
		new MstUnit(118, 46, "u118", 8, 8, 9, 854, 312, 0, 0, 0, 0, -27, 45, 85, 0, 134, 90, -28, 162, 85, -22, 146, 90, -32, 150, 85),
		new MstUnit(119, 47, "u119", 6, 8, 3, 866, 304, 0, 0, 0, 0, 30, -60, 90, 66, 10, 90, 53, -13, 100, 60, -10, 100, 34, -27, 100),
		new MstUnit(120, 48, "u120", 6, 8, 6, 880, 284, 0, 0, 0, 0, -20, -30, 80, -41, 38, 90, -13, 44, 90, -13, 46, 90, -57, 8, 100),
		new MstUnit(121, 49, "u121", 3, 5, 121, 748, 268, 122, 12, 123, 17, 5, -50, 90, 0, -5, 100, 0, 0, 100, 0, -15, 100, 0, -20, 100),
		new MstUnit(122, 49, "u122", 3, 6, 122, 759, 272, 0, 0, 0, 0, 5, -50, 90, 0, -5, 100, 0, 0, 100, 0, -15, 100, 0, -20, 100),
		new MstUnit(123, 49, "u123", 4, 6, 123, 834, 285, 0, 0, 0, 0, 5, -50, 90, 0, -5, 100, 0, 0, 100, 0, -15, 100, 0, -20, 100),
		new MstUnit(124, 50, "u124", 2, 5, 124, 721, 280, 125, 12, 126, 17, 0, -50, 90, 0, 15, 80, 0, -35, 100, -7, -10, 90, 0, -15, 90),
		new MstUnit(125, 50, "u125", 2, 6, 125, 732, 284, 0, 0, 0, 0, 0, -50, 90, 0, 15, 80, 0, -35, 100, -7, -10, 90, 0, -15, 90),
		new MstUnit(126, 50, "u126", 1, 6, 126, 805, 298, 0, 0, 0, 0, 0, -50, 90, 0, 15, 80, 0, -35, 100, -7, -10, 90, 0, -15, 90),
		new MstUnit(127, 51, "u127", 4, 7, 127, 715, 302, 128, 25, 129, 31, -100, -35, 80, -80, 45, 80, -110, 20, 90, -115, 5, 90, -140, 10, 90),
		new MstUnit(128, 51, "u128", 4, 8, 128, 724, 306, 0, 0, 0, 0, -100, -35, 80, -80, 45, 80, -110, 20, 90, -115, 5, 90, -140, 10, 90),
		new MstUnit(129, 51, "u129", 2, 8, 129, 796, 321, 0, 0, 0, 0, -100, -35, 80, -80, 45, 80, -110, 20, 90, -115, 5, 90, -140, 10, 90),
		new MstUnit(130, 52, "u130", 8, 5, 130, 793, 243, 131, 15, 132, 22, -10, -35, 90, 10, 20, 90, 0, 0, 100, -10, -10, 100, -15, 10, 90),
		new MstUnit(131, 52, "u131", 8, 6, 131, 805, 246, 0, 0, 0, 0, -10, -35, 90, 10, 20, 90, 0, 0, 100, -10, -10, 100, -15, 10, 90),
		new MstUnit(132, 52, "u132", 6, 6, 132, 885, 258, 0, 0, 0, 0, -10, -35, 90, 10, 20, 90, 0, 0, 100, -10, -10, 100, -15, 10, 90),
  };

  /////////////////
  // アイテムマスタ //
  /////////////////

  //アイテムのマスタリスト
  private static readonly List<MstItem> MstItemList = new List<MstItem>
  {
		new MstItem(1, "i1", "coin", 6),
		new MstItem(2, "i2", "diamond", 5),
		new MstItem(3, "i3", "soul", 4),
		new MstItem(4, "i4", "Spirit", 3),
		new MstItem(5, "i5", "ticket", 4),
		new MstItem(6, "i6", "item_6", 4),
		new MstItem(7, "i7", "item_7", 4),
		new MstItem(8, "i8", "item_8", 4),
		new MstItem(9, "i9", "item_9", 4),
		new MstItem(10, "i10", "item_10", 4),
		new MstItem(11, "i11", "item_11", 4),
		new MstItem(12, "i12", "item_12", 4),
		new MstItem(13, "i13", "item_13", 4),
		new MstItem(14, "i14", "item_14", 4),
		new MstItem(15, "i15", "item_15", 4),
		new MstItem(16, "i16", "item_16", 4),
		new MstItem(17, "i17", "item_17", 4),
		new MstItem(18, "i18", "item_18", 4),
		new MstItem(19, "i19", "item_19", 4),
		new MstItem(20, "i20", "item_20", 4),
		new MstItem(21, "i21", "item_21", 4),
		new MstItem(22, "i22", "item_22", 2),
		new MstItem(23, "i23", "item_23", 2),
		new MstItem(24, "i24", "item_24", 2),
		new MstItem(25, "i25", "item_25", 2),
		new MstItem(26, "i26", "item_26", 2),
		new MstItem(27, "i27", "item_27", 2),
		new MstItem(28, "i28", "item_28", 2),
		new MstItem(29, "i29", "item_29", 2),
		new MstItem(30, "i30", "item_30", 2),
		new MstItem(31, "i31", "item_31", 2),
		new MstItem(32, "i32", "item_32", 2),
		new MstItem(33, "i33", "item_33", 2),
		new MstItem(34, "i34", "item_34", 2),
		new MstItem(35, "i35", "item_35", 2),
		new MstItem(36, "i36", "item_36", 2),
		new MstItem(37, "i37", "item_37", 2),
		new MstItem(38, "i38", "item_38", 2),
		new MstItem(39, "i39", "item_39", 2),
		new MstItem(40, "i40", "item_40", 2),
		new MstItem(41, "i41", "item_41", 2),
		new MstItem(42, "i42", "item_42", 2),
		new MstItem(43, "i43", "item_43", 2),
		new MstItem(44, "i44", "item_44", 2),
		new MstItem(45, "i45", "item_45", 2),
		new MstItem(46, "i46", "item_46", 2),
		new MstItem(47, "i47", "item_47", 2),
  };

	///////////////////
	// レア度マスタ(暫定)//
	///////////////////
	public static readonly List<RareDto> MstRareList = new List<RareDto>
	{
		new RareDto(1, 5, 5),
		new RareDto(2, 10, 10),
		new RareDto(3, 10, 25),
		new RareDto(4, 15, 50),
		new RareDto(5, 15, 150),
		new RareDto(6, 20, 300),
		new RareDto(7, 20, 450),
		new RareDto(8, 25, 900),
	};

	//////////////////////////
	// ユニット配置制限マスタ //
	//////////////////////////
	public static readonly List<DeckRestrictionDto> DeckRestrictionDtoList = new List<DeckRestrictionDto>
	{
		new DeckRestrictionDto(1, 1, 0),
		new DeckRestrictionDto(2, 2, 0),
		new DeckRestrictionDto(3, 3, 0),
		new DeckRestrictionDto(4, 4, 2),
		new DeckRestrictionDto(5, 5, 2),
		new DeckRestrictionDto(6, 6, 1),
		new DeckRestrictionDto(7, 7, 1),
		new DeckRestrictionDto(8, 8, 1),
	};

	///////////////////
	// ユーザーレベルマスタ//
	///////////////////
	public static readonly List<UserLevelDto> UserLevelDtoList = new List<UserLevelDto>
	{
		new UserLevelDto(1,0,0,0,0,0),
		new UserLevelDto(2,12,4,5,75,50),
		new UserLevelDto(3,31,5,10,150,100),
		new UserLevelDto(4,62,7,15,225,150),
		new UserLevelDto(5,111,9,20,300,200),
		new UserLevelDto(6,190,11,25,375,250),
		new UserLevelDto(7,316,15,30,450,300),
		new UserLevelDto(8,517,19,35,525,350),
		new UserLevelDto(9,839,25,40,600,400),
		new UserLevelDto(10,1354,33,45,675,450),
		new UserLevelDto(11,2179,42,50,750,500),
		new UserLevelDto(12,3498,55,55,825,550),
		new UserLevelDto(13,5609,72,60,900,600),
		new UserLevelDto(14,8987,93,65,975,650),
		new UserLevelDto(15,14392,121,70,1050,700),
		new UserLevelDto(16,23038,157,75,1125,750),
		new UserLevelDto(17,36873,205,80,1200,800),
		new UserLevelDto(18,59010,266,85,1275,850),
		new UserLevelDto(19,94427,346,90,1350,900),
		new UserLevelDto(20,151096,450,95,1425,950),
		new UserLevelDto(21,241765,585,100,1500,1000),
		new UserLevelDto(22,386836,760,105,1575,1050),
		new UserLevelDto(23,618950,988,110,1650,1100),
		new UserLevelDto(24,990332,1285,115,1725,1150),
		new UserLevelDto(25,1584543,1670,120,1800,1200),
	};

	/////////////////////
	// 進化素材マスタ(暫定)//
	/////////////////////
	public static readonly List<EvolutionItemDto> EvolutionItemDtoList = new List<EvolutionItemDto>
	{
		new EvolutionItemDto(1,1,6,2,1,22,1,1,1,300),
		new EvolutionItemDto(2,1,7,1,1,8,1,1,1,300),
		new EvolutionItemDto(3,1,9,1,1,10,1,1,1,300),
		new EvolutionItemDto(4,1,11,1,1,12,1,1,1,300),
		new EvolutionItemDto(5,1,13,2,1,29,1,1,1,300),
		new EvolutionItemDto(6,1,14,2,1,30,1,1,1,1000),
		new EvolutionItemDto(7,1,15,1,1,16,1,1,1,1000),
		new EvolutionItemDto(8,1,17,1,1,18,1,1,1,1000),
		new EvolutionItemDto(9,1,19,1,1,20,1,1,1,1000),
		new EvolutionItemDto(10,1,21,2,1,37,1,1,1,1000),
		new EvolutionItemDto(11,1,46,1,1,38,1,1,45,1),
		new EvolutionItemDto(12,1,46,1,1,39,1,1,40,1),
		new EvolutionItemDto(13,1,46,1,1,41,2,1,42,1),
		new EvolutionItemDto(14,1,46,1,1,43,2,1,44,1),
		new EvolutionItemDto(15,1,46,1,1,45,1,1,38,1),
		new EvolutionItemDto(16,0,59,1,0,60,1,1,46,1),
		new EvolutionItemDto(17,0,61,1,0,62,1,1,46,1),
		new EvolutionItemDto(18,0,63,1,0,65,1,1,46,1),
		new EvolutionItemDto(19,0,64,1,0,66,1,1,46,1),
		new EvolutionItemDto(20,0,67,1,0,69,1,1,46,1),
		new EvolutionItemDto(21,0,68,1,0,70,1,1,46,1),
		new EvolutionItemDto(22,0,71,1,0,72,1,1,46,2),
		new EvolutionItemDto(23,1,47,1,1,38,1,1,45,1),
		new EvolutionItemDto(24,1,47,1,1,39,1,1,40,1),
		new EvolutionItemDto(25,1,47,1,1,41,1,1,42,1),
		new EvolutionItemDto(26,1,47,1,1,43,1,1,44,1),
		new EvolutionItemDto(27,1,47,1,1,45,1,1,38,1),
		new EvolutionItemDto(28,0,73,1,0,74,1,1,47,2),
		new EvolutionItemDto(29,0,75,1,0,76,1,1,47,2),
		new EvolutionItemDto(30,0,77,1,0,78,1,1,47,2),
		new EvolutionItemDto(31,0,79,1,0,80,1,1,47,2),
		new EvolutionItemDto(32,0,81,1,0,82,1,1,47,2),
		new EvolutionItemDto(33,0,83,1,0,84,1,1,47,2),
		new EvolutionItemDto(34,0,85,1,0,86,1,1,47,2),
		new EvolutionItemDto(35,0,10,2,1,20,1,1,36,1),
		new EvolutionItemDto(36,0,9,2,1,21,1,1,37,1),
		new EvolutionItemDto(37,0,24,2,0,16,1,1,30,2),
		new EvolutionItemDto(38,0,23,2,0,15,1,1,31,2),
		new EvolutionItemDto(39,0,22,2,0,14,1,1,32,2),
		new EvolutionItemDto(40,0,21,2,0,13,1,1,33,2),
		new EvolutionItemDto(41,0,20,2,0,12,1,1,34,2),
		new EvolutionItemDto(42,0,19,2,0,11,1,1,35,2),
		new EvolutionItemDto(43,0,18,2,0,10,1,1,36,2),
		new EvolutionItemDto(44,0,17,2,0,9,1,1,37,2),
		new EvolutionItemDto(45,0,32,2,1,24,2,1,46,1),
		new EvolutionItemDto(46,0,31,2,1,23,2,1,46,1),
		new EvolutionItemDto(47,0,30,2,1,22,2,1,46,1),
		new EvolutionItemDto(48,0,29,2,1,21,2,1,46,1),
		new EvolutionItemDto(49,0,28,2,1,20,2,1,46,1),
		new EvolutionItemDto(50,0,27,2,1,19,2,1,46,1),
		new EvolutionItemDto(51,0,26,2,1,18,2,1,46,1),
		new EvolutionItemDto(52,0,25,2,1,17,2,1,46,1),
	};

	/// <summary>
	/// Members are sent as integers in InsertHstItem's get_type field, starting at 0 for Diamond,
	/// so inserting or reordering members changes the recorded values. Inside DataManager this name
	/// refers to the enum, not to object.GetType.
	/// </summary>
	public enum GetType
	{
		Diamond = 0, //ダイヤモンド
		Shop,        //ショップ
		Gacha,       //ガチャ
		Stage,       //ステージ
		TimeReward,  //タイムリワード
		Mission,     //ミッション
		Present,     //プレゼントボックス
		Purchase,    //課金
		Shinka,      //進化
		Kyouka,      //強化
		League,      //リーグ
		Sale,        //販売
		UnitHaveMax, //ユニット所持数上限
		DailyMission, //デイリーミッション
	}

  /// <summary>
  /// Writes all four settings into BoardManager's static fields before the fade to the "Game" scene
  /// starts, so they are already set when the transition begins.
  /// </summary>
  public static void GameStart(string kifu, bool stage, bool netPlay, bool netCPU)
  {
    BoardManager.LoadKifu = kifu;
    BoardManager.Stage = stage;
    BoardManager.NetPlay = netPlay;
    BoardManager.NetCPU = netCPU;

    SceneChange.FadeInOut("Game");
  }

  /// <summary>
  /// Default start: empty kifu string, stage on, no net play and no net CPU.
  /// </summary>
  public static void GameStart()
  {
    GameStart(string.Empty, true, false, false);
  }

	/// <summary>
	/// Id-minus-one lookup over the 17 entries; ids outside 1–17 give a new UnitHaveMaxDto.
	/// </summary>
	public static UnitHaveMaxDto GetUnitHaveMaxDto(int id)
	{
		int index = id - 1;
		if (index >= 0 && UnitHaveMaxDtoList.Count > index)
		{
			return UnitHaveMaxDtoList[index];
		}

		return new UnitHaveMaxDto();
	}

	////////////////////
	// プレイヤー到達キフ //
	////////////////////
	public static DataJson DataJson = null;

	////////////////////////////////
	// ユニット所持数上限解放マスタ //
	////////////////////////////////
	public static readonly List<UnitHaveMaxDto> UnitHaveMaxDtoList = new List<UnitHaveMaxDto>
 	{
		new UnitHaveMaxDto(1, 70, 3),
		new UnitHaveMaxDto(2, 75, 3),
		new UnitHaveMaxDto(3, 80, 3),
		new UnitHaveMaxDto(4, 85, 3),
		new UnitHaveMaxDto(5, 90, 3),
		new UnitHaveMaxDto(6, 95, 3),
		new UnitHaveMaxDto(7, 100, 3),
		new UnitHaveMaxDto(8, 105, 3),
		new UnitHaveMaxDto(9, 110, 3),
		new UnitHaveMaxDto(10, 115, 3),
		new UnitHaveMaxDto(11, 120, 3),
		new UnitHaveMaxDto(12, 125, 3),
		new UnitHaveMaxDto(13, 130, 3),
		new UnitHaveMaxDto(14, 135, 3),
		new UnitHaveMaxDto(15, 140, 3),
		new UnitHaveMaxDto(16, 145, 3),
		new UnitHaveMaxDto(17, 150, 0),
	};

	////////////////////////////////
	// バトル進行中のブロックユニット格納リスト //
	////////////////////////////////
	public static List<UnitManager> PlayerKifuUnitList = new List<UnitManager>();
	/// <summary>
	/// Static, so units added during a battle stay in the list until a caller clears it.
	/// </summary>
	public static List<UnitManager> EnemyKifuUnitList = new List<UnitManager>();

  ///////////////////
  // 通貨まわるメソッド //
  ///////////////////

  public static string GetCurrencyText(Currency currency)
  {
    // The keys "i1" to "i5" are the same strings the first five MstItem entries carry;
    // Currency.None or any other value returns an empty string.
    switch (currency)
    {
      case Currency.Coin:
        return Localization.GetText("i1");
      case Currency.Diamond:
        return Localization.GetText("i2");
      case Currency.Soul:
        return Localization.GetText("i3");
      case Currency.Spirit:
        return Localization.GetText("i4");
      case Currency.Ticket:
        return Localization.GetText("i5");
      default:
        return string.Empty;
    }
  }

	/// <summary>
	/// Any value other than the five currencies returns null, so a caller assigning the result to
	/// an Image gets no sprite.
	/// </summary>
	public static Sprite GetCurrencySprite(Currency currency)
	{
		switch (currency)
		{
			case Currency.Coin:
				return Resources.Load<Sprite>("Item/coin");
			case Currency.Diamond:
				return Resources.Load<Sprite>("Item/diamond");
			case Currency.Soul:
				return Resources.Load<Sprite>("Item/soul");
			case Currency.Spirit:
				return Resources.Load<Sprite>("Item/spirit");
			case Currency.Ticket:
				return Resources.Load<Sprite>("Item/ticket");
			default:
				return null;
		}
	}

	/// <summary>
	/// Currency.None yields 0, which makes InsertHstItem's currency fields collapse to the amount
	/// passed in when no currency is involved.
	/// </summary>
	public static int GetCurrencyValue(Currency currency)
	{
		switch (currency)
		{
			case Currency.Coin:
				return Data.coin;
			case Currency.Diamond:
				return Data.diamond;
			case Currency.Soul:
				return Data.soul;
			case Currency.Spirit:
				return Data.spirit;
			case Currency.Ticket:
				return Data.ticket;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Tests whether the balance covers price and deducts it only when changeUser is true: pass
	/// false to check affordability, true to pay. Example: with coin 500, price 300 and changeUser
	/// true, the balance drops to 200 and the method returns true; price 600 returns false and
	/// leaves the balance untouched.
	/// </summary>
	public static bool CheckCurrency(Currency currency, int price, bool changeUser = false)
	{
		switch (currency)
		{
			case Currency.Coin:
				{
					if (Data.coin >= price)
					{
						if (changeUser)
						{
							Data.coin -= price;
						}
						return true;
					}
				}
				break;
			case Currency.Diamond:
				{
					if (Data.diamond >= price)
					{
						if (changeUser)
						{
							Data.diamond -= price;
						}
						return true;
					}
					break;
				}
			case Currency.Soul:
				{
					if (Data.soul >= price)
					{
						if (changeUser)
						{
							Data.soul -= price;
						}
						return true;
					}
					break;
				}
			case Currency.Spirit:
				{
					if (Data.spirit >= price)
					{
						if (changeUser)
						{
							Data.spirit -= price;
						}
						return true;
					}
					break;
				}
			case Currency.Ticket:
				{
					if (Data.ticket >= price)
					{
						if (changeUser)
						{
							Data.ticket -= price;
						}
						return true;
					}
					break;
				}
		}

		// Reached when the balance falls short, or for values such as Currency.None that match no
		// case.
		return false;
	}

	///////////////////
	// アイテム増減履歴設置手続完了 //
	///////////////////

	public static bool CheckCurrency(int itemId)
	{
		// Ids 1–5 are the ones AddItem and GetUserItemNum route to Data's balances instead of
		// UserItem.
		return (1 <= itemId && itemId <= 5);
	}

	/// <summary>
	/// The caller supplies item_before and item_after; only the currency balances are worked out
	/// here.
	/// </summary>
	public static void InsertHstItem(GetType get_type, Category item_type, int item_id, int item_before, int item_after, Currency currency_type = Currency.None, int currency_use = 0)
	{
		int currency_after = DataManager.GetCurrencyValue(currency_type);
		// The before-balance is rebuilt by adding back what was spent, so call this after the
		// deduction. Example: with diamond 200, CheckCurrency(Diamond, 50, true) leaves 150, and
		// InsertHstItem(..., Currency.Diamond, 50) then records 200 before and 150 after. With
		// Currency.None and no amount, both fields are 0.
		int currency_before = currency_after + currency_use;
		// Field names and values alternate in the trailing arguments. Enums are cast to int,
		// app_ver comes from Application.version and the iOS field is always 0. The created
		// controller isn't stored.
		new Json.JsonController<Json.JsonBase>(JALNEDOR.Url.History("InsertHstItem"), true, null, null, 
			"generate_id", MainManager.User.GenerateId, "item_type", (int)item_type, "item_id", item_id, "item_before", item_before
			, "item_after", item_after,	"get_type", (int)get_type, "currency_type", (int)currency_type,	"currency_before", currency_before
			, "currency_after", currency_after, "app_ver", Application.version, "iOS", 0);
	}
}
