// Stand-in for the game's server, which is not here: a loopback HttpListener that answers the
// client's actions from the data in GameServer.json, keeping accounts, orders and counters in memory.
// A refusal is HTTP 400 with the reason as body. Addresses in the data are relative and answered with
// this server's URL before them; GET /ad/... answers blank bytes and counts the expose and click hits.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer
{
    public readonly JObject data;
    public readonly string url;
    public int exposeHits, clickHits;
    private readonly HttpListener listener = new HttpListener();

    public GameServer(string url, string dataFile = null)
    {
        this.url = url;
        data = JObject.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "GameServer.json")));
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext c;
            try
            {
                c = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
            string body;
            try
            {
                string action = c.Request.Url.AbsolutePath.Substring(1);
                lock (data) body = action.StartsWith("ad/") ? Media(action) : Answer(action, form).ToString(Formatting.None);
            }
            catch (Exception e)
            {
                c.Response.StatusCode = 400;
                body = e.Message;
            }
            c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
            c.Response.Close();
        }
    }

    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    private static int Count(JObject account, string key) => (int?)account[key] ?? 0;

    private static void Refuse(bool refused, string reason)
    {
        if (refused) throw new InvalidOperationException(reason);
    }

    private void Award(JObject account, string action, string counter)
    {
        account["coin"] = Math.Round((double)account["coin"] + (double)data["rewards"][action], 2);
        account[counter] = Count(account, counter) + 1;
    }

    private string Media(string action)
    {
        if (action == "ad/expose") exposeHits++;
        if (action == "ad/click") clickHits++;
        return new string('\0', 8);
    }

    private JObject Answer(string action, NameValueCollection f)
    {
        JObject accounts = (JObject)data["accounts"];
        string openid = f["openid"];
        if (action == "login" && accounts[openid] == null)
        {
            accounts[openid] = new JObject { ["openid"] = openid, ["coin"] = 0, ["level"] = 1, ["orders"] = new JArray() };
        }
        JObject a = openid == null ? null : (JObject)accounts[openid];
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        if (a != null && (string)a["award_day"] != today)
        {
            a["award_day"] = today;
            a["today_red_pocket_level_count"] = 0;
        }
        switch (action)
        {
            case "withdraw_control":
                return new JObject { ["app_store_sign"] = data["app_store_sign"][f["platform"]] };
            case "check_version":
                int latest = (int)data["version_code"];
                return int.Parse(f["version_code"]) >= latest ? new JObject() : new JObject { ["download_url"] = url + data["download_url"], ["version_code"] = latest };
            case "login":
                foreach (string key in new[] { "nickname", "headimgurl", "channel", "device_id", "model", "is_root" }) a[key] = f[key];
                return a;
            case "ad_config":
                JObject ad = (JObject)data["qingkong"].DeepClone();
                foreach (string key in new[] { "avatar_img", "jump_url", "expose_url", "click_url" }) ad[key] = url + ad[key];
                ad["pictures"] = new JArray(ad["pictures"].Select(p => url + p));
                return new JObject { ["ads"] = data["ads"], ["qingkong"] = ad };
            case "config_data":
                return new JObject { ["value"] = data["config"][f["key"] == "" ? f["type"] : f["key"]] };
            case "withdraw_config":
                return new JObject { ["columns"] = data["withdraw_columns"] };
            case "text_desc":
                return new JObject { [f["key"]] = data["texts"][f["key"]] };
            case "order_details":
                return new JObject { ["list"] = a["orders"] };
            case "withdraw":
                double money = double.Parse(f["money"]);
                bool novice = Math.Abs(money * 100 - (int)data["withdraw_columns"][0]) < 0.5;
                Refuse(money > (double)a["coin"], "余额不足");
                Refuse(novice && Count(a, "is_novice_withdraw") == 1, "新人提现只能一次");
                a["coin"] = Math.Round((double)a["coin"] - money, 2);
                if (novice) a["is_novice_withdraw"] = 1;
                ((JArray)a["orders"]).Insert(0, new JObject { ["pay_type"] = 1, ["time"] = Now(), ["amount"] = money, ["status"] = 1 });
                return a;
            case "level_awards":
                Refuse(Count(a, "today_red_pocket_level_count") >= 50, "今日红包领取数量已达上限");
                Award(a, action, "today_red_pocket_level_count");
                return a;
            case "time_red_pocket":
                Refuse(Count(a, "time_red_pocket_limit") >= 30, "宝箱领取次数已达上限");
                Refuse(Now() - Count(a, "red_pocket_time") < 180, "宝箱还在冷却中");
                Award(a, action, "time_red_pocket_limit");
                a["red_pocket_time"] = Now();
                return a;
            case "new_user_red_pocket":
                Refuse(Count(a, "new_user_red_pocket") > 0, "新人红包已领取");
                Award(a, action, "new_user_red_pocket");
                return a;
        }
        throw new InvalidOperationException("unknown action " + action);
    }
}
