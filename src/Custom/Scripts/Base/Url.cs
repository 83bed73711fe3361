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

		public static string Data(string name) { return Get("Data", name); }
		public static string Device(string name) { return Get("Device", name); }
		public static string Gacha(string name) { return Get("Gacha", name); }
		public static string General(string name) { return Get("General", name); }
		public static string History(string name) { return Get("History", name); }
		public static string Home(string name) { return Get("Home", name); }
		public static string Incentive(string name) { return Get("Incentive", name); }
		public static string Maintenance(string name) { return Get("Maintenance", name); }
		public static string Picup(string name) { return Get("Picup", name); }
		public static string Referrer(string name) { return Get("Referrer", name); }
		public static string Season(string name) { return Get("Season", name); }
		public static string Shop(string name) { return Get("Shop", name); }
		public static string Stage(string name) { return Get("Stage", name); }
		public static string User(string name) { return Get("User", name); }
		public static string Purchase(string name) { return Get("Purchase", name); }
		public static string Setting(string name) { return Get("Setting", name); }
		public static string FeedBack(string name) { return Get("FeedBack", name); }
	}
}

/// <summary>
/// using JALNEDOR; の無いファイルから呼ぶ JALNEDOR.Url(静的メンバーは同じもの)
/// </summary>
public abstract class Url : JALNEDOR.Url
{
}
