using System;
using System.Collections.Generic;
using System.Globalization;

using Sdl.LanguagePlatform.Core;
using Sdl.LanguagePlatform.TranslationMemory;
using Sdl.LanguagePlatform.TranslationMemoryApi;

using Sdl.Core.Globalization;

using ObleRix.Connectors;
using System.Linq;

namespace ObleRix
{
	/// <summary>
	/// Represents a translation provider which is language direction specific. The provider is retrieved from the
	/// translation provider store by calling the GetLanguageDirection method on the ITranslationProvider interface.
	/// </summary>
	public class ObleRixLanguageDirection
						: ITranslationProviderLanguageDirection
	{
		private ObleRixClass _provider;
		private LanguagePair _languageDirection;
		/// <summary>
		/// The visitor is shared across calls and reset at the start of each search. One direction
		/// object must therefore not run two searches at the same time.
		/// </summary>
		private ObleRixElementVisitor _visitor;
		/// <summary>
		/// Keyed by source text with the translation as value. Concordance searches scan its keys,
		/// target concordance searches scan its values.
		/// </summary>
		private Dictionary<string, string> _listOfTranslations;
		private static object _locker = new object();

		/// <summary>
		/// Constructs an instance of ObleRixLanguageDirection class.
		/// </summary>
		/// <param name="provider">ObleRixClass instance created by factory.</param>
		/// <param name="languages">LanguagePair instance, which defines source and target language</param>
		public ObleRixLanguageDirection(ObleRixClass provider, LanguagePair languages)
		{
			_provider = provider;
			_languageDirection = languages;
			_visitor = new ObleRixElementVisitor();
			_listOfTranslations = new Dictionary<string, string>();
		}

		/// <summary>
		/// Source language.
		/// </summary>
		public CultureInfo SourceLanguage
		{
			get { return _languageDirection.SourceCulture; }
		}

		/// <summary>
		/// Target language
		/// </summary>
		public CultureInfo TargetLanguage
		{
			get { return _languageDirection.TargetCulture; }
		}

		/// <summary>
		/// Associated TranslationProvider
		/// </summary>
		public ITranslationProvider TranslationProvider
		{
			get { return _provider; }
		}

		/// <summary>
		/// Indicates whether a language direction can be reversed.
		/// </summary>
		public bool CanReverseLanguageDirection
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Implements AG-1 Tag Handling Specification
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="segment"></param>
		/// <returns>SearchResults filled from translation results</returns>
		public SearchResults SearchSegment(SearchSettings settings, Segment segment)
        {
			// The visitor is reused, so it is reset before this segment's elements are visited.
			_visitor.Reset();
			// This loop concatenates the existing segment into "plain" text which can be received by the provider 
			for (int i = 0; i < segment.Elements.Count; i++)
			{
				segment.Elements[i].AcceptSegmentElementVisitor(_visitor);
			}
			// Text elements are XML-escaped and tags are appended in their own string form, so the
			// engine can tell markup from literal characters. For example, the text a<b is sent as
			// a&lt;b.
			string soldevio_SM_srcText = "";
			foreach (var item in segment.Elements)
			{
				soldevio_SM_srcText += item.GetType() == typeof(Text) ? Sym2Escape(item.ToString()) : item.ToString();
			}

			SearchResults results = new SearchResults();
			// The source is duplicated so the results do not share the caller's segment object.
			results.SourceSegment = segment.Duplicate();

			// Simple search for translation results
			// Results are added to the SearchResult list. 
			if (settings.Mode == SearchMode.NormalSearch)
			{
				// The direction is resolved again on every call. A result of 0 is still passed on
				// to the engine.
				int dirID = ObleRixClass.LanguagePair2DirID(_languageDirection);
				ConnectorSingleton.Instance.ActiveDirId = dirID;
				// The direction ID as a string is the key into the provider's URI builder. Line
				// breaks are turned into paragraph delimiters before sending.
				string res = ConnectorSingleton.Instance.TranslateText(AppendParDelims(soldevio_SM_srcText), dirID, _provider.UriBuilder[dirID.ToString()]);
				// Checking for a non-empty translation result
				if (res.Length > 0)
				{                      
					// Delimiters are stripped before tag parsing so they are not read as tags. An
					// empty engine result adds no hit at all.
					var srchSeg = Xliff2Segment(RemoveParDelims(res));
					// Decoding the translated string if it was encoded
					for (int i = 0; i < srchSeg.Elements.Count; i++)
					{
						var el = srchSeg.Elements[i];
						if (el.GetType() == typeof(Text))
						{
							srchSeg.Elements[i] = new Text(Escape2Sym(el.ToString()));
						}
					}
					// The formatting penalty depends only on whether the source had tags, not on
					// whether the engine kept them.
					results.Add(CreateSearchResult(segment.Duplicate(), srchSeg, segment.HasTags));
				}
			}

			if (settings.Mode == SearchMode.ConcordanceSearch)
			{
                foreach (string sourceText in _listOfTranslations.Keys)
                {
					// Case-insensitive substring match of the segment's plain text. An empty plain
					// text matches every stored entry.
					if (sourceText.ToLower().Contains(_visitor.PlainText.ToLower()))
					{
						Segment srchSeg = new Segment(_languageDirection.TargetCulture);
						srchSeg.Add(_listOfTranslations[sourceText]);
						results.Add(CreateSearchResult(segment.Duplicate(), srchSeg, false));
                    }
                }
            }

			if (settings.Mode == SearchMode.TargetConcordanceSearch)
			{
				foreach (string sourceText in _listOfTranslations.Keys)
				{
					// Same matching rule as above, applied to the stored translations instead of
					// the sources.
					if (_listOfTranslations[sourceText].ToLower().Contains(_visitor.PlainText.ToLower()))
					{
						Segment srchSeg = new Segment(_languageDirection.TargetCulture);
						srchSeg.Add(_listOfTranslations[sourceText]);
						results.Add(CreateSearchResult(segment.Duplicate(), srchSeg, false));
					}
				}
			}

			return results;
        }

		/// <summary>
		/// Wraps each line of the text into paragraph delimiters
		/// </summary>
		/// <param name="str"></param>
		/// <returns>
		/// A string equivalent to the current string but with each line enclosed in paragraph delimiters.
		/// </returns>
		string AppendParDelims(string str)
        {
			// Each line becomes its own delimited paragraph, e.g. "a\nb" gives
			// "<soldevio-btp>a</soldevio-btp><soldevio-btp>b</soldevio-btp>". Only "\n" splits, so
			// a "\r" stays inside the paragraph.
			str = "<soldevio-btp>" + str + "</soldevio-btp>";
			return str.Replace("\n", "</soldevio-btp><soldevio-btp>");
        }

		/// <summary>
		/// Removes par delimeters
		/// </summary>
		/// <param name="str"></param>
		/// <returns>
		/// A string equivalent to the current string but without the previously
		/// inserted paragraph delimiters
		/// </returns>
		string RemoveParDelims(string str)
        {
			// Adjacent close/open pairs must become "\n" before the single delimiters are removed.
			// In the other order, the line breaks would be lost.
			return str.Replace("</soldevio-btp><soldevio-btp>", "\n").Replace("<soldevio-btp>", "").Replace("</soldevio-btp>", "");
        }

		/// <param name="str"></param>
		/// <returns>
		/// A string equivalent to the current string but without the previously
		/// converted &amp; characters
		/// </returns>
		string Escape2Sym (string str)
        {
			// "&amp;" is decoded last, so "&amp;lt;" becomes "&lt;" and not "<".
			return str.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
		}

		/// <param name="str"></param>
		/// <returns>
		/// A string equivalent to the current string but with the XML special
		/// characters escaped
		/// </returns>
		string Sym2Escape(string str)
		{
			// "&" is escaped first; otherwise the ampersands added by the later replacements would
			// be escaped again. For example, "<" must become "&lt;", not "&amp;lt;".
			return str.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}

		/// <summary>
		/// Parsing text input from SDL Editor with tags in soldevio string and returns new segment
		/// </summary>
		/// <param name="xliffString"></param>
		/// <returns>Segment</returns>
		Segment Xliff2Segment(String xliffString)
		{
			// Any exception while parsing discards the partial result and returns the whole string
			// as a single Text element.
			Segment result = new Segment(_languageDirection.TargetCulture);
			try
			{
				int curPos = 0;
				HtmlTag tag;
				TagsParser p = new TagsParser(xliffString);
				// StartPos and EndPos are inclusive indexes of the tag's first and last
				// characters. Any text before the tag becomes a Text element.
				while (p.ParseNext("*", out tag))
				{
					if (tag.StartPos > curPos)
					{
						result.Add(new Text(xliffString.Substring(curPos, tag.StartPos - curPos)));
					}
					Tag t = new Tag();
					// In a closing tag, the part after "/" is the anchor. A non-numeric name
					// leaves the anchor at its default value.
					if (tag.Name.StartsWith("/"))
					{
						try
						{
							t.Anchor = Convert.ToInt32(tag.Name.Substring(1));
						}
						catch { }
						t.Type = TagType.End;
					}
					else
					{
						Dictionary<string, string> atts = tag.Attributes;
						// A tag without an id is kept as literal text covering everything from
						// curPos through the tag, so no characters are dropped.
						if (!atts.ContainsKey("id"))
						{
							// invalid tag (not containing mandatory attribute) - just insert it as is...
							Text txt = new Text(xliffString.Substring(curPos, tag.EndPos - curPos + 1));
							curPos = tag.EndPos + 1;
							result.Add(txt);
							continue;
						}
						try
						{
							t.Anchor = Convert.ToInt32(tag.Name);
						}
						catch { }
						// A trailing "/" is trimmed because a self-closing tag can leave it
						// attached to the last attribute value.
						t.TagID = atts["id"].TrimEnd(new char[] { '/' });
						// The tag counts as self-closing if the parser saw a trailing slash or any
						// attribute value ends in "/". With text-equiv it becomes a text
						// placeholder.
						if (tag.TrailingSlash || atts.Any(att => att.Value.EndsWith("/")))
						{
							if (atts.ContainsKey("text-equiv"))
							{
								t.TextEquivalent = atts["text-equiv"];
								t.Type = TagType.TextPlaceholder;
							}
							else
							{
								t.Type = TagType.Standalone;
							}
						}
						else
						{
							t.Type = TagType.Start;
						}
					}
					result.Add(t);
					curPos = tag.EndPos + 1;
				}
				// Any text after the last tag is kept as a final Text element.
				if (curPos < xliffString.Length)
				{
					result.Add(new Text(xliffString.Substring(curPos)));
				}
				return result;
			}
			catch (Exception)
			{
				result.Add(new Text(xliffString));
				return result;
			}
		}

		/// <summary>
		/// Creates SearchResult from source segment and translated one.
		/// </summary>
		/// <param name="searchSegment">original segment from SDLTrados Editor</param>
		/// <param name="translation">translated string</param>
		/// <param name="formattingPenalty">;true - if segment contains tags</param> 
		/// <returns>SearchResult</returns>
		SearchResult CreateSearchResult(Segment searchSegment, Segment translation,bool formattingPenalty)
		{
			TranslationUnit tu = new TranslationUnit()
			{
				SourceSegment = searchSegment,
				TargetSegment = translation,
				SystemFields =
				{
					CreationUser = PluginResourceHelper.PluginViewName,
					CreationDate = DateTime.Now
				}
			};
            // The ID comes from the object's hash code, so it differs between calls even for
            // identical text.
            tu.ResourceId = new PersistentObjectToken(tu.GetHashCode(), Guid.Empty);
			
			tu.Origin = TranslationUnitOrigin.MachineTranslation;
			// The result is offered as a translated draft of machine origin.
			tu.ConfirmationLevel = Sdl.Core.Globalization.ConfirmationLevel.Translated;
			SearchResult searchResult = new SearchResult(tu);
			searchResult.ScoringResult = new ScoringResult();
			// A MissingFormatting penalty of 1 is applied whenever the caller flags the source as
			// tagged.
			if (formattingPenalty)
			{
				searchResult.ScoringResult.ApplyPenalty(new Penalty(PenaltyType.MissingFormatting, 1));
			}
			return searchResult;
		}

		/// <summary>
		/// Enables the application to retrieve translation matches for a list of Segment instances.
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="segments"></param>
		/// <returns>SearchResults[] </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		public SearchResults[] SearchSegments(SearchSettings settings, Segment[] segments)
		{
			SearchResults[] results = new SearchResults[segments.Length];
			for (int i = 0; i < segments.Length; i++)
			{
				results[i] = SearchSegment(settings, segments[i]);
			}
			return results;
		}

		/// <summary>
		/// Enables the application to retrieve translation matches for a list of Segment instances. The Segment instances
		/// for which search will be done can be filtered by using a mask.
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="segments"></param>
		/// <param name="mask">if mask[i] = true-  it does search for the segment otherwise it skips the search.</param>
		/// <returns>SearchResults[] </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		public SearchResults[] SearchSegmentsMasked(SearchSettings settings, Segment[] segments, bool[] mask)
		{
			// Null input or a mask of a different length returns null instead of throwing.
			// Segments that are masked out get a null entry.
			if (segments != null && mask != null && mask.Length == segments.Length)
			{
				SearchResults[] results = new SearchResults[segments.Length];
				for (int i = 0; i < segments.Length; i++)
				{
					if (mask[i])
					{
						results[i] = SearchSegment(settings, segments[i]);
					}
					else
					{
						results[i] = null;
					}
				}
				return results;
			}
			return null;
		}

		/// <summary>
		/// Searches a given text in a provider.
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="segment">string to be searched.</param>
		/// <returns>SearchResult </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		public SearchResults SearchText(SearchSettings settings, String segment)
		{
			// The raw string becomes one Text element, which SearchSegment escapes like any other
			// text.
			Segment seg = new Segment(_languageDirection.SourceCulture);
			seg.Add(segment);
			return SearchSegment(settings, seg);
		}

		/// <summary>
		/// Searches a given TranslationUnit instance in a provider.
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="translationUnit">TranslationUnit to be searched.</param>
		/// <returns>SearchResult </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		public SearchResults SearchTranslationUnit(SearchSettings settings, TranslationUnit translationUnit)
		{
			return SearchSegment(settings, translationUnit.SourceSegment);
		}

		/// <summary>
		/// Searches a list of TranslationUnit instances in a provider.
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="translationUnits">an array of TranslationUnit instances.</param>
		/// <returns>SearchResult </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		public SearchResults[] SearchTranslationUnits(SearchSettings settings, TranslationUnit[] translationUnits)
		{
			SearchResults[] results = new SearchResults[translationUnits.Length];
			for (int i = 0; i < translationUnits.Length; i++)
			{
				results[i] = SearchSegment(settings, translationUnits[i].SourceSegment);
			}
			return results;
		}

		/// <summary>
		/// Searches a list of TranslationUnit instances in a provider. The translation units will be filtered with a mask.
		/// </summary>
		/// <param name="settings"></param>
		///<param name="translationUnits"></param>
		/// <param name="mask">if mask[i] = true-  it does search for the TranslationUnits otherwise it skips the search.</param>
		/// <returns>SearchResult </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		public SearchResults[] SearchTranslationUnitsMasked(SearchSettings settings, TranslationUnit[] translationUnits, bool[] mask)
		{
			List<SearchResults> results = new List<SearchResults>();
			int idx = 0;
			foreach (TranslationUnit tu in translationUnits)
			{
				// A null mask here means search every unit. A mask shorter than the list throws
				// IndexOutOfRangeException.
				if (mask == null || mask[idx])
				{
					results.Add(SearchTranslationUnit(settings, tu));
				}
				else
				{
					results.Add(null);
				}
				idx++;
			}
			return results.ToArray();
		}

		/// <summary>
		/// Adds TranslationUnit's when they are not already available in TranslationProvider.
		/// </summary>
		/// <param name="translationUnit">TranslationUnit to be added.</param>
		/// <param name="settings">The settings to be used when updating translation memories.</param>
		/// <returns>
		/// Array of ImportResult instances containing detailed information about results
		/// of adding TranslationUnit's to TranslationProvider.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public ImportResult AddTranslationUnit(TranslationUnit translationUnit, ImportSettings settings)
		{
			// Units are not stored, and null is returned.
			return null;
		}

		/// <summary>
		///  Adds TranslationUnit's when they are not already available in TranslationProvider.
		/// </summary>
		/// <param name="translationUnits">TranslationUnit to be added.</param>
		/// <param name="settings">The settings to be used when updating translation memories.</param>
		/// <returns>
		/// Array of ImportResult instances containing detailed information about results
		/// of adding TranslationUnit's to TranslationProvider.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public ImportResult[] AddTranslationUnits(TranslationUnit[] translationUnits, ImportSettings settings)
		{
			return null;
		}

		/// <summary>
		/// Implements mask-based functionality to add TranslationUnit's when they are not already available in TranslationProvider.
		/// </summary>
		/// <param name="translationUnits">TranslationUnits to be added.</param>
		/// <param name="settings">The settings to be used when updating translation memories.</param>
		/// <param name="mask">if mask[ i ] = true- translation unit will be added to the provider otherwise it skips the force import.</param>
		/// <returns>
		/// Array of ImportResult instances containing detailed information about results
		/// of adding TranslationUnit's to TranslationProvider.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public ImportResult[] AddTranslationUnitsMasked(TranslationUnit[] translationUnits, ImportSettings settings, bool[] mask)
		{
			return null;
		}

		/// <summary>
		/// Updates existing TranslationUnit in TranslationProvider.
		/// </summary>
		/// <param name="translationUnit">TranslationUnit to be updated.</param>
		/// <returns>
		/// ImportResult instance containing detailed information about results
		/// of updating TranslationUnit in TranslationProvider.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public ImportResult UpdateTranslationUnit(TranslationUnit translationUnit)
		{
			return null;
		}

		/// <summary>
		/// Updates existing TranslationUnit's in TranslationProvider.
		/// </summary>
		/// <param name="translationUnits">TranslationUnits to be updated.</param>
		/// <returns>
		/// Array of ImportResult instances containing detailed information about results
		/// of updating TranslationUnit's in TranslationProvider.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public ImportResult[] UpdateTranslationUnits(TranslationUnit[] translationUnits)
		{
			return null;
		}

		/// <summary>
		/// Adds/Updates TranslationUnit's. TranslationUnit's are first added and then updated
		/// if they are already available in TranslationProvider.
		/// </summary>
		/// <param name="translationUnits">TranslationUnits to be added/updated.</param>
		/// <param name="previousTranslationHashes">
		/// Specifies array of previous translation hashes (represented by Sdl.LanguagePlatform.TranslationMemory.Entry.Translation.GetHashCode())
		/// of previous translations in translationUnits to perform merge operation. Possible values are null or 0 if not used.
		/// </param>
		/// <param name="settings">The settings to be used when updating translation memories.</param>
		/// <param name="mask">
		/// Specifies which translation units in translationUnits should be processed. If null then all translation units
		/// in translationUnits are processed.</param>
		/// <returns>
		/// Array of ImportResult instances containing detailed information about results
		/// of adding/updating TranslationUnit's in TranslationProvider.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public ImportResult[] AddOrUpdateTranslationUnitsMasked(TranslationUnit[] translationUnits, int[] previousTranslationHashes,
																ImportSettings settings, bool[] mask)
		{
			return null;
		}

		/// <summary>
		/// Adds/Updates TranslationUnit's. TranslationUnit's are first added and then updated
		/// if they are already available in TranslationProvider.
		/// </summary>
		/// <param name="translationUnit">TranslationUnit to be added/updated.</param>
		/// <param name="previousTranslationHashes">
		/// Specifies array of previous translation hashes (represented by Sdl.LanguagePlatform.TranslationMemory.Entry.Translation.GetHashCode())
		/// of previous translations in translationUnits to perform merge operation. Possible values are null or 0 if not used.
		/// </param>
		/// <param name="settings">The settings to be used when updating translation memories.</param>
		/// <returns>
		/// Array of ImportResult instances containing detailed information about results
		/// of adding/updating TranslationUnit's in TranslationProvider.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// <exception cref="System.ObjectDisposedException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public ImportResult[] AddOrUpdateTranslationUnits(TranslationUnit[] translationUnits, int[] previousTranslationHashes, ImportSettings settings)
        {
			return null;
        }
	}
}
