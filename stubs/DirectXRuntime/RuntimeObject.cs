// Stand-in for the Windows DirectX runtime (d3d11.dll, dxgi.dll, d3dcompiler_47.dll and WIC),
// which no machine here has. It keeps what the program hands it and draws nothing.
using System;
using System.Linq;
using SharpDX;

namespace DirectXRuntime
{
    /// <summary>
    /// One object of the runtime, seen through one of its interfaces. Every interface queried
    /// from it shares the same Core, and disposing one of them releases nothing else.
    /// </summary>
    public abstract class RuntimeObject : ComObject
    {
        internal object Core;
        // The newest interfaces the object implements; each older one is a base class of these
        internal Type[] Interfaces;

        internal static T Create<T>(object core, params Type[] interfaces) where T : ComObject
        {
            if (!interfaces.Any(typeof(T).IsAssignableFrom))
            {
                return null;
            }
            var view = (RuntimeObject)Activator.CreateInstance(typeof(T), true);
            view.Core = core;
            view.Interfaces = interfaces;
            return (T)(object)view;
        }

        public override T QueryInterfaceOrNull<T>()
        {
            return Create<T>(Core, Interfaces);
        }

        public override T QueryInterface<T>()
        {
            return QueryInterfaceOrNull<T>() ?? throw new InvalidCastException($"No such interface: {typeof(T)}");
        }
    }
}
