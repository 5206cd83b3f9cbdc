/*
 * Holds one parsed tag: name, attributes, trailing-slash flag and its character span in text.
 */
using System.Dynamic;
using System.Collections.Generic;

namespace ObleRix
{
	public class HtmlTag
	{
		public string Name { get; set; }
		public Dictionary<string,string> Attributes { get; set; }
		public bool TrailingSlash { get; set; }
		public int StartPos { get; set; }
		public int EndPos { get; set; }
	}
}
