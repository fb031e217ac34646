/*
 * Runs the login scene from startup to loading GameScene. Start asks the server for withdraw
 * control. Its callback sets the consent panels, and then CheckVersion runs, which starts login
 * only when no update URL comes back. StartLogin calls refreshToken on the Android activity; on
 * other platforms it falls back to WxAutoLoginFail, which shows the buttons or reuses the stored
 * guest id. WxLoginSuccess chains five server requests before StartGame loads the scene once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Login : MonoBehaviour
{
    public Image bgBar;
    public Image bar;
    public Text progressVal;
    public GameObject btnLogin;
    public GameObject btnGuest;

    private AsyncOperation operation;
    private float curProgressValue;
    private bool isStartGame; // 是否开始游戏

    public GameObject ImgYsx;
    public GameObject textPanel;
    public Text Dictext;
    public GameObject YsPanel;

    void Start()
    {
        MonoSingleton<SoundMgr>.Instance.PlayMusic("login_bgm", true);

        btnLogin.SetActive(false);
        btnGuest.SetActive(false);
        bgBar.gameObject.SetActive(false);
        // pause_time is reset to 0 on every entry to this scene.
        PlayerPrefs.SetInt("pause_time", 0);
        // The callback runs before CheckVersion. YsPanel shows only when AppStoreSign is "1" and
        // OkClick has never stored 协议. ImgYsx hides once WxLoginSuccess has stored 隐私栏.
        GetWithdrawControl(() => {
            if (MonoSingleton<DataMgr>.Instance.AppStoreSign == "1")
            {
                if (PlayerPrefs.HasKey("协议"))
                {
                    YsPanel.SetActive(false);
                }
                else
                {
                    YsPanel.SetActive(true);
                }
            }

            if (PlayerPrefs.HasKey("隐私栏"))
            {
                ImgYsx.SetActive(false);
            }
        });
    }

    void GetWithdrawControl(Action callback = null)
    {
        // A version such as "1.2" becomes 12: it is scaled by 10, printed, and parsed back as an
        // int.
        MonoSingleton<DataMgr>.Instance.versionCode = int.Parse((float.Parse(Application.version) * 10).ToString());
        // Editor and iPhone pass 2 and Android passes 1. On any other platform nothing is
        // requested, so the callback and CheckVersion never run.
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:
                MonoSingleton<NetWorkMgr>.Instance.getWithdrawControl(2, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
 
                    CheckVersion();
                }); 
                break;
            case RuntimePlatform.Android:
                MonoSingleton<NetWorkMgr>.Instance.getWithdrawControl(1, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
 
                    CheckVersion();
                });
                break;
            case RuntimePlatform.IPhonePlayer:
                MonoSingleton<NetWorkMgr>.Instance.getWithdrawControl(2, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
 
                    CheckVersion();
                });
                break;
            default:
                break;
        }
    }

    public void StartLogin()
    {
        // This Android-only bridge calls into the current activity. Elsewhere no SDK answers, so
        // login goes on as after a failed auto sign-in: the buttons, or the kept guest.
        if (Application.platform != RuntimePlatform.Android)
        {
            WxAutoLoginFail();
            return;
        }

        // Android only: calls refreshToken on the running activity, and nothing is returned here.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("refreshToken");
    }

    public void CheckVersion()
    {
        // Login goes on only when no update download URL came back; otherwise CloseUpdateAPK is
        // what resumes it here.
        MonoSingleton<NetWorkMgr>.Instance.CheckVersion(MonoSingleton<DataMgr>.Instance.versionCode.ToString(), () =>
        {
            UpdateConfig config = MonoSingleton<DataMgr>.Instance.updateInfo;
            if (config == null || config.download_url == null)
            {
                // 直接进去,首先获取SDK 登录状态
                StartLogin();
            }
        });
    }

    public void UpdateGame()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // Needs updateInfo from CheckVersion, and sends its URL and version code to the activity.
        jo.Call("StartUpdateGame", MonoSingleton<DataMgr>.Instance.updateInfo.download_url, MonoSingleton<DataMgr>.Instance.updateInfo.version_code.ToString());
    }

    public void CloseUpdateAPK()
    {
        StartLogin();
    }

    public void WxLogin()
    {
        MonoSingleton<SoundMgr>.Instance.PlayAudio("PopupClose");

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("wxLogin");
    }

    // 游客模式登录
    public void GuestLogin()
    {
        // A stored openid is reused so the same guest account comes back; an empty one means none
        // was made on this device.
        string openid = PlayerPrefs.GetString("sgxxl_guest_openid", "");
        if (openid == "")
        {
            string returnStr = RandomLetters(24);

            // Built as "Guest_", then 24 random letters, then the current time as a long.
            openid = "Guest_" + returnStr + Utils.ConvertDateTimeToLong(DateTime.Now);
        }

        WxLoginRespConfig config = new WxLoginRespConfig();
        config.openid = openid;
        config.nickname = config.openid;
        config.headimgurl = "http://avatar.example/mmopen/guest/132";

        PlayerPrefs.SetString("sgxxl_guest_openid", config.openid);
        // Builds the five '|' fields WxLoginSuccess splits: the JSON, channel "guest", the device
        // id, model "guest_phone", and "0".
        WxLoginSuccess(JsonUtility.ToJson(config) + "|guest|guest_" + config.openid + "|guest_phone|0");
    }

    /// <summary>
    /// Draws count letters evenly from str. Since 208 is 4 × 52, bytes 0 to 207 map four to each
    /// letter, and bytes 208 to 255 are redrawn. For example, byte 53 gives 53 % 52 = 1, which is
    /// 'B'.
    /// </summary>
    private static string RandomLetters(int count)
    {
        const string str = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        System.Text.StringBuilder sb = new System.Text.StringBuilder(count);
        byte[] buf = new byte[1];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            while (sb.Length < count)
            {
                rng.GetBytes(buf);
                if (buf[0] < 208)
                {
                    sb.Append(str[buf[0] % 52]);
                }
            }
        }
        return sb.ToString();
    }

    // 微信自动登录失败
    public void WxAutoLoginFail()
    {
        // With no stored guest id, both login buttons are shown; otherwise the earlier guest is
        // logged straight back in.
        if (PlayerPrefs.GetString("sgxxl_guest_openid", "") == "")
        {
            btnLogin.SetActive(true);
            btnGuest.SetActive(true);
            bgBar.gameObject.SetActive(false);
        }
        else
        {
            GuestLogin();
        }
    }

    /// <summary>
    /// Filled from the first '|' field by JsonUtility, which matches public fields by name.
    /// </summary>
    public class WxLoginRespConfig
    {
        public string openid;
        public string nickname;
        public int sex;
        public string language;
        public string city;
        public string province;
        public string country;
        public string headimgurl;
        public string[] privilege;
        public string unionid;
    }
    
    public void WxLoginSuccess(string str)
    {
        // Stored first, so later Starts hide ImgYsx after any login that reaches here.
        PlayerPrefs.SetString("隐私栏","显示");
        // str needs at least five '|' parts with the JSON first, and the JSON must hold no '|'.
        // Fewer parts throw before any request is made.
        string[] strs = str.Split('|');
        var resp = strs[0];
        var channel = strs[1];
        var deviceId = strs[2];
        var phoneModel = strs[3];
        var isRoot = strs[4];

        Debug.Log(str);
        Debug.Log("resp===>" + resp);
        Debug.Log("channel===>" + channel);
        Debug.Log("deviceId===>" + deviceId);
        Debug.Log("phoneModel===>" + phoneModel);
        Debug.Log("isRoot===>" + isRoot);
        
        MonoSingleton<DataMgr>.Instance.deviceId = deviceId;
        MonoSingleton<DataMgr>.Instance.deviceModel = phoneModel;

        WxLoginRespConfig config = JsonUtility.FromJson<WxLoginRespConfig>(strs[0]);
        // Each request starts in the previous one's callback, ending with GetWithdraw; if any of
        // them never calls back, StartGame is not reached.
        MonoSingleton<NetWorkMgr>.Instance.ServerLogin(
            config.openid,
            config.nickname,
            config.headimgurl,
            channel,
            deviceId,
            phoneModel,
            isRoot,
            MonoSingleton<DataMgr>.Instance.versionCode.ToString(),
            () =>
            {
                MonoSingleton<NetWorkMgr>.Instance.getAdConfig(() =>
                {
                    MonoSingleton<NetWorkMgr>.Instance.getConfigData(() =>
                    {
                        MonoSingleton<NetWorkMgr>.Instance.getConfigData(() =>
                        {
                            MonoSingleton<NetWorkMgr>.Instance.GetWithdraw(() =>
                            {
                                StartGame();
                            },0);
                        }, -1, "ad_review");
                    }, 8, "");
                });
            });
    }

    private void StartGame()
    {
        // Only the first login success starts a scene load.
        if (isStartGame)
        {
            return;
        }

        // The buttons hide and the bar shows for the duration of the load.
        isStartGame = true;
        btnLogin.SetActive(false);
        btnGuest.SetActive(false);
        bgBar.gameObject.SetActive(true);

        StartCoroutine(AsyncLoading()); //异步加载场景
    }

    // 异步加载场景
    IEnumerator AsyncLoading()
    {
        operation = SceneManager.LoadSceneAsync("GameScene"); //读取场景加载进度
        // While activation is held, Unity reports progress no higher than 0.9, so reaching 0.9
        // means loading has finished.
        operation.allowSceneActivation = false; //阻止当加载完成自动切换
        while (!operation.isDone)
        {
            // For example, progress 0.45 shows as 45%.
            progressVal.text = "<b>资源加载中..." + (int)(operation.progress * 100) + "%</b>";
            bar.fillAmount = operation.progress;

            // Releasing activation lets the switch finish and isDone end the loop; 99% shows
            // meanwhile.
            if (operation.progress == 0.9f)
            {
                operation.allowSceneActivation = true;
                bar.fillAmount = 0.99f;
                progressVal.text = "<b>资源加载中...99%</b>";
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void OnClickSecret()
    {
        // TextDesc's callback sets index 1 here and 2 in OnClickAgreement, and RefreshUI maps each
        // index to the matching text.
        MonoSingleton<NetWorkMgr>.Instance.TextDesc(
            () =>
            {
                MonoSingleton<DataMgr>.Instance.textconfig.index = 1;
                textPanel.SetActive(true);
                RefreshUI();
            }, "privacy_policy"
        );
    }
    
    public void OnClickAgreement()
    { 
        MonoSingleton<NetWorkMgr>.Instance.TextDesc(
            () =>
            {
                MonoSingleton<DataMgr>.Instance.textconfig.index = 2;
                textPanel.SetActive(true);
                RefreshUI();
            }, "user_agreement"
        );
    }
    
    private void RefreshUI()
    {
        // Any index other than 1, 2 or 3 leaves the text empty.
        Dictext.text = "";
        if (MonoSingleton<DataMgr>.Instance.textconfig.index == 1)
        {
            Dictext.text = MonoSingleton<DataMgr>.Instance.textconfig.privacy_policy;
        }
        else if (MonoSingleton<DataMgr>.Instance.textconfig.index == 2)
        {
            Dictext.text = MonoSingleton<DataMgr>.Instance.textconfig.user_agreement;
        }
        else if(MonoSingleton<DataMgr>.Instance.textconfig.index == 3)
        {
            Dictext.text = MonoSingleton<DataMgr>.Instance.textconfig.help;
        }
    }

    public void HideText()
    {
        textPanel.SetActive(false);
        Dictext.text = "";
    }
    
    public void OkClick()
    {
        // Once this is stored, Start hides YsPanel on later launches.
        PlayerPrefs.SetString("协议","同意");
        YsPanel.SetActive(false);

    }

    public void QuitGame()
    {
        Application.Quit();
    }
    public const int SHOW_XY = 1;
}
