using Sdl.LanguagePlatform.Core;

namespace ObleRix
{
	/// <summary>
	/// Collects the plain text of a segment's elements: the text itself and the text equivalent
	/// of tags. Reset empties it before the next segment.
	/// </summary>
	public class ObleRixElementVisitor : ISegmentElementVisitor
	{
		private string _plainText = "";

		public string PlainText
		{
			get { return _plainText; }
		}

		public void Reset()
		{
			_plainText = "";
		}

		public void VisitText(Text text)
		{
			_plainText += text.Value;
		}

		public void VisitTag(Tag tag)
		{
			_plainText += tag.TextEquivalent;
		}
	}
}
