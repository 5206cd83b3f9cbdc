/*
 * Tests of the remote server, reached through RemoteProxy.Instance.Invoke with a command name and
 * a JSON parameter string. The static constructor builds a throwaway install under a temp folder
 * named after this process id, copies the server and its libraries into Kernel, and registers that
 * folder under the uninstall key that the proxy reads. It then adds German-French and
 * French-German directions, a topic for German-French only, and starts the proxy. Any class that
 * uses the proxy must run this setup first.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Soldevio.Data;
using Soldevio.Remote;
using Xunit;

namespace Soldevio.Tests.Remote
{
	public class RemoteServerTests
	{
		static readonly string Install = Path.Combine(Path.GetTempPath(), "soldevio-remote-" + Process.GetCurrentProcess().Id);
		static readonly int Gf = Slid.German.MakeDirId(Slid.French), Fg = Slid.French.MakeDirId(Slid.German);
		static readonly Guid Topic = Guid.NewGuid();

		// Before RemoteProxy is first touched: its static constructor reads the registry once.
		static RemoteServerTests()
		{
			Environment.SetEnvironmentVariable("SOLDEVIO_STANDIN_DATA", Path.Combine(Install, "data"));
			var kernel = Directory.CreateDirectory(Path.Combine(Install, "Kernel")).FullName;
			foreach (var file in new[] { "Soldevio.Remote.Server.exe", "Soldevio.Remote.Server.exe.config", "Soldevio.Types.dll", "Soldevio.dll", "Newtonsoft.Json.dll" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(kernel, file), true);
			using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\SoldevioRemoteTests"))
			{
				key.SetValue("ProductFamily", "SOLDEVIO_NEURAL");
				key.SetValue("DisplayVersion", "22");
				key.SetValue("InstallLocation", Install);
			}
			var dm = new DataManager("Data Source=localhost,1433;Initial Catalog=Soldevio");
			dm.SetupDirection(Gf, DirectionOrigin.Forward);
			dm.SetupDirection(Fg, DirectionOrigin.Forward);
			dm.CreateTopic(new TopicInfo { Guid = Topic, Name = "Remote tests", DirId = Gf });
			// Started now, while the server inherits this data folder.
			GC.KeepAlive(RemoteProxy.Instance);
		}

		static string Invoke(string command, string parameters)
		{
			return RemoteProxy.Instance.Invoke(command, parameters);
		}

		[Fact]
		public void DirectionsAndTopicsComeFromTheKernelDatabase()
		{
			// Directions come back as a JSON array with an Id and a localised Name for each entry.
			var dirs = JArray.Parse(Invoke("GetDirectionsForUser", "{\"CurrentUIlanguage\":\"en-US\"}"));
			Assert.Contains(dirs, x => (int)x["Id"] == Gf && (string)x["Name"] == "German-French");
			Assert.Contains(dirs, x => (int)x["Id"] == Fg);

			var topics = JArray.Parse(Invoke("GetTopicsForUser", "{\"DirId\":" + Gf + "}"));
			Assert.Contains(topics, x => (Guid)x["Guid"] == Topic && (string)x["Name"] == "Remote tests");
			// French-German has no topics, so its list is empty.
			Assert.Empty(JArray.Parse(Invoke("GetTopicsForUser", "{\"DirId\":" + Fg + "}")));
		}

		[Fact]
		public void TranslateFormatKeepsTextTagsAndDelimiters()
		{
			// Cyrillic text, tags, quotes and CRLF must come back unchanged for the German-French
			// topic.
			var text = "<1 id=\"1\">Привет</1>, \"мир\"\r\n<2 id=\"2\"/>";
			var json = new JObject { ["Text"] = text, ["DirId"] = Gf, ["Topic"] = Topic }.ToString();

			Assert.Equal(text, Invoke("P4TTranslateFormat", json));
		}

		[Fact]
		public void LicenceIsRefusedAndOtherCommandsFallThrough()
		{
			// CheckLicense answers "False". An unknown command echoes back as "Hello: {}" and an
			// empty command gives null. Input that is not valid JSON, or null, makes the known
			// commands return an empty string.
			Assert.Equal("False", Invoke("CheckLicense", ""));
			Assert.Equal("Hello: {}", Invoke("Hello", "{}"));
			Assert.Null(Invoke("", "{}"));
			Assert.Equal("", Invoke("GetDirectionsForUser", "not json"));
			Assert.Equal("", Invoke("GetTopicsForUser", null));
			Assert.Equal("", Invoke("P4TTranslateFormat", "{"));
		}

		[Fact]
		public void ServerWithoutParentLogsAndEnds()
		{
			// Runs the server directly with the argument "0". It must exit within 30 seconds,
			// write nothing to stdout and report an ArgumentException on stderr.
			var start = new ProcessStartInfo(Path.Combine(Install, "Kernel", "Soldevio.Remote.Server.exe"), "0")
			{
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
			};
			using (var server = Process.Start(start))
			{
				// Stderr is read to the end before WaitForExit, so the test collects everything
				// the process writes there before checking its exit.
				var error = server.StandardError.ReadToEnd();
				Assert.True(server.WaitForExit(30000));
				Assert.Equal("", server.StandardOutput.ReadToEnd());
				Assert.Contains("ArgumentException", error);
			}
		}
	}
}
