// Stand-in for the Android activity (com.unity3d.player.UnityPlayer.currentActivity), which is not
// here: each Call is logged and recorded. Its answers (WxLoginSuccess, WxAutoLoginFail) come from the
// Player's tap, as UnitySendMessage would bring them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static readonly List<string> calls = new List<string>();

        public void Call(string methodName, params object[] args)
        {
            string call = "currentActivity." + methodName + "(" + string.Join(", ", args) + ")";
            Debug.Log(call);
            calls.Add(call);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
        {
            return new T();
        }
    }
}
