// Stands in for the Unity engine's Screen and Resolution: a fixed 1080x1920 portrait phone screen.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public sealed class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }
}
