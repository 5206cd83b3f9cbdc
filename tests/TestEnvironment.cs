using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The tests share process-wide state (environment variables, the registry, ProgramLib's variables),
// so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Soldevio.Tests
{
	static class TestRegistry
	{
		// Before any test touches Mono's registry: the tests' keys go to a registry of their own.
		[ModuleInitializer]
		internal static void Init()
		{
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "soldevio-tests-registry-" + System.Diagnostics.Process.GetCurrentProcess().Id));
		}
	}
}
