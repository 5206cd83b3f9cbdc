using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Soldevio;
using Soldevio.Data;
using Xunit;

namespace ActionMan.Tests
{
	/// <summary>The rules the actions rest on.</summary>
	[Collection("ActionMan")]
	public class RuleTests : Script
	{
		/// <summary>
		/// A null name means the line must not parse as an action: empty lines, "#" comments,
		/// "Name=value" assignments and an unclosed quote all fail. Parameters are written as
		/// key=value joined by "|", so a bare token such as x shows up as "=x" and a quoted value
		/// loses its quotes.
		/// </summary>
		[Theory]
		[InlineData("Name", "Name", "")]
		[InlineData("  Import dir=er path=\"a b.txt\" x", "Import", "dir=er|path=a b.txt|=x")]
		[InlineData("Set old=a=b NEW=\"\" empty=", "Set", "old=a=b|new=|empty=")]
		[InlineData("", null, null)]
		[InlineData("# Import dir=er", null, null)]
		[InlineData("RootFolder=C:\\Program Files", null, null)]
		[InlineData("Import path=\"unclosed", null, null)]
		public void ScriptLinesParse(string line, string name, string parameters)
		{
			ScriptAction action;
			// The return value must be true exactly when a name is expected, so a line that parses
			// but yields no action would fail here.
			Assert.Equal(name != null, ScriptParser.TryParseAction(line, out action));
			Assert.Equal(name, action?.Name);
			// Keys are lower-cased by the test itself, so this compares key text without regard to
			// case. An example is NEW="" becoming "new=".
			Assert.Equal(parameters, action == null ? null : string.Join("|", action.Parameters.Select(x => x.Key.ToLower() + "=" + x.Value)));
		}

		[Fact]
		public void VariablesAreSetAndReplacedInOrder()
		{
			// Trace: a=1 is set, then b resolves both %A% and %a% to 1 while leaving %unknown%
			// untouched, giving "1-1-%unknown%". The later a=2 does not change b, because b was
			// expanded when it was set. The quotes around the product value are dropped, and
			// "#a=3" is a comment that sets nothing.
			Run("a=1", "b=%A%-%a%-%unknown%", "product=\"Soldevio Server\"", "a=2", "#a=3");
			Assert.Equal("1-1-%unknown%", ProgramLib.GetVariable("B"));
			Assert.Equal("Soldevio Server", ProgramLib.GetVariable("product"));
			Assert.Equal("2", ProgramLib.GetVariable("a"));
			Assert.Null(ProgramLib.GetVariable("#a"));
			// Fails returns the innermost exception, so these are the messages the console would
			// print.
			Assert.Equal("Unknown action: NoSuchAction", Fails("NoSuchAction x=1").Message);
			Assert.Equal("Parameter \"out\" is required", Fails("GetDirections").Message);
		}

		[Fact]
		public void ProgressCountsActionsAndCanCancel()
		{
			// Of the four lines, only the two AutosetDataFolder lines are actions, and progress is
			// reported before each one as a percentage of the actions: 0/2 gives 0 and 1/2 gives
			// 50. The assignment and the comment add nothing.
			var seen = new System.Collections.Generic.List<double>();
			ProgramLib.RunActions(new[] { "x=1", "AutosetDataFolder", "# note", "AutosetDataFolder" }, "c", (c, a, p) => { seen.Add(p); return true; });
			Assert.Equal(new[] { 0.0, 50.0 }, seen);
			// A callback that returns false stops the run with OperationCanceledException.
			Assert.Throws<OperationCanceledException>(() => ProgramLib.RunActions(new[] { "AutosetDataFolder" }, "c", (c, a, p) => false));
		}

		/// <summary>Known direct directions, and the crosses AddAllCrossDirections makes with their routes.</summary>
		[Theory]
		[InlineData("gr re ef fe", "ge: gr+re|gf: gr+re+ef|rf: re+ef")]
		[InlineData("ge er rf fr", "ef: er+rf|gf: ge+er+rf|gr: ge+er")]
		public void CrossRoutesGoViaEnglishThenRussianThenThreeHops(string directs, string crosses)
		{
			// Each prefix becomes a forward direction with a General topic. In the first row, g→e
			// goes via Russian (gr+re), r→f goes via English (re+ef), and g→f takes three hops
			// (gr+re+ef).
			foreach (var prefix in directs.Split(' '))
				Direction(prefix);
			Run("AddAllCrossDirections");
			// Both sides are converted to the RFC-style prefix that the action prints, so the
			// expected strings are written in the short two-letter form.
			Func<string, string> rfc = x => x.PrefixToDirId().DirIdToRFCPrefix();
			var expected = crosses.Split('|').Select(x => x.Split(':')).Select(x => rfc(x[0]) + ": " + string.Join("+", x[1].Trim().Split('+').Select(rfc)));
			// Lines also holds action names and other output, so only lines starting with "["
			// count as routes. Both sides are sorted, so the order in which routes are emitted
			// does not matter.
			Assert.Equal(expected.OrderBy(x => x), Lines.Where(x => x.StartsWith("[")).OrderBy(x => x));
			// Picks the one cross whose route has two '+' signs, which is the three-hop route
			// ("gf" in the first row), and checks that it was stored as a Cross direction with a
			// general topic.
			var threeHop = crosses.Split('|').Single(x => x.Count(c => c == '+') == 2).Substring(0, 2).PrefixToDirId();
			Assert.Equal(DirectionOrigin.Cross, Dm.GetDirectionInfo(threeHop, x => x.Origin));
			Assert.NotNull(Dm.GetGeneralTopicInfo(threeHop));
		}

		[Fact]
		public void UpdateDataEditsOrReplacesLists()
		{
			Direction("er");
			var topic = Topic(ER, "Medical");
			foreach (var name in new[] { "a", "b", "c" })
				Run("ImportDictionary dir=er path=\"" + File(name + ".txt") + "\"");
			// Renders the topic data as three parts: dictionary names in the order the topic lists
			// them, preprocessors as "standard"+ToInt32 for the standard id and "smiles" for
			// anything else, and then Mode, Level and TM_IGNORE_CASE.
			Func<string, string> apply = text =>
			{
				Run("UpdateTopicData dir=er profile=medical data=\"" + text + "\"");
				var data = Dm.GetTopicData(ER, topic.Guid);
				return string.Join(",", Dm.InnerGetDictionariesInfo(ER, data.Dictionaries).OrderBy(x => Array.IndexOf(data.Dictionaries, x.Guid)).Select(x => x.Name))
					+ "|" + string.Join(",", data.Preprocessors.Select(x => x.Id == new Guid("718F4D3A-1EB9-4109-8752-EBDD7A659E87") ? "standard" + new PreprocOptions(x.Data).ToInt32() : "smiles"))
					+ "|" + data.Settings.GetValue("Mode", "") + data.Settings.GetValue("Level", 0) + data.Settings.GetValue("TM_IGNORE_CASE", false);
			};
			// A plain list replaces the dictionaries and keeps the order given, here c before a.
			Assert.Equal("c,a||0False", apply("dicts: c, a"));
			// "dictionaries" is accepted like "dicts". In this case c is removed, b is appended
			// after a, and the bare "ignored" token leaves the result unchanged.
			Assert.Equal("a,b||0False", apply("dictionaries: +b, -c, ignored"));
			// The "du" options give ToInt32 87, which is 1010111 in binary. The stored byte
			// checked next is 0x75, which is 1110101, the same seven bits reversed.
			Assert.Equal("a,b|smiles,standard87|0False", apply("preproc: smiles, standard(du)"));
			Assert.Equal(new byte[] { 0x75 }, Dm.GetTopicData(ER, topic.Guid).Preprocessors[1].Data);
			// Sections may be split by a newline or by ";". Here "-standard" drops that
			// preprocessor and "tmoptions: case" turns TM_IGNORE_CASE on.
			Assert.Equal("a,b|smiles|fast7True", apply("preproc: -standard\nMode:fast; Level: 7; tmoptions: case"));
			// The profile name matches here even though its case differs from the earlier calls.
			// An unknown dictionary after "+" fails with InvalidOperationException.
			Assert.IsType<InvalidOperationException>(Fails("UpdateTopicData dir=er profile=Medical data=\"dicts: +missing\""));
		}

		[Fact]
		public void ProfileLookupsFindOneOrFail()
		{
			Direction("er");
			Topic(ER, "Dup");
			Topic(ER, "DUP", BuildinPrincipals.EveryoneId);
			// Creates the m.tmx file that the %tmp% paths below point to, since the base class
			// sets tmp to the temp folder.
			File("m.tmx");
			Assert.Equal("Profile \"Nothing\" not found", Fails("ImportMemory dir=er path=\"%tmp%/m.tmx\" profile=Nothing").Message);
			// "Dup" and "DUP" both match "dup", so the lookup refuses to choose between them and
			// fails with this message.
			Assert.Equal("Found more than one profile \"dup\". Owners: System", Fails("ImportMemory dir=er path=\"%tmp%/m.tmx\" profile=dup").Message);
			Assert.IsType<InvalidOperationException>(Fails("ImportDictionary dir=er path=\"%tmp%/m.tmx\" profile=Nothing"));
		}

		[Theory]
		[InlineData(new byte[] { 1 }, "e", 1, 64)]
		[InlineData(new byte[] { 0x48 }, "dp", 72, 9)]
		[InlineData(null, "ecdfptu", 127, 127)]
		public void PreprocOptionsReadOneBitAnOptionEmailFirst(byte[] data, string enabled, int reversed, int plain)
		{
			var options = new PreprocOptions(data);
			var letters = new[] { options.Email, options.Constructions, options.Dates, options.Files, options.Para, options.Time, options.Url };
			// Collects the letter of each enabled option in the fixed order e, c, d, f, p, t, u.
			Assert.Equal(enabled, new string("ecdfptu".Where((c, i) => letters[i]).ToArray()));
			// In these rows the reversed form equals the raw byte value, and the plain form is its
			// 7-bit reversal: 1 gives 64, 72 (1001000) gives 9 (0001001), and 127 gives 127. Null
			// data turns on all seven options.
			Assert.Equal(reversed, options.ToReversedInt32());
			Assert.Equal(plain, options.ToInt32());
		}

		[Fact]
		public void GeneratedTextListsEachSection()
		{
			Direction("er");
			var topic = Topic(ER, "Medical");
			Run("ImportDictionary dir=er path=\"" + File("a.txt") + "\"", "ImportMemory dir=er path=\"" + File("m.tmx") + "\"", "AddPreprocessors");
			StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS).Add("Rules", new { DirId = ER, RuleId = "R1", ValueId = "0" });
			// Before UpdateTopicData, the generated text is only ";" and a line break, even though
			// a dictionary, a memory and preprocessors were imported. Line breaks are normalised
			// to "\r\n" so the check does not depend on the platform.
			Assert.Equal(";\r\n", new TopicDataEditorGenerator(Dm, topic).GenerateData().Replace(Environment.NewLine, "\r\n"));
			Run("UpdateTopicData dir=er profile=Medical data=\"dicts: a; memories: m; preproc: standard(du), smiles; rules: R1(1); tmoptions: s, d\"");
			// One section per line, each ending with ";". Preprocessors come back with display
			// names such as "Standard (du)".
			Assert.Equal("dicts: a;\r\nmemories: m;\r\npreproc: Standard (du), Smiles;\r\nrules: R1(1);\r\ntmoptions: s, d;\r\n",
				new TopicDataEditorGenerator(Dm, topic).GenerateData().Replace(Environment.NewLine, "\r\n"));
		}

		[Fact]
		public void ConsoleRunsAScriptAndReportsTheOutcome()
		{
			var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActionMan.exe");
			Func<string, string> console = script =>
			{
				var path = File("console.amscript", script);
				// The script is passed without its extension, together with /noinput. The child
				// process gets the same SOLDEVIO_STANDIN_DATA folder so that it sees this test's
				// databases.
				var info = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + Path.ChangeExtension(path, null) + "\" /noinput") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
				info.EnvironmentVariables["SOLDEVIO_STANDIN_DATA"] = Path.Combine(Temp, "db");
				using (var process = Process.Start(info))
				{
					var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
					process.WaitForExit();
					return output;
				}
			};
			// A successful run echoes each action and prints the elapsed time and a success line,
			// and the Stat database must then exist.
			var ok = console("DBSServer=localhost\nDBSPort=1433\nSetupDb db=Stat\nGetDirections out=d\n");
			Assert.Contains("SetupDb db=Stat", ok);
			Assert.Contains("Time elapsed: ", ok);
			Assert.Contains("Setup succeeded!", ok);
			Assert.True(DataManager.IsDbExists(ProgramLib.MakeMainCS(), "Stat"));
			// CheckLicense fails first, so SetupDb db=App is never echoed. The error text is the
			// localised "activatedProductRequired" message with the product name filled in.
			var failed = console("CheckLicense product_name=Soldevio\nSetupDb db=App\n");
			Assert.Contains("Setup finished with error: " + string.Format(Localizer.Localize("activatedProductRequired"), "Soldevio"), failed);
			Assert.Contains("Log is located at", failed);
			Assert.DoesNotContain("SetupDb db=App", failed);
		}
	}
}
