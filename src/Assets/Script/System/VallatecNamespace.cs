namespace Vallatec
{
    /// <summary>
    /// 名前空間 Vallatec を在らせるためだけの型(型の無い名前空間は無いことになり、HandItem.cs・HandManager.cs の using Vallatec; が通らない)
    /// </summary>
    internal static class VallatecNamespace
    {
    }
}
