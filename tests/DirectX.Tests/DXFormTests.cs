using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SharpDX;
using Xunit;

namespace DirectX.Tests
{
    /// <summary>
    /// A shown DXForm, created as Program creates it, under the README's 1080x1920 Xvfb screen.
    /// </summary>
    public class DXFormTests : IDisposable
    {
        /// <summary>
        /// Names of DXForm's private fields, read by reflection; a renamed field makes GetField
        /// return null and HeldObjects throw a NullReferenceException.
        /// </summary>
        static readonly string[] DirectXFields = { "device", "swapChain", "renderTarget", "adapter", "factory", "texture", "srv", "vb", "vs", "ps", "layout" };

        readonly TextWriter console = Console.Out;
        readonly StringWriter output = new StringWriter();
        readonly DXForm form;

        public DXFormTests()
        {
            // Dither.png is loaded from the working directory, the folder the README starts it in
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Redirected before the form exists, so output holds only what this test's form
            // writes.
            Console.SetOut(output);
            form = new DXForm();
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            Console.SetOut(console);
        }

        void Press(string button)
        {
            // Single throws when no button or more than one has this text, so a misspelt name
            // fails the test.
            form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        }

        ComObject[] HeldObjects()
        {
            return DirectXFields.Select(name => (ComObject)typeof(DXForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).ToArray();
        }

        [Fact]
        public void LabelShowsTheScreenSizeAndOrientation()
        {
            Assert.Equal("1080x1920 (portrait)", form.Controls.OfType<Label>().Single(l => l.Name == "resolutionLabel").Text);
        }

        [Theory]
        [InlineData("Windowed", "1920x1080 B8G8R8A8_UNorm windowed; viewport 1920x1080; 3 vertices, texcoords (0,0) (2,0) (0,2)")]
        [InlineData("Fullscreen", "1920x1080 B8G8R8A8_UNorm full screen, Nonprerotated, AllowModeSwitch; viewport 1920x1080; 3 vertices, texcoords (0,0) (2,0) (0,2)")]
        [InlineData("Fullscreen (non-prerotated)", "1080x1920 B8G8R8A8_UNorm full screen, AllowModeSwitch; viewport 1080x1920; 3 vertices, texcoords (0,0) (2,0) (0,2)")]
        [InlineData("Fullscreen (rotate texture)", "1920x1080 B8G8R8A8_UNorm full screen, Nonprerotated, AllowModeSwitch; viewport 1920x1080; 3 vertices, texcoords (1,0) (1,2) (-1,0)")]
        [InlineData("Fullscreen (non-prerotated, rotate texture)", "1080x1920 B8G8R8A8_UNorm full screen, AllowModeSwitch; viewport 1080x1920; 3 vertices, texcoords (1,0) (1,2) (-1,0)")]
        public void EachButtonPresentsWhatItAsksFor(string button, string presented)
        {
            Press(button);

            // Trim drops the newline that Console.WriteLine adds, so the equality also proves that
            // the press made exactly one Present.
            Assert.Equal($"Present: {presented}; texture 8x8", output.ToString().Trim());
        }

        [Fact]
        public void ASecondPressReleasesTheFirstPressObjects()
        {
            Press("Windowed");
            var first = HeldObjects();

            Press("Fullscreen");

            // HeldObjects is read again after the second press, so the same fields must now hold
            // new objects that are not disposed.
            Assert.All(first, held => Assert.True(held.IsDisposed));
            Assert.All(HeldObjects(), held => Assert.False(held.IsDisposed));
        }

        [Theory]
        [InlineData("Windowed")]
        [InlineData("Fullscreen")]
        public void OnlyEscapeClosesTheFormAndReleasesItsObjects(string button)
        {
            Press(button);
            var held = HeldObjects();
            // OnKeyDown is protected, so it is called through reflection; Enter goes first to show
            // that a key other than Escape leaves the form open.
            var onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);

            onKeyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.Enter) });
            Assert.False(form.IsDisposed);

            onKeyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.Escape) });
            Assert.True(form.IsDisposed);
            Assert.All(held, o => Assert.True(o.IsDisposed));
        }
    }
}
