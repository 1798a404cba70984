// Stand-in for the Windows DirectX runtime: Direct3D 11 of d3d11.dll. The device and its
// immediate context keep the state and the draw that they are given; no pixels are rasterised.
using System;
using System.Runtime.InteropServices;
using DirectXRuntime;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.DXGI;

namespace SharpDX.Direct3D11
{
    [Flags]
    public enum DeviceCreationFlags
    {
        None = 0,
    }

    [Flags]
    public enum BindFlags
    {
        None = 0,
        VertexBuffer = 0x1,
        ShaderResource = 0x8,
    }

    public enum ResourceUsage
    {
        Default = 0,
        Immutable = 1,
    }

    [Flags]
    public enum CpuAccessFlags
    {
        None = 0,
    }

    [Flags]
    public enum ResourceOptionFlags
    {
        None = 0,
    }

    public struct Texture2DDescription
    {
        public int Width;
        public int Height;
        public int MipLevels;
        public int ArraySize;
        public Format Format;
        public SampleDescription SampleDescription;
        public ResourceUsage Usage;
        public BindFlags BindFlags;
        public CpuAccessFlags CpuAccessFlags;
        public ResourceOptionFlags OptionFlags;
    }

    public struct BufferDescription
    {
        public int SizeInBytes;
        public BindFlags BindFlags;
    }

    public struct InputElement
    {
        public string SemanticName;
        public int SemanticIndex;
        public Format Format;
        public int AlignedByteOffset;
        public int Slot;

        public InputElement(string name, int index, Format format, int offset, int slot)
        {
            SemanticName = name;
            SemanticIndex = index;
            Format = format;
            AlignedByteOffset = offset;
            Slot = slot;
        }
    }

    public struct VertexBufferBinding
    {
        public Buffer Buffer;
        public int Stride;
        public int Offset;
    }

    /// <summary>
    /// A Direct3D device is also a DXGI device; it offers the newest level, Device5.
    /// </summary>
    public class Device : RuntimeObject
    {
        protected Device()
        {
        }

        public Device(DriverType driverType, DeviceCreationFlags flags)
        {
            // driverType and flags are ignored here; Direct3D picks a hardware, WARP or reference
            // driver by driverType and can fail to create it.
            Core = new DeviceContext();
            Interfaces = new[] { typeof(Device5), typeof(DXGI.Device) };
        }

        public DeviceContext ImmediateContext => (DeviceContext)Core;

        public FormatSupport CheckFormatSupport(Format format)
        {
            // Only these two formats report Display here, and no format reports any other flag;
            // Direct3D 11 also reports flags such as Texture2D and gives Display for other formats
            // such as R16G16B16A16_Float.
            return format == Format.B8G8R8A8_UNorm || format == Format.R8G8B8A8_UNorm ? FormatSupport.Display : FormatSupport.None;
        }
    }

    public class Device1 : Device { }
    public class Device2 : Device1 { }
    public class Device3 : Device2 { }
    public class Device4 : Device3 { }
    public class Device5 : Device4 { }

    public class DeviceContext
    {
        public RasterizerStage Rasterizer { get; } = new RasterizerStage();
        public OutputMergerStage OutputMerger { get; } = new OutputMergerStage();
        public InputAssemblerStage InputAssembler { get; } = new InputAssemblerStage();
        public VertexShaderStage VertexShader { get; } = new VertexShaderStage();
        public PixelShaderStage PixelShader { get; } = new PixelShaderStage();
        internal int VertexCount;
        internal int StartVertex;

        /// <summary>
        /// The empty body clears nothing, unlike Direct3D, which fills the whole view with the
        /// colour.
        /// </summary>
        public void ClearRenderTargetView(RenderTargetView renderTargetView, Color4 color)
        {
        }

        public void Draw(int vertexCount, int startVertexLocation)
        {
            VertexCount = vertexCount;
            StartVertex = startVertexLocation;
        }
    }

    public class RasterizerStage
    {
        internal Viewport Viewport;

        public void SetViewport(Viewport viewport)
        {
            Viewport = viewport;
        }
    }

    public class OutputMergerStage
    {
        internal RenderTargetView RenderTarget;

        public void SetRenderTargets(RenderTargetView renderTargetView)
        {
            RenderTarget = renderTargetView;
        }
    }

    public class InputAssemblerStage
    {
        internal VertexBufferBinding[] VertexBuffers = new VertexBufferBinding[32];

        public PrimitiveTopology PrimitiveTopology { get; set; }
        public InputLayout InputLayout { get; set; }

        public void SetVertexBuffers(int slot, VertexBufferBinding vertexBufferBinding)
        {
            VertexBuffers[slot] = vertexBufferBinding;
        }
    }

    public class VertexShaderStage
    {
        internal VertexShader Shader;

        public void Set(VertexShader shader)
        {
            Shader = shader;
        }
    }

    public class PixelShaderStage
    {
        internal PixelShader Shader;
        internal ShaderResourceView[] ShaderResources = new ShaderResourceView[128];

        public void Set(PixelShader shader)
        {
            Shader = shader;
        }

        public void SetShaderResources(int startSlot, ShaderResourceView[] shaderResourceViews)
        {
            shaderResourceViews.CopyTo(ShaderResources, startSlot);
        }
    }

    public class Resource : ComObject
    {
        /// <summary>
        /// Gives a new reference to the swap chain's back buffer; its only one is buffer 0.
        /// </summary>
        public static T FromSwapChain<T>(SwapChain swapChain, int index) where T : Resource
        {
            return (T)(object)new Texture2D(swapChain.State.BackBuffer);
        }
    }

    /// <summary>
    /// Keeps its description; the initial pixels go to no GPU.
    /// </summary>
    public class Texture2D : Resource
    {
        public Texture2DDescription Description { get; }

        internal Texture2D(Texture2DDescription description)
        {
            Description = description;
        }

        public Texture2D(Device device, Texture2DDescription description, DataRectangle[] data) : this(description)
        {
        }
    }

    /// <summary>
    /// Copies its contents, as the GPU would, so the caller may release the stream.
    /// </summary>
    public class Buffer : Resource
    {
        internal byte[] Data;

        public Buffer(Device device, DataStream data, BufferDescription description)
        {
            Data = new byte[description.SizeInBytes];
            Marshal.Copy(data.DataPointer, Data, 0, Data.Length);
        }
    }

    public abstract class ResourceView : ComObject
    {
        internal Resource Resource;

        protected ResourceView(Resource resource)
        {
            Resource = resource;
        }
    }

    public class RenderTargetView : ResourceView
    {
        /// <summary>
        /// There is no check here that the resource has the matching bind flag; Direct3D requires
        /// it and fails the call otherwise.
        /// </summary>
        public RenderTargetView(Device device, Resource resource) : base(resource)
        {
        }
    }

    public class ShaderResourceView : ResourceView
    {
        public ShaderResourceView(Device device, Resource resource) : base(resource)
        {
        }
    }

    public class VertexShader : ComObject
    {
        internal ShaderBytecode Bytecode;

        public VertexShader(Device device, ShaderBytecode bytecode)
        {
            Bytecode = bytecode;
        }
    }

    public class PixelShader : ComObject
    {
        internal ShaderBytecode Bytecode;

        public PixelShader(Device device, ShaderBytecode bytecode)
        {
            Bytecode = bytecode;
        }
    }

    public class InputLayout : ComObject
    {
        internal ShaderSignature Signature;
        internal InputElement[] Elements;

        public InputLayout(Device device, ShaderSignature signature, InputElement[] elements)
        {
            // The elements are not matched against the shader's input signature here; Direct3D
            // fails when the shader reads an input that no element supplies.
            Signature = signature;
            Elements = elements;
        }
    }
}
