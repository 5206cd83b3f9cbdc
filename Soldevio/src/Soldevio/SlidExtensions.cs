/*
 * Maps Slid values to short prefixes and RFC-style prefixes, and packs a source and target Slid
 * into one int direction id, with the target in the upper 16 bits and the source in the lower 16.
 * The table All drives every lookup. Slid-to-prefix lookups use Single, so they throw for a Slid
 * with no row. RFCPrefixToSlid instead falls back to the part before the first dash, then to
 * Unknown. Direction ids convert to prefix strings such as "er" or "[en-us]r" and back, and the
 * pivot helpers route a direction through English or Russian.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Soldevio
{
	public static class SlidExtensions
	{
		/// <summary>
		/// Each Slid, each Prefix and each RFCPrefix must appear at most once, since the lookups
		/// use Single or SingleOrDefault, which throw on duplicates. Unknown must stay out, because
		/// RFCPrefixToSlid reads a default row's Unknown as "no match". Only ten languages get
		/// one-letter prefixes (e, r, g, f, i, s, p, u, l, t); the rest reuse their RFC form.
		/// </summary>
		public static readonly SlidInfo[] All = new SlidInfo[]
		{
			new SlidInfo(Slid.English, "e", "en"),
			new SlidInfo(Slid.EnglishUS, "en-us", "en-us"),
			new SlidInfo(Slid.EnglishGB, "en-gb", "en-gb"),
			new SlidInfo(Slid.EnglishCA, "en-ca", "en-ca"),
			new SlidInfo(Slid.EnglishAU, "en-au", "en-au"),
			new SlidInfo(Slid.Russian, "r", "ru"),
			new SlidInfo(Slid.German, "g", "de"),
			new SlidInfo(Slid.French, "f", "fr"),
			new SlidInfo(Slid.FrenchCA, "fr-ca", "fr-ca"),
			new SlidInfo(Slid.Italian, "i", "it"),
			new SlidInfo(Slid.Spanish, "s", "es"),
			new SlidInfo(Slid.SpanishMX, "es-mx", "es-mx"),
			new SlidInfo(Slid.Portuguese, "p", "pt"),
			new SlidInfo(Slid.Ukrainian, "u", "uk"),
			new SlidInfo(Slid.Lithuanian, "l", "lt"),
			new SlidInfo(Slid.Chinese, "zh-cn", "zh-cn"),
			new SlidInfo(Slid.TChinese, "zh-tw", "zh-tw"),
			new SlidInfo(Slid.Latvian, "lv", "lv"),
			new SlidInfo(Slid.Polish, "pl", "pl"),
			new SlidInfo(Slid.Kazakh, "kz", "kk"),
			new SlidInfo(Slid.Japanese, "ja", "ja"),
			new SlidInfo(Slid.Dutch, "nl", "nl"),
			new SlidInfo(Slid.Turkish, "t", "tr"),
			new SlidInfo(Slid.Swedish, "sv", "sv"),
            new SlidInfo(Slid.Norwegian, "no", "no"),
            new SlidInfo(Slid.NorwegianNB, "nb", "nb"),
            new SlidInfo(Slid.NorwegianNN, "nn", "nn"),
            new SlidInfo(Slid.Danish, "da", "da"),
			new SlidInfo(Slid.Bulgarian, "bg", "bg"),
			new SlidInfo(Slid.Finnish, "fi", "fi"),
			new SlidInfo(Slid.Arabic, "ar", "ar"),
			new SlidInfo(Slid.Korean, "ko", "ko"),
			new SlidInfo(Slid.Greek, "el", "el"),
			new SlidInfo(Slid.Estonian, "et", "et"),
			new SlidInfo(Slid.Hungarian, "hu", "hu"),
			new SlidInfo(Slid.Armenian, "hy", "hy"),
			new SlidInfo(Slid.Georgian, "ka", "ka"),
			new SlidInfo(Slid.Romanian, "ro", "ro"),
			new SlidInfo(Slid.Slovak, "sk", "sk"),
			new SlidInfo(Slid.Uzbek, "uz", "uz"),
			new SlidInfo(Slid.Vietnamese, "vi", "vi"),
			new SlidInfo(Slid.Azeri, "az", "az"),
			new SlidInfo(Slid.EnglishIN, "en-in", "en-in"),
			new SlidInfo(Slid.Hebrew, "he", "he"),
			new SlidInfo(Slid.Catalan, "ca", "ca"),
			new SlidInfo(Slid.Czech, "cs", "cs"),
			new SlidInfo(Slid.HaitianCreole, "ht", "ht"),
			new SlidInfo(Slid.Hindi, "hi", "hi"),
			new SlidInfo(Slid.HmongDaw, "mww", "mww"),
			new SlidInfo(Slid.Indonesian, "id", "id"),
			new SlidInfo(Slid.Klingon, "tlh", "tlh"),
			new SlidInfo(Slid.Klingon_pIqaD, "tlh-qaak", "tlh-qaak"),
			new SlidInfo(Slid.Malay, "ms", "ms"),
			new SlidInfo(Slid.Maltese, "mt", "mt"),
			new SlidInfo(Slid.Persian, "fa", "fa"),
			new SlidInfo(Slid.Slovenian, "sl", "sl"),
			new SlidInfo(Slid.Thai, "th", "th"),
			new SlidInfo(Slid.Urdu, "ur", "ur"),
			new SlidInfo(Slid.Welsh, "cy", "cy"),
			new SlidInfo(Slid.EnglishNorm, "en-x-norm", "en-x-norm"),
			new SlidInfo(Slid.PortugueseBR, "pt-br", "pt-br"),
			new SlidInfo(Slid.ChineseYue, "yue", "yue"),
			new SlidInfo(Slid.RussianNorm, "ru-x-norm", "ru-x-norm"),
			new SlidInfo(Slid.SpanishNorm, "es-x-norm", "es-x-norm"),
			new SlidInfo(Slid.GermanNorm, "de-x-norm", "de-x-norm"),
			new SlidInfo(Slid.JapaneseNorm, "ja-x-norm", "ja-x-norm"),
			new SlidInfo(Slid.ChineseNorm, "zh-cn-x-norm", "zh-cn-x-norm"),
            new SlidInfo(Slid.Filipino, "fil", "fil"),
            new SlidInfo(Slid.Serbian, "sr", "sr"),
            new SlidInfo(Slid.Tamil, "ta", "ta"),
            new SlidInfo(Slid.EnglishAD, "en-ad", "en-ad"),
            new SlidInfo(Slid.EnglishAG, "en-ag", "en-ag"),
            new SlidInfo(Slid.EnglishAI, "en-ai", "en-ai"),
            new SlidInfo(Slid.EnglishAM, "en-am", "en-am"),
            new SlidInfo(Slid.EnglishBN, "en-bn", "en-bn"),
            new SlidInfo(Slid.EnglishBR, "en-br", "en-br"),
            new SlidInfo(Slid.EnglishCN, "en-cn", "en-cn"),
            new SlidInfo(Slid.EnglishCZ, "en-cz", "en-cz"),
            new SlidInfo(Slid.EnglishDE, "en-de", "en-de"),
            new SlidInfo(Slid.EnglishDK, "en-dk", "en-dk"),
            new SlidInfo(Slid.EnglishES, "en-es", "en-es"),
            new SlidInfo(Slid.EnglishFJ, "en-fj", "en-fj"),
            new SlidInfo(Slid.EnglishFR, "en-fr", "en-fr"),
            new SlidInfo(Slid.EnglishHK, "en-hk", "en-hk"),
            new SlidInfo(Slid.EnglishIL, "en-il", "en-il"),
            new SlidInfo(Slid.EnglishIT, "en-it", "en-it"),
            new SlidInfo(Slid.EnglishJP, "en-jp", "en-jp"),
            new SlidInfo(Slid.EnglishKR, "en-kr", "en-kr"),
            new SlidInfo(Slid.EnglishMX, "en-mx", "en-mx"),
            new SlidInfo(Slid.EnglishNL, "en-nl", "en-nl"),
            new SlidInfo(Slid.EnglishPL, "en-pl", "en-pl"),
            new SlidInfo(Slid.EnglishRU, "en-ru", "en-ru"),
            new SlidInfo(Slid.EnglishSG, "en-sg", "en-sg"),
            new SlidInfo(Slid.EnglishTH, "en-th", "en-th"),
            new SlidInfo(Slid.EnglishVA, "en-va", "en-va"),
            new SlidInfo(Slid.Turkmen, "tk", "tk"),
            new SlidInfo(Slid.Tatar, "tt", "tt"),
            new SlidInfo(Slid.Kirghiz, "ky", "ky"),
            new SlidInfo(Slid.EnglishBH, "en-bh", "en-bh"),
            new SlidInfo(Slid.EnglishCL, "en-cl", "en-cl"),
            new SlidInfo(Slid.EnglishBB, "en-bb", "en-bb"),
            new SlidInfo(Slid.EnglishCI, "en-ci", "en-ci"),
            new SlidInfo(Slid.EnglishBG, "en-bg", "en-bg"),
            new SlidInfo(Slid.EnglishNZ, "en-nz", "en-nz"),
            new SlidInfo(Slid.EnglishUG, "en-ug", "en-ug"),
            new SlidInfo(Slid.Tajik, "tg", "tg"),
            new SlidInfo(Slid.EnglishGH, "en-gh", "en-gh"),
            new SlidInfo(Slid.EnglishIQ, "en-iq", "en-iq"),
            new SlidInfo(Slid.EnglishLB, "en-lb", "en-lb"),
            new SlidInfo(Slid.EnglishPK, "en-pk", "en-pk"),
            new SlidInfo(Slid.EnglishLK, "en-lk", "en-lk"),
            new SlidInfo(Slid.EnglishMZ, "en-mz", "en-mz"),
            new SlidInfo(Slid.EnglishLA, "en-la", "en-la"),
            new SlidInfo(Slid.EnglishMC, "en-mc", "en-mc"),
            new SlidInfo(Slid.EnglishMU, "en-mu", "en-mu"),
            new SlidInfo(Slid.EnglishBD, "en-bd", "en-bd"),
            new SlidInfo(Slid.EnglishAQ, "en-aq", "en-aq"),
            new SlidInfo(Slid.Croatian, "hr", "hr"),
            new SlidInfo(Slid.Bengali, "bn", "bn"),
            new SlidInfo(Slid.Belarusian, "be", "be"),
            new SlidInfo(Slid.Dari, "fa-af", "fa-af"),
            new SlidInfo(Slid.Macedonian, "mk", "mk"),
            new SlidInfo(Slid.Mongolian, "mn", "mn"),
            new SlidInfo(Slid.Pashto, "ps", "ps"),
        };

		/// <summary>
		/// Only these exact Slid values count as right-to-left; IsRTL does no dialect mapping.
		/// </summary>
		static readonly HashSet<Slid> _rtlSlids = new HashSet<Slid> {
			Slid.Arabic,
			Slid.Persian,
			Slid.Hebrew
		};

		public static bool IsRTL(this Slid slid)
		{
			return _rtlSlids.Contains(slid);
		}

		/// <summary>
		/// Produces one tab-separated line per table row: enum name, prefix, RFC prefix, decimal
		/// value and hex value. Lines are sorted as whole strings, so they sort by enum name.
		/// Example: "English\te\ten\t1\t1".
		/// </summary>
		public static string GetAllSlids()
		{
			return String.Join("\n", All
				.Select(x => x.Slid.ToString() + "\t" + x.Prefix + "\t" + x.RFCPrefix + "\t" + (int)x.Slid + "\t" + ((int)x.Slid).ToString("x"))
				.OrderBy(x => x)
				.ToArray());
		}

		/// <summary>
		/// Produces one line for every ordered pair of distinct rows, so n rows give n*(n-1) lines.
		/// For English to Russian the line is "English-Russian\ter\t131073\t20001".
		/// </summary>
		public static string GetAllDirIds()
		{
			return String.Join("\n", All
				.SelectMany(x => All.Where(y => y.Slid != x.Slid).Select(y =>
				{
					var dirId = SlidExtensions.MakeDirId(x.Slid, y.Slid);
					return x.Slid.ToString() + "-" + y.Slid.ToString() + "\t" + SlidExtensions.ToPrefix(dirId)
						+ "\t" + dirId + "\t" + dirId.ToString("x");
				}))
				.ToArray());
		}

		/// <summary>
		/// Returns the same pairs as GetAllDirIds, as bare ids, grouped by source row in table
		/// order.
		/// </summary>
		public static int[] GetAllDirIdsRaw()
		{
			return All
				.SelectMany(x => All.Where(y => y.Slid != x.Slid).Select(y =>
				{
					return SlidExtensions.MakeDirId(x.Slid, y.Slid);
				}))
				.ToArray();
		}

		/// <summary>
		/// The shift binds tighter than the OR. Example: English to Russian gives 2 &lt;&lt; 16 | 1
		/// = 131073, which is 0x20001.
		/// </summary>
		public static int MakeDirId(this Slid src, Slid tgt)
		{
			return (int)tgt << 16 | (int)src;
		}

		public static int MakeDirId(int src, int tgt)
		{
			return tgt << 16 | src;
		}

		/// <summary>
		/// Keeps the low 16 bits as a signed Int16. Example: 131073 becomes 1, which is English.
		/// </summary>
		public static Slid GetSourceSlid(this int dirId)
		{
			return (Slid)(Int16)dirId;
		}

		public static Slid GetTargetSlid(int dirId)
		{
			// Shifts the target down, then truncates to 16 bits. Example: 131073 >> 16 = 2, which
			// is Russian.
			return (Slid)(Int16)(dirId >> 16);
		}

		public static string SlidToPrefix(Slid sl)
		{
			// Single throws InvalidOperationException for a Slid with no row, Unknown included.
			return All.Single(x => x.Slid == sl).Prefix;
		}

		public static string SlidToRFCPrefix(Slid sl)
		{
			return All.Single(x => x.Slid == sl).RFCPrefix;
		}

		public static Slid PrefixToSlid(string prefix)
		{
			// Only the input is lowercased, which works because every table prefix is lowercase.
			// An unmatched prefix throws.
			return All.Single(x => x.Prefix == prefix.ToLowerInvariant()).Slid;
		}

		public static Slid RFCPrefixToSlid(string prefix)
		{
			// Matching is case-insensitive. Example: "EN-NZ" matches "en-nz" exactly and gives
			// EnglishNZ. "en-ZA" finds no row, so it falls back to "en" and gives English. "xx"
			// matches neither way and yields Unknown.
			prefix = prefix.ToLowerInvariant();
			var res = All.SingleOrDefault(x => x.RFCPrefix == prefix);
			if (res.Slid != Slid.Unknown) return res.Slid;

			prefix = prefix.Split('-')[0];
			res = All.SingleOrDefault(x => x.RFCPrefix == prefix);
			return res.Slid;
		}

		public static string DirIdToHumanInfo(int dirId)
		{
			// Example: 131073 gives "English-Russian". A number with no enum name prints as the
			// number itself.
			var ssl = GetSourceSlid(dirId).ToString();
			var tsl = GetTargetSlid(dirId).ToString();
			return ssl + "-" + tsl;
		}

		public static string DirIdToRFCPrefix(this int dirId)
		{
			// Wraps each side in brackets. Example: 131073 gives "[en][ru]", which
			// RFCPrefixToDirId reads back.
			return "[" + SlidToRFCPrefix(GetSourceSlid(dirId)) + "]"
				+ "[" + SlidToRFCPrefix(GetTargetSlid(dirId)) + "]";
		}

		public static string DirIdToRFCPrefix(int dirId, string separator)
		{
			// Example: with ":" as the separator, 131073 gives "en:ru".
			return SlidToRFCPrefix(GetSourceSlid(dirId)) +
			       separator + SlidToRFCPrefix(GetTargetSlid(dirId));
		}

		public static string DirIdToRFCPrefixWithColon(int dirId)
		{
			return DirIdToRFCPrefix(dirId, ":");
		}

		/// <summary>
		/// Преобразует Сид в префикс
		/// </summary>
		/// <param name="dirId">Сид</param>
		/// <returns>Префикс</returns>
		public static string DirIdToPrefix(this int dirId)
		{
			var ssl = SlidToPrefix(GetSourceSlid(dirId));
			var tsl = SlidToPrefix(GetTargetSlid(dirId));
			// Brackets go only around prefixes longer than one character, so NextPrefix can split
			// the pair again. English to Russian gives "er"; EnglishUS to Russian gives
			// "[en-us]r".
			if (ssl.Length > 1) ssl = "[" + ssl + "]";
			if (tsl.Length > 1) tsl = "[" + tsl + "]";
			return ssl + tsl;
		}

		/// <summary>
		/// Reads one prefix starting at pos1 and moves pos1 past it: either the bracketed text up
		/// to the next ']' or a single character. Example: "[en-us]r" from 0 yields "en-us" with
		/// pos1 = 7, then "r" with pos1 = 8. A missing ']' makes IndexOf return -1, and Substring
		/// then throws.
		/// </summary>
		static string NextPrefix(string str, ref int pos1)
		{
			if (str[pos1] == '[')
			{
				var p2 = str.IndexOf(']', pos1++);
				var pref = str.Substring(pos1, p2 - pos1);
				pos1 = p2 + 1;
				return pref;
			}
			return str[pos1++].ToString();
		}

		/// <summary>
		/// Преобразует обычный префикс в Сид
		/// </summary>
		/// <param name="prefix">Префикс</param>
		/// <returns>Сид</returns>
		public static int PrefixToDirId(this string prefix)
		{
			int pos1 = 0;
			// C# evaluates arguments left to right, so the first NextPrefix call reads the source
			// and the second reads the target.
			return MakeDirId(
				PrefixToSlid(NextPrefix(prefix, ref pos1)),
				PrefixToSlid(NextPrefix(prefix, ref pos1)));
		}

		/// <summary>
		/// Преобразует rfc префикс в Сид
		/// </summary>
		/// <param name="prefix">Префикс RFC</param>
		/// <returns>Сид</returns>
		public static int RFCPrefixToDirId(string prefix)
		{
			int pos1 = 0;
			// Expects bracketed RFC prefixes such as "[en][ru]", the DirIdToRFCPrefix form.
			// Unbracketed text is read one character at a time.
			return MakeDirId(
				RFCPrefixToSlid(NextPrefix(prefix, ref pos1)),
				RFCPrefixToSlid(NextPrefix(prefix, ref pos1)));
		}

		public static int ToDirId(this string str)
		{
			return PrefixToDirId(str);
		}

		public static string ToPrefix(this int id)
		{
			return DirIdToPrefix(id);
		}

		public static Slid GetSource(this int id)
		{
			return GetSourceSlid(id);
		}

		public static Slid GetTarget(this int id)
		{
			return GetTargetSlid(id);
		}

		public static Slid LCIDToSlidAsTwoLetterISO(int lcid)
		{
			// Uses only the culture's two-letter language name. Example: LCID 1033 gives "en",
			// then English.
			return RFCPrefixToSlid(new CultureInfo(lcid).TwoLetterISOLanguageName);
		}

		public static Slid LCIDToSlid(int lcid)
		{
			// Uses the full culture name, so regional rows can match. Example: 1033 gives "en-US",
			// which matches EnglishUS. 1049 gives "ru-RU", which finds no row and falls back to
			// "ru", then Russian.
			return RFCPrefixToSlid(new CultureInfo(lcid).Name);
		}

		public static int SlidToLCID(Slid sl)
		{
			// Throws if .NET has no culture for the RFC prefix, or if the Slid has no row.
			return new CultureInfo(SlidToRFCPrefix(sl)).LCID;
		}

		public static CultureInfo SlidToCultureInfo(Slid sl)
		{
			return new CultureInfo(SlidToRFCPrefix(sl));
		}

		public static int GetFirstCrossDirId(int dirId, int[] exists)
		{
			// Both legs through English must be in exists before English is chosen; otherwise both
			// legs through Russian are tried. If neither pivot works, it throws with "[src][tgt]"
			// as the parameter name. Example: German to French needs German-English 65540 and
			// English-French 524289. Returns the first leg.
			var crossdirId = MakeDirId(GetSourceSlid(dirId), Slid.English);
			var crossdirId2 = MakeDirId(Slid.English, GetTargetSlid(dirId));
			if (!exists.Contains(crossdirId) || !exists.Contains(crossdirId2))
			{
				crossdirId = MakeDirId(GetSourceSlid(dirId), Slid.Russian);
				crossdirId2 = MakeDirId(Slid.Russian, GetTargetSlid(dirId));
				if (!exists.Contains(crossdirId) || !exists.Contains(crossdirId2))
					// Трансляция по этому направлению невозможна
					throw new ArgumentOutOfRangeException(DirIdToRFCPrefix(dirId));
			}
			return crossdirId;
		}

		public static int GetSecondCrossDirId(int dirId, int[] exists)
		{
			// Picks the pivot by the same rules as GetFirstCrossDirId, so both legs come from one
			// pivot. Returns the second leg.
			var crossdirId = MakeDirId(GetSourceSlid(dirId), Slid.English);
			var crossdirId2 = MakeDirId(Slid.English, GetTargetSlid(dirId));
			if (!exists.Contains(crossdirId) || !exists.Contains(crossdirId2))
			{
				crossdirId = MakeDirId(GetSourceSlid(dirId), Slid.Russian);
				crossdirId2 = MakeDirId(Slid.Russian, GetTargetSlid(dirId));
				if (!exists.Contains(crossdirId) || !exists.Contains(crossdirId2))
					// Трансляция по этому направлению невозможна
					throw new ArgumentOutOfRangeException(DirIdToRFCPrefix(dirId));
			}
			return crossdirId2;
		}
		/// <summary>
		/// Возвращает сид основного языка для диалекта (например, en-au -> en), иначе исходный сид
		/// </summary>
		public static Slid DialectToLang(Slid sl)
		{
			// Guards Unknown, which has no row and would make SlidToRFCPrefix throw.
			if (sl == Slid.Unknown) return sl;
			var rfc = SlidToRFCPrefix(sl).Split('-');
			if (rfc.Count() == 1) return sl;
			// Example: en-au gives "en", then English. en-x-norm also gives English. zh-cn gives
			// "zh", which has no row, so Chinese is returned unchanged.
			var s = RFCPrefixToSlid(rfc[0]);
			return s == Slid.Unknown ? sl : s;
		}

		public static int ExchangeSlid(int dirId, Slid slid1, Slid slid2)
		{
			// Swaps only one side, checking the source first, so a direction with slid1 on both
			// sides changes only its source. Example: English to Russian with (English, EnglishUS)
			// becomes EnglishUS to Russian.
			if (GetSourceSlid(dirId) == slid1)
				return MakeDirId(slid2, GetTargetSlid(dirId));
			if (GetTargetSlid(dirId) == slid1)
				return MakeDirId(GetSourceSlid(dirId), slid2);
			return dirId;
		}
	}
}
