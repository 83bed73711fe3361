/*
 * Compares two dotted version strings segment by segment as integers and returns 1, -1 or 0, or -2
 * when a compared segment can't be parsed.
 */
using UnityEngine;

namespace JALNEDOR
{
	/// <summary>
	/// アプリケーション拡張メソッド
	/// </summary>
	public static class ApplicationExtensions
	{
        /// <summary>
        /// バージョンの大きさを比較する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="compare"></param>
        /// <returns></returns>
		public static int CompareVersion(string target, string compare)
		{
			// エラー回避
			try
			{
				// Null or empty sorts below any non-empty version, and two empty inputs are equal.
				bool targetError = string.IsNullOrEmpty(target);
				bool compareError = string.IsNullOrEmpty(compare);
				if(targetError && !compareError)
				{
					return -1;
				}
				if(!targetError && compareError)
				{
					return 1;
				}
				if(targetError && compareError)
				{
					return 0;
				}

				string[] targetArray = target.Split('.');
				string[] compareArray = compare.Split('.');
				
				int targetCount = targetArray.Length;
				int compareCount = compareArray.Length;
				int count = targetCount > compareCount ? compareCount : targetCount;
				for(int i = 0; i < count; i++)
				{
					// int.Parse throws on a non-numeric segment such as "1.a", which the catch
					// turns into -2. Segments beyond the shorter length are never parsed.
					int targetNumber = int.Parse(targetArray[i]);
					int compareNumber = int.Parse(compareArray[i]);
					// The comparison is numeric, so "1.2.10" beats "1.2.9" at the third segment.
					if(targetNumber > compareNumber)
					{
						return 1;
					}
					else if(targetNumber < compareNumber)
					{
						return -1;
					}
					continue;
				}
				// When the shared segments are equal, length decides, so "1.2.0" counts as greater
				// than "1.2".
				if(targetCount == compareCount)
				{
					return 0;
				}
				if(targetCount > compareCount)
				{
					return 1;
				}
				return -1;
			}
			catch
			{
				return -2;
			}
		}
	}
}
