using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Soldevio;
using Soldevio.Data;
using Xunit;

namespace ActionMan.Tests
{
	/// <summary>
	/// Runs script text the way the console does (ProgramLib.RunActions), against the kernel
	/// stand-in's databases in a temp folder (SOLDEVIO_STANDIN_DATA).
	/// </summary>
	public abstract class Script : IDisposable
	{
		protected static readonly int ER = "er".PrefixToDirId();
		protected readonly string Temp = Path.Combine(Path.GetTempPath(), "actionman-test-" + Guid.NewGuid().ToString("N"));
		protected readonly List<string> Lines = new List<string>();

		protected Script()
		{
			Directory.CreateDirectory(Temp);
			// Must come before SetupDb so that the databases are created inside this test's own
			// folder.
			Environment.SetEnvironmentVariable("SOLDEVIO_STANDIN_DATA", Path.Combine(Temp, "db"));
			ProgramLib.LogName = "actionman-tests.log";
			ProgramLib.SetVariable("tmp", Temp);
			ProgramLib.SetVariable("DBSServer", "localhost");
			ProgramLib.SetVariable("DBSPort", "1433");
			// ProgramLib variables are static, so values left over from an earlier test are
			// overwritten here.
			ProgramLib.SetVariable("db", null);
			Run("SetupDb");
		}

		public void Dispose()
		{
			Directory.Delete(Temp, true);
		}

		protected DataManager Dm { get { return KernelActions.DataManager; } }

		protected void Run(params string[] script)
		{
			var output = new StringWriter();
			var console = Console.Out;
			// Console output is captured for the run. The finally block restores the console and
			// still collects the lines when the script throws.
			Console.SetOut(output);
			try
			{
				// The callback always returns true, so a run is never cancelled; it records each
				// action's text.
				ProgramLib.RunActions(script, "test", (category, action, progress) => { Lines.Add(action); return true; });
			}
			finally
			{
				Console.SetOut(console);
				// Splitting on both CR and LF with empty entries removed keeps CRLF output from
				// adding blank lines.
				Lines.AddRange(output.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
			}
		}

		/// <summary>The innermost exception of a failing script, as the console shows it.</summary>
		protected Exception Fails(params string[] script)
		{
			Exception ex = Assert.ThrowsAny<Exception>(() => Run(script));
			// Walks down to the innermost exception so that tests can compare the message the
			// console shows.
			while (ex.InnerException != null)
				ex = ex.InnerException;
			return ex;
		}

		/// <summary>
		/// Writes "x" unless given other text, creates any subfolders named in name, and returns
		/// the full path.
		/// </summary>
		protected string File(string name, string text = "x")
		{
			var path = Path.Combine(Temp, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		protected TopicInfo Topic(int dirId, string name, Guid? owner = null)
		{
			// The owner defaults to the built-in System principal.
			var info = new TopicInfo { Guid = Guid.NewGuid(), DirId = dirId, Name = name, Type = TopicType.Normal, Owner = owner ?? BuildinPrincipals.SystemId };
			Dm.CreateTopic(info);
			return info;
		}

		protected void Direction(string prefix)
		{
			Dm.SetupDirection(prefix.PrefixToDirId(), DirectionOrigin.Forward);
			// Gives each new direction a topic with the general topic name, which cross-direction
			// and profile tests look for.
			Topic(prefix.PrefixToDirId(), TopicInfo.GeneralTopicName);
		}
	}
}
