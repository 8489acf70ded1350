// Stand-in for DpiUtility: picks one of four variants by the screen density (Screen.dpi).
using UnityEngine;

public static class DpiUtility
{
    public static T GetCurrentVariant<T>(T ldpi, T mdpi, T hdpi, T xhdpi)
    {
        float dpi = Screen.dpi;
        if (dpi <= 120f)
        {
            return ldpi;
        }
        if (dpi <= 160f)
        {
            return mdpi;
        }
        if (dpi <= 240f)
        {
            return hdpi;
        }
        return xhdpi;
    }
}
