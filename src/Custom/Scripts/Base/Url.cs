namespace JALNEDOR
{
	/// <summary>
	/// APIのアドレス(Server + グループ + "/" + API名)
	/// </summary>
	public abstract class Url
	{
		/// <summary>サーバーのアドレス(末尾は /)</summary>
		public static string Server = "http://127.0.0.1:5080/";

		private static string Get(string group, string name)
		{
			return Server + group + "/" + name;
		}

		/// <summary>Data のAPI</summary>
		public static string Data(string name) { return Get("Data", name); }
		/// <summary>Device のAPI</summary>
		public static string Device(string name) { return Get("Device", name); }
		/// <summary>Gacha のAPI</summary>
		public static string Gacha(string name) { return Get("Gacha", name); }
		/// <summary>General のAPI</summary>
		public static string General(string name) { return Get("General", name); }
		/// <summary>History のAPI</summary>
		public static string History(string name) { return Get("History", name); }
		/// <summary>Home のAPI</summary>
		public static string Home(string name) { return Get("Home", name); }
		/// <summary>Incentive のAPI</summary>
		public static string Incentive(string name) { return Get("Incentive", name); }
		/// <summary>Maintenance のAPI</summary>
		public static string Maintenance(string name) { return Get("Maintenance", name); }
		/// <summary>Picup のAPI</summary>
		public static string Picup(string name) { return Get("Picup", name); }
		/// <summary>Referrer のAPI</summary>
		public static string Referrer(string name) { return Get("Referrer", name); }
		/// <summary>Season のAPI</summary>
		public static string Season(string name) { return Get("Season", name); }
		/// <summary>Shop のAPI</summary>
		public static string Shop(string name) { return Get("Shop", name); }
		/// <summary>Stage のAPI</summary>
		public static string Stage(string name) { return Get("Stage", name); }
		/// <summary>User のAPI</summary>
		public static string User(string name) { return Get("User", name); }
		/// <summary>Purchase のAPI</summary>
		public static string Purchase(string name) { return Get("Purchase", name); }
		/// <summary>Setting のAPI</summary>
		public static string Setting(string name) { return Get("Setting", name); }
		/// <summary>FeedBack のAPI</summary>
		public static string FeedBack(string name) { return Get("FeedBack", name); }
	}
}

/// <summary>
/// using JALNEDOR; の無いファイルから呼ぶ JALNEDOR.Url(静的メンバーは同じもの)
/// </summary>
public abstract class Url : JALNEDOR.Url
{
}
