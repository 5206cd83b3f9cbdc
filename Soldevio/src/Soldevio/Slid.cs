/*
 * Identifies a language, dialect or variant by a number small enough for two of them to pack into
 * one int direction id. Values 1 through 1024 are single bits. From 1025 the values run
 * consecutively, with unused ranges after 1081 and before Pashto.
 */
namespace Soldevio
{
    // Slid: unique id of combination of language + dialect + country 

    public enum Slid
    {
        /// <summary>
        /// Also the enum's default value. RFCPrefixToSlid returns it when no table row matches, and
        /// DialectToLang passes it through unchanged.
        /// </summary>
        Unknown = 0, // Unknown language
        English = 1,
        Russian = 2,
        German = 4,
        French = 8,
        Italian = 16,
        Spanish = 32,
        Portuguese = 64,
        Ukrainian = 128,
        Lithuanian = 256,
        Chinese = 512,
        TChinese = 1024,
        /// <summary>
        /// Regional English variants carry RFC prefixes such as "en-us". DialectToLang maps each of
        /// them back to English.
        /// </summary>
        EnglishUS = 1025,
        EnglishGB = 1026,
        Latvian = 1027,
        Polish = 1028,
        Kazakh = 1029,
        Japanese = 1030,
        Dutch = 1031,
        Turkish = 1032,
        Swedish = 1033,
        Norwegian = 1034,
        Danish = 1035,
        EnglishCA = 1036,
        Bulgarian = 1037,
        Finnish = 1038,
        Arabic = 1039,
        Korean = 1040,
        SpanishMX = 1041,
        FrenchCA = 1042,
        EnglishAU = 1043,
        /// <summary>
        /// EngFromRus, RusFromEng and RusTrans have no row in SlidExtensions.All, so any prefix
        /// lookup on them throws there.
        /// </summary>
        EngFromRus = 1044,
        RusFromEng = 1045,
        RusTrans = 1046,
        Greek = 1047,
        Estonian = 1048,
        Hungarian = 1049,
        Armenian = 1050,

        Georgian = 1051,
        Romanian = 1052,
        Slovak = 1053,
        Uzbek = 1054,
        Vietnamese = 1055,
        Azeri = 1056,

        Hebrew = 1057,
        Catalan = 1058,
        Czech = 1059,
        HaitianCreole = 1060,
        Hindi = 1061,
        HmongDaw = 1062,
        Indonesian = 1063,
        Klingon = 1064,
        Klingon_pIqaD = 1065,
        Malay = 1066,
        Maltese = 1067,
        Persian = 1068,
        Slovenian = 1069,
        Thai = 1070,
        Urdu = 1071,
        Welsh = 1072,
        EnglishNorm = 1073,
        EnglishIN = 1074,
        PortugueseBR = 1075,
        ChineseYue = 1076,

        // Сиды с параметром Norm (1073, 1077-1081) предназначены для транслятора *-x-norm->en
        // т.е. как правило это сиды типа callerSid (а не targetSid, sourceSid)
        RussianNorm = 1077,
        SpanishNorm = 1078,
        GermanNorm = 1079,
        JapaneseNorm = 1080,
        ChineseNorm = 1081,

        /// <summary>
        /// The values jump from 1081 to 1088; 1082 to 1087 are not assigned.
        /// </summary>
        Filipino = 1088,
        Serbian = 1089,
        Tamil = 1090,
        EnglishAD = 1091,
        EnglishAG = 1092,
        EnglishAI = 1093,
        EnglishAM = 1094,
        EnglishBN = 1095,
        EnglishBR = 1096,
        EnglishCN = 1097,
        EnglishCZ = 1098,
        EnglishDE = 1099,
        EnglishDK = 1100,
        EnglishES = 1101,
        EnglishFJ = 1102,
        EnglishFR = 1103,
        EnglishHK = 1104,
        EnglishIL = 1105,
        EnglishIT = 1106,
        EnglishJP = 1107,
        EnglishKR = 1108,
        EnglishMX = 1109,
        EnglishNL = 1110,
        EnglishPL = 1111,
        EnglishRU = 1112,
        EnglishSG = 1113,
        EnglishTH = 1114,
        EnglishVA = 1115,
        Turkmen = 1116,
        Tatar = 1117,
        Kirghiz = 1118,
        EnglishBH = 1119,
        EnglishCL = 1120,
        EnglishBB = 1121,
        EnglishCI = 1122,
        EnglishBG = 1123,
        EnglishNZ = 1124,
        EnglishUG = 1125,
        Tajik = 1126,
        EnglishGH = 1127,
        EnglishIQ = 1128,
        EnglishLB = 1129,
        EnglishPK = 1130,
        EnglishLK = 1131,
        EnglishMZ = 1132,
        EnglishLA = 1133,
        EnglishMC = 1134,
        EnglishMU = 1135,
        EnglishBD = 1136,
        EnglishAQ = 1137,
        Croatian = 1138,
        Bengali = 1139,
        NorwegianNN = 1140,
        NorwegianNB = 1141,
        Belarusian = 1142,
        Dari = 1143,
        Macedonian = 1144,
        Mongolian = 1145,
        /// <summary>
        /// Far above the rest, yet below 32768, the largest value GetSourceSlid and GetTargetSlid
        /// can read back through their Int16 cast.
        /// </summary>
        Pashto = 18298,
    }
}
