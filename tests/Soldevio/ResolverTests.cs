/*
 * Calls the private static AssemblyResolve handler of K10InprocResolver in each library through
 * reflection, and checks that it finds the named dependency while the current folder is somewhere
 * else.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Soldevio.Tests
{
	public class ResolverTests
	{
		/// <summary>Soldevio.dll and the plug-in each resolve their dependencies beside themselves, wherever the process stands.</summary>
		[Theory]
		[InlineData("Soldevio", "Soldevio.Types")]
		[InlineData("ObleRix", "Sdl.LanguagePlatform")]
		public void DependenciesResolveBesideTheLibraryNotInTheCurrentFolder(string library, string dependency)
		{
			var resolve = Assembly.Load(library).GetType("Soldevio.K10InprocResolver").GetMethod("AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Static);
			var folder = Environment.CurrentDirectory;
			// Moving to the temp folder makes any lookup relative to the current folder fail.
			Environment.CurrentDirectory = Path.GetTempPath();
			try
			{
				var found = (Assembly)resolve.Invoke(null, new object[] { null, new ResolveEventArgs(dependency + ", Version=1.0.0.0, Culture=neutral") });
				Assert.Equal(dependency, found.GetName().Name);
			}
			finally
			{
				// The folder is restored even when the lookup throws, because later tests share
				// the process.
				Environment.CurrentDirectory = folder;
			}
		}
	}
}
