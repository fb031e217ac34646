/*
 * Pushes the reward, continue and lose panels and the in-house ad onto a signed-in game scene,
 * following each through its video, timer or restart. Timings come from Program.Wait: the in-house
 * video can be closed after 30 seconds, an unanswered award restarts after 5 seconds and a lost
 * level restarts after 1.8. Ad SDK calls are read from the Android call list, and sounds, URLs and
 * web-view layout from the captured console.
 */
using GameVanilla.Game.Common;
using GameVanilla.Game.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PanelTests : GameTest
{
    // Watches the in-house video to its close button, then closes it.
    private static void WatchAd()
    {
        // 30.1 seconds is just past the point where the close button appears, which the ad test
        // below places between 29.9 and 30.1.
        Program.Wait(30.1f);
        Find<QingkongAd>("QingkongAd").OnClose();
        Program.Wait(0);
    }

    [Fact]
    public void RedPocketPaysAfterTheVideo()
    {
        SignIn("pocket");
        RedPocket pocket = Push<RedPocket>("RedPocket");
        // Opening the pocket preloads both its video and its interstitial ad, and plays its sound.
        AssertCalled("loadAd(ad-1-video)");
        AssertCalled("loadAd(ad-1-interstitial)");
        Assert.Contains("play RedPocket", log.ToString());
        pocket.OpenRedPocket();
        WatchAd();
        // The award comes after the video is closed: today's count rises to 1 and the pocket
        // hides.
        Assert.Equal(1, DataMgr.Instance.userinfo.today_red_pocket_level_count);
        Assert.NotNull(GameObject.Find("Congratulation"));
        Assert.False(pocket.gameObject.activeSelf);
    }

    [Fact]
    public void RedPocketStopsAtFiftyADay()
    {
        SignIn("pocket");
        // At 50 claims today the pocket refuses with a toast and shows no ad.
        DataMgr.Instance.userinfo.today_red_pocket_level_count = 50;
        Push<RedPocket>("RedPocket").OpenRedPocket();
        Assert.Equal("今日红包领取数量已达上限", Toast());
        Assert.Null(GameObject.Find("QingkongAd"));
    }

    [Fact]
    public void RedPocketRestartsWhenTheAwardDoesNotAnswerInFiveSeconds()
    {
        SignIn("pocket");
        RedPocket pocket = Push<RedPocket>("RedPocket");
        pocket.OpenRedPocket();
        Program.Wait(0);
        // With the server stopped, the award request made on closing the ad gets no answer; at 4.9
        // seconds there is still no reload, and by 5.1 the scene has loaded a third time.
        server.Stop();
        Find<QingkongAd>("QingkongAd").OnClose();
        Program.Wait(4.9f);
        Assert.Equal(2, scenesLoaded);
        Program.Wait(0.2f);
        Assert.Equal(3, scenesLoaded);
        Assert.False(pocket.gameObject.activeSelf);
    }

    [Fact]
    public void ClosingRedPocketShowsTheInterstitialThenRestarts()
    {
        SignIn("pocket");
        Push<RedPocket>("RedPocket").ClosePanel();
        Program.Wait(0.1f);
        // Closing shows interstitial 1 and restarts the scene within 0.1 seconds.
        AssertCalled("showAd(1)");
        Assert.Equal(3, scenesLoaded);
    }

    [Fact]
    public void NoviceRedPocketLeadsToTheGuideAndTheLevelGoals()
    {
        SignIn("novice");
        NoviceRedpocket novice = Push<NoviceRedpocket>("NoviceRedpocket");
        AssertCalled("loadAd(ad-1-banner)");
        novice.OpenRedpocket();
        Program.Wait(0);
        // The novice pocket credits 0.3 without a video; closing the congratulation and then the
        // guide opens the level goals.
        Assert.Equal(0.3f, DataMgr.Instance.userinfo.coin);
        Assert.False(novice.gameObject.activeSelf);
        Find<BasePanel>("Congratulation").Close();
        Find<BasePanel>("GuidePanel").Close();
        Assert.Contains("GameScene.OpenLevelGoalsPopup", log.ToString());
    }

    [Fact]
    public void ContinueOfferContinuesAfterTheVideo()
    {
        SignIn("more");
        MoreChoice more = Push<MoreChoice>("MoreChoice");
        Assert.True(more.BgChoice.activeSelf);
        Assert.False(more.BgTime.activeSelf);
        // On the default level type the choice view shows and ad 3 is shown at once.
        AssertCalled("showAd(3)");
        more.GetMoreBalls();
        WatchAd();
        Assert.Contains("GameScene.Continue", log.ToString());
        // After the video the game continues, item_5 is used and the banner for slot 4 loads.
        AssertCalled("useItem(item_5)");
        AssertCalled("loadAd(ad-4-banner)");
        Assert.False(more.gameObject.activeSelf);
    }

    [Fact]
    public void TimeLevelsShowTheTimeOfferAndClosingLoses()
    {
        SignIn("more");
        // A time limit shows BgTime instead, and closing fails level 1 and plays the lose sound.
        GameScene.Instance.level.limitType = LimitType.Time;
        MoreChoice more = Push<MoreChoice>("MoreChoice");
        Assert.False(more.BgChoice.activeSelf);
        Assert.True(more.BgTime.activeSelf);
        more.ClosePanel();
        Program.Wait(0);
        AssertCalled("failLevel(1)");
        Assert.Contains("play Lose", log.ToString());
        Assert.False(more.gameObject.activeSelf);
    }

    [Fact]
    public void LoseRestartsAfterOnePointEightSeconds()
    {
        SignIn("lose");
        Push<Lose>("Lose").OnBtnRestart();
        // At 1.7 seconds the panel is gone but no reload has happened; by 1.9 the third load has.
        Program.Wait(1.7f);
        Assert.Equal(2, scenesLoaded);
        Assert.Null(GameObject.Find("Lose"));
        Program.Wait(0.2f);
        Assert.Equal(3, scenesLoaded);
    }

    [Fact]
    public void InHouseAdShowsItsOfferCountsDownAndMutes()
    {
        SignIn("ad");
        ADMgr.Instance.Show(2);
        Program.Wait(0);
        QingkongAd ad = Find<QingkongAd>("QingkongAd");
        Assert.Equal(1, server.exposeHits);
        Assert.Equal("开心消消乐园|1280个评分|(1280)", ad.adTitleVal_s.text + "|" + ad.commentVal_s.text + "|" + ad.commentVal_l.text);
        // Index 3 is active only in ysList_s and index 4 only in gsList_s.
        Assert.True(ad.ysList_s[3].activeSelf && ad.gsList_s[4].activeSelf);
        Assert.False(ad.ysList_s[4].activeSelf || ad.gsList_s[3].activeSelf);
        Assert.True(ad.btnDetail_s.activeSelf);
        Assert.False(ad.btnDownload_s.activeSelf);
        // At 29.9 seconds the close button is still hidden and the timer reads 10; at 30.1 it
        // appears along with the small panel.
        Program.Wait(29.9f);
        Assert.False(ad.btnClose.activeSelf);
        Assert.Equal("10", ad.timeVal.text);
        Program.Wait(0.2f);
        Assert.True(ad.btnClose.activeSelf);
        Assert.True(ad.adPanel_s.activeSelf);
        // Ten seconds later the small panel gives way to the large one.
        Program.Wait(10);
        Assert.False(ad.adPanel_s.activeSelf);
        Assert.True(ad.adPanel_l.activeSelf);
        ad.OnMusicClose();
        // Muting goes through the VideoPlayer's direct audio mute and shows btnMusicClose.
        Assert.True(ad.vp.GetDirectAudioMute(0) && ad.btnMusicClose.activeSelf);
        ad.OnMusicOpen();
        Assert.False(ad.vp.GetDirectAudioMute(0) || ad.btnMusicClose.activeSelf);
    }

    [Fact]
    public void InHouseAdFailsWhenItsVideoDoesNotPlay()
    {
        SignIn("ad");
        DataMgr.Instance.qingkongAdInfo.pictures[0] = server.url + "missing.mp4";
        bool failed = false;
        ADMgr.Instance.Show(2, null, () => failed = true);
        Program.Wait(4.9f);
        Assert.False(failed);
        Program.Wait(0.2f);
        Assert.True(failed);
        Assert.Equal("广告加载失败", Toast());
        Assert.Null(GameObject.Find("QingkongAd"));
        Assert.True(SoundMgr.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.Empty(RenderTexture.temporaries);
    }

    [Fact]
    public void ClickingTheAdOpensTheWebViewOrTheBrowser()
    {
        SignIn("ad");
        ADMgr.Instance.Show(2);
        Program.Wait(0);
        QingkongAd ad = Find<QingkongAd>("QingkongAd");
        ad.OpenURL();
        Assert.Equal(1, server.clickHits);
        Assert.NotNull(GameObject.Find("QingkongAdWebView"));
        Find<QingkongAdWebView>("QingkongAdWebView").OnClose();
        DataMgr.Instance.qingkongAdInfo.type = 2;
        ad.OpenURL();
        Assert.Contains("OpenURL " + server.url + "ad/page.html", log.ToString());
        Assert.Null(GameObject.Find("QingkongAdWebView"));
    }

    [Fact]
    public void WebViewLoadsTheAdBelowTheTopBarAndGoesBack()
    {
        SignIn("ad");
        QingkongAdWebView web = Push<QingkongAdWebView>("QingkongAdWebView");
        Assert.Equal("开心消消乐园", web.title.text);
        web.OnBack();
        Assert.False(web.gameObject.activeSelf);
        // The 200-high bar becomes a 150-pixel offset, a 1080/1440 ratio, and the page fills the
        // remaining 1770 pixels of height.
        web.bgTop.GetComponent<RectTransform>().sizeDelta = new Vector2(1440, 200);
        // Reloading GameScene and pushing the panel again re-runs its layout with the changed bar.
        SceneManager.LoadScene("GameScene");
        Program.Wait(0);
        UIMgr.Instance.PushPanel("QingkongAdWebView");
        Assert.Contains("UniWebView.Load " + server.url + "ad/page.html in (x:0, y:150, width:1080, height:1770)", log.ToString());
        Assert.EndsWith("UniWebView.Show", log.ToString().TrimEnd());
    }

    [Theory]
    [InlineData(1, "p")]
    [InlineData(2, "u")]
    [InlineData(3, "h")]
    [InlineData(4, "")]
    public void TextPanelShowsTheTextOfItsIndex(int index, string text)
    {
        // Needs no sign-in; indexes 1 to 3 pick the privacy policy, user agreement and help texts,
        // and index 4 leaves the text empty.
        DataMgr.Instance.textconfig = new TextConfig { index = index, privacy_policy = "p", user_agreement = "u", help = "h" };
        TextPanel panel = Push<TextPanel>("TextPanel");
        Assert.Equal(text, panel.Dictext.text);
        panel.OnClickClose();
        Assert.False(panel.gameObject.activeSelf);
    }
}
