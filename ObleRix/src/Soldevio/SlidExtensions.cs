/*
 * Maps each language Slid to a short prefix and an RFC-style tag through the All table, and packs
 * a source and a target Slid into one int direction id. MakeDirId puts the target in the high 16
 * bits and the source in the low 16, and GetSourceSlid and GetTargetSlid split them again. Every
 * prefix, tag, LCID and culture conversion looks its Slid up in All with Single or
 * SingleOrDefault. DirIdToPrefix and PrefixToDirId convert between ids and the compact text form,
 * and NextPrefix reads that form one language at a time. The cross-direction helpers pick an
 * English or Russian pivot from a caller's list of available directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

// ReSharper disable InconsistentNaming
#pragma warning disable 1591

namespace Soldevio
{
    public static class SlidExtensions
    {
        /// <summary>
        /// IsRTL returns true only for these three values, and checks them with a HashSet lookup.
        /// </summary>
        private static readonly HashSet<Slid> _rtlSlids = new HashSet<Slid> { Slid.Arabic, Slid.Persian, Slid.Hebrew };

        public static bool IsRTL(this Slid slid)
        {
            return _rtlSlids.Contains(slid);
        }

        // легендарный массив всех языков со всеми их признаками
        public static readonly SlidInfo[] All = {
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
			new SlidInfo(Slid.Pashto, "ps", "ps")
		};

        /// <summary>
        /// Builds one tab-separated line per All entry: enum name, prefix, RFC tag, then the value
        /// in decimal and in hex, e.g. Russian, r, ru, 2, 2. The lines are sorted as whole strings,
        /// so by enum name first, and joined with '\n'.
        /// </summary>
        public static string GetAllSlids()
        {
            return string.Join("\n",
                All
                .Select(x => x.Slid.ToString() + "\t" + x.Prefix + "\t" + x.RFCPrefix + "\t" + (int)x.Slid + "\t" + ((int)x.Slid).ToString("x"))
                .OrderBy(x => x)
                .ToArray());
        }

        public static string GetAllDirIds()
        {
            // Lists every ordered pair of distinct entries, so N entries give N×(N−1) lines, in
            // All's order with the target varying fastest.
            return string.Join(
                "\n",
                All
                    .SelectMany(
                        x =>
                            All.Where(y => y.Slid != x.Slid)
                                .Select(y =>
                                {
                                    // For English to Russian, id = 2<<16 | 1 = 131073, and the
                                    // line holds English-Russian, er, 131073 and 20001, separated
                                    // by tabs.
                                    int id = MakeDirId(x.Slid, y.Slid);
                                    return x.Slid.ToString() + '-' + y.Slid.ToString() + '\t' + ToPrefix(id) + '\t' + id + '\t' + id.ToString("x");
                                }))
                    .ToArray());
        }

        public static int[] GetAllDirIdsRaw()
        {
            // Gives the same ids in the same order as GetAllDirIds, without text; no id pairs a
            // language with itself.
            return All.SelectMany(x => All.Where(y => y.Slid != x.Slid).Select(y => MakeDirId(x.Slid, y.Slid))).ToArray();
        }

        // легендарная функция подсчета id направления исходя из его языков
        public static int MakeDirId(this Slid src, Slid tgt)
        {
            // Target in the high half, source in the low half: English (1) to German (4) gives
            // 4<<16 | 1 = 0x00040001 = 262145.
            return ((int)tgt) << 16 | ((int)src);
        }

        public static int MakeDirId(int src, int tgt)
        {
            // Uses the same layout as the Slid overload, for callers that hold raw ints.
            return tgt << 16 | src;
        }

        public static Slid GetSourceSlid(int dirId)
        {
            // The cast to short keeps only the low 16 bits and drops the target, so 0x00040001
            // gives 1, English.
            return (Slid)((short)dirId);
        }

        public static Slid GetTargetSlid(int dirId)
        {
            // Shifting right by 16 moves the target into the low half, and the short cast discards
            // anything above it, so 0x00040001 gives 4, German.
            return (Slid)((short)(dirId >> 16));
        }

        // по языку этот префикс для каталога и для каталога профиля.
        public static string SlidToPrefix(Slid sl)
        {
            // Single throws InvalidOperationException when sl has no entry in All, as with
            // Unknown, EngFromRus, RusFromEng and RusTrans.
            return All.Single(x => x.Slid == sl).Prefix;
        }

        // по языку этот префикс для имени файла профиля.
        public static string SlidToRFCPrefix(Slid sl)
        {
            // Does the same lookup as SlidToPrefix but returns the RFC-style tag, e.g. 'en-us' for
            // EnglishUS; it throws for the same Slids.
            return All.Single(x => x.Slid == sl).RFCPrefix;
        }

        // а это обратная операция
        public static Slid PrefixToSlid(string prefix)
        {
            // The input is lowercased to match the table's lowercase prefixes, so 'G' and 'g' both
            // give German. An unknown prefix throws, and so does a null string.
            return All.Single(x => x.Prefix == prefix.ToLowerInvariant()).Slid;
        }

        public static Slid RFCPrefixToSlid(string prefix)
        {
            // Lowercasing lets culture names such as 'en-US' from CultureInfo match the table's
            // 'en-us'.
            prefix = prefix.ToLowerInvariant();

            // The first try uses the full tag; only a result of Unknown leads on to the shorter
            // retry below.
            SlidInfo si = All.SingleOrDefault(x => x.RFCPrefix == prefix);
            if (si.Slid != Slid.Unknown)
                return si.Slid;

            // Only the part before the first hyphen is kept, so 'de-at' becomes 'de', which maps
            // to German.
            prefix = prefix.Split('-')[0];

            si = All.SingleOrDefault(x => x.RFCPrefix == prefix);

            return si.Slid;
        }

        public static string DirIdToHumanInfo(int dirId)
        {
            // Joins the enum names with a hyphen, e.g. 262145 gives 'English-German'. A value with
            // no enum member prints as its number.
            String src = GetSourceSlid(dirId).ToString();
            String dst = GetTargetSlid(dirId).ToString();
            return src + "-" + dst;
        }

        public static string DirIdToRFCPrefix(int dirId)
        {
            // Brackets each tag, e.g. English to Russian gives '[en][ru]', the form that
            // RFCPrefixToDirId reads back.
            return "[" +
                SlidToRFCPrefix(GetSourceSlid(dirId))
                + "][" +
                SlidToRFCPrefix(GetTargetSlid(dirId)) + "]";
        }

        public static string DirIdToRFCPrefix(int dirId, string separator)
        {
            // The unbracketed variant: with the separator ':', English to EnglishUS gives
            // 'en:en-us'.
            return SlidToRFCPrefix(GetSourceSlid(dirId)) + separator + SlidToRFCPrefix(GetTargetSlid(dirId));
        }

        public static string DirIdToRFCPrefixWithColon(int dirId)
        {
            return DirIdToRFCPrefix(dirId, ":");
        }

        // функция, делающая из id префикс вида "[eg]"
        public static string DirIdToPrefix(int dirId)
        {
            // Single-character prefixes are written bare and longer ones bracketed, so NextPrefix
            // can tell where each ends. English to German gives 'eg', and English to Latvian gives
            // 'e[lv]'.
            string srcStr = SlidToPrefix(GetSourceSlid(dirId));
            string dstStr = SlidToPrefix(GetTargetSlid(dirId));
            if (srcStr.Length > 1) srcStr = '[' + srcStr + ']'; // [eng], [rus]
            if (dstStr.Length > 1) dstStr = '[' + dstStr + ']'; // [eng], [rus]
            return srcStr + dstStr;
        }

        /// <summary>
        /// Reads one prefix starting at pos1 and leaves pos1 just past it. On 'e[lv]' the first
        /// call returns 'e' and sets pos1 = 1; the second finds ']' at 4, takes Substring(2, 2) =
        /// 'lv' and sets pos1 = 5. A '[' with no closing ']' makes Substring throw.
        /// </summary>
        private static string NextPrefix(string str, ref int pos1)
        {
            if (str[pos1] != '[') return str[pos1++].ToString(); // если буква, то один символ возвращаем, третий результат [(dl)] - [dlt]
            // The search starts at the '[' itself, while the post-increment moves pos1 past it, so
            // the substring begins after the bracket.
            int pos2 = str.IndexOf(']', pos1++);
            String pref = str.Substring(pos1, pos2 - pos1);
            pos1 = pos2 + 1;
            return pref;
        }

        // функция, создающая id из префикса
        public static int PrefixToDirId(string prefix)
        {
            int i = 0;
            // Both calls share i, and C# evaluates arguments left to right, so the first prefix
            // read is the source and the second the target. 'er' gives MakeDirId(English, Russian)
            // = 131073.
            return MakeDirId(PrefixToSlid(NextPrefix(prefix, ref i)), PrefixToSlid(NextPrefix(prefix, ref i)));
        }

        public static int RFCPrefixToDirId(string prefix)
        {
            int i = 0;
            // Expects every tag bracketed, as DirIdToRFCPrefix(int) writes them, so '[en][ru]'
            // gives 131073. A bare first letter would be read as a one-character tag.
            return MakeDirId(RFCPrefixToSlid(NextPrefix(prefix, ref i)), RFCPrefixToSlid(NextPrefix(prefix, ref i)));
        }

        // further some convenient extensions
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

        // конвертация между LCID (только две буквы языка) и языками
        public static Slid LCIDToSlidAsTwoLetterISO(this int lcid)
        {
            // LCID 1033 (en-US) yields 'en' and so English; the region is dropped.
            return RFCPrefixToSlid(new CultureInfo(lcid).TwoLetterISOLanguageName);
        }

        // конвертация между LCID (может быть полным с диалектом) и языками
        public static Slid LCIDToSlid(this int lcid)
        {
            // Uses the full culture name, so 1033 gives 'en-US' and EnglishUS. A region with no
            // entry of its own falls back to its base language through RFCPrefixToSlid.
            return RFCPrefixToSlid(new CultureInfo(lcid).Name);
        }

        // конвертация между LCID (может быть полным с диалектом) и языками
        public static int SlidToLCID(Slid sl)
        {
            return CultureInfo.GetCultureInfo(SlidToRFCPrefix(sl)).LCID;
        }

        public static CultureInfo SlidToCultureInfo(Slid sl)
        {
            // Unlike SlidToLCID, this builds a new CultureInfo on each call instead of taking the
            // cached read-only one from GetCultureInfo.
            return new CultureInfo(SlidToRFCPrefix(sl));
        }

        /// <summary>
        /// Tries English as the pivot first, and Russian only if either English leg is missing from
        /// exists. German to French, for example, needs both German-English and English-French in
        /// exists. Returns the first leg, source to pivot. If neither pivot has both legs, it
        /// throws ArgumentOutOfRangeException naming the direction as '[de][fr]'.
        /// </summary>
        public static int GetFirstCrossDirId(int dirId, int[] exists)
        {
            int crossdirId = MakeDirId(dirId.GetSource(), Slid.English);  // во что можно перевести исходное через инглиш
            int crossdirId2 = MakeDirId(Slid.English, dirId.GetTarget()); // что получится во время перевода

            // Contains scans the array, so each check costs time linear in its length.
            if (!exists.Contains(crossdirId) || !exists.Contains(crossdirId2))
            {
                crossdirId = MakeDirId(dirId.GetSource(), Slid.Russian);  // во что можно перевести исходное через русский
                crossdirId2 = MakeDirId(Slid.Russian, dirId.GetTarget()); // что получится во время перевода
                if (!exists.Contains(crossdirId) || !exists.Contains(crossdirId2))
                {
                    throw new ArgumentOutOfRangeException(DirIdToRFCPrefix(dirId));
                }
            }
            return crossdirId;
        }

        /// <summary>
        /// Chooses the pivot exactly as GetFirstCrossDirId does, so the two return legs of the same
        /// route. This one returns the second leg, pivot to target, e.g. English-French.
        /// </summary>
        public static int GetSecondCrossDirId(int dirId, int[] exists)
        {
            int crossdirId = MakeDirId(dirId.GetSource(), Slid.English);  // во что можно перевести исходное через инглиш
            int crossdirId2 = MakeDirId(Slid.English, dirId.GetTarget()); // что получится во время перевода

            if (!exists.Contains(crossdirId) || !exists.Contains(crossdirId2))
            {
                crossdirId = MakeDirId(dirId.GetSource(), Slid.Russian);  // во что можно перевести исходное через русский
                crossdirId2 = MakeDirId(Slid.Russian, dirId.GetTarget()); // что получится во время перевода
                if (!exists.Contains(crossdirId) || !exists.Contains(crossdirId2))
                {
                    throw new ArgumentOutOfRangeException(DirIdToRFCPrefix(dirId));
                }
            }
            return crossdirId2;
        }

        public static Slid DialectToLang(Slid sl)
        {
            // Unknown returns early because SlidToRFCPrefix would throw for it.
            if (sl == Slid.Unknown)
                return sl;
            var parts = SlidToRFCPrefix(sl).Split('-');
            // A tag without a hyphen, such as 'ru', is already a base language.
            if (parts.Count() == 1) // no dialect
                return sl;
            // 'en-us' and 'en-x-norm' both reduce to 'en', giving English; when the base yields
            // Unknown, the input Slid comes back unchanged.
            var res = RFCPrefixToSlid(parts[0]);
            if (res != Slid.Unknown)
                return res;
            return sl;
        }

        public static int ExchangeSlid(int dirId, Slid slid1, Slid slid2)
        {
            // Only one side is replaced, and the source takes precedence: English to English with
            // (English, EnglishUS) gives EnglishUS to English. English to Russian with (Russian,
            // Ukrainian) gives English to Ukrainian, and if neither side matches, dirId is
            // returned as it is.
            if (GetSourceSlid(dirId) == slid1)
                return MakeDirId(slid2, GetTargetSlid(dirId));
            if (GetTargetSlid(dirId) == slid1)
                return MakeDirId(GetSourceSlid(dirId), slid2);
            return dirId;
        }
    }

    /// <summary>
    /// Every value stays below 0x8000, so each fits a 16-bit half of a direction id and reads back
    /// unchanged through the short casts in GetSourceSlid and GetTargetSlid.
    /// </summary>
    public enum Slid
    {
        /// <summary>
        /// Zero, the enum default, has no entry in All, so the prefix and tag lookups throw for it.
        /// </summary>
        Unknown = 0,
        English = 0x0001,
        Russian = 0x0002,
        German = 0x0004,
        French = 0x0008,
        Italian = 0x0010,
        Spanish = 0x0020,
        Portuguese = 0x0040,
        Ukrainian = 0x0080,
        Lithuanian = 0x0100,
        Chinese = 0x0200,
        TChinese = 0x0400,
        EnglishUS = 0x0401,
        EnglishGB = 0x0402,
        Latvian = 0x0403,
        Polish = 0x0404,
        Kazakh = 0x0405,
        Japanese = 0x0406,
        Dutch = 0x0407,
        Turkish = 0x0408,
        Swedish = 0x0409,
        Norwegian = 0x040A,
        Danish = 0x040B,
        EnglishCA = 0x040C,
        Bulgarian = 0x040D,
        Finnish = 0x040E,
        Arabic = 0x040F,
        Korean = 0x0410,
        SpanishMX = 0x0411,
        FrenchCA = 0x0412,
        EnglishAU = 0x0413,
        /// <summary>
        /// This value and the next two have no entry in All, so SlidToPrefix and SlidToRFCPrefix
        /// throw for them.
        /// </summary>
        EngFromRus = 0x0414,
        RusFromEng = 0x0415,
        RusTrans = 0x0416,
        Greek = 0x0417,
        Estonian = 0x0418,
        Hungarian = 0x0419,
        Armenian = 0x041A,
        Georgian = 0x041B,
        Romanian = 0x041C,
        Slovak = 0x041D,
        Uzbek = 0x041E,
        Vietnamese = 0x041F,
        Azeri = 0x0420,
        Hebrew = 0x0421,
        Catalan = 0x0422,
        Czech = 0x0423,
        HaitianCreole = 0x0424,
        Hindi = 0x0425,
        HmongDaw = 0x0426,
        Indonesian = 0x0427,
        Klingon = 0x0428,
        Klingon_pIqaD = 0x0429,
        Malay = 0x042A,
        Maltese = 0x042B,
        Persian = 0x042C,
        Slovenian = 0x042D,
        Thai = 0x042E,
        Urdu = 0x042F,
        Welsh = 0x0430,
        EnglishNorm = 0x0431,
        EnglishIN = 0x0432,
        PortugueseBR = 0x0433,
        ChineseYue = 0x0434,
        RussianNorm = 0x0435,
        SpanishNorm = 0x0436,
        GermanNorm = 0x0437,
        JapaneseNorm = 0x0438,
        ChineseNorm = 0x0439,
        Filipino = 0x0440,
        Serbian = 0x0441,
        Tamil = 0x0442,
        EnglishAD = 0x0443,
        EnglishAG = 0x0444,
        EnglishAI = 0x0445,
        EnglishAM = 0x0446,
        EnglishBN = 0x0447,
        EnglishBR = 0x0448,
        EnglishCN = 0x0449,
        EnglishCZ = 0x044A,
        EnglishDE = 0x044B,
        EnglishDK = 0x044C,
        EnglishES = 0x044D,
        EnglishFJ = 0x044E,
        EnglishFR = 0x044F,
        EnglishHK = 0x0450,
        EnglishIL = 0x0451,
        EnglishIT = 0x0452,
        EnglishJP = 0x0453,
        EnglishKR = 0x0454,
        EnglishMX = 0x0455,
        EnglishNL = 0x0456,
        EnglishPL = 0x0457,
        EnglishRU = 0x0458,
        EnglishSG = 0x0459,
        EnglishTH = 0x045A,
        EnglishVA = 0x045B,
        Turkmen = 0x045C,
        Tatar = 0x045D,
        Kirghiz = 0x045E,
        EnglishBH = 0x045F,
        EnglishCL = 0x0460,
        EnglishBB = 0x0461,
        EnglishCI = 0x0462,
        EnglishBG = 0x0463,
        EnglishNZ = 0x0464,
        EnglishUG = 0x0465,
        Tajik = 0x0466,
        EnglishGH = 0x0467,
        EnglishIQ = 0x0468,
        EnglishLB = 0x0469,
        EnglishPK = 0x046A,
        EnglishLK = 0x046B,
        EnglishMZ = 0x046C,
        EnglishLA = 0x046D,
        EnglishMC = 0x046E,
        EnglishMU = 0x046F,
        EnglishBD = 0x0470,
        EnglishAQ = 0x0471,
        Croatian = 0x0472,
        Bengali = 0x0473,
        NorwegianNN = 0x0474,
        NorwegianNB = 0x0475,
        Belarusian = 0x0476,
        Dari = 0x0477,
        Macedonian = 0x0478,
        Mongolian = 0x0479,
        Pashto = 0x477A,
    }
}
