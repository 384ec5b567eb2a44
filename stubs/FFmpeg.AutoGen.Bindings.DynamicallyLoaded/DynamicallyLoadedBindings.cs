// Stands in for FFmpeg.AutoGen.Bindings.DynamicallyLoaded (not served): binds the Abstractions' vectors
// delegates to the FFmpeg shared libraries installed, by library name and the major versions found.
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using FFmpeg.AutoGen.Abstractions;

namespace FFmpeg.AutoGen.Bindings.DynamicallyLoaded
{
    public static class DynamicallyLoadedBindings
    {
        private static readonly string[] LibraryNames = { "avutil", "swresample", "swscale", "postproc", "avcodec", "avformat", "avfilter", "avdevice" };

        public static string LibrariesPath { get; set; } = string.Empty;

        public static void Initialize()
        {
            var handles = new List<IntPtr>();
            foreach (var name in LibraryNames)
            {
                var path = FindLibrary(name);
                if (path != null && NativeLibrary.TryLoad(path, out var handle)) handles.Add(handle);
            }
            foreach (var field in typeof(vectors).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var ptr = IntPtr.Zero;
                foreach (var handle in handles)
                    if (NativeLibrary.TryGetExport(handle, field.Name, out ptr)) break;
                field.SetValue(null, ptr != IntPtr.Zero ? Marshal.GetDelegateForFunctionPointer(ptr, field.FieldType) : Missing(field));
            }
        }

        /// <summary>Directory order: LibrariesPath, the program folder, the loader's search path, the system folders; the highest major wins in the first folder that has one.</summary>
        private static string FindLibrary(string name)
        {
            var pattern = new Regex($@"^(?:lib)?{name}(?:-|\.so\.|\.)(\d+)(?:\.dll|\.dylib)?$");
            var dirs = new List<string> { LibrariesPath, AppContext.BaseDirectory };
            dirs.AddRange((Environment.GetEnvironmentVariable("LD_LIBRARY_PATH") ?? "").Split(':'));
            dirs.AddRange(new[] { "/usr/lib/x86_64-linux-gnu", "/usr/lib/aarch64-linux-gnu", "/usr/lib64", "/usr/lib", "/usr/local/lib", "/opt/homebrew/lib" });
            foreach (var dir in dirs.Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d)))
            {
                var best = Directory.EnumerateFiles(dir)
                    .Select(f => (File: f, Match: pattern.Match(Path.GetFileName(f))))
                    .Where(x => x.Match.Success)
                    .OrderByDescending(x => int.Parse(x.Match.Groups[1].Value))
                    .FirstOrDefault();
                if (best.File != null) return best.File;
            }
            return null;
        }

        /// <summary>A delegate of the field's signature that throws when called, for exports the installed libraries lack.</summary>
        private static Delegate Missing(FieldInfo field)
        {
            var invoke = field.FieldType.GetMethod("Invoke");
            var method = new DynamicMethod(field.Name, invoke.ReturnType, invoke.GetParameters().Select(p => p.ParameterType).ToArray(), typeof(DynamicallyLoadedBindings).Module, true);
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Ldstr, $"{field.Name} is not exported by the FFmpeg libraries found.");
            il.Emit(OpCodes.Newobj, typeof(EntryPointNotFoundException).GetConstructor(new[] { typeof(string) }));
            il.Emit(OpCodes.Throw);
            return method.CreateDelegate(field.FieldType);
        }
    }
}
