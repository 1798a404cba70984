// Stand-in for the Windows DirectX runtime: DXGI of dxgi.dll. A swap chain has no display behind
// it; Present writes one line to standard output with what a display would show.
using System;
using System.Linq;
using DirectXRuntime;
using SharpDX.Direct3D11;

namespace SharpDX.DXGI
{
    public enum Format
    {
        Unknown = 0,
        R32G32B32A32_Float = 2,
        R32G32_Float = 16,
        R8G8B8A8_UNorm = 28,
        B8G8R8A8_UNorm = 87,
    }

    [Flags]
    public enum FormatSupport
    {
        None = 0,
        Display = 0x80000,
    }

    [Flags]
    public enum SwapChainFlags
    {
        None = 0,
        Nonprerotated = 1,
        AllowModeSwitch = 2,
    }

    public enum DisplayModeScaling
    {
        Unspecified = 0,
    }

    public enum DisplayModeScanlineOrder
    {
        Unspecified = 0,
        Progressive = 1,
    }

    public enum Scaling
    {
        Stretch = 0,
    }

    public enum SwapEffect
    {
        Discard = 0,
    }

    [Flags]
    public enum Usage
    {
        RenderTargetOutput = 0x20,
    }

    [Flags]
    public enum PresentFlags
    {
        None = 0,
    }

    public struct SampleDescription
    {
        public int Count;
        public int Quality;

        public SampleDescription(int count, int quality)
        {
            Count = count;
            Quality = quality;
        }
    }

    public struct ModeDescription
    {
        public int Width;
        public int Height;
        public Format Format;
        public DisplayModeScanlineOrder ScanlineOrdering;
        public DisplayModeScaling Scaling;
    }

    public struct SwapChainDescription
    {
        public ModeDescription ModeDescription;
        public SampleDescription SampleDescription;
        public Usage Usage;
        public int BufferCount;
        public IntPtr OutputHandle;
        public bool IsWindowed;
        public SwapEffect SwapEffect;
        public SwapChainFlags Flags;
    }

    public struct SwapChainDescription1
    {
        public int Width;
        public int Height;
        public Format Format;
        public SampleDescription SampleDescription;
        public Usage Usage;
        public int BufferCount;
        public Scaling Scaling;
        public SwapEffect SwapEffect;
        public SwapChainFlags Flags;
    }

    public struct SwapChainFullScreenDescription
    {
        public DisplayModeScanlineOrder ScanlineOrdering;
        public DisplayModeScaling Scaling;
        public bool Windowed;
    }

    /// <summary>
    /// The DXGI side of a Direct3D device, queried from it.
    /// </summary>
    public class Device : RuntimeObject
    {
        public Adapter Adapter => Create<Adapter>(Core, typeof(Adapter4));
    }

    public class Adapter : RuntimeObject
    {
        public T GetParent<T>() where T : ComObject
        {
            return Create<T>(Core, typeof(Factory5));
        }
    }

    public class Adapter1 : Adapter { }
    public class Adapter2 : Adapter1 { }
    public class Adapter3 : Adapter2 { }
    public class Adapter4 : Adapter3 { }

    public class Output : RuntimeObject { }

    public class Factory : RuntimeObject { }
    public class Factory1 : Factory { }
    public class Factory2 : Factory1 { }
    public class Factory3 : Factory2 { }
    public class Factory4 : Factory3 { }
    public class Factory5 : Factory4 { }

    public class SwapChain : RuntimeObject
    {
        /// <summary>
        /// What a swap chain holds: its one back buffer, its mode and the device it presents for.
        /// </summary>
        internal class Chain
        {
            internal Texture2DDescription BackBuffer;
            internal bool Windowed;
            internal SwapChainFlags Flags;
            internal DeviceContext Context;
            // The views of the swap chain not yet disposed
            internal int References;
        }

        internal Chain State => (Chain)Core;

        protected SwapChain()
        {
        }

        /// <summary>
        /// The factory, OutputHandle and BufferCount are ignored here, so the chain has one back
        /// buffer and no window, unlike DXGI, which creates BufferCount buffers that present into
        /// the window of OutputHandle.
        /// </summary>
        public SwapChain(Factory factory, Direct3D11.Device device, SwapChainDescription description)
        {
            Init(device, description.ModeDescription.Width, description.ModeDescription.Height,
                description.ModeDescription.Format, description.IsWindowed, description.Flags);
        }

        internal void Init(Direct3D11.Device device, int width, int height, Format format, bool windowed, SwapChainFlags flags)
        {
            Core = new Chain
            {
                BackBuffer = new Texture2DDescription
                {
                    Width = width,
                    Height = height,
                    Format = format,
                },
                Windowed = windowed,
                Flags = flags,
                Context = device.ImmediateContext,
                References = 1,
            };
            Interfaces = new[] { typeof(SwapChain4) };
        }

        public override T QueryInterfaceOrNull<T>()
        {
            var view = base.QueryInterfaceOrNull<T>();
            if (view != null)
            {
                State.References++;
            }
            return view;
        }

        /// <summary>
        /// Like DXGI, refuses to release a swap chain's last reference while it is full screen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && --State.References == 0 && !State.Windowed)
            {
                throw new InvalidOperationException("A full-screen swap chain was released; switch it to windowed first.");
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The target output is left to the runtime; this one has no outputs.
        /// </summary>
        public void SetFullscreenState(bool isFullscreen, Output targetRef)
        {
            // This always succeeds and changes no display mode; in DXGI the call can fail, for
            // example when the window does not have the focus, and the mode then stays as it was.
            State.Windowed = !isFullscreen;
        }

        /// <summary>
        /// Writes what a display would show of the last draw: the buffer, the mode, the viewport,
        /// each vertex's texture coordinates as the input layout reads them, and the texture
        /// bound as shader resource 0.
        /// </summary>
        public void Present(int syncInterval, PresentFlags flags)
        {
            // syncInterval and flags are ignored here, so nothing waits for a vertical blank as
            // DXGI does when syncInterval is above 0.
            var context = State.Context;
            var texCoord = context.InputAssembler.InputLayout.Elements.First(e => e.SemanticName == "TEXCOORD");
            var binding = context.InputAssembler.VertexBuffers[texCoord.Slot];
            var texCoords = Enumerable.Range(context.StartVertex, context.VertexCount).Select(i =>
            {
                int at = binding.Offset + i * binding.Stride + texCoord.AlignedByteOffset;
                return FormattableString.Invariant($"({BitConverter.ToSingle(binding.Buffer.Data, at)},{BitConverter.ToSingle(binding.Buffer.Data, at + 4)})");
            });
            var buffer = State.BackBuffer;
            var texture = ((Texture2D)context.PixelShader.ShaderResources[0].Resource).Description;
            string mode = State.Windowed ? "windowed" : "full screen";
            if (State.Flags != SwapChainFlags.None)
            {
                mode += ", " + State.Flags;
            }
            Console.WriteLine($"Present: {buffer.Width}x{buffer.Height} {buffer.Format} {mode}; " +
                $"viewport {context.Rasterizer.Viewport.Width}x{context.Rasterizer.Viewport.Height}; " +
                $"{context.VertexCount} vertices, texcoords {string.Join(" ", texCoords)}; texture {texture.Width}x{texture.Height}");
        }
    }

    public class SwapChain1 : SwapChain
    {
        protected SwapChain1()
        {
        }

        /// <summary>
        /// No full-screen description gives a windowed swap chain.
        /// </summary>
        public SwapChain1(Factory2 factory, Direct3D11.Device device, IntPtr hwnd, ref SwapChainDescription1 description,
            SwapChainFullScreenDescription? fullScreenDescription = null)
        {
            // As in the base constructor, the factory, hwnd and BufferCount are ignored here,
            // unlike DXGI, which ties the chain to that window.
            Init(device, description.Width, description.Height, description.Format,
                fullScreenDescription?.Windowed ?? true, description.Flags);
        }
    }

    public class SwapChain2 : SwapChain1 { }
    public class SwapChain3 : SwapChain2 { }
    public class SwapChain4 : SwapChain3 { }
}
