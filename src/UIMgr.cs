/*
 * Keeps a stack of panels. Pushing pauses the current top, takes the named panel from a cache
 * (making it from its Resources prefab on first use) and enters it with the caller's callbacks.
 * Popping exits the top and resumes the panel below. RestartGame waits, empties the stack one pop
 * at a time and then loads GameScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The panel stack. Panels are made once from Resources under this object, so they outlive scene loads
/// and are reused.
/// </summary>
public class UIMgr : MonoSingleton<UIMgr>
{
    private readonly Dictionary<string, BasePanel> panels = new Dictionary<string, BasePanel>();
    private readonly Stack<BasePanel> stack = new Stack<BasePanel>();

    public void PushPanel(string name, Action f1 = null, Action f2 = null)
    {
        if (stack.Count > 0)
        {
            stack.Peek().OnPause();
        }

        BasePanel panel;
        // Pushing the same name twice puts the same instance on the stack twice.
        if (!panels.TryGetValue(name, out panel))
        {
            panel = Instantiate(Resources.Load<GameObject>(name), transform).GetComponent<BasePanel>();
            panels[name] = panel;
        }

        stack.Push(panel);
        panel.OnEnter(f1, f2);
    }

    public void PopPanel()
    {
        // Popping an empty stack does nothing.
        if (stack.Count == 0)
        {
            return;
        }

        stack.Pop().OnExit();
        if (stack.Count > 0)
        {
            stack.Peek().OnResume();
        }
    }

    public void RestartGame(float delay = 0)
    {
        StartCoroutine(Restart(delay));
    }

    private IEnumerator Restart(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Each pop resumes the panel below before that panel is popped in turn, so lower panels
        // get OnResume just before OnExit.
        while (stack.Count > 0)
        {
            PopPanel();
        }
        SceneManager.LoadScene("GameScene");
    }
}
