/*
 * Plays a full-screen video ad described by DataMgr's qingkongAdInfo and counts down its duration.
 * OnEnter routes the video into a temporary RenderTexture, fills the UI through InitUI, stops game
 * music when the preference allows it, and reports an exposure. Update counts down both the ad
 * time and a five-second load window. If the video has never played by the end of that window, the
 * panel toasts, resumes music, pops itself and runs the failure callback. When the countdown ends,
 * the compact panel gives way to the full one with a close button. OnClose and a load failure both
 * resume music only if OnEnter stopped it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

//agd-scene-announce
public class QingkongAd:BasePanel {
	public GameObject btnMusicOpen;
	public GameObject btnMusicClose;
	public Text timeVal;
	/// <summary>
	/// Seconds left in the ad, set from adInfo.duration by InitUI and lowered each frame while
	/// positive; OnResume plays the video only while it is above zero.
	/// </summary>
	float time;//倒计时
	public GameObject btnClose;
	/// <summary>
	/// Grace period before Update treats a video that is not playing as a load failure.
	/// </summary>
	float delayTime = 5f;

	public VideoPlayer vp;
	public RawImage ri;

	public Text adTitleVal_s;    //标题
	public Text adDescVal_s;     //描述文本
	public Image adAvatar_s;     //广告头像
	public GameObject btnDetail_s;//查看详情
	public GameObject btnDownload_s;//去下载

	public Text adDescVal_l;   //描述文本
	public Image adAvatar_l;     //广告头像
	public GameObject btnDetail_l;//查看详情
	public GameObject btnDownload_l;//去下载

    public GameObject adPanel_s;//简版
    public GameObject adPanel_l;//全屏

    /// <summary>
    /// Indexed 0 to 4 by InitUI, so each star array needs at least five entries.
    /// </summary>
    public GameObject[] ysList_s;
    public GameObject[] gsList_s;
    public Text commentVal_s;
    public Text commentVal_l;

	private QingkongAdConfig adInfo;//广告信息
	private Action closeCallBack;
    private Action failCallback;
	private bool isNeedStopMusic;

	//agd-func-announce
    private bool isLoadOK;
	public override void OnEnter(Action f1 = null, Action f2 = null)
	{
		gameObject.SetActive(true);
        // Both flags are reset on every entry, so each showing gets a fresh five-second failure
        // window.
        delayTime = 5;
        isLoadOK = false;
        adInfo = DataMgr.Instance.qingkongAdInfo;
		btnClose.SetActive(false);

        adPanel_s.SetActive(true);
        adPanel_l.SetActive(false);

		this.closeCallBack = f1;
        this.failCallback = f2;
		// Music is stopped only when the preference is 1 (the default when unset), and the same
		// flag decides whether OnClose or a load failure resumes it.
		int music_enabled=PlayerPrefs.GetInt("music_enabled",1);
		isNeedStopMusic = music_enabled == 1;

		//1.加载广告
		//广告视频 targetTexture 与 RawImage 绑定
		RenderTexture rt=RenderTexture.GetTemporary(Screen.width,Screen.height,0,RenderTextureFormat.ARGB32);
		ri.texture= rt;
		vp.targetTexture=rt;

		//2.菜单栏选项 UI赋值
		InitUI();

		// Runs after isNeedStopMusic is set above, so the music preference is already known.
		StopGameMusic();
        //3.发送曝光数据
        NetWorkMgr.Instance.QingkongAdExposeUrl();
    }

	public override void OnResume()
	{
		base.OnResume();
		// Once the countdown has finished, returning to this panel leaves the video paused on the
		// full panel.
		if (time > 0) {
			vp.Play ();
		} else {
			vp.Pause ();
		}
	}
	public override void OnPause()
	{
		vp.Pause ();
	}
	public override void OnExit()
	{
		base.OnExit();
		// 释放OnEnter申请的临时RenderTexture, 下次进入重新申请
		RenderTexture.ReleaseTemporary(vp.targetTexture);
	}

	private void StopGameMusic()
	{
		if (isNeedStopMusic) {
			SoundMgr.Instance.StopMusic();
		}
	}
	private void ResumeGameMusic()
	{
		if (isNeedStopMusic) {
			SoundMgr.Instance.ResumeMusic();
		}
	}

	void Update()
	{
		if (time > 0) {
			time -= Time.deltaTime;
		}
        if(delayTime>0)
        {
            delayTime -= Time.deltaTime;
        }
        else
        {
            // After the window expires, this fires on any frame where the video is not playing and
            // was never seen playing; once isLoadOK becomes true it stays true until the next
            // entry.
            if(vp.isPlaying==false && isLoadOK==false)
            {
                //加载失败
                LTToastManager.Instance.ShowToast("广告加载失败");
                ResumeGameMusic();
                UIMgr.Instance.PopPanel();
                if(failCallback!=null)
                {
                    failCallback();
                }
            }
        }
        if(vp.isPlaying)
        {
            isLoadOK = true;
        }
		UpdateUI ();
	}
	public void UpdateUI()
	{
		//agd-scene-close-show
		if (adInfo.duration - time >= 30) {
			btnClose.SetActive (true);
		}
		// The cast truncates, so 4.7 seconds shows as 4.
		timeVal.text = "" + (int)time;
		if(time<=0)
		{
            adPanel_s.SetActive(false);
            adPanel_l.SetActive(true);
			btnClose.SetActive (true);
		}
	}
	public void InitUI()
	{
		//广告视频 获取URL
		vp.url = adInfo.pictures [0];
		// Type 1 shows the detail buttons and type 2 the download buttons; any other type leaves
		// both as they were.
		if (adInfo.type == 1) {
			btnDetail_s.SetActive (true);
			btnDownload_s.SetActive (false);

            btnDetail_l.SetActive(true);
            btnDownload_l.SetActive(false);
		}
		if (adInfo.type == 2) {
			btnDetail_s.SetActive (false);
			btnDownload_s.SetActive (true);

            btnDetail_l.SetActive(false);
            btnDownload_l.SetActive(true);
		}
		//agd-scene-specified
		time = adInfo.duration;
		timeVal.text = "" + (int)time;
		adTitleVal_s.text = adInfo.nick_name;
		adDescVal_s.text = adInfo.describe;
		adDescVal_l.text = adInfo.describe;

		//默认开启视频声音
		vp.SetDirectAudioMute (0, false);
		btnMusicOpen.SetActive (true);
		btnMusicClose.SetActive (false);

		// The avatar loads asynchronously, and the sprites change only if the download reports no
		// error.
		StartCoroutine (SetAdAvatar (adInfo.avatar_img));

        commentVal_s.text = adInfo.comments + "个评分";
        commentVal_l.text = "(" + adInfo.comments + ")";
        // With grade 3, entries 0 to 2 show the ys objects and entries 3 and 4 show the gs
        // objects.
        for (int i = 0; i < 5; i++)
        {
            if(i<adInfo.grade)
            {
                ysList_s[i].SetActive(true);
                gsList_s[i].SetActive(false);
            }
            else
            {
                ysList_s[i].SetActive(false);
                gsList_s[i].SetActive(true);
            }
        }
	}
	private IEnumerator SetAdAvatar(string url)
	{
		WWW www = new WWW (url);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			Texture2D texture = www.texture;
			// Each sprite covers the whole downloaded texture with its pivot at the bottom-left
			// corner.
			adAvatar_s.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height),new Vector2 (0, 0));
			adAvatar_l.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height),new Vector2 (0, 0));
		}
	}

	public void OnClose()
	{
		ResumeGameMusic();
		UIMgr.Instance.PopPanel ();
		if(closeCallBack!=null)
		{
			closeCallBack();
			// Cleared after the call so that a repeated OnClose does not run the callback twice.
			closeCallBack=null;
		}
	}

	//开启视频声音
	public void OnMusicOpen()
	{
		btnMusicOpen.SetActive (true);
		btnMusicClose.SetActive (false);
		vp.SetDirectAudioMute (0, false);
	}
	//关闭视频声音
	public void OnMusicClose()
	{
		btnMusicOpen.SetActive (false);
		btnMusicClose.SetActive (true);
		vp.SetDirectAudioMute (0, true);
	}

	/*
     * 点击下载广告
     */
	public void OpenURL()
	{
		//点击统计
		NetWorkMgr.Instance.QingkongAdClickUrl();
		
        // Type 2 opens jump_url in the external browser; every other type pushes the in-app web
        // view, which loads the same jump_url.
        if(adInfo.type==2)
        {
            //跳转浏览器
            Application.OpenURL(this.adInfo.jump_url);
        }
        else
        {
            //这里打开内置浏览器
            UIMgr.Instance.PushPanel("QingkongAdWebView");
        }
	}

}
