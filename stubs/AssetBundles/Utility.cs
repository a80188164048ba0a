// Stand-in for the AssetBundle manager's Utility: the platform name of the running platform.
using UnityEngine;

namespace AssetBundles
{
    public static class Utility
    {
        /// <summary>The bundle platform name for Application.platform; null for platforms without bundles.</summary>
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor: return "Windows";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor: return "OSX";
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor: return "Linux";
                default: return null;
            }
        }
    }
}
