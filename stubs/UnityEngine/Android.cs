// Stand-in for the Unity engine: the Java bridge; the activity's calls go to the native app stand-in through EngineHost.NativeCall.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
            if (EngineHost.NativeCall != null)
            {
                EngineHost.NativeCall(methodName, args ?? new object[0]);
            }
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        // Only the activity is known: UnityPlayer.currentActivity.
        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            }
            return default(T);
        }
    }
}
