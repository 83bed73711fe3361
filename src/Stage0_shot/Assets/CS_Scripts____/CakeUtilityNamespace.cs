// UIGameObjectCheckUli.cs の using CakeUtility; が参照する名前空間(型は無い)
namespace CakeUtility
{
}
