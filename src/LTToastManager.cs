/*
 * Builds one Text child under the manager's own kept object at Awake, and ShowToast fills it and
 * shows it. Update then counts the time down by the frame's deltaTime and hides the Text once the
 * time runs out.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short message for two seconds.
/// </summary>
public class LTToastManager : MonoSingleton<LTToastManager>
{
    private Text toast;
    private float showTime;

    void Awake()
    {
        GameObject go = new GameObject("Toast");
        go.transform.parent = transform;
        toast = go.AddComponent<Text>();
        go.SetActive(false);
    }

    public void ShowToast(string msg)
    {
        toast.text = msg;
        toast.gameObject.SetActive(true);
        // A new message restarts the full two seconds, even if an earlier toast is still showing.
        showTime = 2f;
    }

    void Update()
    {
        if (showTime > 0)
        {
            showTime -= Time.deltaTime;
            if (showTime <= 0)
            {
                toast.gameObject.SetActive(false);
            }
        }
    }
}
