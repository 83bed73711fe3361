namespace CF.Controller
{
    /// <summary>
    /// 名前空間 CF.Controller を在らせるためだけの型(型の無い名前空間は無いことになり、ユニット画面の using CF.Controller; が通らない)
    /// </summary>
    internal static class ControllerNamespace
    {
    }
}
