/*
 * Holds one incentive entry: its spot, timing fields, reward type and volume, dialog texts, image,
 * url, app version and start/end strings. JudgeLanguage checks whether the entry applies to the
 * device's system language, using a comma-separated filter in which a leading '!' excludes a
 * language.
 */
using System;
using UnityEngine;

namespace JALNEDOR
{
	//企画情報を取得する
	[Serializable]
	public class IncentiveDto
	{
		//基礎
		public int id = 0;
		public int spot = 0;
		public bool active = default(bool);
		public string language = default(string);

		//詳細
		public int firstView = 0;
		public bool last = default(bool);
		public int interval = 0;

		//実行するインセンティベトの情報
		public int incentiveType = 0;
		public int incentiveVolume = 0;

		//ダイアログのデザイン
		public string title = default(string);
		public string message = default(string);
		public string textOk = default(string);
		public string textNg = default(string);
		public string imageName = default(string);
		public string url = default(string);
		public string appVer = default(string);
		public string start = default(string);
		public string end = default(string);

		public bool JudgeLanguage()
		{
			//空白ならば判定する
			if(string.IsNullOrEmpty(this.language) == true)
			{
				return true;
			}

			//空白を消して小文字に変換し、カンマで区切る
			string[] incentiveDtoLanguage = this.language.ToLower().Replace(" ", string.Empty).Replace("　", string.Empty).Split(new char[]{','});

			//systemLanguageの空白を消して小文字に変換する
			string systemLanguage = Application.systemLanguage.ToString().ToLower().Replace(" ", string.Empty).Replace("　", string.Empty);

			// Counts entries that do not start with '!'. If there are none, the filter only
			// excludes languages, so an unmatched language is allowed at the end.
			int allowLanguageCount = 0;

			for(int i = 0, j = incentiveDtoLanguage.Length; i < j; i++)
			{
				string now = incentiveDtoLanguage[i];

				bool @switch = true;

				if(string.IsNullOrEmpty(now) == true)
				{
					continue;
				}

				//nowが！で始まるかどうか
				if(now[0] == '!')
				{
					@switch = false;
				}
				else
				{
					allowLanguageCount++;
				}

				//systemLanguageにnowの文字があるかどうか
				if(now.Contains(systemLanguage) == true)
				{
					// The first entry containing the system language name decides the result: true
					// for a plain entry, false for a '!' entry. For example, "!English,French" on
					// an English device returns false at the first entry.
					return @switch;
				}
			}

			// "!English" on a German device reaches here with a count of 0 and returns true.
			// "!English,French" on the same device counts 1 and returns false below.
			if(allowLanguageCount == 0)
			{
				return true;
			}

			return false;
		}
	}
}
