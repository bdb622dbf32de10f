/*
 * Limits hits on a UI Image to its visible pixels. When the canvas raycast calls
 * IsRaycastLocationValid, it maps the screen point into the image rect, then into texture pixel
 * coordinates, and accepts the hit only where that pixel's alpha is above zero. The sprite's
 * texture must be readable. If reading the pixel fails, the component logs a warning, removes
 * itself and rejects that hit.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    [AddComponentMenu("UI/Extensions/Raycast Mask")]
    public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
    {
        private Image _image;
        private Sprite _sprite;

        // Use this for initialization
        void Start()
        {
            _image = GetComponent<Image>();
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            // The sprite is read again on every query, so a sprite swapped at runtime is used.
            _sprite = _image.sprite;
            RectTransform r = transform as RectTransform;
            Vector2 lp;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                transform as RectTransform, sp, eventCamera, out lp);
            // Shifts the point from pivot-relative to bottom-left-relative coordinates. For
            // example, with a width of 200 and a pivot of 0.5, local x of -100 becomes 0.
            Vector2 p = new Vector2(
                lp.x + r.pivot.x * r.rect.width,
                lp.y + r.pivot.y * r.rect.height);
            Rect spriteRect = _sprite.textureRect;
            Rect rectRect = r.rect;

            int x = 0;
            int y = 0;
            switch (_image.type)
            {
                case Image.Type.Sliced:
                    // In a sliced image, points inside the left border (border.x) or right border
                    // (border.z) map one to one onto the sprite's edge pixels. Points in the
                    // middle are scaled across the sprite's stretchable center.
                    x = p.x < _sprite.border.x ? Mathf.FloorToInt(spriteRect.x + p.x) : (p.x > rectRect.width - _sprite.border.z) ? Mathf.FloorToInt(spriteRect.x + spriteRect.width - (rectRect.width - p.x)) : Mathf.FloorToInt(spriteRect.x + _sprite.border.x + (p.x - _sprite.border.x) / (rectRect.width - _sprite.border.x - _sprite.border.z) * (spriteRect.width - _sprite.border.x - _sprite.border.z));
                    // Vertical mapping works the same way, with border.y as the bottom edge and
                    // border.w as the top edge.
                    y = p.y < _sprite.border.y ? Mathf.FloorToInt(spriteRect.y + p.y) : (p.y > rectRect.height - _sprite.border.w) ? Mathf.FloorToInt(spriteRect.y + spriteRect.height - (rectRect.height - p.y)) : Mathf.FloorToInt(spriteRect.y + _sprite.border.y + (p.y - _sprite.border.y) / (rectRect.height - _sprite.border.y - _sprite.border.w) * (spriteRect.height - _sprite.border.y - _sprite.border.w));
                    break;
                case Image.Type.Simple:
                default:
                    // Simple images scale proportionally. For example, a point halfway across a
                    // 200-unit rect over a 64-pixel-wide sprite that starts at x 0 samples pixel
                    // 32.
                    x = Mathf.FloorToInt(spriteRect.x + spriteRect.width * p.x / rectRect.width);
                    y = Mathf.FloorToInt(spriteRect.y + spriteRect.height * p.y / rectRect.height);
                    break;
            }
            try
            {
                Color color = _sprite.texture.GetPixel(x, y);
                return color.a > 0;
            }
            catch (UnityException)
            {
                Debug.LogWarning("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
                // Removing the component stops any further pixel checks, so later hits on the
                // image are no longer filtered by alpha.
                Destroy(this);
                return false;
            }
        }
    }
}
