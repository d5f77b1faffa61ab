// Stand-in for Unity's UnityEngine.AndroidJavaObject/AndroidJavaClass: a static call goes to the Android side's
// stand-in (stubs/Ads/Evledex.cs); every other call does nothing and returns the type's default (a null object,
// no video ready, no banner height).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public T Call<T>(string methodName, params object[] args) => default;

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            EvledexAndroid.CallStatic(className, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args) => default;

        public T GetStatic<T>(string fieldName) => default;
    }
}
