namespace CF.Pref
{
	/// <summary>
	/// 名前空間 CF.Pref を在らせるためだけの型(型の無い名前空間は無いことになり、DataManager.cs の using CF.Pref; が通らない)
	/// </summary>
	internal static class PrefNamespace
	{
	}
}
