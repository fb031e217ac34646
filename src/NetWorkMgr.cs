/*
 * Each public request turns its name and value pairs into a form and starts a coroutine that posts
 * it to serverUrl plus the action name. On success, the store step writes the parsed answer into
 * DataMgr before the callback runs, so the callback reads fresh data. Answers that carry user info
 * go through SetUserInfo, which replaces DataMgr.userinfo and dispatches EVENT_CHANG_USER_INFO.
 * Requests that send the openid depend on ServerLogin having stored userinfo first.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Talks to the game's server: each call posts a form to serverUrl + action, stores the answer in
/// DataMgr and then runs the callback. On an error the server's reason is toasted and no callback runs.
/// </summary>
public class NetWorkMgr : MonoSingleton<NetWorkMgr>
{
    public string serverUrl = "http://127.0.0.1:8080/";

    public void getWithdrawControl(int platform, Action callback)
    {
        Post("withdraw_control", text => DataMgr.Instance.AppStoreSign = Resp(text).app_store_sign, callback, "platform", platform);
    }

    public void CheckVersion(string versionCode, Action callback)
    {
        // The answer is parsed straight into a new UpdateConfig. Fields the answer lacks keep
        // their defaults, null and 0.
        Post("check_version", text => DataMgr.Instance.updateInfo = JsonUtility.FromJson<UpdateConfig>(text), callback, "version_code", versionCode);
    }

    public void ServerLogin(string openid, string nickname, string headimgurl, string channel, string deviceId, string model, string isRoot, string versionCode, Action callback)
    {
        // The login answer is the account itself, so SetUserInfo stores it.
        Post("login", SetUserInfo, callback, "openid", openid, "nickname", nickname, "headimgurl", headimgurl, "channel", channel,
            "device_id", deviceId, "model", model, "is_root", isRoot, "version_code", versionCode);
    }

    public void getAdConfig(Action callback)
    {
        Post("ad_config", text =>
        {
            NetResp resp = Resp(text);
            // Both fields are replaced together, so a later ad_config answer discards the earlier
            // ads.
            DataMgr.Instance.ads = resp.ads;
            DataMgr.Instance.qingkongAdInfo = resp.qingkong;
        }, callback, "openid", Openid());
    }

    // The value is kept by key, or by type when the key is empty.
    public void getConfigData(Action callback, int type, string key)
    {
        // The lambda captures key and type. For example, key "" with type 3 stores the value under
        // "3", while key "help" stores it under "help".
        Post("config_data", text => DataMgr.Instance.configData[key == "" ? type.ToString() : key] = Resp(text).value, callback, "type", type, "key", key);
    }

    // The columns are in hundredths of a coin.
    public void GetWithdraw(Action callback, int type)
    {
        Post("withdraw_config", text => DataMgr.Instance.withdrawColumnConfig = Resp(text).columns, callback, "type", type);
    }

    public void TextDesc(Action callback, string key)
    {
        // FromJsonOverwrite keeps the fields the answer leaves out, so texts asked for by
        // different keys build up in one TextConfig.
        Post("text_desc", text => JsonUtility.FromJsonOverwrite(text, DataMgr.Instance.textconfig), callback, "key", key);
    }

    public void getOrderDetails(Action callback)
    {
        Post("order_details", text => DataMgr.Instance.orderDetails = Resp(text).list, callback, "openid", Openid());
    }

    public void sendMoneyNew(float money, Action callback)
    {
        // The answer is the updated user info, with the coin already reduced.
        Post("withdraw", SetUserInfo, callback, "openid", Openid(), "money", money);
    }

    public void getLevelAwards(Action callback, int type)
    {
        Post("level_awards", SetUserInfo, callback, "openid", Openid(), "type", type);
    }

    public void getTimeRedPocketAwards(Action callback)
    {
        Post("time_red_pocket", SetUserInfo, callback, "openid", Openid());
    }

    public void newUserRedPocket(Action callback)
    {
        Post("new_user_red_pocket", SetUserInfo, callback, "openid", Openid());
    }

    // 广告曝光统计
    public void QingkongAdExposeUrl()
    {
        // A GET whose answer is ignored. It reads qingkongAdInfo, which getAdConfig must have
        // stored first.
        new WWW(DataMgr.Instance.qingkongAdInfo.expose_url);
    }

    // 广告点击统计
    public void QingkongAdClickUrl()
    {
        new WWW(DataMgr.Instance.qingkongAdInfo.click_url);
    }

    private static string Openid()
    {
        // userinfo exists only after a login answer has been stored.
        return DataMgr.Instance.userinfo.openid;
    }

    private static NetResp Resp(string text)
    {
        return JsonUtility.FromJson<NetResp>(text);
    }

    private static void SetUserInfo(string text)
    {
        DataMgr.Instance.userinfo = JsonUtility.FromJson<UserInfoConfig>(text);
        EventManager.Dispatch(EventID.EVENT_CHANG_USER_INFO);
    }

    // fields: name, value, name, value...
    private void Post(string action, Action<string> store, Action callback, params object[] fields)
    {
        WWWForm form = new WWWForm();
        // fields must come in pairs. Each value is turned into text with + "", so a null value is
        // sent as "".
        for (int i = 0; i < fields.Length; i += 2)
        {
            form.AddField((string)fields[i], fields[i + 1] + "");
        }
        // The coroutine runs on this kept object, so a request in flight outlives a scene load.
        StartCoroutine(Request(serverUrl + action, form, store, callback));
    }

    private IEnumerator Request(string url, WWWForm form, Action<string> store, Action callback)
    {
        WWW www = new WWW(url, form);
        yield return www;
        Debug.Log(url + "===>" + www.text);
        if (!string.IsNullOrEmpty(www.error))
        {
            // The answer body, which holds the server's reason, is shown in preference to the
            // status text.
            LTToastManager.Instance.ShowToast(string.IsNullOrEmpty(www.text) ? www.error : www.text);
            yield break;
        }

        // Storing comes first so that the callback, and any observers SetUserInfo notifies, see
        // the new data.
        store(www.text);
        if (callback != null)
        {
            callback();
        }
    }
}
