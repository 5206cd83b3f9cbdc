/*
 * Finds the Soldevio installation root and loads missing assemblies from its Kernel subfolder.
 * InitResolver hooks AssemblyResolve, so a failed load of a simple name such as Soldevio.Types is
 * retried from the file Kernel\Soldevio.Types.dll under the root. It can also start a cache
 * initializer by reflection. The root is computed lazily, at most once, unless a non-empty value
 * was assigned through the setter. InitResolverNative appends the Kernel folder to the process
 * PATH.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Soldevio
{
	internal static class Resolver
	{
		private static readonly string kernelFolderName = "Kernel";
		private static string _rootFolder = null;
		/// <summary>
		/// The root is the first folder, from the base directory upward, that holds
		/// soldevio.config; if none is found or access is denied, it falls back to the
		/// SoldevioRootFolder app setting, where a relative path is taken under Program Files.
		/// </summary>
		private static Lazy<string> _lazyRootFolder = new Lazy<string>(() =>
		{
			string root = "";
			// The trailing backslash is trimmed so each GetDirectoryName call climbs one level. At
			// a drive root it returns null, which ends the loop.
			string curDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
			do
			{
				try
				{
					if (Directory.GetFiles(curDir, "soldevio.config", SearchOption.TopDirectoryOnly).Length > 0)
					{
						root = curDir + @"\";
						return root;
					}
				}
				catch (UnauthorizedAccessException)
				{
					break;
				}
				curDir = Path.GetDirectoryName(curDir);
			} while (curDir != null);


			// Returned unchanged when it is null or empty, that is, when the setting is missing or
			// blank.
			root = ConfigurationManager.AppSettings["SoldevioRootFolder"];

			if (!string.IsNullOrEmpty(root))
			{
				if (!Path.IsPathRooted(root))
				{
					return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), root);
				}

				return root;
			}

			return root;
		});



		internal static void InitResolver(bool initCache = false)
		{
			AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;

			if (initCache)
			{
				try
				{
					// Loading Soldevio.Types here already goes through the handler registered
					// above. Any failure to find or run InitCache is ignored.
					AppDomain.CurrentDomain.Load("Soldevio.Types").GetExportedTypes().First(x => x.FullName == "Soldevio.Data.Caching.SoldevioMemoryCache")
						.GetMethods().First(x => x.Name == "InitCache")
						.Invoke(null, null);
				}
				catch { }
			}
		}

		internal static void InitResolverNative()
		{
			string path = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);
			path += ";" + Path.Combine(SoldevioRootFolder, kernelFolderName);
			Environment.SetEnvironmentVariable("PATH", path, EnvironmentVariableTarget.Process);
		}

		internal static string SoldevioRootFolder
		{
			get
			{
				// A value assigned through the setter wins; assigning null or empty falls back to
				// the lazily computed root.
				if (!string.IsNullOrEmpty(_rootFolder))
				{
					return _rootFolder;
				}
				return _lazyRootFolder.Value;
			}
			set
			{
				_rootFolder = value;
			}
		}

		private static bool TryResolvePath(ref string name)
		{
			// "Soldevio.Types" becomes "Soldevio.Types.dll", while names already ending in .dll or
			// .pre are kept as they are.
			if (!name.EndsWith(".dll") && !name.EndsWith(".pre"))
			{
				name = name + ".dll";
			}

			name = Path.Combine(SoldevioRootFolder, kernelFolderName, name);

			return File.Exists(name);
		}

		private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
		{
			string name = args.Name.Split(',')[0].Trim();

			if (!TryResolvePath(ref name))
			{
				// Returning null lets the runtime report the original load failure.
				return null;
			}

			return Assembly.LoadFrom(name);
		}
	}
}
