// Stand-in for UnityEngine.Texture2D (Unity engine): decodes PNG/JPEG by content (StbImageSharp), encodes PNG (StbImageWriteSharp).
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private byte[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            // The textureFormat and mipChain arguments are ignored and pixels are always kept as
            // four bytes per pixel (RGBA), whereas Unity honours the requested format and mip
            // chain.
            _pixels = new byte[width * height * 4];
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (System.Exception)
            {
                return false;
            }

            if (image == null)
            {
                return false;
            }

            width = image.Width;
            height = image.Height;
            _pixels = image.Data;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(_pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }
}
