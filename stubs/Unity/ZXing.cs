// Stand-in for ZXing's Unity binding: ZXing.BarcodeWriter, whose Write gives Color32[] pixels
// (Options.Width x Options.Height, bottom row first as Unity's SetPixels32 expects), encoding
// through the real ZXing.Net package.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }
}

namespace ZXing.Rendering
{
    /// <summary>Black modules as (0,0,0,255), white as (255,255,255,255), rows bottom-up.</summary>
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var black = new Color32(0, 0, 0, 255);
            var white = new Color32(255, 255, 255, 255);
            int w = matrix.Width;
            int h = matrix.Height;
            var pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    pixels[(h - 1 - y) * w + x] = matrix[x, y] ? black : white;
                }
            }
            return pixels;
        }
    }
}
