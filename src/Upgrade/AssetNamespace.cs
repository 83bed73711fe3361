// UpgradeDialog.cs・UnitInfoDialog.cs の using CF.Asset; が参照する名前空間(型は無い)
namespace CF.Asset
{
}
