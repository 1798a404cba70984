using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using CommonDX;
using Device = SharpDX.Direct3D11.Device;
using Device1 = SharpDX.Direct3D11.Device1;
using Device2 = SharpDX.Direct3D11.Device2;
using Device3 = SharpDX.Direct3D11.Device3;
using Device4 = SharpDX.Direct3D11.Device4;
using Device5 = SharpDX.Direct3D11.Device5;
using Buffer = SharpDX.Direct3D11.Buffer;
using Adapter = SharpDX.DXGI.Adapter;
using Adapter1 = SharpDX.DXGI.Adapter1;
using Adapter2 = SharpDX.DXGI.Adapter2;
using Adapter3 = SharpDX.DXGI.Adapter3;
using Adapter4 = SharpDX.DXGI.Adapter4;
using Factory = SharpDX.DXGI.Factory;
using Factory1 = SharpDX.DXGI.Factory1;
using Factory2 = SharpDX.DXGI.Factory2;
using Factory3 = SharpDX.DXGI.Factory3;
using Factory4 = SharpDX.DXGI.Factory4;
using Factory5 = SharpDX.DXGI.Factory5;
using SwapChain = SharpDX.DXGI.SwapChain;
using SwapChain1 = SharpDX.DXGI.SwapChain1;
using SwapChain2 = SharpDX.DXGI.SwapChain2;
using SwapChain3 = SharpDX.DXGI.SwapChain3;
using SwapChain4 = SharpDX.DXGI.SwapChain4;

namespace DirectX
{
    public partial class DXForm : System.Windows.Forms.Form
    {
        #region Fields
        Device device;
        SwapChain swapChain;
        RenderTargetView renderTarget;
        Adapter adapter;
        Factory factory;

        Texture2D texture;
        ShaderResourceView srv;
        /// <summary>
        /// Each texture coordinate grows by 2 across a 4-unit edge, so the visible clip range -1..1
        /// maps to 0..1. For example, x = 1 gives u = (1 + 1) / 2 = 1. Everything past the screen
        /// edge is clipped.
        /// </summary>
        static VertexDX11[] vertices = new VertexDX11[]
        {
            //Top-left, uses diagonal tri-strip only for rendering (fill rate optimized)
            new VertexDX11() { Position = new Vector4(-1.0f, 1.0f, 0.0f, 1.0f), TexCoord0 = new Vector2(0.0f, 0.0f) },
            new VertexDX11() { Position = new Vector4(3.0f, 1.0f, 0.0f, 1.0f), TexCoord0 = new Vector2(2.0f, 0.0f) },
            new VertexDX11() { Position = new Vector4(-1.0f, -3.0f, 0.0f, 1.0f), TexCoord0 = new Vector2(0.0f, 2.0f) },
        };

        /// <summary>
        /// Here u follows y and v follows x. Screen top-left (-1, 1) samples (1, 0), top-right (1,
        /// 1) samples (1, 1), and bottom-left (-1, -1) samples (0, 0), which turns the image 90
        /// degrees counterclockwise.
        /// </summary>
        static VertexDX11[] rotVertices = new VertexDX11[]
        {
            //Top-left, uses diagonal tri-strip only for rendering (fill rate optimized)
            new VertexDX11() { Position = new Vector4(-1.0f, 1.0f, 0.0f, 1.0f), TexCoord0 = new Vector2(1.0f, 0.0f) },
            new VertexDX11() { Position = new Vector4(3.0f, 1.0f, 0.0f, 1.0f), TexCoord0 = new Vector2(1.0f, 2.0f) },
            new VertexDX11() { Position = new Vector4(-1.0f, -3.0f, 0.0f, 1.0f), TexCoord0 = new Vector2(-1.0f, 0.0f) },
        };

        //Buffer is there to define the vertices
        VertexBufferBinding binding;
        Buffer vb;
        VertexShader vs;
        PixelShader ps;

        //Layout of the shader inputs
        InputLayout layout;

        //What screen to use, not a big issue with minimal displays
        Screen screen;
        #endregion

        #region Structures
        /// <summary>
        /// Sequential layout keeps Position at byte 0 and TexCoord0 at byte 16, the offsets the
        /// input elements declare. The stride is therefore 24 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct VertexDX11
        {
            public Vector4 Position;
            public Vector2 TexCoord0;

            //Create input layout to configure the vertices
            public static InputElement[] GetInputElements()
            {
                // The semantics must match the vertex shader input. The position goes in as a full
                // float4 and passes through unchanged as clip-space coordinates.
                return new InputElement[]
                {
                new InputElement("SV_POSITION", 0, Format.R32G32B32A32_Float, 0, 0),
                new InputElement("TEXCOORD", 0, Format.R32G32_Float, 16, 0),
                };
            }
        }
        #endregion

        #region Shader Source Code
        //Source code of the rendering code, it is simple enough to have it basically in a string
        //This could be loaded as a file as well
        static string shaderSrc =
           @"Texture2D tex;   
   
SamplerState texSampler   
{   
   Texture = <tex>;   
   Filter = MIN_MAG_MIP_POINT; 
};   
   
struct PS_IN   
{  
   float4 pos : SV_POSITION; 
   float2 Tex : TEXCOORD;  
};   
   
PS_IN vertex( PS_IN input )    
{  
   return input;   
}  
   
float4 pixel( PS_IN input ) : SV_Target  
{  
   return tex.Sample( texSampler, input.Tex );   
}  
   
";
        #endregion
        /// <summary>
        /// The screen is taken once, from where the form sits at construction, and every later swap
        /// chain uses its bounds. A square screen is reported as portrait.
        /// </summary>
        public DXForm()
        {
            InitializeComponent();
            // Lets the form see Escape before a focused button consumes the key.
            KeyPreview = true;
            screen = Screen.FromControl(this);
            string orientation = screen.Bounds.Width > screen.Bounds.Height ? "landscape" : "portrait";
            resolutionLabel.Text = $"{screen.Bounds.Width}x{screen.Bounds.Height} ({orientation})";
        }

        #region Device Management
        /// <summary>
        /// Both entry points compile from the same source against level 9_1 profiles, so they also
        /// run on feature level 9 hardware.
        /// </summary>
        void CreateShaders()
        {
            //SharpDX can compile shader at runtime, which comes in handle but makes debugging shader
            //program a bit more annoying.

            //Vertex Shader
            using (var vsBytecode = ShaderBytecode.Compile(shaderSrc, "vertex", "vs_4_0_level_9_1"))
            {
                vs = new VertexShader(device, vsBytecode);

                //Take the input signature to build the layout
                var inputSignature = ShaderSignature.GetInputSignature(vsBytecode);
                // The layout is validated against this bytecode's input signature, so it has to be
                // built here, after the device exists.
                layout = new InputLayout(device, inputSignature, VertexDX11.GetInputElements());
            }

            //Pixel Shader
            using (var psBytecode = ShaderBytecode.Compile(shaderSrc, "pixel", "ps_4_0_level_9_1"))
            {
                ps = new PixelShader(device, psBytecode);
            }
        }

        /// <summary>
        /// Rebuilds every resource on each call, then draws one triangle and presents a single
        /// frame; nothing redraws it afterwards. fullscreen selects an exclusive full-screen swap
        /// chain. rotate keeps the screen's own orientation for the buffer and leaves out
        /// Nonprerotated. rotTex selects the turned texture coordinates.
        /// </summary>
        void CreateDevice(bool fullscreen, bool rotate, bool rotTex)
        {
            // Releasing first lets the buttons be pressed again and again without keeping the
            // previous device and swap chain alive.
            DestroyDevice();

            #region Device Creation
            device = new Device(DriverType.Hardware, DeviceCreationFlags.None);
            //Upgrade device
            UpgradeDevice();

            //Upgrade device adapter
            using (var dxgiDevice = device.QueryInterface<SharpDX.DXGI.Device>())
            {
                //This technically could be more than just one as some setups can have? dual GPUs
                //That being said this is simple
                adapter = dxgiDevice.Adapter;
            }
            // The adapter comes from the device and the factory is that adapter's parent, because
            // a swap chain has to be created by the factory that owns the device's adapter.
            UpgradeAdapter();

            //Find the Parent factory for the Adapter and upgrade that as well
            factory = adapter.GetParent<Factory>();
            // Must run before CreateSwapChain, which tests the upgraded factory for Factory2 to
            // choose its path.
            UpgradeFactory();
            CreateSwapChain(fullscreen, rotate);
            UpgradeSwapChain();

            //Create shaders used for the rendering
            CreateShaders();
            #endregion

            //Load image
            using (var imagingFactory = new SharpDX.WIC.ImagingFactory())
            using (var source = TextureLoader.LoadBitmap(imagingFactory, "Dither.png"))
            {
                // Dither.png is a relative path, resolved against the current working directory.
                texture = TextureLoader.CreateTexture2DFromBitmap(device, source);
                srv = new ShaderResourceView(device, texture);
            }

            // Three vertices drawn as a triangle strip form one triangle that covers the whole
            // viewport.
            VertexDX11[] selectedVertices = rotTex ? rotVertices : vertices;

            //Create vertex buffer
            using (var stream = DataStream.Create<VertexDX11>(selectedVertices, false, false, 0, true))
            {
                //Create buffer descriptor
                var desc = new BufferDescription
                {
                    BindFlags = BindFlags.VertexBuffer,
                    SizeInBytes = selectedVertices.Length * Marshal.SizeOf(typeof(VertexDX11)),
                };

                //Create vertex buffer
                vb = new SharpDX.Direct3D11.Buffer(device, stream, desc);

                //Desribe the VertexBuffer Binding
                binding = new VertexBufferBinding
                {
                    Buffer = vb,
                    Offset = 0,
                    Stride = Marshal.SizeOf(typeof(VertexDX11)),
                };
            }

            //Create output within the graphics card
            Viewport viewPort;
            // Buffer 0 is the only back buffer, since BufferCount is 1. The viewport copies its
            // size, which may be the swapped landscape size rather than the screen bounds.
            using (Texture2D backBuffer = SharpDX.Direct3D11.Resource.FromSwapChain<Texture2D>(swapChain, 0))
            {
                //Create viewport
                viewPort = new Viewport
                {
                    X = 0,
                    Y = 0,
                    Width = backBuffer.Description.Width,
                    Height = backBuffer.Description.Height,
                    MinDepth = 0.0f,
                    MaxDepth = 1.0f
                };

                //Create render target
                renderTarget = new RenderTargetView(device, backBuffer);
            }

            //Configure draw state
            #region Apply Draw State
            //Configure viewport
            device.ImmediateContext.Rasterizer.SetViewport(viewPort);

            //Clear Render Target
            device.ImmediateContext.ClearRenderTargetView(renderTarget, SharpDX.Color4.Black);

            //Set Render Target
            device.ImmediateContext.OutputMerger.SetRenderTargets(renderTarget); //Sets output target

            //Set Primitive Type
            device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;

            //Set Input Layout
            device.ImmediateContext.InputAssembler.InputLayout = layout; //Where the input comes from

            //Set Vertex Buffer
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, binding); //Assembles the input from the buffers

            //Set shaders
            device.ImmediateContext.VertexShader.Set(vs);
            device.ImmediateContext.PixelShader.Set(ps); //These are the shader output state

            //Set Shader Resources
            device.ImmediateContext.PixelShader.SetShaderResources(0, new ShaderResourceView[] { srv });
            #endregion

            //Draw to application
            device.ImmediateContext.Draw(selectedVertices.Length, 0);

            //Present Image
            swapChain.Present(0, PresentFlags.None);
        }

        /// <summary>
        /// Create Swap Chain using the CreateSwapChain system
        /// </summary>
        /// <param name="fullscreen"></param>
        void CreateSwapChain(bool fullscreen, bool rotate)
        {
            //Create swap chain description
            SharpDX.DXGI.Format format = Format.Unknown;
            // Takes the first of BGRA and RGBA that the device can display. If neither reports
            // Display support, format stays Unknown.
            foreach (SharpDX.DXGI.Format f in new SharpDX.DXGI.Format[] { Format.B8G8R8A8_UNorm, Format.R8G8B8A8_UNorm })
            {
                if (device.CheckFormatSupport(f).HasFlag(FormatSupport.Display))
                {
                    format = f;
                    break;
                }
            }

            // A 1080x1920 portrait screen gets a 1920x1080 buffer unless rotate is set, in
            // windowed mode as well. In full screen the same case also adds Nonprerotated below.
            int width = screen.Bounds.Width;
            int height = screen.Bounds.Height;
            //Attempt to fix the resolution to landscape all the time
            if (screen.Bounds.Width < screen.Bounds.Height && !rotate)
            {
                width = screen.Bounds.Height;
                height = screen.Bounds.Width;
            }

            var modedesc = new SharpDX.DXGI.ModeDescription
            {
                Format = format,
                Scaling = DisplayModeScaling.Unspecified,
                ScanlineOrdering = DisplayModeScanlineOrder.Unspecified,
                //Set size to the screen size
                Width = width,
                Height = height,
            };

            var sampleDesc = new SharpDX.DXGI.SampleDescription
            {
                Count = 1,
                Quality = 0,
            };

            // Windowed mode keeps no flags. AllowModeSwitch lets DXGI change the display mode to
            // fit the buffer on entering full screen. Nonprerotated has DXGI present the buffer
            // without turning it to the desktop orientation.
            var flags = SwapChainFlags.None;
            if (fullscreen)
            {
                flags |= SwapChainFlags.AllowModeSwitch;
                if (!rotate)
                {
                    flags |= SwapChainFlags.Nonprerotated;
                }
            }


            //Where fullscreen fixing is implemented
            if (factory is Factory2 factory2)
            {

                var desc = new SwapChainDescription1
                {
                    Width = modedesc.Width,
                    Height = modedesc.Height,
                    Format = modedesc.Format,
                    SampleDescription = sampleDesc,
                    BufferCount = 1,
                    Scaling = Scaling.Stretch,//Potentially clipped out when rotating(aspect ratio is stretched)
                    SwapEffect = SwapEffect.Discard,
                    Usage = Usage.RenderTargetOutput,
                    Flags = flags,
                };

                // A null full-screen description yields a windowed swap chain, which is how the
                // windowed button runs on this path.
                SwapChainFullScreenDescription? fullscreen_desc = null;

                if (fullscreen)
                {
                    // Only full screen fixes progressive scanlines; scaling stays unspecified so
                    // DXGI picks it.
                    fullscreen_desc = new SwapChainFullScreenDescription
                    {
                        ScanlineOrdering = DisplayModeScanlineOrder.Progressive,
                        Scaling = DisplayModeScaling.Unspecified,
                        Windowed = false, //If I wish to not deal with desktop scaling it is possible run this on a window
                    };
                }

                //Create swap chain desription
                CreateSwapChain(factory2, Handle, desc, fullscreen_desc);
            }
            else
            {
                // Used for factories older than Factory2. This description carries the mode and
                // the windowed state in one structure.
                var desc = new SharpDX.DXGI.SwapChainDescription
                {
                    ModeDescription = modedesc,
                    SampleDescription = sampleDesc,
                    BufferCount = 1,
                    Flags = flags,
                    IsWindowed = !fullscreen,
                    OutputHandle = Handle,
                    SwapEffect = SwapEffect.Discard,
                    Usage = Usage.RenderTargetOutput,
                };

                CreateSwapChain(factory, desc); 
            }
        }

        /// <summary>
        /// Base SwapChain creation system which should be used for DirectX versions down to and including 10
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="swapChainDescription"></param>
        void CreateSwapChain(Factory factory, SwapChainDescription swapChainDescription)
        {
            swapChain = new SwapChain(factory, device, swapChainDescription);
        }

        /// <summary>
        /// SwapChain creation with SwapChain1 that is suitable for more complicating displaying
        /// functionalities, as well as aspect ratio fixing
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="hWnd"></param>
        /// <param name="swapChainDescription"></param>
        /// <param name="fullScreenDescription"></param>
        void CreateSwapChain(Factory2 factory, IntPtr hWnd, SwapChainDescription1 swapChainDescription, SwapChainFullScreenDescription? fullScreenDescription = null)
        {
            swapChain = new SwapChain1(factory, device, hWnd, ref swapChainDescription, fullScreenDescription);
        }

        /// <summary>
        /// Replaces the device with the newest interface the runtime offers. Each query returns its
        /// own reference, so disposing the older wrapper does not release the device itself.
        /// </summary>
        void UpgradeDevice()
        {
            //The device is replaced with the newest Device version if possible

            //The purpose of doing these tries is to research what is the newest version of the APIs that a system can get
            if (device.QueryInterfaceOrNull<Device5>() is Device5 d5)
            {
                device.Dispose();
                device = d5;
            }
            else if (device.QueryInterfaceOrNull<Device4>() is Device4 d4)
            {
                device.Dispose();
                device = d4;
            }
            else if (device.QueryInterfaceOrNull<Device3>() is Device3 d3)
            {
                device.Dispose();
                device = d3;
            }
            else if (device.QueryInterfaceOrNull<Device2>() is Device2 d2)
            {
                device.Dispose();
                device = d2;
            }
            else if (device.QueryInterfaceOrNull<Device1>() is Device1 d1)
            {
                device.Dispose();
                device = d1;
            }
        }

        void UpgradeAdapter()
        {
            //Used for finding the version of the DXGI that is used on this system

            //Some functions might not be available if it is too old...
            if (adapter.QueryInterfaceOrNull<Adapter4>() is Adapter4 a4)
            {
                adapter.Dispose();
                adapter = a4;
            }
            else if (adapter.QueryInterfaceOrNull<Adapter3>() is Adapter3 a3)
            {
                adapter.Dispose();
                adapter = a3;
            }
            else if (adapter.QueryInterfaceOrNull<Adapter2>() is Adapter2 a2)
            {
                adapter.Dispose();
                adapter = a2;
            }
            else if (adapter.QueryInterfaceOrNull<Adapter1>() is Adapter1 a1)
            {
                adapter.Dispose();
                adapter = a1;
            }
        }

        /// <summary>
        /// Runs after creation. The swap chain object stays the same and only the interface held
        /// changes, so buffer 0 fetched later is the one created above.
        /// </summary>
        void UpgradeSwapChain()
        {
            //More DXGI stuff
            if (swapChain.QueryInterfaceOrNull<SwapChain4>() is SwapChain4 s4)
            {
                swapChain.Dispose();
                swapChain = s4;
            }
            else if (swapChain.QueryInterfaceOrNull<SwapChain3>() is SwapChain3 s3)
            {
                swapChain.Dispose();
                swapChain = s3;
            }
            else if (swapChain.QueryInterfaceOrNull<SwapChain2>() is SwapChain2 s2)
            {
                swapChain.Dispose();
                swapChain = s2;
            }
            else if (swapChain.QueryInterfaceOrNull<SwapChain1>() is SwapChain1 s1)
            {
                swapChain.Dispose();
                swapChain = s1;
            }
        }

        void UpgradeFactory()
        {
            //Factory is the one creating the swap chain, newer versions allow the SwapChain1 path
            if (factory.QueryInterfaceOrNull<Factory5>() is Factory5 f5)
            {
                factory.Dispose();
                factory = f5;
            }
            else if (factory.QueryInterfaceOrNull<Factory4>() is Factory4 f4)
            {
                factory.Dispose();
                factory = f4;
            }
            else if (factory.QueryInterfaceOrNull<Factory3>() is Factory3 f3)
            {
                factory.Dispose();
                factory = f3;
            }
            else if (factory.QueryInterfaceOrNull<Factory2>() is Factory2 f2)
            {
                factory.Dispose();
                factory = f2;
            }
            else if (factory.QueryInterfaceOrNull<Factory1>() is Factory1 f1)
            {
                factory.Dispose();
                factory = f1;
            }
        }

        /// <summary>
        /// Views and buffers go before the swap chain, the swap chain before the device, and the
        /// factory last. Each field is nulled, so calling this again from CreateDevice or Close
        /// skips what is already released.
        /// </summary>
        void DestroyDevice()
        {
            //Free memory, the program would crash to the memory leak if something like this wasn't done
            if (vs != null)
            {
                vs.Dispose();
                vs = null;
            }
            if (ps != null)
            {
                ps.Dispose();
                ps = null;
            }
            if (vb != null)
            {
                vb.Dispose();
                vb = null;
            }
            if (layout != null)
            {
                layout.Dispose();
                layout = null;
            }
            if (srv != null)
            {
                srv.Dispose();
                srv = null;
            }
            if (texture != null)
            {
                texture.Dispose();
                texture = null;
            }
            if (renderTarget != null)
            {
                renderTarget.Dispose();
                renderTarget = null;
            }
            if (swapChain != null)
            {
                // DXGI forbids releasing a swap chain that is still full screen
                swapChain.SetFullscreenState(false, null);
                swapChain.Dispose();
                swapChain = null;
            }
            if (device != null)
            {
                device.Dispose();
                device = null;
            }
            if (adapter != null)
            {
                adapter.Dispose();
                adapter = null;
            }
            if (factory != null)
            {
                factory.Dispose();
                factory = null;
            }
        }
        #endregion

        #region GUI
        /// <summary>
        /// Hides Form.Close for calls made in this class, so Escape releases the DirectX objects
        /// before the form closes.
        /// </summary>
        void Close()
        {
            DestroyDevice();
            base.Close();
        }

        private void DXForm_KeyDown(object sender, KeyEventArgs e)
        {
            //Close if pressing escape key
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Each handler passes (fullscreen, rotate, rotTex). The windowed button sets none of them.
        /// </summary>
        private void windowed_Click(object sender, EventArgs e)
        {
            CreateDevice(false, false, false);
        }

        private void fullscreenButton_Click(object sender, EventArgs e)
        {
            CreateDevice(true, false, false);
        }

        private void noprerotButton_Click(object sender, EventArgs e)
        {
            CreateDevice(true, true, false);
        }

        /// <summary>
        /// Full screen with the turned texture coordinates and rotate left false, so Nonprerotated
        /// is set.
        /// </summary>
        private void fullscreenRotTexButton_Click(object sender, EventArgs e)
        {
            CreateDevice(true, false, true);
        }

        /// <summary>
        /// Full screen with the turned texture coordinates and rotate set, so the buffer keeps the
        /// screen's own orientation.
        /// </summary>
        private void noprerotRotTexButton_Click(object sender, EventArgs e)
        {
            CreateDevice(true, true, true);
        }
        #endregion
    }
}
