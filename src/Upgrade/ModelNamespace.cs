// UpgradeContent.cs の using Model; が参照する名前空間(型は無い)
namespace Model
{
}
