// Stand-in for Unity's UnityEngine.AndroidJavaObject/AndroidJavaClass: there is no Android side, so every call
// does nothing and returns the type's default (a null object).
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
        public AndroidJavaClass(string className)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args) => default;

        public T GetStatic<T>(string fieldName) => default;
    }
}
