using UnityEngine;

public enum eHudMode { normal, mobile }

public static class GfxSettings
{
    // a phone: a screen whose diagonal is under 7 inches
    public static bool IsMobile
    {
        get { return System.Math.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi < 7; }
    }

    public static eHudMode HudMode
    {
        get { return IsMobile ? eHudMode.mobile : eHudMode.normal; }
    }
}
