// Stand-in for Unity's value types and simple assets: Vector2, Vector3, Rect, Color, Color32,
// Texture, Texture2D (size read from PNG data, pixels kept as given), Sprite, TextAsset, Camera,
// Canvas and RectTransformUtility. Nothing is rendered.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

    }

    [Serializable]
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }

    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1, 1, 1, 1); }
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    [Serializable]
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the image size from a PNG's IHDR chunk; false if not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!TryReadPngSize(data, out int w, out int h))
            {
                return false;
            }
            width = w;
            height = h;
            m_Pixels = null;
            return true;
        }

        internal static bool TryReadPngSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[i] != signature[i])
                {
                    return false;
                }
            }
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R')
            {
                return false;
            }
            w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != width * height)
            {
                throw new ArgumentException("Texture2D.SetPixels32: array size must be width*height (" + width * height + ").");
            }
            m_Pixels = (Color32[])colors.Clone();
        }

        public Color32[] GetPixels32()
        {
            return m_Pixels != null ? (Color32[])m_Pixels.Clone() : new Color32[width * height];
        }

        public void Apply()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, name = texture?.name ?? "" };
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes)
        {
            text = System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        }

        public string text { get; }
    }

    public sealed class Camera : Behaviour
    {
    }

    public sealed class Canvas : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>A plain rectangle test: the rect is sizeDelta centred on anchoredPosition.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 size = rect.sizeDelta;
            Vector2 c = rect.anchoredPosition;
            return new Rect(c.x - size.x / 2, c.y - size.y / 2, size.x, size.y).Contains(screenPoint);
        }
    }
}
