using System;
using System.Collections.Generic;

namespace ObleRix
{
	/// <summary>
	/// Finds the tags of a string one after another. A tag starts with "&lt;" followed by a letter,
	/// a digit or "/", and ends at the next "&gt;". A closing tag keeps its "/" in the name. Attribute
	/// values may be quoted or bare; a bare value runs to the next space or "&gt;".
	/// </summary>
	public class TagsParser
	{
		private readonly string _text;
		private int _pos;

		public TagsParser(string text)
		{
			_text = text;
		}

		/// <summary>
		/// Reads the next tag named name ("*" for any tag). Returns false when none is left.
		/// </summary>
		public bool ParseNext(string name, out HtmlTag tag)
		{
			tag = null;
			while ((_pos = _text.IndexOf('<', _pos)) >= 0)
			{
				int start = _pos++;
				if (_pos >= _text.Length || !(Char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '/'))
				{
					continue;
				}
				HtmlTag t = ParseTag(start);
				if (t == null)
				{
					return false;
				}
				if (name == "*" || String.Equals(name, t.Name, StringComparison.OrdinalIgnoreCase))
				{
					tag = t;
					return true;
				}
			}
			return false;
		}

		private HtmlTag ParseTag(int start)
		{
			var tag = new HtmlTag { StartPos = start, Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
			int s = _pos++;
			while (_pos < _text.Length && !Char.IsWhiteSpace(_text[_pos]) && _text[_pos] != '>' && _text[_pos] != '/')
			{
				_pos++;
			}
			tag.Name = _text.Substring(s, _pos - s);
			while (true)
			{
				SkipWhiteSpace();
				if (_pos >= _text.Length)
				{
					return null;
				}
				char c = _text[_pos];
				if (c == '>')
				{
					tag.EndPos = _pos++;
					return tag;
				}
				if (c == '/')
				{
					tag.TrailingSlash = true;
					_pos++;
					continue;
				}
				tag.TrailingSlash = false;
				s = _pos;
				while (_pos < _text.Length && !Char.IsWhiteSpace(_text[_pos]) && _text[_pos] != '=' && _text[_pos] != '>')
				{
					_pos++;
				}
				string attName = _text.Substring(s, _pos - s);
				string value = "";
				SkipWhiteSpace();
				if (_pos < _text.Length && _text[_pos] == '=')
				{
					_pos++;
					SkipWhiteSpace();
					if (_pos < _text.Length && (_text[_pos] == '"' || _text[_pos] == '\''))
					{
						int end = _text.IndexOf(_text[_pos], _pos + 1);
						if (end < 0)
						{
							return null;
						}
						value = _text.Substring(_pos + 1, end - _pos - 1);
						_pos = end + 1;
					}
					else
					{
						s = _pos;
						while (_pos < _text.Length && !Char.IsWhiteSpace(_text[_pos]) && _text[_pos] != '>')
						{
							_pos++;
						}
						value = _text.Substring(s, _pos - s);
					}
				}
				tag.Attributes[attName] = value;
			}
		}

		private void SkipWhiteSpace()
		{
			while (_pos < _text.Length && Char.IsWhiteSpace(_text[_pos]))
			{
				_pos++;
			}
		}
	}
}
