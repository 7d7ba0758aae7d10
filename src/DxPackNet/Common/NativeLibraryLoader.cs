using System;
using System.Runtime.InteropServices;

namespace DxPackNet.Common
{
    /// <summary>
    /// Memuat library native dan mengambil fungsi ekspornya sebagai delegate
    /// </summary>
    internal sealed class NativeLibraryLoader
    {
        /// <summary>
        /// Read once per process. Any non-Windows platform takes the lib*.so name and the libdl
        /// calls.
        /// </summary>
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        private readonly string m_name;
        private readonly IntPtr m_handle;

        /// <summary>
        /// Constructor, nama "x.dll" dimuat sebagai "libx.so" di luar Windows
        /// </summary>
        public NativeLibraryLoader(string libraryName)
        {
            if (IsWindows)
            {
                m_name = libraryName;
                m_handle = LoadLibrary(m_name);
            }
            else
            {
                // The suffix check ignores case, so "Foo.DLL" becomes "libFoo.so". A name without
                // ".dll" still gets the "lib" prefix and the ".so" suffix.
                if (libraryName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                {
                    libraryName = libraryName.Substring(0, libraryName.Length - 4);
                }
                // m_name keeps the name actually passed to the loader, and that is the name error
                // messages report.
                m_name = "lib" + libraryName + ".so";
                m_handle = dlopen(m_name, 2);
            }
        }

        /// <summary>
        /// Mengambil fungsi ekspor sebagai delegate T, atau null bila tidak ada
        /// </summary>
        public T GetFunction<T>(string export, bool throwOnError) where T : class
        {
            IntPtr proc = IntPtr.Zero;
            // A failed load leaves the handle zero, so every later lookup behaves like a missing
            // export.
            if (m_handle != IntPtr.Zero)
            {
                proc = IsWindows ? GetProcAddress(m_handle, export) : dlsym(m_handle, export);
            }

            if (proc == IntPtr.Zero)
            {
                if (throwOnError)
                {
                    throw new EntryPointNotFoundException(m_name + ": " + export);
                }
                return null;
            }

            // T must be a delegate type whose signature matches the export.
            return Marshal.GetDelegateForFunctionPointer(proc, typeof(T)) as T;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// GetProcAddress exists only as an ANSI export with no A or W variant, so the name is
        /// matched exactly.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string fileName, int flags);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlsym(IntPtr handle, string symbol);
    }
}
