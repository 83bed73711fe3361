namespace Model
{
    /// <summary>
    /// 名前空間 Model を在らせるためだけの型(型の無い名前空間は無いことになり、UpgradeContent.cs の using Model; が通らない)
    /// </summary>
    internal static class ModelNamespace
    {
    }
}
