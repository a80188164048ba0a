// Stand-in for the Facebook Unity SDK: initialisation and app activation.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static int ActivateAppCalls { get; private set; }

        public static bool AppActivated
        {
            get { return ActivateAppCalls > 0; }
        }

        /// <summary>
        /// Completes at once and ignores onHideUnity; the real SDK initialises asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            ActivateAppCalls++;
        }

        public static void Reset()
        {
            IsInitialized = false;
            ActivateAppCalls = 0;
        }
    }
}
