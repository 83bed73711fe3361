/*
 * Fetches incentive entries from a server and decides, per display spot, whether one of them
 * should be shown now. The constructor starts the request and, on success, stores the list sorted
 * by id descending; until then IncentiveDtoList is null and Judge returns false. Judge filters
 * entries by spot, language, active flag, date window and per-entry counters kept in PlayerPrefs.
 * It returns the highest-id entry that passes and tells each registered IIncentiveEvent the
 * outcome. IncentiveController judges its configured spot against the shared DefaultIncentive,
 * keeps the chosen entry, and lets listeners mark it as last or open its URL.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace JALNEDOR
{
	public class Incentive
	{
		private const string _key = "JALNEDOR.Incentive.IncentiveDto.Judge.";

		/// <summary>
		/// インセンティブ情報を取得し、idの降順に並べて保持する
		/// </summary>
		/// <param name="success">通信成功時に呼ばれる関数　引数 : 通信結果（json）</param>
		/// <param name="failure">通信失敗時に呼ばれる関数　引数 : null</param>
		public Incentive(Action<IncentiveJson> success = null, Action failure = null)
		{
			// The request is asynchronous, so the constructor returns before the list is set, and
			// a failed request leaves it null.
			this.GetIncentiveList((IncentiveJson json) =>
			{
				this.IncentiveDtoList = json.incentiveList;

				if(this.IncentiveDtoList != null)
				{
					// The comparer y.id - x.id sorts descending, so index 0 holds the highest id
					// and Judge returns it first.
					this.IncentiveDtoList.Sort((IncentiveDto x, IncentiveDto y) => y.id - x.id);
				}

				if(success != null)
				{
					success(json);
				}
			}, failure);
		}

		/// <summary>
		/// デフォルトインセンティブ
		/// </summary>
		/// <value>The default incentive.</value>
		public static Incentive DefaultIncentive { get; private set; }

		/// <summary>
		/// デフォルトのインセンティブ情報を設定する
		/// </summary>
		/// <param name="success">通信成功時に呼ばれる関数　引数 : 通信結果（json）</param>
		/// <param name="failure">通信失敗時に呼ばれる関数　引数 : null</param>
		public static void SetDefaultIncentive(Action<IncentiveJson> success = null, Action failure = null)
		{
			// The new instance replaces the old one at once, so until its response arrives
			// IncentiveDtoList is null and IncentiveController.Judge returns false.
			DefaultIncentive = new Incentive(success, failure);
		}

		/// <summary>
		/// 通信先
		/// </summary>
		/// <value>The URL.</value>
		private string Url { get { return JALNEDOR.Url.Incentive("GetIncentiveList"); } }

		/// <summary>
		/// 通信結果（json）
		/// </summary>
		/// <value>The entry list.</value>
		public List<IncentiveDto> IncentiveDtoList { get; private set; }

		/// <summary>
		/// インセンティブ情報を取得する　成功時、引数に通信結果のjsonが使える
		/// </summary>
		/// <param name="success">通信成功時に呼ばれる関数　引数 : 通信結果（json）</param>
		/// <param name="failure">通信失敗時に呼ばれる関数　引数 : null</param>
		private Json.JsonController<IncentiveJson> GetIncentiveList(Action<IncentiveJson> success, Action failure)
		{
			return new Json.JsonController<IncentiveJson>(this.Url, success, failure);
		}

		/// <summary>
		/// IncentiveDtoのidのキーを取得する
		/// </summary>
		/// <returns>The key.</returns>
		/// <param name="incentiveDto">Incentive dto.</param>
		/// <param name="add">Add.</param>
		public string GetKey(IncentiveDto incentiveDto, string add = null)
		{
			if(incentiveDto == null)
			{
				return null;
			}

			// Example: id 5, spot 2 and add "lastKey" give the _key prefix followed by
			// ",id:5,spot:2.lastKey". Counters are keyed by id and spot only, so entries sharing
			// both also share counters.
			string key = Incentive._key + ",id:" + incentiveDto.id + ",spot:" + incentiveDto.spot;

			if(string.IsNullOrEmpty(add) == false)
			{
				key += "." + add;
			}
			
			return key;
		}

		public bool Judge(int spot, out IncentiveDto incentiveDto, List<IncentiveEventBase> incentiveEventList, IncentiveController incentiveController)
		{
			// ConvertAll copies into a new list, so null listeners removed by the main overload
			// are removed from the copy, not from the caller's serialized list.
			return this.Judge(spot, out incentiveDto, incentiveEventList.ConvertAll<IIncentiveEvent>((IncentiveEventBase a) => {return a;}), incentiveController);
		}

		/// <summary>
		/// インセンティブの対象か判断する
		/// </summary>
		/// <returns><c>true</c>, if judge was incentived, <c>false</c> otherwise.</returns>
		/// <param name="spot">Spot.</param>
		public bool Judge(int spot, out IncentiveDto incentiveDto)
		{
			return this.Judge(spot, out incentiveDto, new List<IIncentiveEvent>(), new IncentiveController());
		}

		/// <summary>
		/// Every entry at the spot goes through the private Judge, so the stored counters of all
		/// candidates advance on each call, even though only the first passing one (the highest id)
		/// is returned.
		/// </summary>
		public bool Judge(int spot, out IncentiveDto incentiveDto, List<IIncentiveEvent> incentiveEventList, IncentiveController incentiveController)
		{
			bool result = false;
			List<IncentiveDto> incentiveDtoList = new List<IncentiveDto>();

			incentiveDto = null;

			try
			{
				if(this.IncentiveDtoList == null)
				{
					return result;
				}

				for (int i = 0, j = this.IncentiveDtoList.Count; i < j; i++)
				{
					if(this.IncentiveDtoList[i] == null)
					{
						continue;
					}

					if(this.IncentiveDtoList[i].JudgeLanguage() == false)
					{
						continue;
					}

					if (this.IncentiveDtoList[i].spot != spot)
					{
						continue;
					}

					if (this.Judge(this.IncentiveDtoList[i]) == true)
					{
						incentiveDtoList.Add(this.IncentiveDtoList[i]);
					}
				}
			}
			finally 
			{
				// This block also runs on the early return and when a date fails to parse, so
				// listeners are told the current result before any exception leaves.
				if(incentiveDtoList != null && incentiveDtoList.Count != 0)
				{
					incentiveDto = incentiveDtoList[0];

					result = true;
				}

				if(incentiveEventList != null)
				{
					// Walks backwards so that each removal does not shift indices still to be
					// visited.
					for(int i = incentiveEventList.Count - 1; i >= 0; i--)
					{
						if(incentiveEventList[i] == null)
						{
							incentiveEventList.RemoveAt(i);
						}
					}

					for(int i = 0, j = incentiveEventList.Count; i < j; i++)
					{
						incentiveEventList[i].OnJudge(result, incentiveController);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// インセンティブの対象か判断する
		/// </summary>
		/// <returns><c>true</c>, if judge was incentived, <c>false</c> otherwise.</returns>
		/// <param name="incentiveDto">Incentive dto.</param>
		private bool Judge(IncentiveDto incentiveDto)
		{
			if (incentiveDto == null)
			{
				return false;
			}

			if (incentiveDto.active == false)
			{
				return false;
			}

			if (incentiveDto.JudgeLanguage() == false)
			{
				return false;
			}

			// DateTime.Parse reads the string in the device's current culture and it is compared
			// with local time; a null start or end leaves that side of the window open.
			if (incentiveDto.start != null)
			{
				DateTime start = DateTime.Parse(incentiveDto.start);

				if (start > DateTime.Now)
				{
					return false;
				}
			}

			if (incentiveDto.end != null)
			{
				DateTime end = DateTime.Parse(incentiveDto.end);

				if (end < DateTime.Now)
				{
					return false;
				}
			}

			//まず、初回になっているか判定
			string fistViewKey = this.GetKey(incentiveDto, "firstViewKey");

			// firstView is how many qualifying calls are skipped before the entry can be shown.
			// With firstView 2, the first two calls only count up and return false, and the third
			// goes on to the later checks. The count is saved, so it survives restarts.
			int firstView = PlayerPrefs.GetInt(fistViewKey, 0);

			if(firstView < incentiveDto.firstView)
			{
				firstView++;

				PlayerPrefs.SetInt(fistViewKey, firstView);

				PlayerPrefs.Save();

				return false;
			}

			//初回判定後、最後のみの判定
			string lastKey = this.GetKey(incentiveDto, "lastKey");

			int last = PlayerPrefs.GetInt(lastKey, 0);

			bool incentiveDtoLast = last == 1;

			// Once Last has stored 1 for this entry, an entry flagged last is never shown again.
			if (incentiveDtoLast == true && incentiveDto.last == true)
			{
				return false;
			}
			
			string intervalKey = this.GetKey(incentiveDto, "intervalKey");
            
			int interval = PlayerPrefs.GetInt(intervalKey, 0);

			string lastIntervalKey = this.GetKey(incentiveDto, "lastIntervalKey");

			int lastInterval = PlayerPrefs.GetInt(lastIntervalKey, 0);

			// interval 0 shows the entry on every call that gets this far.
			if (incentiveDto.interval == 0)
			{
				return true;
			}
			else if (incentiveDto.interval == -1)
			{
				if (interval == -2)
				{
					return false;
				}

				PlayerPrefs.SetInt(intervalKey, -2);

				PlayerPrefs.Save();

                return true;
			}
			else
			{
				// Any other interval shows the entry on the first call and then on every
				// interval+1 calls. With interval 3: call 1 sees counter 0, hits, and stores
				// counter 1 and lastInterval 1. Calls 2 to 4 see 1, 2 and 3 (differences 0, 1 and
				// 2) and miss. Call 5 sees 4, a difference of 3, hits and resets the counter to 1.
				bool hitIncentive = interval == 0 || (interval - lastInterval == incentiveDto.interval);

				if (hitIncentive == true)
				{
					interval = 0;
				}

				interval++;

				if (hitIncentive == true)
				{
					PlayerPrefs.SetInt(lastIntervalKey, interval);
				}

				PlayerPrefs.SetInt(intervalKey, interval);

				PlayerPrefs.Save();

                return hitIncentive;
			}
		}

		/// <summary>
		/// 最後に呼び出すかを処理する
		/// </summary>
		/// <param name="incentiveDto">Incentive dto.</param>
		public void Last(IncentiveDto incentiveDto)
		{
			if (incentiveDto == null)
			{
				return;
			}

			string key = this.GetKey(incentiveDto, "lastKey");

			// Read back in Judge; it only has an effect for entries whose last flag is set.
			PlayerPrefs.SetInt(key, 1);

			PlayerPrefs.Save();
		}

		public string ToStringAll()
		{
			if(this.IncentiveDtoList == null)
			{
				return "IncentiveDtoList : null";
			}

			if(this.IncentiveDtoList.Count == 0)
			{
				return "IncentiveDtoList.Count : 0";
			}

			string result = string.Empty;

			for(int i = 0, j = IncentiveDtoList.Count; i < j; i++)
			{
				IncentiveDto now = IncentiveDtoList[i];

				result += string.Format("\n[{0}] ", i);

				if(now == null)
				{
					result += "{ null },";
				}
				else
				{
					result += "{" + 
					  "\n" + "\tid : " + now.id +//Int
					  ",\n" + "\tspot : " + now.spot +//Int
					  ",\n" + "\tactive : " + now.active +//bool
					  ",\n" + "\tlanguage : " + now.language +//string
					  ",\n" + "\tfirstView : " + now.firstView +//Int
					  ",\n" + "\tlast : " + now.last +//bool
					  ",\n" + "\tinterval : " + now.interval +//Int
					  ",\n" + "\tincentiveType : " + now.incentiveType +//Int
					  ",\n" + "\tincentiveVolume : " + now.incentiveVolume +//Int
					  ",\n" + "\ttitle : " + now.title +//string
					  ",\n" + "\tmessage : " + now.message +//string
					  ",\n" + "\ttextOk : " + now.textOk +//string
					  ",\n" + "\ttextNg : " + now.textNg +//string
					  ",\n" + "\timageName : " + now.imageName +//string
					  ",\n" + "\turl : " + now.url +//string
					  ",\n" + "\tappVer : " + now.appVer +//string
					  ",\n" + "\tstart : " + now.start +//string
					  ",\n" + "\tend : " + now.end +//string
					  ",\n" + "\tfirstViewKey : " + PlayerPrefs.GetInt(this.GetKey(now, "firstViewKey"), 0) +//int
					  ",\n" + "\tlastKey : " + PlayerPrefs.GetInt(this.GetKey(now, "lastKey"), 0) +//int
					  ",\n" + "\tintervalKey : " + PlayerPrefs.GetInt(this.GetKey(now, "intervalKey"), 0) +//int
					  ",\n" + "\tlastIntervalKey : " + PlayerPrefs.GetInt(this.GetKey(now, "lastIntervalKey"), 0) +//int
					  ",\n" + "},";
				}
			}

			return result;
		}
	}

	public class IncentiveController : MonoBehaviour
	{
		[SerializeField]
		private int _spot = 0;

		[SerializeField]
		private bool _onEnable = false;

		[SerializeField]
		private Incentive _incentive = default(Incentive);

		public Incentive Incentive
		{
			get
			{
				return this._incentive;
			}

			private set
			{
				this._incentive = value;
			}
		}

		[SerializeField]
		private IncentiveDto _incentiveDto = default(IncentiveDto);

		public IncentiveDto IncentiveDto
		{
			get
			{
				return this._incentiveDto;
			}

			private set
			{
				this._incentiveDto = value;
			}
		}

		[SerializeField]
		private List<IncentiveEventBase> _incentiveEventList = new List<IncentiveEventBase>();

		private void OnEnable()
		{
			if(this._onEnable == true)
			{
				this.Judge();
			}
		}

		public bool Judge()
		{
			// Returns without touching IncentiveDto while the default list is missing or empty, so
			// the previous result stays.
			if(Incentive.DefaultIncentive == null || Incentive.DefaultIncentive.IncentiveDtoList == null || Incentive.DefaultIncentive.IncentiveDtoList.Count == 0)
			{
				return false;
			}

			this.IncentiveDto = null;

			this.Incentive = Incentive.DefaultIncentive;

			// Passing the backing field as out puts the chosen entry, or null, into IncentiveDto.
			// Listeners receive this controller so that they can call Last.
			return this.Incentive.Judge(this._spot, out this._incentiveDto, this._incentiveEventList, this);
		}

		public void Last()
		{
			// Marks the entry from the latest Judge so that, if it is flagged last, it is not
			// shown again.
			this.Incentive.Last(this.IncentiveDto);
		}

		public void OpenUrl()
		{
			Application.OpenURL(this.IncentiveDto.url);
		}
	}
}
