// Stands in for the Unity engine's Texture, Texture2D and Sprite: pixel data kept in memory, nothing drawn.
using System;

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

        /// <summary>A new texture is readable and white (a blank placeholder).</summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[Math.Max(0, width * height)];
            Array.Fill(_pixels, Color.white);
        }

        public bool isReadable => _pixels != null;

        public Color GetPixel(int x, int y)
        {
            if (!isReadable)
                throw new UnityException($"Texture '{name}' is not readable, the texture memory can not be accessed from scripts.");
            if (_pixels.Length == 0) return Color.clear;
            return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (!isReadable)
                throw new UnityException($"Texture '{name}' is not readable, the texture memory can not be accessed from scripts.");
            if (x >= 0 && x < width && y >= 0 && y < height) _pixels[y * width + x] = color;
        }

        /// <summary>Upload to the GPU (nothing here); makeNoLongerReadable drops the pixels as Unity does.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            if (makeNoLongerReadable) _pixels = null;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            Create(texture, rect, pivot, pixelsPerUnit, Vector4.zero);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, Vector4 border) =>
            new Sprite
            {
                name = texture != null ? texture.name : "", texture = texture, rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border,
            };
    }
}
