/*
 * Shows one text body from DataMgr's textconfig, chosen by index: 1 for the privacy policy, 2 for
 * the user agreement and 3 for help. The text refreshes each time the panel is enabled, and any
 * other index leaves it empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextPanel : BasePanel
{
    public Text Dictext;

    private void OnEnable()
    {
        RefreshUI();
    }

    void RefreshUI()
    {
        Dictext.text = "";
        if (DataMgr.Instance.textconfig.index == 1)
        {
            Dictext.text = DataMgr.Instance.textconfig.privacy_policy;
        }
        else if (DataMgr.Instance.textconfig.index == 2)
        {
            Dictext.text = DataMgr.Instance.textconfig.user_agreement;
        }
        else if (DataMgr.Instance.textconfig.index == 3)
        {
            Dictext.text = DataMgr.Instance.textconfig.help;
        }
    }

    public void OnClickClose()
    {
        SoundMgr.Instance.PlayAudio("PopupClose");
        // Cleared on close; OnEnable fills it again on the next showing.
        Dictext.text = "";
        UIMgr.Instance.PopPanel();
    }
}
