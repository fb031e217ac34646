using System;
using UnityEngine;

/// <summary>
/// Base of every panel UIMgr pushes. A panel whose prefab has no script of its own (Congratulation,
/// CongratulationDrop, GuidePanel, HomepagePanel) is a plain BasePanel, and its button calls Close.
/// A paused panel stays on screen under the one above it.
/// </summary>
public class BasePanel : MonoBehaviour, EventObserver
{
    private Action closeAction;

    public virtual void OnEnter(Action f1 = null, Action f2 = null)
    {
        closeAction = f1;
        gameObject.SetActive(true);
    }

    public virtual void OnPause()
    {
    }

    public virtual void OnResume()
    {
        gameObject.SetActive(true);
    }

    public virtual void OnExit()
    {
        gameObject.SetActive(false);
    }

    /// EventObserver接口
    public virtual void HandleEvent(EventData resp)
    {
    }

    // As in MoneyShopPanel.OnClose, the caller's callback replaces the pop.
    public void Close()
    {
        if (closeAction != null)
        {
            closeAction();
            return;
        }

        MonoSingleton<UIMgr>.Instance.PopPanel();
    }
}
