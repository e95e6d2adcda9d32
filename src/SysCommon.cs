/*
 * Holds two platform helpers. Sutup caps the frame rate at 30 and stops the screen from sleeping.
 * IsPackageAppPresent uses Unity's Java bridge to ask Android's PackageManager for the installed
 * packages and compares each package name with the given one. The loop stops at the first name
 * that CompareTo rates equal, and each Java object is disposed once read.
 */
using UnityEngine;



public static class SysCommon {

    public static void Sutup() {
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public static bool IsPackageAppPresent(string package) {
        var isPresent = false;
        // Every Java object fetched here is disposed once read.
        using (var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            var ca = up.GetStatic<AndroidJavaObject>("currentActivity");
            var packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
            // Flag 0 asks for the package list with no extra details.
            var appList = packageManager.Call<AndroidJavaObject>
                    ("getInstalledPackages", 0);
            int packageCount = appList.Call<int>("size");
            for (int i = 0; i < packageCount; i++) {
                AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
                string packageNew = appInfo.Get<string>("packageName");
                // The name is already copied into a C# string, so the Java object can be disposed
                // before the comparison.
                appInfo.Dispose();
                // CompareTo uses a culture-sensitive comparison and returns 0 for equal names.
                if (packageNew.CompareTo(package) == 0) {
                    isPresent = true;
                    break;
                }
            }
            appList.Dispose();
            packageManager.Dispose();
            ca.Dispose();
        }

        return isPresent;
    }
}
