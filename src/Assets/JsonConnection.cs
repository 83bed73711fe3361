/*
 * Downloads a URL with Unity's WWW, parses the reply as JSON into Result and reports to success or
 * failure callbacks, running its coroutine on MainManager.Instance. Each request shows
 * MainManager's communication panel and polls the download every frame until it finishes or the
 * time limit passes. It then closes the panel or shows an error panel. A failed request registers
 * a retry delegate in the static JsonController.FailedProcess. RetryAll restarts every pending
 * request once and clears the list, and a later success removes that request's retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Json
{
	public class JsonController
	{
		/// <summary>
		/// Multicast list of retry delegates, one per request whose latest attempt failed.
		/// </summary>
		public static Action FailedProcess = null;

		public static void RetryAll()
		{
			if (JsonController.FailedProcess != null)
			{
				JsonController.FailedProcess();
				JsonController.FailedProcess = null;
			}
		}
	}

	public class JsonController<Result> where Result : class
	{
		/// <summary>
		/// In seconds; passing a null limit to the second constructor disables the timeout.
		/// </summary>
		public const float DefaultTimeLimit = 30;

		private bool communicationCheck = true;

		public bool IsComplete { get; private set; }

		public JsonConnectionStatus CurrentStatus { get; private set; }

		public string Log { get; private set; }

		public JsonController(string url, Action<Result> success, Action failure = null, params object[] args)
		{
			this.Initialise(url, false, DefaultTimeLimit, success, failure, args);
		}

		public JsonController(string url, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
		{
			this.Initialise(url, false, timeLimit, success, failure, parameter);
		}

		public JsonController(string url, bool transparent, Action<Result> success, Action failure, params object[] parameter)
		{
			this.Initialise(url, transparent, DefaultTimeLimit, success, failure, parameter);
		}

		private void Initialise(string url, bool transparent, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
		{
			if (string.IsNullOrEmpty(url))
			{
				Debug.LogError("urlが設定されていません。");
				return;
			}

			// During maintenance no request starts and neither callback runs.
			if (MainManager.Instance.maintenance)
			{
				return;
			}

			if (this.communicationCheck == true)
			{
				// The lambda captures the success and failure variables rather than their current
				// values, so a retry uses the fully wrapped callbacks built below, and a retry
				// that fails registers itself again.
				Action retry = () =>
				{
					this.StartCoroutine(this.ConnectThread(url, transparent, timeLimit, success, failure, parameter));
				};
				
				Action failedAction = () =>
				{
					JsonController.FailedProcess += retry;
				};

				// Removing a delegate that was never added leaves FailedProcess unchanged, so a
				// success on the first try needs no special case.
				Action<Result> deleteAction = (Result r) =>
				{
					JsonController.FailedProcess -= retry;
				};

				// Added handlers run after the caller's own, in this order: retry bookkeeping
				// first, then the panel update.
				success += deleteAction;
				failure += failedAction;

				//成功時
				success += (Result r) => 
				{
					MainManager.Instance.CloseCommunication<Result>(r, transparent);
				};

                //失敗時
                failure += () =>
				{
					MainManager.Instance.OpenCommunicationError(transparent);
				};
			}

			this.Log = string.Empty;

			//通信スレッドを開始する
			this.StartCoroutine(this.ConnectThread(url, transparent, timeLimit, success, failure, parameter));
		}

		private IEnumerator ConnectThread(string url, bool transparent, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
		{
			//通信のストックを追加と通信中パネルの表示を表示する
			if (this.communicationCheck == true)
			{
				MainManager.Instance.OpenCommunication(transparent);
			}

			WWWForm form = null;
			Dictionary<string, string> post = null;

			// No parameters means a GET; key and value pairs become a POST form.
			if (parameter == null || parameter.Length <= 0)
			{
				form = null;
			}
			else
			{
				this.DictionaryToWWWForm(out form, out post, parameter);
			}

			WWW www = null;

			if (form == null)
			{
				www = new WWW(url);
			}
			else
			{
				www = new WWW(url, form);
			}

			//通信中
			this.CurrentStatus = JsonConnectionStatus.Connecting;
			
			DateTime startTime = DateTime.Now;

			try
			{
				while (true)
				{
					if (www.isDone == true)
					{
						this.OnWWWIsDone(www, post, success, failure);
						yield break;
					}

					// Elapsed time comes from DateTime.Now rather than game time, so it keeps
					// counting while Time.timeScale is 0.
					if (timeLimit != null && timeLimit.HasValue == true && timeLimit.Value <= DateTime.Now.Subtract(startTime).TotalSeconds)//通信が制限時間を超えた場合
					{
						this.OnTimeOut(www, post, failure);
						yield break;
					}

					yield return null;
				}
			}
			finally
			{
				// Runs on both exits, so the WWW is disposed only after its result has been read,
				// and IsComplete turns true only after the callbacks have run.
				www.Dispose();
				this.IsComplete = true;
			}
		}

		private void OnWWWIsDone(WWW www, Dictionary<string, string> post, Action<Result> success, Action failure)
		{
			bool error = false;

			try
			{
				// Checks run in order: transport error, then text not wrapped in braces, then
				// deserialization failure, then a reply that is not a JsonBase, carries an error
				// or has eof false. Any of these calls failure.
				if (string.IsNullOrEmpty(www.error) == false)
				{
					error = true;

					this.CurrentStatus = JsonConnectionStatus.WWWError;

					if (failure != null)
					{
						failure();
					}
				}
				else if (this.IsJson(www) == false)
				{
					error = true;

					this.CurrentStatus = JsonConnectionStatus.JsonLack;

					if (failure != null)
					{
						failure();
					}
				}
				else
				{
					Result result = GetJsonObject(www.text);

					if (result == null)
					{
						error = true;

						this.CurrentStatus = JsonConnectionStatus.Failure;

						if (failure != null)
						{
							failure();
						}
					}
					else
					{
						JsonBase jsonBase = result as JsonBase;

						if (jsonBase == null || string.IsNullOrEmpty(jsonBase.error) == false || jsonBase.eof == false)
						{
							error = true;

							this.CurrentStatus = JsonConnectionStatus.Failure;

							if (failure != null)
							{
								failure();
							}
						}
						else
						{
							this.CurrentStatus = JsonConnectionStatus.Success;

							// When MaintenanceCheck returns false, neither success nor failure is
							// called, although the status is Success.
							if (success != null && MainManager.Instance.MaintenanceCheck<Result>(result))
							{
								success(result);
							}
						}
					}
				}
			}
			finally
			{
				this.Log = "JsonController : " + this.CurrentStatus + "\n" + this.ToLog(www, post);

				if (error)
				{
					Debug.LogError(this.Log);
				}
				else
				{
					Debug.Log(this.Log);
				}
			}
		}

		private void OnTimeOut(WWW www, Dictionary<string, string> post, Action failure)
		{
			this.CurrentStatus = JsonConnectionStatus.TimeOut;

			Debug.Log("JsonController : " + JsonConnectionStatus.TimeOut + "\n" + this.ToLog(www, post));

			if (failure != null)
			{
				failure();
			}
		}

		private void StartCoroutine(IEnumerator routine)
		{
			MainManager manager = MainManager.Instance;

			manager.StartCoroutine(routine);
		}

		private bool DictionaryToWWWForm(out WWWForm form, out Dictionary<string, string> post, params object[] paramater)
		{
			form = null;
			post = null;

			if (paramater == null || paramater.Length <= 0)
			{
				Debug.LogError("formが設定されていません。");
				return false;
			}
			
			// Parameters alternate key and value. For example, ("name", "a", "ids", new[] {1, 2})
			// posts name=a, ids=1 and ids=2, and logs ids as "1,2". Pairs with a null value are
			// skipped, and a key repeated with a non-array value makes Dictionary.Add throw. An
			// odd count leaves form null, so the request goes out as a GET.
			if (paramater.Length % 2 == 0)
			{
				int i = 0;

				form = new UnityEngine.WWWForm();
				post = new Dictionary<string, string>();

				for (; i < paramater.Length - 1; i += 2)
				{
					if (paramater[i + 1] != null)
					{
						if (paramater[i + 1] is Array == true)
						{
							this.SetFromArray(ref form, ref post, paramater[i].ToString(), (Array)paramater[i + 1]);
						}
						else if (paramater[i + 1] == null)
						{
							form.AddField(paramater[i].ToString(), null);
							post.Add(paramater[i].ToString(), null);
						}
						else
						{
							form.AddField(paramater[i].ToString(), paramater[i + 1].ToString());
							post.Add(paramater[i].ToString(), paramater[i + 1].ToString());
						}
					}
				}
				return true;
			}

			Debug.LogError("Postするkeyとobjectの数が一致していません");
			
			return false;
		}

		private void SetFromArray(ref WWWForm form, ref Dictionary<string, string> post, string fieldName, Array array)
		{
			if (array == null)
			{
				return;
			}

			// Nested arrays are flattened under the same field name. A null element adds an empty
			// field and, in the logged value, an empty string the first time or a trailing comma
			// afterwards.
			foreach (System.Object i in array)
			{
				if (i == null)
				{
					form.AddField(fieldName, string.Empty);
					post[fieldName] = post.ContainsKey(fieldName) ? post[fieldName] + "," : string.Empty;
				}
				else if (i is Array == true)
				{
					this.SetFromArray(ref form, ref post, fieldName, i as Array);
				}
				else
				{
					form.AddField(fieldName, i.ToString());
					post[fieldName] = post.ContainsKey(fieldName) ? post[fieldName] + "," + i.ToString() : i.ToString();
				}
			}
		}

		private bool IsJson(WWW www)
		{
			if (www == null || string.IsNullOrEmpty(www.error) == false)
			{
				return false;
			}

			string text = www.text;

			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			// Only the first and last characters are checked, so surrounding whitespace makes the
			// reply count as not JSON.
			if (text[0] != '{' || text[text.Length - 1] != '}')
			{
				return false;
			}

			return true;
		}

		private Result GetJsonObject(string wwwText)
		{
			System.Object result = null;

			try
			{
				result = UnityEngine.JsonUtility.FromJson<Result>(wwwText);
			}
			catch
			{
				this.CurrentStatus = JsonConnectionStatus.JsonDeserializationFailure;

				Debug.LogError("Jsonのデシリアライズに失敗 : \n" + wwwText);

				return null;
			}

			if (result is Result)
			{
				return (Result)result;
			}
			else
			{
				Debug.LogError("Jsonオブジェクトのキャストに失敗 : " + typeof(Result).Name);

				return null;
			}
		}

		/// <summary>
		/// Builds the log from the URL, each posted pair, and then either the reply text or the
		/// error.
		/// </summary>
		private string ToLog(WWW www, Dictionary<string, string> post)
		{
			string log = "Url : " + www.url;

			if (post != null)
			{
				foreach (string i in post.Keys)
				{
					log += "\nPost " + i + " : " + post[i];
				}
			}

			if (string.IsNullOrEmpty(www.error))
			{
				log += "\ntext : " + www.text;
			}
			else
			{
				log += "\nerorr : " + www.error;
			}

			return log;
		}
	}
}
