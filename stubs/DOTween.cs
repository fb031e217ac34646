// Stand-in for DOTween, which is not here: MoneyShopPanel imports the namespace and uses nothing of it.
namespace DG.Tweening
{
    internal static class DOTween
    {
    }
}
