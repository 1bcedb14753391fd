using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ElbeRel.Vectorize
{
    /// <summary>
    /// Ensures the OpenCV native runtime can be resolved before anything touches
    /// OpenCvSharp's managed DllImport ("OpenCvSharpExtern"): the DLL search
    /// directory is pointed at the first candidate folder that holds
    /// OpenCvSharpExtern.dll, and OpenCvSharp's managed dependencies are
    /// resolved from the folder of the executing assembly.
    /// </summary>
    internal static class OpenCvNativeLoader
    {
        private static readonly HashSet<string> ManagedDeps = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "OpenCvSharp",
            "System.Runtime.CompilerServices.Unsafe",
            "System.Buffers",
            "System.Memory",
            "System.Numerics.Vectors",
            "System.Threading.Tasks.Extensions",
        };

        private static bool _done;
        private static readonly object _gate = new object();

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool SetDllDirectory(string lpPathName);

        /// <summary>Call once before any OpenCvSharp type is touched.</summary>
        public static void EnsureLoaded()
        {
            if (_done) return;
            lock (_gate)
            {
                if (_done) return;

                string asmDir = "";
                try { asmDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? ""; }
                catch { }

                RegisterDependencyResolver(asmDir);

                string[] candidates = new[]
                {
                    asmDir,
                    Path.Combine(asmDir, "dll", "x64"),
                    Path.Combine(asmDir, "runtimes", "win-x64", "native"),
                };

                foreach (string dir in candidates)
                {
                    if (string.IsNullOrEmpty(dir)) continue;
                    if (!File.Exists(Path.Combine(dir, "OpenCvSharpExtern.dll"))) continue;

                    try { SetDllDirectory(dir); } catch { }
                    break;
                }

                _done = true;
            }
        }

        /// <summary>
        /// Resolves the few OpenCvSharp managed dependencies from the folder that
        /// holds the executing assembly.
        /// </summary>
        private static void RegisterDependencyResolver(string asmDir)
        {
            if (string.IsNullOrEmpty(asmDir)) return;
            AppDomain.CurrentDomain.AssemblyResolve += (object sender, ResolveEventArgs args) =>
            {
                try
                {
                    string name = new AssemblyName(args.Name).Name;
                    if (!ManagedDeps.Contains(name)) return null;
                    string candidate = Path.Combine(asmDir, name + ".dll");
                    return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
                }
                catch { return null; }
            };
        }
    }
}
