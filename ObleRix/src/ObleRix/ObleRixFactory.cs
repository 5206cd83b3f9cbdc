using Sdl.LanguagePlatform.TranslationMemoryApi;
using System;

namespace ObleRix
{
	/// <summary>
	/// Factory for creating a Soldevio.NET Translation Provider.
	/// </summary>
	[TranslationProviderFactory(Id = "ObleRixFactory", Name = "ObleRixFactory", Description = "ObleRixFactory")]
	public class ObleRixFactory : ITranslationProviderFactory
	{
		/// <summary>
		/// Creates an ITranslationProvider based on the specified URI.
		/// </summary>
		/// <param name="translationProviderUri">The URI identifying the specific plug-in to be returned.</param>
		/// <param name="translationProviderState">Specifies the state of the plugin.
		/// Can be null, as not all plugins have relevant state.</param>
		/// <param name="credentialStore">A credential store that might be used to access the credential information.
		/// This can be null.</param>
		/// <returns>ITranslationProvider which can be used to read and write to the translation memory.</returns>
		/// <exception cref="System.Exception">Exceptions that occured whilst creating the translation provider plugin.</exception>
		public ITranslationProvider CreateTranslationProvider(Uri translationProviderUri, string translationProviderState, ITranslationProviderCredentialStore credentialStore)
		{
			// URIs with any other scheme are rejected. A null URI throws ArgumentNullException
			// from the check itself.
			if (!SupportsTranslationProviderUri(translationProviderUri))
			{
				throw new Exception("Cannot handle URI.");
			}
			// Neither the URI nor the state carries anything used here, so every accepted URI
			// yields an identical provider.
			return new ObleRixClass();
		}

		public TranslationProviderInfo GetTranslationProviderInfo(Uri translationProviderUri, string translationProviderState)
		{
			// The URI scheme is not checked here; the same info is returned for any input.
			return new TranslationProviderInfo() { TranslationMethod = ObleRixClass.ProviderTranslationMethod, Name = PluginResourceHelper.PluginViewName };
		}
		/// <summary>
		/// Checks if a URI is supported by any TranslationProvider.
		/// </summary>
		/// <param name="translationProviderUri">URI to be checked.</param>
		/// <returns></returns>
		public bool SupportsTranslationProviderUri(Uri translationProviderUri)
		{
			if (null == translationProviderUri)
			{
				throw new ArgumentNullException("translationProviderUri", "Translation provider URI is not supported.");
			}

			// Ordinal, case-insensitive comparison, so an upper-case form of the scheme is
			// accepted too.
			return String.Equals(
				   translationProviderUri.Scheme,
				   ObleRixClass.ObleRixScheme,
				   StringComparison.OrdinalIgnoreCase);
		}
	}
}
