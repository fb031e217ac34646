// Stand-in for the UniWebView plug-in, which is not here: it logs what the web view would do.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public Rect Frame { get; set; }

    public void Load(string url) => Debug.Log("UniWebView.Load " + url + " in " + Frame);
    public void Show() => Debug.Log("UniWebView.Show");
    public void Hide() => Debug.Log("UniWebView.Hide");
}
