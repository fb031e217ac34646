/*
 * Top bar showing the player's coin balance, refreshed on each user-info change event, with
 * buttons that push the homepage and withdraw panels.
 */
using UnityEngine.UI;
using UnityEngine;

public class MainTop : MonoBehaviour, EventObserver
{
    public Text levelVal;
    public Text cashVal;
    public Button btn_tx;
    public GameObject CoinBg;

    void Start()
    {
        EventManager.Register(this, EventID.EVENT_CHANG_USER_INFO);
        RefreshUI();
    }

    // 界面刷新
    private void RefreshUI()
    {
        // Shows two decimals, so coin 3.5 appears as "3.50元". CoinBg is hidden when AppStoreSign
        // is "1" and is never reshown here.
        cashVal.text = "<b>" + MonoSingleton<DataMgr>.Instance.userinfo.coin.ToString("f2") + "元</b>";
        if (MonoSingleton<DataMgr>.Instance.AppStoreSign == "1")
        {
            CoinBg.SetActive(false);
        }
    }

    // 打开主页
    public void ShowHomepage()
    {
        MonoSingleton<UIMgr>.Instance.PushPanel("HomepagePanel");
    }

    // 打开提现功能
    public void OnClickWithdraw()
    {
        MonoSingleton<UIMgr>.Instance.PushPanel("MoneyShopPanel");
    }

    /// EventObserver接口
    public void HandleEvent(EventData resp)
    {
        RefreshUI();
    }

    public void OnDestroy()
    {
        // Unregisters so the event manager stops calling this destroyed object.
        EventManager.Remove(this);
    }
}
