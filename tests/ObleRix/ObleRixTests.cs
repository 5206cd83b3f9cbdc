/*
 * End-to-end tests of the plug-in through its factory, language direction, connector and the real
 * server process. The static constructor first forces RemoteServerTests' setup, which lays out the
 * install and starts the proxy, and then adds English-Russian and German-English directions with
 * General and Legal topics. The tests cover scheme matching, tagged and escaped text coming back
 * from the server, restarting the server after its process is killed, mapping language pairs to
 * directions, and the settings dialog storing the chosen topic.
 */
extern alias oblerix;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using oblerix::ObleRix;
using oblerix::ObleRix.Connectors;
using Sdl.LanguagePlatform.Core;
using Sdl.LanguagePlatform.TranslationMemory;
using Sdl.LanguagePlatform.TranslationMemoryApi;
using Soldevio.Data;
using Soldevio.Tests.Remote;
using Xunit;

namespace Soldevio.Tests
{
	/// <summary>The plug-in as the editor drives it, through its connector and the real server process.</summary>
	public class ObleRixTests
	{
		/// <summary>
		/// Er is English to Russian and Ge is German to US English; both are set up as forward
		/// directions below.
		/// </summary>
		static readonly int Er = Slid.English.MakeDirId(Slid.Russian), Ge = Slid.German.MakeDirId(Slid.EnglishUS);
		static readonly Guid Legal = Guid.NewGuid();
		static readonly LanguagePair EnRu = new LanguagePair(new CultureInfo("en-US"), new CultureInfo("ru-RU"));
		const string Name = "SOLDEVIO Neural Translation Provider";
		static readonly SearchSettings Normal = new SearchSettings { Mode = SearchMode.NormalSearch };

		static ObleRixTests()
		{
			// The remote tests lay out the install and the registry entry, and start Soldevio.dll's proxy.
			RuntimeHelpers.RunClassConstructor(typeof(RemoteServerTests).TypeHandle);
			var dm = new DataManager("Data Source=localhost,1433;Initial Catalog=Soldevio");
			dm.SetupDirection(Er, DirectionOrigin.Forward);
			dm.SetupDirection(Ge, DirectionOrigin.Forward);
			dm.CreateTopic(new TopicInfo { Guid = Guid.NewGuid(), Name = "General", DirId = Er });
			dm.CreateTopic(new TopicInfo { Guid = Legal, Name = "Legal", DirId = Er });
		}

		/// <summary>
		/// Builds a new segment on each call, with a start/end pair around "Save", a standalone tag
		/// and a placeholder whose text equivalent is "%1".
		/// </summary>
		static Segment Tagged()
		{
			var segment = new Segment(EnRu.SourceCulture);
			segment.Add("Press ");
			segment.Add(new Tag(TagType.Start, "5", 1));
			segment.Add("Save");
			segment.Add(new Tag(TagType.End, "5", 1));
			segment.Add(new Tag(TagType.Standalone, "6", 2));
			segment.Add(new Tag(TagType.TextPlaceholder, "7", 3) { TextEquivalent = "%1" });
			return segment;
		}

		[Fact]
		public void FactoryTakesItsSchemeInAnyCase()
		{
			var factory = new ObleRixFactory();

			// The scheme is matched without regard to case, and any other URI throws a plain
			// Exception, since Assert.Throws checks the exact type.
			Assert.IsType<ObleRixClass>(factory.CreateTranslationProvider(new Uri("PromtProviderPPN:///"), null, null));
			Assert.Throws<Exception>(() => factory.CreateTranslationProvider(new Uri("http://localhost/"), null, null));
			var info = factory.GetTranslationProviderInfo(new Uri("promtproviderppn:///"), null);
			Assert.Equal(Name, info.Name);
			Assert.Equal(TranslationMethod.MachineTranslation, info.TranslationMethod);
		}

		[Fact]
		public void SegmentsAreTranslatedByTheServerWithTheirTags()
		{
			var direction = new ObleRixClass().GetLanguageDirection(EnRu);

			// One hit whose target text and tag order match the source. The tags survive the round
			// trip, yet the hit carries a single MissingFormatting penalty.
			var hit = Assert.Single(direction.SearchSegment(Normal, Tagged()));
			var target = hit.TranslationProposal.TargetSegment;
			Assert.Equal(Tagged().ToString(), target.ToString());
			Assert.Equal(new[] { TagType.Start, TagType.End, TagType.Standalone, TagType.TextPlaceholder }, target.Elements.OfType<Tag>().Select(x => x.Type).ToArray());
			Assert.Equal("%1", target.Elements.OfType<Tag>().Last().TextEquivalent);
			Assert.Equal(TranslationUnitOrigin.MachineTranslation, hit.TranslationProposal.Origin);
			Assert.Equal(PenaltyType.MissingFormatting, Assert.Single(hit.ScoringResult.AppliedPenalties).Type);

			var units = new[] { new TranslationUnit { SourceSegment = Tagged() }, new TranslationUnit { SourceSegment = Tagged() } };
			// A false mask entry leaves that result null; a true one is searched as usual.
			var masked = direction.SearchTranslationUnitsMasked(Normal, units, new[] { false, true });
			Assert.Null(masked[0]);
			Assert.Equal(target.ToString(), Assert.Single(masked[1]).TranslationProposal.TargetSegment.ToString());
		}

		[Fact]
		public void EscapedTextAndLinesComeBackAsWritten()
		{
			// Angle brackets, an ampersand, quotes, an already-escaped entity and a newline must
			// all come back unchanged, with no penalties.
			var text = "a<b> & \"c\" 'd' &lt;\nsecond line";

			var hit = Assert.Single(new ObleRixClass().GetLanguageDirection(EnRu).SearchText(Normal, text));

			Assert.Equal(text, hit.TranslationProposal.TargetSegment.ToString());
			Assert.Empty(hit.ScoringResult.AppliedPenalties);
		}

		[Fact]
		public void ServerIsStartedAgainAfterItExits()
		{
			// Kills the server process held by the proxy, then waits up to 30 seconds for the
			// private singleton field to clear. The next access to Instance must start a new
			// server that answers CheckLicense.
			var singleton = typeof(oblerix::Soldevio.Remote.RemoteProxy).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static);
			var proxy = oblerix::Soldevio.Remote.RemoteProxy.Instance;
			((Process)proxy.GetType().GetField("_process", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy)).Kill();
			Assert.True(System.Threading.SpinWait.SpinUntil(() => singleton.GetValue(null) == null, 30000));

			Assert.Equal("False", oblerix::Soldevio.Remote.RemoteProxy.Instance.Invoke("CheckLicense", ""));
		}

		[Fact]
		public void PairsMatchTheServersDirections()
		{
			var provider = new ObleRixClass();

			Assert.Equal(Ge, ObleRixClass.LanguagePair2DirID(new LanguagePair(new CultureInfo("de-DE"), new CultureInfo("en-US"))));
			Assert.Equal(Er, ObleRixClass.LanguagePair2DirID(EnRu));
			Assert.True(provider.SupportsLanguageDirection(EnRu));
			// French-Russian has no direction here, so it maps to 0. French-Japanese is reported
			// as not supported.
			Assert.Equal(0, ObleRixClass.LanguagePair2DirID(new LanguagePair(new CultureInfo("fr-FR"), new CultureInfo("ru-RU"))));
			Assert.False(provider.SupportsLanguageDirection(new LanguagePair(new CultureInfo("fr-FR"), new CultureInfo("ja-JP"))));
		}

		[Fact]
		public void EditSetsTheDirectionAndTheChosenTopic()
		{
			var ui = new ObleRixWinFormsUI();
			var provider = (ObleRixClass)Assert.Single(ui.Browse(null, new[] { EnRu }, null));
			var display = ui.GetDisplayInfo(provider.Uri, null);
			Assert.Equal(Name, display.Name);
			Assert.StartsWith("Translates", display.TooltipText);
			Assert.NotNull(display.TranslationProviderIcon);

			// A WinForms timer polls every 200 ms while Edit shows its dialog. Once a combo box
			// named after Er's number exists, it selects "Legal" and clicks the accept button,
			// which lets Edit return.
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.Cast<Form>().LastOrDefault();
				var box = (ComboBox)form?.Controls[Er.ToString()];
				if (box == null)
					return;
				timer.Stop();
				box.SelectedItem = "Legal";
				((Button)form.AcceptButton).PerformClick();
			};
			timer.Start();
			Assert.True(ui.Edit(null, provider, new[] { EnRu }, null));

			// After the dialog, the connector's active direction is Er, the provider URI stores
			// Legal's guid under Er's key, and the active profile resolves back to the name
			// "Legal".
			Assert.Equal(Er, ConnectorSingleton.Instance.ActiveDirId);
			Assert.Equal(Legal.ToString(), provider.UriBuilder[Er.ToString()]);
			Assert.Equal("Legal", ConnectorSingleton.Instance.ProfileId2Name(Er, ConnectorSingleton.Instance.ActiveTplId));
			Assert.Single(provider.GetLanguageDirection(EnRu).SearchText(Normal, "Topic"));
		}
	}
}
