namespace mjson
{
	/// <summary>
	/// 名前空間 mjson を在らせるためだけの型(型の無い名前空間は無いことになり、AIManager.cs・BoardItem.cs の using mjson; が通らない)
	/// </summary>
	internal static class MjsonNamespace
	{
	}
}
