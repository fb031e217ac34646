/*
 * New-player red pocket panel: entering preloads ad (1, 3), and opening it claims the reward, then
 * shows Congratulation and, on level 1, the guide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NoviceRedpocket : BasePanel
{
    public override void OnEnter(Action f1 = null, Action f2 = null)
    {
        base.OnEnter();
        MonoSingleton<ADMgr>.Instance.Load(MonoSingleton<DataMgr>.Instance.GetAdIdByAdIndex(1, 3));
    }

    public void OpenRedpocket()
    {
        // Congratulation's callback pops it, and on level 1 pushes GuidePanel with
        // OpenLevelGoalsPopup as its callback.
        MonoSingleton<NetWorkMgr>.Instance.newUserRedPocket(() =>
        {
            MonoSingleton<UIMgr>.Instance.PopPanel();
            MonoSingleton<UIMgr>.Instance.PushPanel("Congratulation", () =>
            {
                MonoSingleton<UIMgr>.Instance.PopPanel();

                if (MonoSingleton<DataMgr>.Instance.userinfo.level == 1)
                {
                    MonoSingleton<UIMgr>.Instance.PushPanel("GuidePanel", GameVanilla.Game.Scenes.GameScene.Instance.OpenLevelGoalsPopup);
                }
            });
        });
    }
}
