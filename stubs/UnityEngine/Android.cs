// Stand-in for Unity's Android bridge (the Android host and the ads service behind its activity are not rebuilt):
// every call on a Java class or object is logged with its arguments and does nothing else.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log(string.Format("Android: {0}.{1}({2})", className, methodName, string.Join(", ", args)));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Result<T>(methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Result<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Result<T>(fieldName);
        }

        // A Java object comes back as a logged stand-in named after the member; anything else as its default.
        private static T Result<T>(string member)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(member) : default(T);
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
    }
}
