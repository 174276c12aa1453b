// Stand-in for Unity: the host's part, finding the native plugins that the scripts import.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace UnityEngine.Host
{
    /// <summary>
    /// Native plugins as the player finds them: a plugin imported by its Windows file name
    /// ("Name.dll") is the library of that name on this platform ("libName.so") beside the
    /// assembly that imports it.
    /// </summary>
    public static partial class Player
    {
        static void FindPluginsByTheirPlatformNames()
        {
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
            {
                if (!name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                {
                    return IntPtr.Zero;
                }
                string library = Path.Combine(Path.GetDirectoryName(assembly.Location),
                    "lib" + Path.GetFileNameWithoutExtension(name) + ".so");
                return NativeLibrary.TryLoad(library, out IntPtr handle) ? handle : IntPtr.Zero;
            };
        }
    }
}
