using UnityEngine;

/// <summary>
/// Asks the device to vibrate. The platform call takes no length, so milliseconds is not passed on.
/// </summary>
public static class VibratorWrapper
{
    public static void Vibrate(long milliseconds)
    {
        Handheld.Vibrate();
    }
}
