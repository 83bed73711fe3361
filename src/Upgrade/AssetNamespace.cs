namespace CF.Asset
{
    /// <summary>
    /// 名前空間 CF.Asset を在らせるためだけの型(型の無い名前空間は無いことになり、UpgradeDialog.cs・UnitInfoDialog.cs の using CF.Asset; が通らない)
    /// </summary>
    internal static class AssetNamespace
    {
    }
}
