// Stand-in for the Windows DirectX runtime: the Windows Imaging Component. Files are decoded
// through System.Drawing (libgdiplus under Mono).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SharpDX.WIC
{
    public enum DecodeOptions
    {
        CacheOnDemand = 0,
    }

    public enum BitmapDitherType
    {
        None = 0,
    }

    public enum BitmapPaletteType
    {
        Custom = 0,
    }

    public static class PixelFormat
    {
        public static readonly Guid Format32bppPRGBA = new Guid("3cc4a650-a527-4d37-a916-3142c7ebedba");
    }

    public class Palette
    {
    }

    public class ImagingFactory : ComObject
    {
    }

    /// <summary>
    /// Four bytes a pixel, rows one after another.
    /// </summary>
    public class BitmapSource : ComObject
    {
        internal byte[] Pixels;

        public Size2 Size { get; internal set; }

        public void CopyPixels(int stride, DataStream dataStream)
        {
            for (int y = 0; y < Size.Height; y++)
            {
                Marshal.Copy(Pixels, y * Size.Width * 4, dataStream.DataPointer + y * stride, Size.Width * 4);
            }
        }
    }

    public class BitmapDecoder : ComObject
    {
        // Its pixels are B, G, R, A bytes, not premultiplied
        readonly BitmapSource frame = new BitmapSource();

        /// <summary>
        /// Decodes the whole file at once; a missing file throws FileNotFoundException.
        /// </summary>
        public BitmapDecoder(ImagingFactory factory, string filename, DecodeOptions metadataOptions)
        {
            using (var image = (Bitmap)Image.FromFile(filename))
            {
                var data = image.LockBits(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                frame.Size = new Size2(image.Width, image.Height);
                frame.Pixels = new byte[image.Width * image.Height * 4];
                for (int y = 0; y < image.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, frame.Pixels, y * image.Width * 4, image.Width * 4);
                }
                image.UnlockBits(data);
            }
        }

        public BitmapSource GetFrame(int frameIndex)
        {
            return frame;
        }
    }

    public class FormatConverter : BitmapSource
    {
        public FormatConverter(ImagingFactory factory)
        {
        }

        /// <summary>
        /// Converts to Format32bppPRGBA, the one format this runtime offers: R, G, B, A bytes with
        /// the colours multiplied by alpha. libgdiplus does not premultiply, so it is done here.
        /// </summary>
        public void Initialize(BitmapSource source, Guid dstFormat, BitmapDitherType dither, Palette palette,
            double alphaThresholdPercent, BitmapPaletteType paletteTranslate)
        {
            Size = source.Size;
            Pixels = new byte[source.Pixels.Length];
            for (int i = 0; i < Pixels.Length; i += 4)
            {
                int alpha = source.Pixels[i + 3];
                Pixels[i] = (byte)((source.Pixels[i + 2] * alpha + 127) / 255);
                Pixels[i + 1] = (byte)((source.Pixels[i + 1] * alpha + 127) / 255);
                Pixels[i + 2] = (byte)((source.Pixels[i] * alpha + 127) / 255);
                Pixels[i + 3] = (byte)alpha;
            }
        }
    }
}
