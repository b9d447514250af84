// Stand-in for the Tapjoy SDK for Unity (TapjoyUnity): no ad network here. Installing the Android
// binding records and prints that it was installed and asks the game's runtime callbacks for the
// user id; TapjoyAnalytics is the analytics component type that DravodexAnalytics holds a field of.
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
        static bool installed;

        public static void Install()
        {
            if (installed) return;
            installed = true;
            Debug.Log("Tapjoy: Android API binding installed");
            // The runtime asks the game's callbacks (its TapjoyRuntimeCallbacks class) for the user id.
            foreach (var t in typeof(ApiBindingAndroid).Assembly.GetTypes())
                if (t.IsSubclassOf(typeof(TapjoyRuntimeCallbacks)) && !t.IsAbstract)
                    Debug.Log("Tapjoy: user id from " + t.Name + ": \"" + ((TapjoyRuntimeCallbacks)System.Activator.CreateInstance(t)).GetFyberUserId() + "\"");
        }
    }
}

public class TapjoyAnalytics : MonoBehaviour
{
}
