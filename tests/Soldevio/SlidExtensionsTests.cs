/*
 * Pins down how SlidExtensions converts languages and direction ids. It packs a source and a
 * target Slid into one id and unpacks them again, writes and reads short prefixes and bracketed
 * RFC codes, and maps LCIDs. It also finds the pivot directions for a cross pair, folds dialects,
 * swaps one side of a direction and detects right-to-left scripts.
 */
using System;
using Soldevio;
using Xunit;

namespace Soldevio.Tests
{
	public class SlidExtensionsTests
	{
		[Fact]
		public void DirectionIdRoundTripsThroughPrefixAndRfcCodes()
		{
			var dirId = Slid.English.MakeDirId(Slid.Russian);

			Assert.Equal(Slid.English, dirId.GetSourceSlid());
			Assert.Equal(Slid.Russian, SlidExtensions.GetTargetSlid(dirId));
			// A prefix gives one letter per side, so English to Russian is "er"; the same scheme
			// gives German the letter "g" further down.
			Assert.Equal("er", dirId.DirIdToPrefix());
			Assert.Equal(dirId, "er".PrefixToDirId());
			Assert.Equal("[en][ru]", dirId.DirIdToRFCPrefix());
			Assert.Equal(dirId, SlidExtensions.RFCPrefixToDirId("[en][ru]"));
		}

		[Fact]
		public void BracketedPrefixesCarryLongerLanguageCodes()
		{
			var dirId = Slid.English.MakeDirId(Slid.Latvian);

			// A side with no one-letter code is written as its RFC code in brackets, as in
			// "e[lv]"; an unknown letter such as "x" makes parsing throw
			// InvalidOperationException.
			Assert.Equal("e[lv]", dirId.DirIdToPrefix());
			Assert.Equal(dirId, "e[lv]".PrefixToDirId());
			Assert.Equal(Slid.German.MakeDirId(Slid.EnglishUS), "g[en-us]".PrefixToDirId());
			Assert.Throws<InvalidOperationException>(() => "x[lv]".PrefixToDirId());
		}

		[Fact]
		public void RfcCodesFallBackToTheLanguagePart()
		{
			// Matching ignores case, and a code not known as a whole falls back to its language
			// part, so "de-at" gives German; when neither part is known, the result is Unknown.
			Assert.Equal(Slid.EnglishGB, SlidExtensions.RFCPrefixToSlid("EN-GB"));
			Assert.Equal(Slid.German, SlidExtensions.RFCPrefixToSlid("de-at"));
			Assert.Equal(Slid.Unknown, SlidExtensions.RFCPrefixToSlid("xx-yy"));
		}

		[Fact]
		public void LcidMapsToLanguage()
		{
			Assert.Equal(Slid.EnglishUS, SlidExtensions.LCIDToSlid(1033));
			// 1033 is US English; the TwoLetterISO variant drops the region and gives plain
			// English.
			Assert.Equal(Slid.English, SlidExtensions.LCIDToSlidAsTwoLetterISO(1033));
			Assert.Equal(Slid.German, SlidExtensions.LCIDToSlid(3079));
		}

		[Fact]
		public void CrossDirectionsPivotThroughEnglishThenRussian()
		{
			var gf = Slid.German.MakeDirId(Slid.French);
			var viaEnglish = new[] { Slid.German.MakeDirId(Slid.English), Slid.English.MakeDirId(Slid.French) };
			var viaRussian = new[] { Slid.German.MakeDirId(Slid.Russian), Slid.Russian.MakeDirId(Slid.French), Slid.German.MakeDirId(Slid.English) };

			// The English pivot is used only when both of its legs are in the list. The viaRussian
			// list lacks English to French, so the Russian legs are chosen instead. A list missing
			// either leg, even an empty one, throws ArgumentOutOfRangeException.
			Assert.Equal(viaEnglish[0], SlidExtensions.GetFirstCrossDirId(gf, viaEnglish));
			Assert.Equal(viaEnglish[1], SlidExtensions.GetSecondCrossDirId(gf, viaEnglish));
			Assert.Equal(viaRussian[0], SlidExtensions.GetFirstCrossDirId(gf, viaRussian));
			Assert.Equal(viaRussian[1], SlidExtensions.GetSecondCrossDirId(gf, viaRussian));
			Assert.Throws<ArgumentOutOfRangeException>(() => SlidExtensions.GetFirstCrossDirId(gf, new[] { viaEnglish[0] }));
			Assert.Throws<ArgumentOutOfRangeException>(() => SlidExtensions.GetSecondCrossDirId(gf, new int[0]));
		}

		[Fact]
		public void DialectsExchangeAndScript()
		{
			Assert.Equal(Slid.English, SlidExtensions.DialectToLang(Slid.EnglishAU));
			Assert.Equal(Slid.English, SlidExtensions.DialectToLang(Slid.EnglishNorm));
			Assert.Equal(Slid.German, SlidExtensions.DialectToLang(Slid.German));
			Assert.Equal(Slid.Unknown, SlidExtensions.DialectToLang(Slid.Unknown));

			var er = Slid.English.MakeDirId(Slid.Russian);
			// Only the side equal to the first language is replaced, and the id is unchanged when
			// neither side matches; for English to English, only the source changes.
			Assert.Equal(Slid.German.MakeDirId(Slid.Russian), SlidExtensions.ExchangeSlid(er, Slid.English, Slid.German));
			Assert.Equal(Slid.English.MakeDirId(Slid.German), SlidExtensions.ExchangeSlid(er, Slid.Russian, Slid.German));
			Assert.Equal(er, SlidExtensions.ExchangeSlid(er, Slid.French, Slid.German));
			var ee = Slid.English.MakeDirId(Slid.English);
			Assert.Equal(Slid.German.MakeDirId(Slid.English), SlidExtensions.ExchangeSlid(ee, Slid.English, Slid.German));

			Assert.True(Slid.Hebrew.IsRTL());
			Assert.False(Slid.Unknown.IsRTL());
		}
	}
}
