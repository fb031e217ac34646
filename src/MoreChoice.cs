/*
 * Offer shown before a level is lost: watch an ad to continue, or close and take the loss. OnEnter
 * loads ad (4, 2) and shows slot 3. GetMoreBalls continues from slot 2's first callback.
 * ClosePanel pops, records the failure and pushes Lose.
 */
using System;
using GameVanilla.Game.Common;
using GameVanilla.Game.Scenes;

public class MoreChoice : BasePanel
{
    private Action closeCallback;
    public UnityEngine.GameObject BgChoice;
    public UnityEngine.GameObject BgTime;

    public override void OnEnter(Action f1 = null, Action f2 = null)
    {
        base.OnEnter();
        closeCallback = f1;

        MonoSingleton<ADMgr>.Instance.Load(MonoSingleton<DataMgr>.Instance.GetAdIdByAdIndex(4, 2));
        MonoSingleton<ADMgr>.Instance.Show(3);
        RefreshUI();
    }

    public void GetMoreBalls()
    {
        MonoSingleton<ADMgr>.Instance.Destory(3);
        // The first callback continues the level and preloads ad (4, 3); the second reloads ad (4,
        // 2) instead.
        MonoSingleton<ADMgr>.Instance.Show(2, () =>
        {
            MonoSingleton<ADMgr>.Instance.Destory(3);
            MonoSingleton<UIMgr>.Instance.PopPanel();
            GameScene.Instance.Continue();
            MonoSingleton<ADMgr>.Instance.Load(MonoSingleton<DataMgr>.Instance.GetAdIdByAdIndex(4, 3));
            MonoSingleton<UMMgr>.Instance.UseItem("item_5");
        }, () => { MonoSingleton<ADMgr>.Instance.Load(MonoSingleton<DataMgr>.Instance.GetAdIdByAdIndex(4, 2)); });
    }

    public void ClosePanel()
    {
        MonoSingleton<SoundMgr>.Instance.PlayAudio("PopupClose");

        MonoSingleton<ADMgr>.Instance.Destory(3);
        // The callback runs before the pop, the failure record and the Lose panel.
        if (closeCallback != null)
        {
            closeCallback();
        }
        MonoSingleton<UIMgr>.Instance.PopPanel();
        MonoSingleton<UMMgr>.Instance.FailLevel(MonoSingleton<DataMgr>.Instance.userinfo.level);
        MonoSingleton<UIMgr>.Instance.PushPanel("Lose");
    }
    
    private void RefreshUI()
    {
        // Moves levels show one background and Time levels the other; any other limit type leaves
        // both as they were.
        if (GameScene.Instance.level.limitType == LimitType.Moves)
        {
            BgChoice.SetActive(true);
            BgTime.SetActive(false);
        }
        else if(GameScene.Instance.level.limitType == LimitType.Time)
        {
            BgChoice.SetActive(false);
            BgTime.SetActive(true);
        }
    }
}
