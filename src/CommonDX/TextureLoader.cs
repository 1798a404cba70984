/*
 * Decodes an image file with WIC and uploads it as an immutable Direct3D 11 texture. LoadBitmap
 * converts the first frame to 32-bit RGBA, and CreateTexture2DFromBitmap assumes exactly that
 * 4-bytes-per-pixel layout when it copies the pixels into a temporary buffer that seeds the
 * texture.
 */
using System.Linq;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.WIC;

namespace CommonDX
{
    public class TextureLoader
    {
        public static SharpDX.WIC.BitmapSource LoadBitmap(SharpDX.WIC.ImagingFactory factory, string filename)
        {
            using var decoder = new BitmapDecoder(
                factory,
                filename,
                DecodeOptions.CacheOnDemand
                );


            // Not wrapped in using because it is the returned object, so the caller owns and
            // disposes it.
            var formatConverter = new FormatConverter(factory);

            // The converter keeps its own reference to the frame, so both can be released here
            using var frame = decoder.GetFrame(0);
            formatConverter.Initialize(
                frame,
                SharpDX.WIC.PixelFormat.Format32bppPRGBA,
                BitmapDitherType.None,
                null,
                0.0,
                BitmapPaletteType.Custom);

            return formatConverter;
        }
        
        public static Texture2D CreateTexture2DFromBitmap(SharpDX.Direct3D11.Device device, SharpDX.WIC.BitmapSource bitmapSource)
        {
            // Allocate DataStream to receive the WIC image pixels
            int stride = bitmapSource.Size.Width * 4;
            // Buffer size is height times stride. For example, 256x128 pixels gives a stride of
            // 1024 and 131072 bytes. An immutable texture takes its pixels only at creation, so
            // the buffer can be freed once the constructor returns.
            using (var buffer = new SharpDX.DataStream(bitmapSource.Size.Height * stride, true, true))
            {
                // Copy the content of the WIC to the buffer
                bitmapSource.CopyPixels(stride, buffer);

                //Create texture from the Stream
                return new SharpDX.Direct3D11.Texture2D(device, new Texture2DDescription
                {
                    Width = bitmapSource.Size.Width,
                    Height = bitmapSource.Size.Height,
                    ArraySize = 1,
                    BindFlags = BindFlags.ShaderResource,
                    Usage = ResourceUsage.Immutable,
                    CpuAccessFlags = CpuAccessFlags.None,
                    Format = Format.R8G8B8A8_UNorm,
                    MipLevels = 1,
                    OptionFlags = ResourceOptionFlags.None,
                    SampleDescription = new SampleDescription(1,0),
                }, new SharpDX.DataRectangle[] { new SharpDX.DataRectangle(buffer.DataPointer, stride) });
            }
        }
    }
}
