// DataManager.cs の using CF.Pref; が参照する名前空間(型は無い)
namespace CF.Pref
{
}
