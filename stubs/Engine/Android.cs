// Stand-in for the Unity engine: Android Java bridge (there is no Java here; calls answer the empty default, the link calls excepted).
using System;
using System.Web;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        /// <summary>The link the app was opened with (the Player's --link), kept by the app's activity until the scripts delete it; null: none.</summary>
        public static string Link;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        // A Java method that returns an object hands back another bridge object of the same class;
        // every other result is the type's default (no data, false, null).
        static ReturnType Result<ReturnType>(string className)
        {
            if (typeof(ReturnType) == typeof(AndroidJavaObject)) return (ReturnType)(object)new AndroidJavaObject(className);
            return default(ReturnType);
        }

        public void Call(string methodName, params object[] args) { if (methodName == "deleteURLSchemeData") Link = null; }
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            // The activity answers what it knows of the link: whether there is one, and a parameter of its query (null when absent).
            if (methodName == "existURLSchemeData") return (ReturnType)(object)(Link != null);
            if (methodName == "getURLSchemeParam" && Link != null)
                return (ReturnType)(object)HttpUtility.ParseQueryString(Link.Contains('?') ? Link.Substring(Link.IndexOf('?') + 1) : "")[(string)args[0]];
            return Result<ReturnType>(className);
        }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(className); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
