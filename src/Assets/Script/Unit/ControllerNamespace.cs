// ユニット画面の using CF.Controller; が参照する名前空間(型は無い)
namespace CF.Controller
{
}
