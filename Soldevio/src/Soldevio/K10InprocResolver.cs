using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Soldevio
{
    /// <summary>
    /// Предоставляет доступ к внпутренним сборкам процесса
    /// </summary>
    static class K10InprocResolver
    {
        /// <summary>
        /// Инициализация обработчика загрузки сборок
        /// </summary>
        internal static void InitResolver(bool initCache = false)
        {
            // Registered before the cache step below, so assemblies that step loads can be
            // resolved through AssemblyResolve.
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;

            // кэширование справочников транслятора
            if (initCache)
            {
                try
                {
                    // Looked up by reflection so this assembly needs no compile-time reference;
                    // any failure, including a missing type or method, is swallowed and the cache
                    // stays uninitialised.
                    AppDomain.CurrentDomain.Load("Soldevio.Types")
                        .GetExportedTypes().First(x => x.FullName == "Soldevio.Data.Caching.SoldevioMemoryCache")
                        .GetMethods().First(x => x.Name == "InitCache").Invoke(null, null);
                }
                catch { }
            }
        }

        /// <summary>
        /// Проверка наличия сборки
        /// </summary>
        /// <param name="name">имя client-сборки</param>
        private static bool TryResolvePath(ref string name)
        {
            // A name already ending in ".dll" or ".pre" is kept as is; any other name gets ".dll"
            // appended, e.g. "Foo" becomes "Foo.dll".
            if (!name.EndsWith(".dll") && !name.EndsWith(".pre"))
                name = name + ".dll";

            // Looked up in this assembly's own folder, never in the process's current directory.
            var basePath = Path.GetDirectoryName(typeof(K10InprocResolver).Assembly.Location);

            name = Path.Combine(basePath, name);

            return File.Exists(name);
        }

        /// <summary>
        /// Резолвер сборок
        /// </summary>
        private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string name = args.Name.Split(',')[0].Trim();

            if (TryResolvePath(ref name))
                return Assembly.LoadFrom(name);

            // неизвестная библиотека
            return null;
        }

    }
}
