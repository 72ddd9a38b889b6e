// Stands in for the SDK's backend image making: the QR code picture of /web/qrcode/get and the brand
// logo, written as PNG (RGB, no filter, zlib) from ZXing.Net's QR matrix.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;
using ZXing;
using ZXing.QrCode;

namespace Security.Server
{
    internal static class Png
    {
        private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            return c;
        }).ToArray();

        // A PNG of that size whose pixel (x, y) has the colour 0xRRGGBB.
        public static byte[] Encode(int width, int height, Func<int, int, uint> rgb)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        uint c = rgb(x, y);
                        row[1 + x * 3] = (byte)(c >> 16);
                        row[2 + x * 3] = (byte)(c >> 8);
                        row[3 + x * 3] = (byte)c;
                    }
                    zlib.Write(row);
                }
            }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        // A real QR code of the text, black on white.
        public static byte[] QrCode(string text)
        {
            var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 2 } };
            var matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 200, 200, hints);
            return Encode(matrix.Width, matrix.Height, (x, y) => matrix[x, y] ? 0x000000u : 0xFFFFFFu);
        }

        private static void Chunk(Stream stream, string type, byte[] data)
        {
            var chunk = new byte[12 + data.Length];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc = CrcTable[(crc ^ chunk[i]) & 0xFF] ^ (crc >> 8);
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(8 + data.Length), ~crc);
            stream.Write(chunk);
        }
    }
}
