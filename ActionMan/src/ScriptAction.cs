/*
 * Pairs an action name with string parameters keyed by name; Parameters stays null until assigned.
 */
using System.Collections.Generic;

namespace ActionMan {
	public class ScriptAction {
		public string Name { get; set; }
		public Dictionary<string, string> Parameters { get; set; }
	}
}
