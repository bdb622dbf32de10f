// Stands in for the Unity engine's Texture, Texture2D and Sprite: pixel data kept in memory, nothing drawn.

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public bool isReadable => _pixels != null;

        public Color GetPixel(int x, int y)
        {
            if (!isReadable)
                throw new UnityException($"Texture '{name}' is not readable, the texture memory can not be accessed from scripts.");
            if (_pixels.Length == 0) return Color.clear;
            // Out-of-range coordinates always clamp here; Unity clamps or repeats according to the
            // texture's wrap mode.
            return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector4 border { get; private set; }
    }
}
