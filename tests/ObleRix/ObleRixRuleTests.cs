/*
 * Unit checks on ObleRixLanguageDirection that need no server, since it is built with null in
 * place of its connector argument. One test reaches the private Xliff2Segment method through
 * reflection and traces how numbered markup turns into tags while markup without an id stays as
 * text. The other checks what happens when a mask is shorter than the input arrays.
 */
extern alias oblerix;
using System;
using System.Globalization;
using System.Reflection;
using oblerix::ObleRix;
using Sdl.LanguagePlatform.Core;
using Sdl.LanguagePlatform.TranslationMemory;
using Xunit;

namespace Soldevio.Tests
{
	public class ObleRixRuleTests
	{
		static readonly LanguagePair EnRu = new LanguagePair(new CultureInfo("en-US"), new CultureInfo("ru-RU"));

		static void AssertTag(SegmentElement element, TagType type, string id, int anchor)
		{
			var tag = Assert.IsType<Tag>(element);
			Assert.Equal(type, tag.Type);
			Assert.Equal(id, tag.TagID);
			Assert.Equal(anchor, tag.Anchor);
		}

		[Fact]
		public void TranslatedMarkupBecomesTagsAndAnIdLessTagStaysText()
		{
			var direction = new ObleRixLanguageDirection(null, EnRu);
			var xliff2Segment = typeof(ObleRixLanguageDirection).GetMethod("Xliff2Segment", BindingFlags.NonPublic | BindingFlags.Instance);
			// The numbered elements 1 to 4 carry ids (the last one unquoted), while <b> has none.
			// The expected result has ten elements: text and tags in order, with <b> kept as a
			// Text element.
			var source = "a<1 id=\"1\">b</1><2 id=\"2\"/><3 id=\"3\" text-equiv=\"x\"/><b>c<4 id=4/>d";

			var elements = ((Segment)xliff2Segment.Invoke(direction, new object[] { source })).Elements;

			Assert.Equal(10, elements.Count);
			Assert.Equal("a", elements[0].ToString());
			AssertTag(elements[1], TagType.Start, "1", 1);
			Assert.Equal("b", elements[2].ToString());
			// The closing tag has no id of its own but carries the anchor 1 of its start tag.
			AssertTag(elements[3], TagType.End, null, 1);
			AssertTag(elements[4], TagType.Standalone, "2", 2);
			AssertTag(elements[5], TagType.TextPlaceholder, "3", 3);
			Assert.Equal("x", ((Tag)elements[5]).TextEquivalent);
			Assert.Equal("<b>", Assert.IsType<Text>(elements[6]).Value);
			Assert.Equal("c", elements[7].ToString());
			AssertTag(elements[8], TagType.Standalone, "4", 4);
			Assert.Equal("d", elements[9].ToString());
		}

		[Fact]
		public void MasksOfAnotherLengthAreRefused()
		{
			var direction = new ObleRixLanguageDirection(null, EnRu);
			var settings = new SearchSettings { Mode = SearchMode.NormalSearch };
			var segments = new[] { new Segment(EnRu.SourceCulture), new Segment(EnRu.SourceCulture) };
			var units = new[] { new TranslationUnit(), new TranslationUnit() };

			// A one-entry mask for two inputs gives null for segments but IndexOutOfRangeException
			// for translation units, and the test pins down both behaviours.
			Assert.Null(direction.SearchSegmentsMasked(settings, segments, new[] { false }));
			Assert.Throws<IndexOutOfRangeException>(() => direction.SearchTranslationUnitsMasked(settings, units, new[] { false }));
		}
	}
}
