using System;

/// <summary>
/// Ad slots by type: 1 interstitial, 2 rewarded video, 3 banner. The rewarded video is the in-house
/// QingkongAd panel, which runs success when closed after watching and fail when its video fails; the
/// other slots and the loads go to the ad SDK in the activity.
/// </summary>
public class ADMgr : MonoSingleton<ADMgr>
{
    public void Load(string adId)
    {
        Utils.CallActivity("loadAd", adId);
    }

    public void Show(int type, Action success = null, Action fail = null)
    {
        if (type == 2)
        {
            MonoSingleton<UIMgr>.Instance.PushPanel("QingkongAd", success, fail);
            return;
        }

        Utils.CallActivity("showAd", type);
        if (success != null)
        {
            success();
        }
    }

    public void Destory(int type)
    {
        Utils.CallActivity("destroyAd", type);
    }
}
