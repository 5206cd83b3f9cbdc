// Does the translation editor's part for the ObleRix plug-in, and no more: it points the registry at the built
// server, creates the factory and a provider for en-US to ru-RU, translates two segments (one with tags) and
// prints what comes back; "edit" opens the provider's Edit dialog first.
extern alias oblerix;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using oblerix::ObleRix;
using Sdl.LanguagePlatform.Core;
using Sdl.LanguagePlatform.TranslationMemory;
using Sdl.LanguagePlatform.TranslationMemoryApi;

namespace ObleRix.Example
{
	static class Program
	{
		static void Main(string[] args)
		{
			var home = AppDomain.CurrentDomain.BaseDirectory;
			// The server is found through the installed product's uninstall entry (Mono's registry, kept here).
			if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(home, "registry"));
			using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\SOLDEVIO Professional Neural"))
			{
				key.SetValue("ProductFamily", "SOLDEVIO_NEURAL");
				key.SetValue("DisplayVersion", "22");
				key.SetValue("InstallLocation", home);
			}
			var factory = new ObleRixFactory();
			var provider = factory.CreateTranslationProvider(new Uri("promtproviderppn:///"), null, null);
			var pair = new LanguagePair(new CultureInfo("en-US"), new CultureInfo("ru-RU"));
			Console.WriteLine("Provider: {0} ({1}), supports en-US -> ru-RU: {2}", provider.Name, provider.TranslationMethod, provider.SupportsLanguageDirection(pair));
			if (args.Contains("edit"))
			{
				new ObleRixWinFormsUI().Edit(null, provider, new[] { pair }, null);
				Console.WriteLine("Provider URI after Edit: {0}", provider.Uri);
			}

			var direction = provider.GetLanguageDirection(pair);
			var plain = new Segment(pair.SourceCulture);
			plain.Add("Hello, <world> & \"friends\"!");
			var tagged = new Segment(pair.SourceCulture);
			tagged.Add("Press ");
			tagged.Add(new Tag(TagType.Start, "1", 1));
			tagged.Add("Save");
			tagged.Add(new Tag(TagType.End, "1", 1));
			tagged.Add(new Tag(TagType.TextPlaceholder, "2", 2) { TextEquivalent = "%1" });
			foreach (var results in direction.SearchSegments(new SearchSettings { Mode = SearchMode.NormalSearch }, new[] { plain, tagged }))
			{
				foreach (var result in results)
				{
					Console.WriteLine("Source:      {0}", results.SourceSegment);
					Console.WriteLine("Translation: {0}", string.Join(" | ", result.TranslationProposal.TargetSegment.Elements.Select(x =>
						x is Tag ? ((Tag)x).Type + " tag " + x : "text \"" + x + "\"")));
					var penalties = string.Join(", ", result.ScoringResult.AppliedPenalties.Select(p => p.Type));
					Console.WriteLine("Origin: {0}, penalties: {1}", result.TranslationProposal.Origin, penalties.Length == 0 ? "none" : penalties);
				}
			}
		}
	}
}
