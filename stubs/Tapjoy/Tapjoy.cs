// Stand-in for the Tapjoy SDK for Unity (TapjoyUnity): no ad network here. Installing the Android
// binding only records and prints that it was installed; TapjoyAnalytics is the analytics
// component type that DravodexAnalytics holds a field of.
using UnityEngine;

namespace TapjoyUnity
{
    /// <summary>Callbacks the SDK runtime asks the game for.</summary>
    public abstract class TapjoyRuntimeCallbacks
    {
        public abstract string GetFyberUserId();
    }
}

namespace TapjoyUnity.Internal
{
    public sealed class ApiBindingAndroid
    {
        /// <summary>The installed binding, null until Install.</summary>
        public static ApiBindingAndroid Instance { get; private set; }

        public static void Install()
        {
            if (Instance != null) return;
            Instance = new ApiBindingAndroid();
            Debug.Log("Tapjoy: Android API binding installed");
        }
    }
}

public class TapjoyAnalytics : MonoBehaviour
{
}
