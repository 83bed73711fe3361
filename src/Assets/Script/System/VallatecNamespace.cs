// HandItem.cs・HandManager.cs の using Vallatec; が参照する名前空間(型は無い)
namespace Vallatec
{
}
