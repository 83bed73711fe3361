// AIManager.cs・BoardItem.cs の using mjson; が参照する名前空間(型は無い)
namespace mjson
{
}
