using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameSceneTests : GameTest
{
    [Fact]
    public void MainTopShowsTheCoinAndFollowsUserInfo()
    {
        SignIn("wx_demo");
        MainTop top = Find<MainTop>("MainTop");
        // wx_demo signs in with a 12.50 balance, which the label shows with two decimals inside
        // bold tags.
        Assert.Equal("<b>12.50元</b>", top.cashVal.text);
        Assert.True(top.CoinBg.activeSelf);
        // The new-user red pocket adds 0.30, so once its reply lands the label, which follows
        // user-info changes, reads 12.80.
        NetWorkMgr.Instance.newUserRedPocket(null);
        Program.Wait(0);
        Assert.Equal("<b>12.80元</b>", top.cashVal.text);
        top.ShowHomepage();
        Assert.NotNull(GameObject.Find("HomepagePanel"));
        top.OnClickWithdraw();
        Assert.NotNull(GameObject.Find("MoneyShopPanel"));
    }

    [Fact]
    public void AppStoreSignHidesTheCoinAndTheBox()
    {
        // Set before sign-in, because the login screen fetches the sign and keeps it in
        // DataMgr.AppStoreSign.
        server.data["app_store_sign"]["1"] = "1";
        SignIn("wx_demo");
        Assert.False(Find<MainTop>("MainTop").CoinBg.activeSelf);
        MyTopPanel box = Find<MyTopPanel>("MyTopPanel");
        // With the sign on, none of the three box states is visible.
        Assert.False(box.box_BtnGet.activeSelf || box.box_BgTimeVal.activeSelf || box.box_Open.gameObject.activeSelf);
    }

    [Fact]
    public void RewardBoxClaimsThenCountsDownUntilItsLimit()
    {
        SignIn("box_user");
        MyTopPanel box = Find<MyTopPanel>("MyTopPanel");
        Assert.True(box.box_BtnGet.activeSelf);
        // box_user can claim at once; the claim credits 0.1 and switches the box from the claim
        // button to its countdown.
        box.OpenBox();
        Program.Wait(0);
        Assert.Equal(0.1f, DataMgr.Instance.userinfo.coin);
        Assert.NotNull(GameObject.Find("CongratulationDrop"));
        Assert.True(box.box_BgTimeVal.activeSelf);
        Assert.False(box.box_BtnGet.activeSelf);
        // Setting time_red_pocket_limit to 30 and dispatching the user-info change is enough for
        // the box to show box_TimesOut in place of the countdown.
        DataMgr.Instance.userinfo.time_red_pocket_limit = 30;
        EventManager.Dispatch(EventID.EVENT_CHANG_USER_INFO);
        Assert.True(box.box_TimesOut.gameObject.activeSelf);
        Assert.False(box.box_BgTimeVal.activeSelf);
    }

    [Fact]
    public void CountdownEndsInTheClaimButton()
    {
        SignIn("box_user");
        MyTopPanel box = Find<MyTopPanel>("MyTopPanel");
        // A claim 50 seconds ago leaves 02:10 on the clock, which fits a 180-second countdown;
        // 02:09 is also accepted in case a second ticks over before the text is read.
        DataMgr.Instance.userinfo.red_pocket_time = (int)Utils.ConvertDateTimeToLong(DateTime.Now) - 50;
        EventManager.Dispatch(EventID.EVENT_CHANG_USER_INFO);
        Assert.Matches("^02:(10|09)$", box.box_TimeVal.text);
        // Moving the stamp 130 seconds further back puts the claim 180 seconds ago, and the
        // 130-second wait lets the countdown run out, after which the claim button returns.
        DataMgr.Instance.userinfo.red_pocket_time -= 130;
        Program.Wait(130);
        Assert.True(box.box_BtnGet.activeSelf);
        Assert.False(box.box_BgTimeVal.activeSelf);
    }

    [Fact]
    public void ServerRefusalIsToastedAndRunsNoCallback()
    {
        SignIn("box_user");
        server.data["accounts"]["box_user"]["red_pocket_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Find<MyTopPanel>("MyTopPanel").OpenBox();
        Program.Wait(0);
        Assert.Equal("宝箱还在冷却中", Toast());
        Assert.Null(GameObject.Find("CongratulationDrop"));
        // The toast is gone within 2.1 seconds.
        Program.Wait(2.1f);
        Assert.Null(Toast());
    }

    [Fact]
    public void WithdrawShopPaysOutTheChosenAmount()
    {
        SignIn("wx_demo");
        MoneyShopPanel shop = Push<MoneyShopPanel>("MoneyShopPanel");
        // For wx_demo the first amount button is disabled and the preselected amount is 50.
        Assert.False(shop.btns[0].GetComponent<Button>().interactable);
        Assert.Equal(50, shop.amount);
        Assert.False(shop.btnBindWx.activeSelf);
        // After Check2, the payout takes 1.00 off the 12.50 balance and adds a fourth order to the
        // three that wx_demo already holds.
        shop.Check2();
        shop.SendMoneyNow();
        Program.Wait(0);
        Assert.Equal(11.5, (double)server.data["accounts"]["wx_demo"]["coin"]);
        Assert.Equal(4, server.data["accounts"]["wx_demo"]["orders"].Count());
        Assert.Equal("<b>11.50元</b>", shop.moneyVal.text);
    }

    [Fact]
    public void NoviceAmountIsOfferedOnce()
    {
        // A fresh account with balance 1 and no orders, for which the first button is enabled and
        // the amount starts at 30.
        server.data["accounts"]["novice"] = new JObject { ["openid"] = "novice", ["coin"] = 1, ["level"] = 1, ["orders"] = new JArray() };
        SignIn("novice");
        MoneyShopPanel shop = Push<MoneyShopPanel>("MoneyShopPanel");
        Assert.True(shop.btns[0].GetComponent<Button>().interactable);
        Assert.Equal(30, shop.amount);
        shop.SendMoneyNow();
        Program.Wait(0);
        Assert.Equal(1, DataMgr.Instance.userinfo.is_novice_withdraw);
        Assert.False(shop.btns[0].GetComponent<Button>().interactable);
        // Check0 selects the first amount again, and the server refuses a second novice withdrawal
        // with the toast below.
        shop.Check0();
        shop.SendMoneyNow();
        Program.Wait(0);
        Assert.Equal("新人提现只能一次", Toast());
    }

    [Fact]
    public void UnboundGuestAndShortBalanceAreRefused()
    {
        // A guest has no nickname, so the bind button shows and the withdrawal below is refused
        // with a toast before any wait, that is, without a server reply.
        StartLogin().GuestLogin();
        Program.Wait(0.2f);
        MoneyShopPanel shop = Push<MoneyShopPanel>("MoneyShopPanel");
        Assert.True(shop.btnBindWx.activeSelf);
        shop.SendMoneyNow();
        Assert.Equal("绑定微信，才能提现", Toast());
        shop.BindWx();
        AssertCalled("bindWx()");
        // Setting a nickname is enough to pass the binding check; the request then fails on the
        // guest's balance and no order is stored.
        DataMgr.Instance.userinfo.nickname = "阿明";
        shop.SendMoneyNow();
        Program.Wait(0);
        Assert.Equal("余额不足", Toast());
        Assert.Empty(server.data["accounts"][DataMgr.Instance.userinfo.openid]["orders"]);
    }

    [Fact]
    public void ShopCloseRunsTheCallersCallbackInsteadOfPopping()
    {
        SignIn("wx_demo");
        bool closed = false;
        // A close callback passed to PushPanel replaces the usual pop, so OnClose runs it and
        // leaves the panel active.
        UIMgr.Instance.PushPanel("MoneyShopPanel", () => closed = true);
        MoneyShopPanel shop = Find<MoneyShopPanel>("MoneyShopPanel");
        shop.OnClose();
        Assert.True(closed && shop.gameObject.activeSelf);
        // After SetCloseCallback is called with no callback, OnClose hides the panel.
        shop.SetCloseCallback();
        shop.OnClose();
        Assert.False(shop.gameObject.activeSelf);
    }

    [Fact]
    public void OrderListShowsEachStatus()
    {
        SignIn("wx_demo");
        Push<MoneyShopPanel>("MoneyShopPanel").ShowOrderDetail();
        Program.Wait(0);
        OrderDetail list = Find<OrderDetail>("OrderDetail");
        // wx_demo's first three stored orders are pending, paid and failed, in that order.
        OrderDetailItem[] items = list.orderDetailItems.Take(3).Select(o => o.GetComponent<OrderDetailItem>()).ToArray();
        Assert.Equal("<b>微信提现</b>|<b>申请中</b>|1.00元", items[0].name.text + "|" + items[0].status.text + "|" + items[0].cashVal.text);
        Assert.False(items[0].paymentTime.gameObject.activeSelf);
        Assert.Equal("<b><color=green>提现成功</color></b>", items[1].status.text);
        // Only the paid order shows a payment time, formatted from the stored Unix seconds.
        Assert.Equal("到账时间:" + Utils.ConvertLongToDateTime(1784003600).ToString("yyyy-MM-dd HH:mm:ss"), items[1].paymentTime.text);
        Assert.Equal("<b>其他</b>|<b><color=red>提现失败</color></b>|0.30元", items[2].name.text + "|" + items[2].status.text + "|" + items[2].cashVal.text);
        Assert.False(items[2].paymentTime.gameObject.activeSelf);
        // Three orders give a content height of 1850, the same as zero orders in the theory below.
        Assert.Equal(1850, list.contentTransform.sizeDelta.y);
        list.OnClose();
        Assert.False(list.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(0, 1850)]
    [InlineData(10, 2500)]
    public void OrderListHeightGrowsWithTheOrders(int count, int height)
    {
        SignIn("wx_demo");
        // Replaces the orders with count entries whose status alternates between 2 and 3; both
        // statuses show the same pending text.
        server.data["accounts"]["wx_demo"]["orders"] = new JArray(Enumerable.Range(0, count).Select(i => new JObject { ["status"] = 2 + i % 2 }));
        Push<MoneyShopPanel>("MoneyShopPanel").ShowOrderDetail();
        Program.Wait(0);
        OrderDetail list = Find<OrderDetail>("OrderDetail");
        // Zero orders give 1850 and ten give 2500, so the height has a floor that enough orders
        // grow past.
        Assert.Equal(height, list.contentTransform.sizeDelta.y);
        Assert.All(list.orderDetailItems.Take(count), o => Assert.Equal("<b>申请中</b>", o.GetComponent<OrderDetailItem>().status.text));
    }
}
