/*
 * Converts the deck strings to lists of user-unit ids and back, and resolves the active deck into
 * owned unit records. DeckListToInt feeds ConvertUnit, which fetches each id from
 * DataManager.UserUnit and numbers units from 1. GetNowDeckLeader takes the first unit of that
 * result.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ユーザーのデッキ(deckList は 1 ページ 1 文字列、ユーザーユニットIDのカンマ区切り、先頭がリーダー)
/// </summary>
[Serializable]
public class UserDeckDto
{
	private const char SplitUnit = ',';

	/// <summary>使用中のデッキ番号(1～)</summary>
	public int deck_no;
	public List<string> deckList = new List<string>();

	/// <summary>
	/// 文字列のデッキをユーザーユニットIDのリストにする(DeckManager のページ数まで空で埋める)
	/// </summary>
	public static List<List<int>> DeckListToInt(List<string> deckList)
	{
		var list = new List<List<int>>();
		// A null deckList yields only the empty padding pages.
		for (int i = 0; deckList != null && i < deckList.Count; i++)
		{
			var page = new List<int>();
			foreach (var s in (deckList[i] ?? string.Empty).Split(SplitUnit))
			{
				int id;
				// Non-numbers and ids of 0 or less are dropped, e.g. "12,,0,x,7" gives [12, 7].
				if (int.TryParse(s, out id) && id > 0)
				{
					page.Add(id);
				}
			}
			list.Add(page);
		}
		// Pads up to deckPageMax pages but never removes extra pages.
		while (list.Count < DeckManager.deckPageMax)
		{
			list.Add(new List<int>());
		}
		return list;
	}

	/// <summary>
	/// ユーザーユニットIDのリストを文字列のデッキにする
	/// </summary>
	public static List<string> IntToDeckList(List<List<int>> deckList)
	{
		var list = new List<string>();
		foreach (var page in deckList)
		{
			// An empty page becomes "", which DeckListToInt reads back as an empty page.
			list.Add(string.Join(SplitUnit.ToString(), page));
		}
		return list;
	}

	/// <summary>
	/// 使用中デッキのリーダー(先頭のユニット)
	/// </summary>
	public UserUnitDto GetNowDeckLeader()
	{
		var units = ConvertUnit();
		// With an empty or out-of-range deck, a default UserUnitDto with all fields zero is
		// returned instead of null.
		return units.Count > 0 ? units[0] : new UserUnitDto();
	}

	/// <summary>
	/// 使用中デッキのユニット(並び順、index は 1 から)
	/// </summary>
	public List<UserUnitDto> ConvertUnit()
	{
		var units = new List<UserUnitDto>();
		var pages = DeckListToInt(deckList);
		// deck_no 0, or above the page count, yields an empty list.
		if (deck_no < 1 || deck_no > pages.Count)
		{
			return units;
		}
		foreach (var id in pages[deck_no - 1])
		{
			var dto = DataManager.GetUserUnitDto(DataManager.UserUnit, id);
			// Set on the copy returned by GetUserUnitDto before adding; a deck of three units gets
			// indexes 1, 2 and 3.
			dto.index = units.Count + 1;
			units.Add(dto);
		}
		return units;
	}
}
