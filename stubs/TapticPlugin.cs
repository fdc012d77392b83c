// Stand-in for the Taptic haptics plug-in (a device): this device has no Taptic Engine, so the
// game falls back to Handheld.Vibrate.
using UnityEngine;

namespace TapticPlugin
{
    public enum ImpactFeedback { Light, Medium, Heavy }

    public static class TapticManager
    {
        public static bool IsSupported() => false;
        public static void Impact(ImpactFeedback feedback) => Debug.Log("Taptic impact " + feedback);
    }
}
