using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
    [Fact]
    public void StartShowsConsentThenAsksTheActivityToSignIn()
    {
        // With sign "1" and no stored consent, the consent panel and ImgYsx show, the login button
        // stays hidden and the activity is asked for refreshToken.
        server.data["app_store_sign"]["1"] = "1";
        Login login = StartLogin();
        Assert.Equal("1", DataMgr.Instance.AppStoreSign);
        Assert.True(login.YsPanel.activeSelf);
        Assert.True(login.ImgYsx.activeSelf);
        Assert.False(login.btnLogin.activeSelf);
        AssertCalled("refreshToken()");
    }

    [Fact]
    public void StoredConsentAndPrivacyKeysHideTheirPanels()
    {
        server.data["app_store_sign"]["1"] = "1";
        // Stored values for both keys hide both panels.
        PlayerPrefs.SetString("协议", "同意");
        PlayerPrefs.SetString("隐私栏", "显示");
        Login login = StartLogin();
        Assert.False(login.YsPanel.activeSelf);
        Assert.False(login.ImgYsx.activeSelf);
    }

    [Fact]
    public void OtherPlatformsMakeNoRequest()
    {
        // For a platform value outside the handled ones, no app-store sign is fetched and no
        // activity call is made.
        Application.platform = (RuntimePlatform)99;
        StartLogin();
        Assert.Null(DataMgr.Instance.AppStoreSign);
        Assert.Empty(AndroidJavaObject.calls);
    }

    [Fact]
    public void IPhoneShowsTheSignInButtonsWithoutTheActivity()
    {
        // On iPhone both buttons show directly and no Android call is made.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Login login = StartLogin();
        Assert.True(login.btnLogin.activeSelf && login.btnGuest.activeSelf);
        Assert.Empty(AndroidJavaObject.calls);
    }

    [Fact]
    public void NewerVersionWaitsForTheUpdateAndCloseResumesSignIn()
    {
        // A server version of 11 is newer than the app's default, so no refreshToken call happens
        // until the update panel is closed.
        server.data["version_code"] = 11;
        Login login = StartLogin();
        Assert.Empty(AndroidJavaObject.calls);
        login.UpdateGame();
        AssertCalled("StartUpdateGame(" + server.url + "download/game.apk, 11)");
        login.CloseUpdateAPK();
        AssertCalled("refreshToken()");
    }

    [Fact]
    public void VersionCodeIsTheVersionTimesTen()
    {
        server.data["version_code"] = 11;
        // Version "1.1" gives code 11, equal to the server's, so sign-in goes ahead without an
        // update prompt.
        Application.version = "1.1";
        StartLogin();
        Assert.Equal(11, DataMgr.Instance.versionCode);
        AssertCalled("refreshToken()");
    }

    [Fact]
    public void WeChatSignInRunsTheChainIntoGameScene()
    {
        Login login = StartLogin();
        login.WxLogin();
        AssertCalled("wxLogin()");
        // The string's fields are copied to the account: nickname and headimgurl from the JSON,
        // then channel, device_id, model and is_root.
        login.WxLoginSuccess("{\"openid\":\"wx_demo\",\"nickname\":\"阿明\",\"headimgurl\":\"h.png\"}|wx|dev-1|Mi 10|1");
        Program.Wait(0.2f);
        Assert.Equal("dev-1", DataMgr.Instance.deviceId);
        Assert.Equal("Mi 10", DataMgr.Instance.deviceModel);
        JToken account = server.data["accounts"]["wx_demo"];
        string[] fields = { "nickname", "headimgurl", "channel", "device_id", "model", "is_root" };
        Assert.Equal("阿明|h.png|wx|dev-1|Mi 10|1", string.Join("|", fields.Select(k => (string)account[k])));
        Assert.Equal(12.5f, DataMgr.Instance.userinfo.coin);
        Assert.Equal("ad-4-video", DataMgr.Instance.GetAdIdByAdIndex(4, 2));
        Assert.Equal("1", DataMgr.Instance.configData["8"]);
        Assert.Equal("0", DataMgr.Instance.configData["ad_review"]);
        Assert.Equal(50, DataMgr.Instance.withdrawColumnConfig[1]);
        // Loading stops at 99%, and the login scene is gone once GameScene has loaded.
        Assert.Equal(0.99f, login.bar.fillAmount);
        Assert.Equal("<b>资源加载中...99%</b>", login.progressVal.text);
        Assert.NotNull(GameObject.Find("MainTop"));
        Assert.Null(GameObject.Find("Login"));
    }

    [Fact]
    public void StartGameLoadsTheSceneOnce()
    {
        Login login = SignIn("wx_demo");
        // A second success after sign-in loads no further scene, so the count stays at 2.
        login.WxLoginSuccess("{\"openid\":\"wx_demo\"}|wx|dev-1|Mi 10|1");
        Program.Wait(0.2f);
        Assert.Equal(2, scenesLoaded);
    }

    [Fact]
    public void GuestSignInMakesAnIdOnceAndKeepsIt()
    {
        Login login = StartLogin();
        login.GuestLogin();
        string id = PlayerPrefs.GetString("sgxxl_guest_openid");
        // The guest id is "Guest_", 24 letters and a number, saved before any request and reused
        // by the next guest sign-in.
        Assert.Matches("^Guest_[A-Za-z]{24}[0-9]+$", id);
        Program.Wait(0.2f);
        Assert.Equal(id, DataMgr.Instance.userinfo.openid);
        // Guests are stored with model guest_phone.
        Assert.Equal("guest_phone", (string)server.data["accounts"][id]["model"]);
        StartLogin().GuestLogin();
        Assert.Equal(id, PlayerPrefs.GetString("sgxxl_guest_openid"));
    }

    [Fact]
    public void AutoSignInFailureShowsTheButtonsOrUsesTheKeptGuest()
    {
        Login login = StartLogin();
        // With no kept guest id, a failed auto sign-in shows both buttons; with one, it signs that
        // guest in.
        login.WxAutoLoginFail();
        Assert.True(login.btnLogin.activeSelf && login.btnGuest.activeSelf);
        PlayerPrefs.SetString("sgxxl_guest_openid", "Guest_kept");
        login.WxAutoLoginFail();
        Program.Wait(0.2f);
        Assert.Equal("Guest_kept", DataMgr.Instance.userinfo.openid);
    }

    [Fact]
    public void PrivacyPolicyAndUserAgreementShowTheirTexts()
    {
        Login login = StartLogin();
        login.OnClickSecret();
        Program.Wait(0);
        Assert.Equal((string)server.data["texts"]["privacy_policy"], login.Dictext.text);
        // HideText hides the text panel and empties its text.
        login.HideText();
        Assert.False(login.textPanel.activeSelf);
        Assert.Equal("", login.Dictext.text);
        login.OnClickAgreement();
        Program.Wait(0);
        Assert.True(login.textPanel.activeSelf);
        Assert.Equal((string)server.data["texts"]["user_agreement"], login.Dictext.text);
    }

    [Fact]
    public void OkClickStoresConsentAndQuitGameQuits()
    {
        Login login = StartLogin();
        // OkClick hides the consent panel and stores the consent key.
        login.OkClick();
        Assert.False(login.YsPanel.activeSelf);
        Assert.True(PlayerPrefs.HasKey("协议"));
        bool quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed again because Application.quitting is reached through the type
        // and would outlive this test.
        Application.quitting += onQuit;
        login.QuitGame();
        Application.quitting -= onQuit;
        Assert.True(quit);
    }
}
