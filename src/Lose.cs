/*
 * Lose panel: plays the lose sound on start; restart pops the panel and calls RestartGame with
 * 1.8.
 */
using UnityEngine;

public class Lose: BasePanel
{
    void Start()
    {
        MonoSingleton<SoundMgr>.Instance.PlayAudio("Lose");
    }

    public void OnBtnRestart()
    {
        MonoSingleton<UIMgr>.Instance.PopPanel();

        MonoSingleton<UIMgr>.Instance.RestartGame(1.8f);
    }
}
