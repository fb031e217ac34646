/*
 * Reward panel that plays its own music and preloads three ads on entry. Below a daily count of
 * 50, OpenRedPocket shows ad 2 and then requests level awards. A five-second timeout then pops the
 * panel and restarts the game if the award reply has not cleared it. When the reply arrives, the
 * panel pushes Congratulation instead. Closing the panel shows ad 1 and then restarts the game.
 */
using System;
using UnityEngine;

public class RedPocket : BasePanel
{
    private Action netTimeOutCallback;
    /// <summary>
    /// Counts down from entry with no callback set, so the first expiry does nothing; only a
    /// countdown rearmed inside OpenRedPocket can fire.
    /// </summary>
    private float netTimeOut = 5;
    public override void OnEnter(Action f1 = null, Action f2 = null)
    {
        base.OnEnter(null, null);
        SoundMgr.Instance.PlayMusic("RedPocket");
        ADMgr.Instance.Load(DataMgr.Instance.GetAdIdByAdIndex(1, 2));
        ADMgr.Instance.Load(DataMgr.Instance.GetAdIdByAdIndex(1, 1));
        ADMgr.Instance.Load(DataMgr.Instance.GetAdIdByAdIndex(1, 3));
    }
    public void Update()
    {
        if (netTimeOut>0)
        {
            netTimeOut -= Time.deltaTime;
            // Fires once when the timer crosses zero, then clears the callback.
            if(netTimeOut<=0)
            {
                if(netTimeOutCallback!=null)
                {
                    netTimeOutCallback();
                    netTimeOutCallback = null;
                }
            }
        }
    }
    /// <summary>
    /// Left empty, so returning to this panel runs no base resume logic.
    /// </summary>
    public override void OnResume()
    {
    }

    public void OpenRedPocket()
    {
        if(DataMgr.Instance.userinfo.today_red_pocket_level_count < 50)
        {
            ADMgr.Instance.Show(2, () => {
                netTimeOut = 5;
                netTimeOutCallback = () =>
                {
                    UIMgr.Instance.PopPanel();
                    UIMgr.Instance.RestartGame();
                };
                NetWorkMgr.Instance.getLevelAwards(() =>
                {
                    // Cleared first so that the five-second timeout cannot also restart the game
                    // after a successful reply.
                    netTimeOutCallback = null;
                    UIMgr.Instance.PopPanel();
                    UIMgr.Instance.PushPanel("Congratulation");

                }, 0);
            }, () =>
            {
                // Reloads the same ad id that was preloaded for index (1, 2) on entry.
                ADMgr.Instance.Load(DataMgr.Instance.GetAdIdByAdIndex(1, 2));
            });
        }
        else
        {
            LTToastManager.Instance.ShowToast("今日红包领取数量已达上限");
        }
    }
    public void ClosePanel()
    {
        SoundMgr.Instance.PlayAudio("PopupClose");
        ADMgr.Instance.Show(1, () =>
        {
            UIMgr.Instance.PopPanel();
            UIMgr.Instance.RestartGame();

        });
    }
}
