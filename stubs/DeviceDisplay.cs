// Stand-in for the DeviceDisplay plug-in (display metrics): the scale factor from the screen's dpi.
using UnityEngine;

public static class DeviceDisplay
{
    public static int scaleFactor => System.Math.Max(1, (int)(Screen.dpi / 160));
}
