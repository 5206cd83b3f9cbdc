using Sdl.LanguagePlatform.Core;
using Sdl.LanguagePlatform.TranslationMemory;
using Sdl.LanguagePlatform.TranslationMemoryApi;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

using Soldevio;
using ObleRix.Connectors;


namespace ObleRix
{
	/// <summary>
	/// Implementation of ITranslationProvider for Soldevio.NET Translation Provider.
	/// </summary>
	public class ObleRixClass : ITranslationProvider
	{
		private TranslationProviderUriBuilder mUriBuilder;

		/// <summary>
		/// Constructs a Soldevio.NET Translation Provider.
		/// </summary>
		public ObleRixClass()
		{
			// Each provider gets its own URI builder with the plug-in scheme. The factory and the
			// UI accept only URIs with this scheme.
			mUriBuilder = new TranslationProviderUriBuilder(ObleRixScheme);
			// The connector keeps the builder of the most recently constructed provider, so a
			// later instance replaces it for every caller.
			ConnectorSingleton.Instance.UriBuilder = mUriBuilder;
		}

        /// <summary>
		/// Returns an instance of TranslationProviderUriBuilder.
		/// </summary>
		public TranslationProviderUriBuilder UriBuilder
        {
            get
            {
                return mUriBuilder;
            }
        }

		/// <summary>
		/// A new direction object is created on every call, so its concordance store starts empty
		/// each time.
		/// </summary>
		public ITranslationProviderLanguageDirection GetLanguageDirection(LanguagePair languageDirection)
		{
			return new ObleRixLanguageDirection(this, languageDirection);
		}

        /// <summary>
		/// IsReadOnly specifies whether the translation provider is read-only or not.
		/// </summary>
		public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

		/// <summary>
		/// No state is restored. SerializeState returns null, so there is nothing to read back.
		/// </summary>
		public void LoadState(string translationProviderState)
		{
		}

		public String Name
		{
			get
			{
				return PluginResourceHelper.PluginViewName;
			}
		}

		public void RefreshStatusInfo()
		{
		}

        public String SerializeState()
        {
            return null;
        }

        public ProviderStatusInfo StatusInfo
        {
            get
            {
                // Always reports the provider as available; the engine is not checked here.
                return new ProviderStatusInfo(true, PluginResourceHelper.PluginViewName);

            }
        }

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsConcordanceSearch
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsDocumentSearches
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsFilters
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'true'.
        /// </summary>
        public bool SupportsFuzzySearch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Any exception from the lookup is treated as an unsupported pair instead of propagating
        /// to the caller.
        /// </summary>
        public bool SupportsLanguageDirection(LanguagePair languageDirection)
        {
            try
			{
                return LanguagePair2DirID(languageDirection) != 0;
            }
			catch (Exception)
			{
			}
            return false;
        }

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsMultipleResults
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsPenalties
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsPlaceables
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsScoring
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 'true'.
        /// </summary>
        public bool SupportsSearchForTranslationUnits
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsSourceConcordanceSearch
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsStructureContext
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsTaggedInput
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsTargetConcordanceSearch
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Returns 'true'.
        /// </summary>
        public bool SupportsTranslation
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsUpdate
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 'false'.
        /// </summary>
        public bool SupportsWordCounts
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the engine direction ID for the pair, or 0 when no installed direction matches,
		/// so 0 doubles as "not found". Matching tries, in order: full codes on both sides, then
		/// two-letter source with full target, then two-letter codes on both sides, then full
		/// source with two-letter target.
		/// </summary>
		public static int LanguagePair2DirID(LanguagePair languageDirection)
        {
			Slid sourceSLID = languageDirection.SourceCulture.LCID.LCIDToSlid();
			Slid targetSLID = languageDirection.TargetCulture.LCID.LCIDToSlid();
			int dirID = sourceSLID.MakeDirId(targetSLID);
			HashSet<int> availableDirIDs = new HashSet<int>();
			// The first pass over the installed directions also collects every ID, so the
			// fallbacks below need no further connector calls.
			for (short i = 0; i < ConnectorSingleton.Instance.DirsCount; i += 1)
			{
				int otherDirID = ConnectorSingleton.Instance.GetDirID(i);
				if (dirID == otherDirID)
				{
					return dirID;
				}
				availableDirIDs.Add(otherDirID);
			}
			// Now try partially match definition - source language only
			sourceSLID = languageDirection.SourceCulture.LCID.LCIDToSlidAsTwoLetterISO();
			dirID = sourceSLID.MakeDirId(targetSLID);
			// FirstOrDefault yields 0 when the ID is absent, which is the same value as "no
			// match".
			if (availableDirIDs.FirstOrDefault(x => x == dirID) != 0)
			{
				return dirID;
			}
			// Now partially match definition - target language only
			targetSLID = languageDirection.TargetCulture.LCID.LCIDToSlidAsTwoLetterISO();
			dirID = sourceSLID.MakeDirId(targetSLID);
			if (availableDirIDs.FirstOrDefault(x => x == dirID) != 0)
			{
				return dirID;
			}

			// Partial match failed as definition file may not contain 2-letter ISO codes - try three-letter ISO codes
			sourceSLID = languageDirection.SourceCulture.LCID.LCIDToSlid();
			dirID = sourceSLID.MakeDirId(targetSLID);
			if (availableDirIDs.FirstOrDefault(x => x == dirID) != 0)
			{
				return dirID;
			}
			return 0;
        }

		public TranslationMethod TranslationMethod
		{
			get
			{
				return ProviderTranslationMethod;
			}
		}

        /// <summary>
        /// Gets the URI of current TranslationProvider.
        /// </summary>
        public Uri Uri
        {
            get { return mUriBuilder.Uri; }
        }

        /// <summary>
        /// The translation method of the Soldevio.NET Translation Provider.
        /// </summary>
        public static readonly TranslationMethod ProviderTranslationMethod = TranslationMethod.MachineTranslation;

        /// <summary>
        /// Defines the URI scheme of current TranslationProvider, also known as Protocol.
        /// </summary>
        public static readonly string ObleRixScheme = "promtproviderppn";
    }
}
