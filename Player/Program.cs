// The Player does Unity's part: it starts the game-server stand-in at NetWorkMgr's serverUrl, builds
// each scene's objects, loads Login, runs frames of 1/60 s and takes one command a line:
// tap OBJECT METHOD [ARG], push PANEL, wait SECONDS, show, quit.
using System;
using System.Linq;
using System.Reflection;
using GameVanilla.Game.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Started before the first frame so the first request finds it listening. This also makes
        // the NetWorkMgr object, which is kept across scenes. The data file is the first argument,
        // if one is given.
        new GameServer(MonoSingleton<NetWorkMgr>.Instance.serverUrl, args.Length > 0 ? args[0] : null);
        bool running = true;
        Application.quitting += () => running = false;
        // Subscribed before LoadScene, since the load and its sceneLoaded happen at the next
        // frame.
        SceneManager.sceneLoaded += BuildScene;
        SceneManager.LoadScene("Login");
        Wait(0);
        string line;
        while (running && (line = Console.ReadLine()) != null)
        {
            // At most four parts, so a tap's ARG keeps its spaces: "tap A B hi there" gives ARG
            // "hi there".
            string[] words = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // An unknown command or a blank line does nothing. A missing word throws, and the
                // message is printed below.
                switch (words.FirstOrDefault())
                {
                    case "tap":
                        Tap(words[1], words[2], words.Length > 3 ? words[3] : null);
                        Wait(0);
                        break;
                    case "push":
                        MonoSingleton<UIMgr>.Instance.PushPanel(words[1]);
                        Wait(0);
                        break;
                    case "wait":
                        Wait(float.Parse(words[1]));
                        break;
                    case "show":
                        foreach (GameObject go in Engine.Roots()) Show(go.transform, "");
                        break;
                    case "quit":
                        return;
                }
            }
            catch (Exception e)
            {
                // GetBaseException unwraps the reflection wrapper from Tap, so the game's own
                // message is printed.
                Console.WriteLine(e.GetBaseException().Message);
            }
        }
    }

    // What the scene files would hold.
    public static void BuildScene(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Login")
        {
            new GameObject("Login").AddComponent<Login>();
            return;
        }
        // Every scene other than Login gets the game scene's objects.
        new GameObject("GameScene").AddComponent<GameScene>();
        new GameObject("MainTop").AddComponent<MainTop>();
        new GameObject("MyTopPanel").AddComponent<MyTopPanel>();
    }

    // Runs that much game time, and at least one frame.
    public static void Wait(float seconds)
    {
        // 0.5 s gives 30 frames; 0 gives 1.
        for (int i = 0; i < Math.Max(1, Math.Round(seconds * 60)); i++) Engine.Frame(1f / 60);
    }

    // A button's OnClick, or the activity's UnitySendMessage.
    private static void Tap(string objectName, string method, string arg)
    {
        GameObject go = GameObject.Find(objectName) ?? throw new ArgumentException("no active object " + objectName);
        foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
        {
            // Components without the method are skipped. An overloaded name makes GetMethod throw.
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Only the first parameter takes ARG, as a string. A parameter with no default makes
            // Invoke throw.
            m?.Invoke(b, m.GetParameters().Select(p => p.Position == 0 && arg != null ? arg : p.DefaultValue).ToArray());
        }
    }

    private static void Show(Transform t, string indent)
    {
        if (!t.gameObject.activeSelf) return;
        // GetComponents rather than GetComponent, so no Text is added to an object that lacks one.
        Text text = t.gameObject.GetComponents<Text>().FirstOrDefault();
        Console.WriteLine(indent + t.gameObject.name + (text == null ? "" : ": " + text.text));
        foreach (Transform child in t) Show(child, indent + "  ");
    }
}
