// Stand-in for the Windows DirectX runtime: the shader compiler of d3dcompiler_47.dll. No HLSL is
// compiled, that is the renderer's part; the bytecode keeps what it was compiled from.
using System;

namespace SharpDX.D3DCompiler
{
    public class ShaderBytecode : IDisposable
    {
        internal string Source { get; private set; }
        internal string EntryPoint { get; private set; }
        internal string Profile { get; private set; }

        public static ShaderBytecode Compile(string shaderSource, string entryPoint, string profile)
        {
            return new ShaderBytecode { Source = shaderSource, EntryPoint = entryPoint, Profile = profile };
        }

        public void Dispose()
        {
        }
    }

    public class ShaderSignature
    {
        internal ShaderBytecode Bytecode { get; private set; }

        public static ShaderSignature GetInputSignature(ShaderBytecode shaderBytecode)
        {
            return new ShaderSignature { Bytecode = shaderBytecode };
        }
    }
}
