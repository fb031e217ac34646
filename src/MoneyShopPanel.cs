/*
 * Withdraw panel where the player picks one of six amounts from withdrawColumnConfig and requests
 * a payout. OnEnter registers for user-info changes, preselects an amount and refreshes the
 * balance. Check0 to Check5 set amount and move the check marker onto the matching button.
 * SendMoneyNow requires a linked Wx account and enough balance, and OnClose runs the caller's
 * callback in place of popping the panel.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoneyShopPanel : BasePanel
{
    public Text moneyVal;
    public GameObject[] btns;
    public GameObject check;
    public GameObject btnBindWx;

    /// <summary>
    /// Holds the raw config value; SendMoneyNow divides it by 100 before comparing it with coin.
    /// </summary>
    public float amount; // 金额
    private Action closeCallback;

    public int idx;

    public override void OnEnter(Action f1 = null, Action f2 = null)
    {
        base.OnEnter();

        EventManager.Register(this, EventID.EVENT_CHANG_USER_INFO);
        amount = 0;
        // A player with is_novice_withdraw 1 starts on entry 1, since RefreshUI disables button 0
        // for them.
        if (MonoSingleton<DataMgr>.Instance.userinfo.is_novice_withdraw == 1)
        {
            Check1();
        }
        else
        {
            Check0();
        }

        RefreshUI();
        // Replaces any callback left from an earlier opening or from SetCloseCallback.
        closeCallback = f1;
    }


    private bool isBindWx()
    {
        // False only when both openid and nickname contain "Guest_", as GuestLogin sets both to
        // the same guest id.
        return !MonoSingleton<DataMgr>.Instance.userinfo.openid.Contains("Guest_")
               || !MonoSingleton<DataMgr>.Instance.userinfo.nickname.Contains("Guest_");
    }

    private void RefreshUI()
    {
        moneyVal.text = "<b>" + MonoSingleton<DataMgr>.Instance.userinfo.coin.ToString("f2") + "元</b>";

        if (MonoSingleton<DataMgr>.Instance.userinfo.is_novice_withdraw == 1)
        {
            btns[0].GetComponent<Button>().interactable = false;
        }
        else
        {
            btns[0].GetComponent<Button>().interactable = true;
        }

        if (isBindWx())
        {
            btnBindWx.SetActive(false);
        }
        else
        {
            btnBindWx.SetActive(true);
        }
    }

    public void SetCloseCallback(Action callback = null)
    {
        closeCallback = callback;
    }

    public void Check0()
    {
        amount = MonoSingleton<DataMgr>.Instance.withdrawColumnConfig[0];
        // Each CheckN uses index N of both withdrawColumnConfig and btns, so both need at least
        // N+1 entries.
        check.transform.position = btns[0].transform.position;
    }

    public void Check1()
    {
        amount = MonoSingleton<DataMgr>.Instance.withdrawColumnConfig[1];
        check.transform.position = btns[1].transform.position;
    }

    public void Check2()
    {
        amount = MonoSingleton<DataMgr>.Instance.withdrawColumnConfig[2];
        check.transform.position = btns[2].transform.position;
    }

    public void Check3()
    {
        amount = MonoSingleton<DataMgr>.Instance.withdrawColumnConfig[3];
        check.transform.position = btns[3].transform.position;
    }

    public void Check4()
    {
        amount = MonoSingleton<DataMgr>.Instance.withdrawColumnConfig[4];
        check.transform.position = btns[4].transform.position;
    }

    public void Check5()
    {
        amount = MonoSingleton<DataMgr>.Instance.withdrawColumnConfig[5];
        check.transform.position = btns[5].transform.position;
    }

    public void ShowOrderDetail()
    {
        MonoSingleton<NetWorkMgr>.Instance.getOrderDetails(() => { MonoSingleton<UIMgr>.Instance.PushPanel("OrderDetail"); });
    }

    public void SendMoneyNow()
    {
        if (!isBindWx())
        {
            MonoSingleton<LTToastManager>.Instance.ShowToast("绑定微信，才能提现");
            return;
        }
        // Example: amount 500 becomes 5.00 to compare against coin; with coin 4.2 the toast shows
        // and nothing is sent.
        if (amount / 100f > MonoSingleton<DataMgr>.Instance.userinfo.coin)
        {
            MonoSingleton<LTToastManager>.Instance.ShowToast("余额不足");
            Debug.Log("余额不足");
            return;
        }

        MonoSingleton<NetWorkMgr>.Instance.sendMoneyNew(amount / 100f, null);
    }

    /// EventObserver接口
    public override void HandleEvent(EventData resp)
    {
        RefreshUI();
    }

    /// 关闭
    public void OnClose()
    {
        MonoSingleton<SoundMgr>.Instance.PlayAudio("PopupClose");

        // A caller-supplied callback replaces popping, so popping is left to that caller.
        if (closeCallback != null)
        {
            closeCallback();
            return;
        }

        MonoSingleton<UIMgr>.Instance.PopPanel();
    }


    /// 绑定微信
    public void BindWx()
    {
        // Android only: calls bindWx on the running activity.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("bindWx");
    }
}
