// Stand-in for the Facebook Unity SDK: initialisation and app activation.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>The onHideUnity given to Init (may be null).</summary>
        public static HideUnityDelegate OnHideUnity { get; private set; }

        public static int ActivateAppCalls { get; private set; }

        public static bool AppActivated
        {
            get { return ActivateAppCalls > 0; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            OnHideUnity = onHideUnity;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            ActivateAppCalls++;
        }

        public static void Reset()
        {
            IsInitialized = false;
            OnHideUnity = null;
            ActivateAppCalls = 0;
        }
    }
}
