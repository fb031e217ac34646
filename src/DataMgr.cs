/*
 * Keeps what the server answered and what the device reported, for the scenes and panels to read;
 * most of its fields are filled by NetWorkMgr's store steps just before that request's callback
 * runs. The Serializable classes hold parsed server JSON, with each field named after its JSON
 * key. NetResp is the shared shape of an answer, and each action fills only the part it sends.
 * GetAdIdByAdIndex looks up an ad id in the list that getAdConfig stored.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// What the server answered and the device reported, kept for the scenes and panels.
/// </summary>
public class DataMgr : MonoSingleton<DataMgr>
{
    public string AppStoreSign;
    public int versionCode;
    public UpdateConfig updateInfo;
    public string deviceId;
    public string deviceModel;
    /// <summary>
    /// Created up front because TextDesc parses into this object with FromJsonOverwrite. Each
    /// text_desc answer sets only the key it was asked for, so texts fetched one by one add up
    /// here.
    /// </summary>
    public TextConfig textconfig = new TextConfig();
    public UserInfoConfig userinfo;
    public int[] withdrawColumnConfig;
    public List<OrderDetailConfig> orderDetails;
    public QingkongAdConfig qingkongAdInfo;
    /// <summary>
    /// getAdConfig replaces the whole list. Until then the list is empty and every lookup gives "".
    /// </summary>
    public List<AdIdConfig> ads = new List<AdIdConfig>();
    /// <summary>
    /// Filled by getConfigData, keyed by the config key, or by the type number as text when the key
    /// is "".
    /// </summary>
    public Dictionary<string, string> configData = new Dictionary<string, string>();

    /// <summary>
    /// Walks the list in order, so if two entries match, the first one wins. With no match the
    /// result is "".
    /// </summary>
    public string GetAdIdByAdIndex(int index, int type)
    {
        foreach (AdIdConfig ad in ads)
        {
            if (ad.ad_index == index && ad.ad_type == type)
            {
                return ad.ad_id;
            }
        }
        return "";
    }
}

[Serializable]
public class UpdateConfig
{
    public string download_url;
    public int version_code;
}

[Serializable]
public class TextConfig
{
    public int index;
    public string privacy_policy;
    public string user_agreement;
    public string help;
}

[Serializable]
public class UserInfoConfig
{
    public string openid;
    public string nickname;
    public string headimgurl;
    public float coin;
    public int level;
    public int is_novice_withdraw;
    public int red_pocket_time;
    public int time_red_pocket_limit;
    public int today_red_pocket_level_count;
}

[Serializable]
public class OrderDetailConfig
{
    public int pay_type;
    public long time;
    public float amount;
    public int status;
    public long payment_time;
}

[Serializable]
public class QingkongAdConfig
{
    public int type;
    public float duration;
    public string[] pictures;
    public string avatar_img;
    public string nick_name;
    public string describe;
    public int comments;
    public int grade;
    public string jump_url;
    public string expose_url;
    public string click_url;
}

[Serializable]
public class AdIdConfig
{
    public int ad_index;
    public int ad_type;
    public string ad_id;
}

// One server answer: each action fills the fields it has.
[Serializable]
public class NetResp
{
    public string app_store_sign;
    public List<AdIdConfig> ads;
    public QingkongAdConfig qingkong;
    public string value;
    public int[] columns;
    public List<OrderDetailConfig> list;
}
