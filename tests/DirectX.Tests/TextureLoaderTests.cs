using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using CommonDX;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.WIC;
using Xunit;

namespace DirectX.Tests
{
    public class TextureLoaderTests
    {
        [Fact]
        public void LoadsPremultipliedRgbaRowByRowIntoATextureOfItsSize()
        {
            string file = Path.Combine(Path.GetTempPath(), "TextureLoaderTests.png");
            using (var image = new Bitmap(3, 2))
            {
                image.SetPixel(0, 0, System.Drawing.Color.FromArgb(128, 255, 0, 0));
                image.SetPixel(2, 0, System.Drawing.Color.FromArgb(255, 0, 255, 0));
                image.SetPixel(0, 1, System.Drawing.Color.FromArgb(255, 0, 0, 255));
                image.Save(file, ImageFormat.Png);
            }

            using (var factory = new ImagingFactory())
            using (var source = TextureLoader.LoadBitmap(factory, file))
            using (var device = new SharpDX.Direct3D11.Device(DriverType.Hardware, DeviceCreationFlags.None))
            using (var texture = TextureLoader.CreateTexture2DFromBitmap(device, source))
            using (var pixels = new DataStream(24, true, true))
            {
                Assert.Equal((3, 2, SharpDX.DXGI.Format.R8G8B8A8_UNorm), (texture.Description.Width, texture.Description.Height, texture.Description.Format));
                // Stride 12 is 3 pixels of 4 bytes, so the two rows fill the 24-byte stream with
                // no gap.
                source.CopyPixels(12, pixels);
                // The first pixel, red at alpha 128, becomes (255*128+127)/255 = 128 red and alpha
                // 128; pixels never set stay transparent black, all zeros.
                Assert.Equal(new byte[] { 128, 0, 0, 128, 0, 0, 0, 0, 0, 255, 0, 255, 0, 0, 255, 255, 0, 0, 0, 0, 0, 0, 0, 0 }, pixels.ReadRange<byte>(24));
            }
        }
    }
}
