using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh, with the server stand-in on a free loopback port, and scenes
/// built as the Player builds them.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly GameServer server;
    protected readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Counts every scene load since construction; tests expect 2 after sign-in (Login, then
    /// GameScene) and 3 after a restart.
    /// </summary>
    protected int scenesLoaded;

    protected GameTest()
    {
        Engine.Reset();
        // Console output goes to log, which tests search for sound, URL and web-view lines.
        Console.SetOut(log);
        SceneManager.sceneLoaded += Loaded;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new GameServer("http://127.0.0.1:" + port + "/");
        NetWorkMgr.Instance.serverUrl = server.url;
    }

    public void Dispose()
    {
        // sceneLoaded is reached through the type, so the handler must be removed or later tests
        // would also count and build scenes through this instance.
        SceneManager.sceneLoaded -= Loaded;
        server.Stop();
    }

    private void Loaded(Scene scene, LoadSceneMode mode)
    {
        scenesLoaded++;
        Program.BuildScene(scene, mode);
    }

    /// <summary>
    /// Throws if no object has that name, so a missing panel fails the test.
    /// </summary>
    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static string Toast() => GameObject.Find("Toast")?.GetComponent<Text>().text;
    protected static void AssertCalled(string call) => Assert.Contains("currentActivity." + call, AndroidJavaObject.calls);

    protected static T Push<T>(string panel)
    {
        UIMgr.Instance.PushPanel(panel);
        Program.Wait(0);
        return Find<T>(panel);
    }

    protected static Login StartLogin()
    {
        SceneManager.LoadScene("Login");
        Program.Wait(0.1f);
        return Find<Login>("Login");
    }

    // A WeChat sign-in, through to GameScene.
    protected static Login SignIn(string openid)
    {
        Login login = StartLogin();
        login.WxLoginSuccess("{\"openid\":\"" + openid + "\",\"nickname\":\"阿明\",\"headimgurl\":\"h.png\"}|wx|dev-1|Mi 10|1");
        Program.Wait(0.2f);
        return login;
    }
}
