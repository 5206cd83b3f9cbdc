using System;
using System.Windows.Forms;
using Sdl.LanguagePlatform.TranslationMemoryApi;
using Sdl.LanguagePlatform.Core;
using ObleRix.Connectors;

namespace ObleRix
{
	[TranslationProviderWinFormsUi(Id = "ObleRixWinFormsUI"
										 ,
									   Name = "ObleRixWinFormsUI"
										 ,
									   Description = "ObleRixWinFormsUI")]
	public class ObleRixWinFormsUI : ITranslationProviderWinFormsUI
	{
		/// <summary>
		/// Shows a provider specific dialog box that allows users to search for and create or retrieve 
		/// existing translation provider instances.
		/// </summary>
		/// <param name="owner">Default Windows handle to use for all window owner in Trados studio.</param>
		/// <param name="languagePairs">Languages which are used for finding suitable translation resources.</param>
		/// <param name="credentialStore">Credential store in Trados studio.</param>
		/// <returns>An array of ITranslationProvider instances for selected translation providers in dialog made by user.</returns>
		public ITranslationProvider[] Browse(IWin32Window owner, LanguagePair[] languagePairs, ITranslationProviderCredentialStore credentialStore)
		{
			// No dialog is shown. A single new provider is returned regardless of the language
			// pairs.
			return new ITranslationProvider[] { new ObleRixClass() };
		}

		/// <summary>
		/// The plugin client as a proxy can process "Translation Options" tab only via the WinFormsUI
		/// related class instance.
		/// </summary>
		public bool SupportsEditing
		{
			get { return true; }
		}

		/// <summary>
		/// Shows provider specific dialog for editing a translation provider instance.
		/// </summary>
		/// <param name="owner">Default Windows handle to use for all window owner in Trados studio.</param>
		/// <param name="translationProvider">The translation provider instance (of type ObleRixClass - cast it to proper type) to be edited.</param>
		/// <param name="languagePairs">Array of language pairs for which this provider instance provides translations.</param>
		/// <param name="credentialStore">Credential store in Trados studio.</param>
		/// <returns></returns>
		public bool Edit(IWin32Window owner, ITranslationProvider translationProvider, LanguagePair[] languagePairs, ITranslationProviderCredentialStore credentialStore)
		{
            // Any exception, including one from a null languagePairs, makes Edit return false
            // instead of propagating.
            try
			{
				int desiredLangCount = languagePairs.Length;
				int[] dirIDs = new int[desiredLangCount];
				for (int k = 0; k < desiredLangCount; k += 1)
				{
					// Pairs with no installed direction map to 0 and are passed on as 0.
					dirIDs[k] = ObleRixClass.LanguagePair2DirID(languagePairs[k]);
				}
				// The active direction is set only when exactly one pair is edited. With several
				// pairs, the previous active ID is kept.
				if (desiredLangCount == 1)
				{
					ConnectorSingleton.Instance.ActiveDirId = dirIDs[0];
				}
				// The topic settings for all requested directions are edited in one call.
				ConnectorSingleton.Instance.DlgEditTopicForDirections(dirIDs);
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Prompt service is not supported for this translation provider plugin so no need to implement
		/// anything in here.
		/// </summary>
		/// <param name="owner">Default Windows handle to use for all window owner in Trados studio.</param>
		/// <param name="translationProviderUri">URI used for identifying the translation provider.</param>
		/// <param name="translationProviderState">State for getting credential of plugin provider like Url, userName, password etc.</param>
		/// <param name="credentialStore">Credential store in Trados studio.</param>
		/// <returns>True, if credential information is valid false otherwise.</returns>
		public bool GetCredentialsFromUser(IWin32Window owner, Uri translationProviderUri, string translationProviderState, ITranslationProviderCredentialStore credentialStore)
		{
			// No credentials are needed, so this always reports success.
			return true;
		}

		/// <summary>
		/// Provides a definition of translation provider customer name, logo etc.
		/// </summary>
		/// <param name="translationProviderUri">URI used for identifying the translation provider.</param>
		/// <param name="translationProviderState">State for getting credential of plugin provider like Url, userName, password etc.</param>
		/// <returns>Display related information about translation provider.</returns>
		public TranslationProviderDisplayInfo GetDisplayInfo(Uri translationProviderUri, string translationProviderState)
		{
			return new TranslationProviderDisplayInfo
			{
				Name = PluginResourceHelper.PluginViewName,
				TranslationProviderIcon = PluginResources.Main,
				TooltipText = PluginResourceHelper.PluginToolTip
			};
		}

        /// <summary>
        /// Checks whether the supplied URI is supported by any translation provider plugin.
        /// </summary>
        /// <param name="translationProviderUri">URI identifies the translation provider.</param>
        /// <returns>True, if URI is supported false otherwise.</returns>
        public bool SupportsTranslationProviderUri(Uri translationProviderUri)
		{
			// A null URI throws instead of returning false.
			if (translationProviderUri == null)
			{
				throw new ArgumentNullException("translationProviderUri", "URI not supported by the plug-in.");
			}

			// The comparison is case-insensitive under the current culture, while the factory
			// compares ordinally.
			return String.Equals(
				translationProviderUri.Scheme,
				ObleRixClass.ObleRixScheme,
				StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Type of Translation Provider - Could be anything like Translation memory/machine translator etc.
		/// </summary>
		public string TypeDescription
		{
			get { return PluginResourceHelper.PluginDescription; }
		}

		/// <summary>
		/// Name of the plugin provider.
		/// </summary>
		public string TypeName
		{
			get { return PluginResourceHelper.PluginViewName; }
		}
	}
}
