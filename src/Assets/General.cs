/*
 * Requests the general information list from the server and defines the shape of the reply.
 * GetGeneralList builds a Json.JsonController typed to GeneralJson for the "GetGeneralList"
 * address from Url.General and passes it the success and failure callbacks. GeneralJson adds a
 * list of GeneralDto rows to the common JsonBase fields. Each row carries an id, an active flag,
 * five numbered int and string slots, a common string and start/end strings.
 */
using System;

namespace JALNEDOR
{
	//企画情報を取得する
	public class General
	{
		/// <summary>
		/// 企画情報一覧を取得する
		/// </summary>
		/// <param name="success">通信成功時に呼ばれる関数　引数 : 通信結果（json）</param>
		/// <param name="failure">通信失敗時に呼ばれる関数　引数 : null</param>
		public Json.JsonController<GeneralJson> GetGeneralList(Action<GeneralJson> success, Action failure)
		{
			// The controller is returned to the caller. Success receives the GeneralJson result,
			// and failure is invoked with no argument.
			return new Json.JsonController<GeneralJson>(Url.General("GetGeneralList"), success, failure);
		}
	}

	[Serializable]
	public class GeneralDto
	{
		public int id = 0;
		public bool active = default(bool);
		public int int1 = 0;
		public int int2 = 0;
		public int int3 = 0;
		public int int4 = 0;
		public int int5 = 0;
		public string string1 = default(string);
		public string string2 = default(string);
		public string string3 = default(string);
		public string string4 = default(string);
		public string string5 = default(string);
		public string common = default(string);
		public string start = default(string);
		public string end = default(string);
	}

	[Serializable]
	public class GeneralJson : Json.JsonBase
	{
		public System.Collections.Generic.List<GeneralDto> generalList = default(System.Collections.Generic.List<GeneralDto>);
	}
}
