/*
 * Looks up display texts in a tab-separated table loaded lazily from Resources on first use. Each
 * key maps to a Japanese and an English string, and SaveData.Japanese picks which one to return.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 表示テキストの多言語対応(Resources/Localization.txt の「キー タブ 日本語 タブ 英語」の表)
/// </summary>
public static class Localization
{
	private static Dictionary<string, string[]> table;

	/// <summary>
	/// キーのテキスト(表に無いキーはそのまま返す)
	/// </summary>
	public static string GetText(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}

		string[] texts;
		if (Table.TryGetValue(key, out texts))
		{
			// Column 1 of the file is index 0 (Japanese); column 2 is index 1 (English).
			return SaveData.Japanese ? texts[0] : texts[1];
		}
		// An unknown key is returned unchanged, so missing rows show their key on screen.
		return key;
	}

	/// <summary>
	/// キーのテキストの {0} に値(個数・割合など)を入れる
	/// </summary>
	public static string GetTextAndValue(string key, string value)
	{
		// Every "{0}" is replaced, not only the first one.
		return GetText(key).Replace("{0}", value);
	}

	private static Dictionary<string, string[]> Table
	{
		get
		{
			if (table == null)
			{
				// Loaded once. If the asset is missing, the empty dictionary is cached, so the
				// error is logged once and every key then comes back as itself.
				table = Load();
			}
			return table;
		}
	}

	private static Dictionary<string, string[]> Load()
	{
		var dic = new Dictionary<string, string[]>();
		var asset = Resources.Load<TextAsset>("Localization");
		if (asset == null)
		{
			Debug.LogError("テキストの表がありません: Resources/Localization");
			return dic;
		}

		foreach (string line in asset.text.Split('\n'))
		{
			// Trimming '\r' handles CRLF files. Lines with fewer than three columns, such as blank
			// lines, are skipped, and a repeated key keeps its last row.
			string[] cols = line.TrimEnd('\r').Split('\t');
			if (cols.Length >= 3)
			{
				// A literal backslash followed by n in the file becomes a real line break.
				dic[cols[0]] = new string[] { cols[1].Replace("\\n", "\n"), cols[2].Replace("\\n", "\n") };
			}
		}
		return dic;
	}
}
