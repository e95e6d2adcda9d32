// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: a modelled device whose only Java reached is the installed package list (EngineHost.installedPackages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _javaClass;
        private readonly object _data; // a package list's items, or a package's name

        internal AndroidJavaObject(string javaClass, object data)
        {
            _javaClass = javaClass;
            _data = data;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (_javaClass == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return As<T>(new AndroidJavaObject("android.app.Activity", null), "static field " + fieldName);
            return Unknown<T>("static field " + fieldName);
        }

        public T Get<T>(string fieldName)
        {
            if (_javaClass == "android.content.pm.PackageInfo" && fieldName == "packageName")
                return As<T>(_data, "field " + fieldName);
            return Unknown<T>("field " + fieldName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object result;
            if (!Invoke(methodName, args, out result)) return Unknown<T>("method " + methodName);
            return As<T>(result, "method " + methodName);
        }

        public void Call(string methodName, params object[] args)
        {
            object result;
            if (!Invoke(methodName, args, out result)) Unknown<object>("method " + methodName);
        }

        /// <summary>
        /// Disposing does nothing here, unlike Unity, where it releases the underlying Java object
        /// reference.
        /// </summary>
        public void Dispose()
        {
        }

        private bool Invoke(string methodName, object[] args, out object result)
        {
            result = null;
            int argCount = args == null ? 0 : args.Length;
            if (_javaClass == "android.app.Activity" && methodName == "getPackageManager" && argCount == 0)
            {
                result = new AndroidJavaObject("android.content.pm.PackageManager", null);
                return true;
            }
            if (_javaClass == "android.content.pm.PackageManager" && methodName == "getInstalledPackages" && argCount == 1 && args[0] is int)
            {
                var packages = new List<AndroidJavaObject>();
                foreach (string package in EngineHost.installedPackages)
                    packages.Add(new AndroidJavaObject("android.content.pm.PackageInfo", package));
                result = new AndroidJavaObject("java.util.List", packages);
                return true;
            }
            if (_javaClass == "java.util.List" && methodName == "size" && argCount == 0)
            {
                result = ((List<AndroidJavaObject>)_data).Count;
                return true;
            }
            if (_javaClass == "java.util.List" && methodName == "get" && argCount == 1 && args[0] is int)
            {
                var items = (List<AndroidJavaObject>)_data;
                int index = (int)args[0];
                if (index < 0 || index >= items.Count) return false;
                result = items[index];
                return true;
            }
            return false;
        }

        private T As<T>(object value, string what)
        {
            if (value is T) return (T)value;
            Debug.LogError("AndroidJavaObject " + _javaClass + ": " + what + " is not a " + typeof(T).Name);
            return default(T);
        }

        /// <summary>
        /// A field or method this model lacks, or a list index out of range, logs an error and
        /// gives the default value, unlike Unity, which throws an AndroidJavaException.
        /// </summary>
        private T Unknown<T>(string what)
        {
            Debug.LogError("AndroidJavaObject " + _javaClass + ": no " + what + " on this device");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null)
        {
        }
    }
}
