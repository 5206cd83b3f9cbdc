// Stand-in for the translation editor's SDK (Sdl.LanguagePlatform.TranslationMemoryApi), a host that is not
// rebuilt: the provider, factory and WinForms UI interfaces the editor calls, called members only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Sdl.LanguagePlatform.Core;
using Sdl.LanguagePlatform.TranslationMemory;

namespace Sdl.LanguagePlatform.TranslationMemoryApi
{
	public enum TranslationMethod { Other, TranslationMemory, MachineTranslation }

	public interface ITranslationProviderCredentialStore
	{
	}

	public class ProviderStatusInfo
	{
		public ProviderStatusInfo(bool available, string statusMessage)
		{
			Available = available;
			StatusMessage = statusMessage;
		}

		public bool Available { get; private set; }
		public string StatusMessage { get; private set; }
	}

	public class TranslationProviderInfo
	{
		public string Name { get; set; }
		public TranslationMethod TranslationMethod { get; set; }
	}

	public class TranslationProviderDisplayInfo
	{
		public string Name { get; set; }
		public Icon TranslationProviderIcon { get; set; }
		public string TooltipText { get; set; }
	}

	/// <summary>A provider URI whose named parameters are kept in its query string.</summary>
	public class TranslationProviderUriBuilder
	{
		readonly string _scheme;
		readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

		public TranslationProviderUriBuilder(string scheme)
		{
			_scheme = scheme;
		}

		public string this[string parameterName]
		{
			get
			{
				string value;
				return _parameters.TryGetValue(parameterName, out value) ? value : null;
			}
			set
			{
				if (value == null)
					_parameters.Remove(parameterName);
				else
					_parameters[parameterName] = value;
			}
		}

		public Uri Uri
		{
			get
			{
				var query = string.Join("&", _parameters.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)));
				return new Uri(_scheme + ":///" + (query.Length > 0 ? "?" + query : ""));
			}
		}
	}

	public interface ITranslationProviderLanguageDirection
	{
		ITranslationProvider TranslationProvider { get; }
		CultureInfo SourceLanguage { get; }
		CultureInfo TargetLanguage { get; }
		SearchResults SearchSegment(SearchSettings settings, Segment segment);
		SearchResults[] SearchSegments(SearchSettings settings, Segment[] segments);
		SearchResults[] SearchSegmentsMasked(SearchSettings settings, Segment[] segments, bool[] mask);
		SearchResults SearchText(SearchSettings settings, string segment);
		SearchResults SearchTranslationUnit(SearchSettings settings, TranslationUnit translationUnit);
		SearchResults[] SearchTranslationUnits(SearchSettings settings, TranslationUnit[] translationUnits);
		SearchResults[] SearchTranslationUnitsMasked(SearchSettings settings, TranslationUnit[] translationUnits, bool[] mask);
	}

	public interface ITranslationProvider
	{
		string Name { get; }
		Uri Uri { get; }
		TranslationMethod TranslationMethod { get; }
		ProviderStatusInfo StatusInfo { get; }
		bool SupportsLanguageDirection(LanguagePair languageDirection);
		ITranslationProviderLanguageDirection GetLanguageDirection(LanguagePair languageDirection);
	}

	public interface ITranslationProviderFactory
	{
		bool SupportsTranslationProviderUri(Uri translationProviderUri);
		ITranslationProvider CreateTranslationProvider(Uri translationProviderUri, string translationProviderState, ITranslationProviderCredentialStore credentialStore);
		TranslationProviderInfo GetTranslationProviderInfo(Uri translationProviderUri, string translationProviderState);
	}

	public interface ITranslationProviderWinFormsUI
	{
		string TypeName { get; }
		string TypeDescription { get; }
		bool SupportsEditing { get; }
		ITranslationProvider[] Browse(IWin32Window owner, LanguagePair[] languagePairs, ITranslationProviderCredentialStore credentialStore);
		bool Edit(IWin32Window owner, ITranslationProvider translationProvider, LanguagePair[] languagePairs, ITranslationProviderCredentialStore credentialStore);
		bool GetCredentialsFromUser(IWin32Window owner, Uri translationProviderUri, string translationProviderState, ITranslationProviderCredentialStore credentialStore);
		TranslationProviderDisplayInfo GetDisplayInfo(Uri translationProviderUri, string translationProviderState);
		bool SupportsTranslationProviderUri(Uri translationProviderUri);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TranslationProviderFactoryAttribute : Attribute
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TranslationProviderWinFormsUiAttribute : Attribute
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}
}
