namespace CakeUtility
{
    /// <summary>
    /// 名前空間 CakeUtility を在らせるためだけの型(型の無い名前空間は無いことになり、UIGameObjectCheckUli.cs の using CakeUtility; が通らない)
    /// </summary>
    internal static class CakeUtilityNamespace
    {
    }
}
