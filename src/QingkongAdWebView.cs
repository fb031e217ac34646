/*
 * Shows the ad's jump_url in a UniWebView placed below the top bar, with the ad's nick_name as the
 * title. The web view is created and sized on the first entry only, then reused and reloaded on
 * each later entry. OnClose and OnBack behave the same way: each hides the view and pops the
 * panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QingkongAdWebView : BasePanel
{
    public Text title;
    private UniWebView webView;
    public Image bgTop;
    public override void OnEnter(Action f1 = null, Action f2 = null)
    {
        gameObject.SetActive(true);
        title.text = DataMgr.Instance.qingkongAdInfo.nick_name;

        //加载网址
        if (webView == null)
        {
            // The smaller of the two ratios against 1440x2560 scales the bar's layout height to
            // pixels. For example, on 1080x1920 both ratios are 0.75, so a 200-unit bar puts the
            // frame at y=150 with a height of 1770.
            float widthRatio = Screen.width / 1440.0f;
            float heightRatio = Screen.height / 2560.0f;
            float ratio = 1;
            if(widthRatio>heightRatio)
            {
                ratio=heightRatio;
            }
            else
            {
                ratio = widthRatio;
            }
            GameObject webViewgo = new GameObject("UniWebView");
            webViewgo.transform.position = new Vector3(0,0,0);
            webView = webViewgo.AddComponent<UniWebView>();
            webView.Frame = new Rect(0, bgTop.gameObject.GetComponent<RectTransform>().rect.height * ratio, Screen.width, Screen.height - bgTop.gameObject.GetComponent<RectTransform>().rect.height* ratio);
        }
        webView.Load(DataMgr.Instance.qingkongAdInfo.jump_url);
        webView.Show();
    }

    public void OnClose()
    {
        webView.Hide();
        UIMgr.Instance.PopPanel();
    }
    public void OnBack()
    {
        webView.Hide();
        UIMgr.Instance.PopPanel();
    }
}
