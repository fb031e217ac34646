/*
 * Timed red-pocket box in the top bar, with four states: hidden, counting down, ready to get, or
 * used up. RefreshUI picks the state from AppStoreSign, time_red_pocket_limit and the time since
 * red_pocket_time, and reruns on each user-info event. ShowBoxTiming starts a countdown of 180
 * minus that elapsed time, which Update runs down each frame and hands back to RefreshUI when it
 * ends. OpenBox asks the server for the award and then pushes CongratulationDrop.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MyTopPanel : MonoBehaviour, EventObserver
{
    public GameObject box_BgTimeVal;

    public Text box_TimeVal;
    public Image box_TimesOut;
    public GameObject box_BtnGet;
    public Image box_Open;
    private float box_cdTime;

    void Start()
    {
        EventManager.Register(this, EventID.EVENT_CHANG_USER_INFO);
        RefreshUI();
    }

    public void OpenBox()
    {
        MonoSingleton<NetWorkMgr>.Instance.getTimeRedPocketAwards(() =>
        {
            MonoSingleton<UIMgr>.Instance.PushPanel("CongratulationDrop");
        });
    }

    private void HideBox()
    {
        box_BgTimeVal.SetActive(false);
        box_Open.gameObject.SetActive(false);
        box_BtnGet.SetActive(false);
        box_TimesOut.gameObject.SetActive(false);
    }

    private void ShowBoxGet()
    {
        box_BgTimeVal.SetActive(false);
        box_Open.gameObject.SetActive(false);
        box_BtnGet.SetActive(true);
        box_TimesOut.gameObject.SetActive(false);
    }

    private void ShowBoxTimesOut()
    {
        box_BgTimeVal.SetActive(false);
        box_Open.gameObject.SetActive(true);
        box_BtnGet.SetActive(false);
        box_TimesOut.gameObject.SetActive(true);
    }

    private void ShowBoxTiming()
    {
        box_BgTimeVal.SetActive(true);
        box_Open.gameObject.SetActive(true);
        box_BtnGet.SetActive(false);
        box_TimesOut.gameObject.SetActive(false);
        int curTime = (int) Utils.ConvertDateTimeToLong(DateTime.Now);
        // Example: 100 elapsed since red_pocket_time leaves 80, shown as "01:20" from floor(80 /
        // 60) and 80 % 60.
        box_cdTime = 180 - (curTime - MonoSingleton<DataMgr>.Instance.userinfo.red_pocket_time);
        box_TimeVal.text = Mathf.Floor(box_cdTime / 60).ToString("00") + ":" + (box_cdTime % 60).ToString("00");
    }


    private void Update()
    {
        // Counts down only while positive; at 0.1 or less, RefreshUI chooses the next state.
        if (box_cdTime > 0)
        {
            box_cdTime -= Time.deltaTime;
            box_TimeVal.text = Mathf.Floor(box_cdTime / 60).ToString("00") + ":" + (box_cdTime % 60).ToString("00");
            if (box_cdTime <= 0.1f)
            {
                RefreshUI();
            }
        }
    }

    private void RefreshUI()
    {
        // AppStoreSign "1" hides every part of the box.
        if (MonoSingleton<DataMgr>.Instance.AppStoreSign == "1")
        {
            HideBox();
            return;
        }

        int curTime = (int) Utils.ConvertDateTimeToLong(DateTime.Now);

        // The limit is checked first, so a player at 30 or more sees the used-up state even inside
        // the 180 window.
        if (MonoSingleton<DataMgr>.Instance.userinfo.time_red_pocket_limit >= 30)
        {
            ShowBoxTimesOut();
        }
        else if (curTime - MonoSingleton<DataMgr>.Instance.userinfo.red_pocket_time < 180)
        {
            ShowBoxTiming();
        }
        else
        {
            ShowBoxGet();
        }
    }

    /// EventObserver接口
    public void HandleEvent(EventData resp)
    {
        RefreshUI();
    }

    private void OnDestroy()
    {
        EventManager.Remove(this);
    }
}
