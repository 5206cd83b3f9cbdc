/*
 * Lets failed assembly loads fall back to a file beside this assembly, and can start a memory
 * cache by reflection. InitResolver hooks AssemblyResolve; the handler cuts the requested name to
 * its simple name, TryResolvePath appends '.dll' unless the name ends in '.dll' or '.pre', and the
 * file is loaded only if it exists.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Linq;

namespace Soldevio
{
    internal static class K10InprocResolver
    {
        internal static void InitResolver(bool initCache = false)
        {
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
            // Init memory cache
            if (initCache)
            {
                try
                {
                    // Any failure finding the type or invoking InitCache is swallowed, so
                    // InitResolver still returns normally.
                    AppDomain.CurrentDomain.Load("Soldevio.Types").GetExportedTypes().First(x => x.FullName == "Soldevio.Data.Caching.SoldevioMemoryCache").GetMethods().First(x => x.Name == "InitCache").Invoke(null, null);
                }
                catch
                {
                }
            }
        }

        private static bool TryResolvePath(ref string name)
        {
            // try to resolve by appending the common extension
            if (!name.EndsWith(".dll") && !name.EndsWith(".pre")) name = name + ".dll";

            // The file is looked up in the plug-in's own folder, not in the host's working
            // directory.
            string directory = Path.GetDirectoryName(typeof(K10InprocResolver).Assembly.Location);

            name = Path.Combine(directory, name);
            return File.Exists(name);
        }

        private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // 'Soldevio.Types, Version=…' becomes 'Soldevio.Types'; returning null lets the load
            // fail as it would without the handler.
            string name = args.Name.Split(',')[0].Trim();
            if (!TryResolvePath(ref name)) return null;
            return Assembly.LoadFrom(name);
        }
    }
}
