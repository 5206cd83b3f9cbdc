// Stand-in for the translation editor's SDK (Sdl.LanguagePlatform.Core, Sdl.Core.Globalization), a host that
// is not rebuilt: the segment model the plug-in reads and builds, called members only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Sdl.Core.Globalization
{
	/// <summary>
	/// A segment is a list of Text and Tag elements that a visitor walks through
	/// AcceptSegmentElementVisitor; Duplicate copies each element, a Tag by a shallow member copy,
	/// and Segment.ToString joins the elements' own ToString, with tags in the markup form of
	/// Tag.ToString.
	/// </summary>
	public enum ConfirmationLevel { Unspecified, Draft, Translated }
}

namespace Sdl.LanguagePlatform.Core
{
	public class LanguagePair
	{
		public LanguagePair(CultureInfo source, CultureInfo target)
		{
			SourceCulture = source;
			TargetCulture = target;
		}

		public CultureInfo SourceCulture { get; set; }
		public CultureInfo TargetCulture { get; set; }
	}

	public interface ISegmentElementVisitor
	{
		void VisitText(Text text);
		void VisitTag(Tag tag);
	}

	public abstract class SegmentElement
	{
		public abstract void AcceptSegmentElementVisitor(ISegmentElementVisitor visitor);
		public abstract SegmentElement Duplicate();
	}

	public class Text : SegmentElement
	{
		public Text(string value)
		{
			Value = value;
		}

		public string Value { get; set; }

		public override void AcceptSegmentElementVisitor(ISegmentElementVisitor visitor)
		{
			visitor.VisitText(this);
		}

		public override SegmentElement Duplicate()
		{
			return new Text(Value);
		}

		public override string ToString()
		{
			return Value;
		}
	}

	public enum TagType { Undefined, Start, End, Standalone, TextPlaceholder }

	public class Tag : SegmentElement
	{
		public Tag()
		{
		}

		public Tag(TagType type, string tagId, int anchor)
		{
			Type = type;
			TagID = tagId;
			Anchor = anchor;
		}

		public TagType Type { get; set; }
		public string TagID { get; set; }
		public int Anchor { get; set; }
		public string TextEquivalent { get; set; }

		public override void AcceptSegmentElementVisitor(ISegmentElementVisitor visitor)
		{
			visitor.VisitTag(this);
		}

		public override SegmentElement Duplicate()
		{
			return (Tag)MemberwiseClone();
		}

		/// <summary>The editor's markup form: &lt;1 id="1"&gt;, &lt;/1&gt;, &lt;2 id="2"/&gt;, with text-equiv="..." for a text placeholder.</summary>
		public override string ToString()
		{
			switch (Type)
			{
				case TagType.End:
					return "</" + Anchor + ">";
				case TagType.Standalone:
					return "<" + Anchor + " id=\"" + TagID + "\"/>";
				case TagType.TextPlaceholder:
					return "<" + Anchor + " id=\"" + TagID + "\" text-equiv=\"" + TextEquivalent + "\"/>";
				default:
					return "<" + Anchor + " id=\"" + TagID + "\">";
			}
		}
	}

	public class Segment
	{
		public Segment()
		{
			Elements = new List<SegmentElement>();
		}

		public Segment(CultureInfo culture) : this()
		{
			Culture = culture;
		}

		public CultureInfo Culture { get; set; }
		public List<SegmentElement> Elements { get; private set; }

		public bool HasTags
		{
			get { return Elements.Any(x => x is Tag); }
		}

		public void Add(string text)
		{
			Elements.Add(new Text(text));
		}

		public void Add(SegmentElement element)
		{
			Elements.Add(element);
		}

		public Segment Duplicate()
		{
			var copy = new Segment(Culture);
			copy.Elements.AddRange(Elements.Select(x => x.Duplicate()));
			return copy;
		}

		public override string ToString()
		{
			return string.Concat(Elements);
		}
	}
}
