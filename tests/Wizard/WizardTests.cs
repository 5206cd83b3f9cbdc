/*
 * Drives MainForm from a script of page lines, each a page name followed by key=value options. The
 * tests click Next and pump the message loop so each page reacts as it would for a user, then
 * check the page shown, its texts and the ProgramLib variables it set. The constructor resets
 * ProgramLib and MainForm's static state and gives every test a folder of its own, and Dispose
 * removes that folder. Modal message boxes and file dialogs are answered from a WinForms timer,
 * which keeps firing inside the modal loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Soldevio.Data;
using Xunit;
using WinButton = System.Windows.Forms.Button;

namespace ActionMan.Tests
{
	/// <summary>
	/// Drives the setup wizard (MainForm) page by page as a user does, under Xvfb, with the
	/// example files that the build puts beside ActionMan.exe.
	/// </summary>
	[Collection("ActionMan")]
	public class WizardTests : IDisposable
	{
		readonly string Temp = Path.Combine(Path.GetTempPath(), "wizard-test-" + Guid.NewGuid().ToString("N"));
		MainForm Wizard;

		public WizardTests()
		{
			Directory.CreateDirectory(Temp);
			// Every path the wizard derives from these settings points into this test's own Temp
			// folder.
			Environment.SetEnvironmentVariable("SOLDEVIO_STANDIN_DATA", Path.Combine(Temp, "db"));
			ProgramLib.LogName = "wizard-tests.log";
			// _uninstallMode is static and outlives any form, so it is cleared through reflection
			// before each test builds a wizard.
			typeof(MainForm).GetField("_uninstallMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			ProgramLib.NeedRestart = ProgramLib.ForceRestart = false;
			// With ProgramFiles and RootFolder both at Temp, default install folders such as
			// Temp/SOLDEVIO stay inside the test folder.
			ProgramLib.SetVariable("ProgramFiles", Temp);
			ProgramLib.SetVariable("LicenseState", null);
			ProgramLib.RootFolder = Temp;
			Localizer.Init("en");
		}

		public void Dispose()
		{
			Wizard?.Dispose();
			// The interface language is reset because a test can switch it to Russian, and later
			// tests expect English texts.
			Localizer.Init("en");
			// IOException is swallowed so that a file still held open does not fail a test that
			// has already passed.
			try { Directory.Delete(Temp, true); } catch (IOException) { }
		}

		void Start(params string[] script)
		{
			Wizard = new MainForm(script);
			Wizard.Show();
			// DoEvents lets the form finish showing and the first page load before the test reads
			// it.
			Application.DoEvents();
		}

		/// <summary>
		/// The current page is the single control named SOLDEVIO; Single throws if there is none or
		/// more than one.
		/// </summary>
		Control Page { get { return Wizard.Controls.Find("SOLDEVIO", true).Single(); } }

		T Find<T>(string name) where T : Control
		{
			return (T)Wizard.Controls.Find(name, true).Single();
		}

		void Next()
		{
			// PerformClick runs the page's Next logic, and DoEvents then lets the page switch and
			// any posted work happen.
			Find<WinButton>("buttonNext").PerformClick();
			Application.DoEvents();
		}

		void WaitFor(Func<bool> done)
		{
			// Pumps messages until the condition holds or 20 seconds pass, so background work can
			// report back on the UI thread; the last assert fails when time ran out.
			for (var sw = Stopwatch.StartNew(); !done() && sw.ElapsedMilliseconds < 20000; )
				Application.DoEvents();
			Assert.True(done());
		}

		/// <summary>Runs act, answering the message box it shows; returns the box's text.</summary>
		static string MessageOf(Action act)
		{
			string text = null;
			using (var timer = new Timer { Interval = 50 })
			{
				// Tick runs inside the message box's own modal loop, so it can read the box's
				// private msgbox_text field and close the box, which lets act return; text stays
				// null if no box appeared.
				timer.Tick += (s, e) =>
				{
					foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
					{
						text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
						box.Close();
					}
				};
				timer.Start();
				act();
			}
			return text;
		}

		static IEnumerable<Control> All(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}

		[Fact]
		public void WelcomeOffersTheLicenceLanguagesAndRelocalizes()
		{
			ProgramLib.ParentFolder = ProgramLib.MyFolder;
			Start("Welcome name=Addon selectlang=true", "Done");
			var box = Find<ComboBox>("localizationSelectBox");
			Assert.Equal("Welcome to the \"Addon\" setup program. To continue, click \"Next\".", Find<Label>("lblMessage").Text);
			Assert.Equal(new[] { "en", "ru" }, box.Items.Cast<object>().Select(x => (string)x.GetType().GetProperty("Prefix").GetValue(x)));

			box.SelectedValue = "ru";
			// Setting SelectedValue from code does not raise SelectionChangeCommitted, which only
			// user input fires, so the protected handler is invoked through reflection to
			// relocalize the form.
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
			Assert.Equal("Установка Addon", Find<Label>("labelCaption").Text);
			Assert.Equal("Далее >", Find<WinButton>("buttonNext").Text);
			Assert.Equal("Программа установки", Wizard.Text);
			Assert.StartsWith("Добро пожаловать", Find<Label>("lblMessage").Text);
			Assert.Equal("ru", ProgramLib.InterfaceLanguage);
			Next();
			Assert.IsType<Gui.Done>(Page);
		}

		[Fact]
		public void LicenseKeepsNextOffUntilAccepted()
		{
			Start("License path=licenses", "Done");
			Assert.Contains("example licence text", Find<RichTextBox>("rtbLicense").Text);
			Next();
			Assert.IsType<Gui.License>(Page);
			var accept = Find<CheckBox>("cbLicense");
			// Ticking and then unticking shows that Next follows the box both ways, not only on
			// the first tick.
			accept.Checked = true;
			accept.Checked = false;
			Assert.False(Find<WinButton>("buttonNext").Enabled);
			accept.Checked = true;
			Next();
			Assert.IsType<Gui.Done>(Page);
		}

		[Fact]
		public void LocationChecksSpaceAndAsciiPathBeforeMovingOn()
		{
			// The needed space comes from a variable, so the same page can be retried with a
			// smaller need after the first refusal.
			ProgramLib.SetVariable("need", "999999999");
			Start("Welcome name=Addon", "Location spaceneeded=%need%", "Done");
			Next();
			var folder = Find<TextBox>("textBoxFolder");
			Assert.Equal(Path.Combine(Temp, "SOLDEVIO"), folder.Text);
			Assert.StartsWith("Not enough free space on disk /: ", MessageOf(Next));
			ProgramLib.SetVariable("need", "1");
			// A Cyrillic folder name passes the space check but breaks the rule that the path hold
			// only Latin letters, digits and punctuation.
			folder.Text = Path.Combine(Temp, "Папка");
			Assert.Equal("The installation path must contain only Latin letters, digits and punctuation.", MessageOf(Next));
			Assert.IsType<Gui.Location>(Page);
			folder.Text = Path.Combine(Temp, "Folder");
			Next();
			Assert.IsType<Gui.Done>(Page);
			Assert.Equal(Path.Combine(Temp, "Folder"), ProgramLib.RootFolder);
		}

		[Fact]
		public void SelectProductListsInstalledVersionsOrEndsNotInstalled()
		{
			const string uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
			// SelectProduct matches uninstall keys by ProductFamily and DisplayVersion; the key
			// goes to the per-process registry chosen at module load and is deleted in finally.
			using (var key = Registry.LocalMachine.CreateSubKey(uninstall + @"\WizardTest Product 7.0"))
			{
				key.SetValue("ProductFamily", "WizardTest");
				key.SetValue("DisplayVersion", "7.0");
			}
			try
			{
				Start("Welcome name=Addon", "SelectProduct target_product_families=Other,WizardTest target_product_versions=6.0,7.0", "Done");
				Next();
				Assert.Equal(new[] { "wizardtest product 7.0" }, Find<ComboBox>("productsComboBox").Items.Cast<string>().Select(x => x.ToLowerInvariant()));
				Assert.Equal("WizardTest", ProgramLib.GetVariable("ProductFamily"));
				// Choosing a product also sets ProductFamily and places RootFolder under
				// Temp/SOLDEVIO/family/version.
				Assert.Equal(PathEx.Combine(Temp, "SOLDEVIO", "WizardTest", "7.0"), ProgramLib.RootFolder);
				Wizard.Dispose();

				// The script ends with Location, yet the not-installed text appears at once, so
				// this case ends the wizard instead of going on.
				Start("Welcome name=Addon", "SelectProduct target_product_families=NoSuchFamily target_product_versions=1.0", "Location");
				Next();
				Assert.Equal("The product to install the add-on to is not installed.", Find<Label>("labelText").Text);
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(uninstall + @"\WizardTest Product 7.0");
			}
		}

		[Fact]
		public void SelectLanguagePairOffersEachLicenceFileAndStoresTheChoice()
		{
			Start("SelectLanguagePair", "Done");
			var choices = Find<FlowLayoutPanel>("flpChoices").Controls.Cast<RadioButton>().ToArray();
			// There is one radio button per pair, named by its code, and the checked button's name
			// is stored in SelectedPair.
			Assert.Equal(new[] { "egge", "erre" }, choices.Select(x => x.Name));
			Assert.Equal("English - Russian - English", choices[1].Text);
			choices[1].Checked = true;
			Next();
			Assert.Equal("erre", ProgramLib.GetVariable("SelectedPair"));
			Assert.IsType<Gui.Done>(Page);
		}

		[Fact]
		public void CloseApplicationsWaitsUntilTheProgramsAreClosed()
		{
			var program = Path.Combine(Temp, "wizsleep");
			// A renamed copy of sleep gives a process name no other program uses; WaitFor covers
			// the moment before Process reports that name.
			File.Copy("/bin/sleep", program);
			using (var running = Process.Start(program, "60"))
			{
				WaitFor(() => Process.GetProcessById(running.Id).ProcessName == "wizsleep");
				// Names are matched without case and without .exe, so WizSleep.exe finds wizsleep,
				// while other.exe is not running and stays out of the list.
				Start("Welcome name=Addon", "CloseApplications other.exe;WizSleep.exe", "Done");
				Next();
				Assert.Equal(new[] { "wizsleep" }, Find<ListBox>("lbRunning").Items.Cast<string>());
				Next();
				Assert.IsType<Gui.CloseApplications>(Page);
				running.Kill();
				running.WaitForExit();
				Next();
				Assert.IsType<Gui.Done>(Page);
			}
			Wizard.Dispose();
			// When no listed program runs, the page lets the first Next through.
			Start("Welcome name=Addon", "CloseApplications wizsleep.exe", "Done");
			Next();
			Assert.IsType<Gui.Done>(Page);
		}

		[Fact]
		public void PreventClosingKeepsTheWizardOpen()
		{
			// PreventClosing is a script line rather than a page, so Welcome is the first page
			// shown.
			Start("PreventClosing true", "Welcome name=Addon");
			Assert.IsType<Gui.Welcome>(Page);
			Wizard.Close();
			Assert.True(Wizard.Visible);
			Wizard.PreventClosing(false);
			Wizard.Close();
			Assert.True(Wizard.IsDisposed);
		}

		[Fact]
		public void ActivationIsRefusedAndRetryGoesBackToTheStartPage()
		{
			Start("Welcome name=Addon", "Activate path=PROTECT/license.lic", "Done");
			Next();
			var startPage = Assert.IsType<Gui.ActivationStartPage>(Page);
			// The Activate page registers the product from the licence file in ProductManager,
			// here id 1001 under client AddonInstaller.
			Assert.Contains(ProductManager.Create(null, null).GetProductsByClient("AddonInstaller"), x => x.ProdID == 1001 && x.ProductName == "Soldevio Add-on");
			Assert.False(Find<WinButton>("buttonNext").Enabled);
			Find<TextBox>("textBoxLicenseNumber").Text = "LIC-1";
			Next();
			// The refused activation leaves an InfoPage whose Next button reads Retry, while the
			// typed number stays stored on the product.
			Assert.Equal("The product could not be activated. Click \"Retry\" to try again.", Assert.IsType<Gui.InfoPage>(Page).Controls[0].Text);
			Assert.Equal("Retry", Find<WinButton>("buttonNext").Text);
			Assert.Equal("LIC-1", ProductManager.Create(null, null).GetProductsByClient("AddonInstaller").Single(x => x.ProdID == 1001).LicenseNumber);
			Next();
			// Retry returns to the same start page instance, with its button text back to Next.
			Assert.Same(startPage, Page);
			Assert.Equal("Next >", Find<WinButton>("buttonNext").Text);
			Find<RadioButton>("rbOffline").Checked = true;
			Find<TextBox>("textBoxActivationCode").Text = "CODE";
			Next();
			Assert.IsType<Gui.InfoPage>(Page);
			Wizard.Dispose();

			Start("Welcome name=Addon", "Activate path=PROTECT/license.lic skip=true", "Done");
			Next();
			Assert.IsType<Gui.Done>(Page);
		}

		[Fact]
		public void RunActionsRunsTheScriptThenMovesOnOrEndsWithItsError()
		{
			File.WriteAllText(Path.Combine(Temp, "ok.txt"), "AutosetDataFolder folder=\"" + Path.Combine(Temp, "data") + "\"\n");
			Start("Welcome name=Addon", "RunActions file=\"" + Path.Combine(Temp, "ok.txt") + "\"", "Done");
			Next();
			// Actions run in the background by default, so the test pumps messages until Done
			// appears; with async=false, the result is there right after Next.
			WaitFor(() => Page is Gui.Done);
			Assert.Equal(Path.Combine(Temp, "data"), ProgramLib.DataFolder);
			Assert.Equal("Addon has been installed successfully. To exit, click \"Close\".", Find<Label>("labelText").Text);
			Wizard.Dispose();

			File.WriteAllText(Path.Combine(Temp, "bad.txt"), "CheckLicense product_name=Addon\n");
			Start("Welcome name=Addon", "RunActions async=false file=\"" + Path.Combine(Temp, "bad.txt") + "\"", "Location");
			Next();
			Assert.Equal("Setup finished with an error: Addon must be activated first.", Find<Label>("labelText").Text);
			Wizard.Dispose();

			File.WriteAllText(Path.Combine(Temp, "bad.txt"), "NoSuchAction\n");
			Start("Welcome name=Addon", "RunActions file=\"" + Path.Combine(Temp, "bad.txt") + "\"", "Location");
			Next();
			WaitFor(() => Page is Gui.Done);
			Assert.Equal("Setup finished with an error: Unknown action: NoSuchAction", Find<Label>("labelText").Text);
		}

		[Fact]
		public void GoodbyeSavesUserDataThroughTheDesktopClient()
		{
			var client = Path.Combine(Temp, "Clients", "Desktop");
			Directory.CreateDirectory(client);
			// Goodbye saves user data by running the desktop client from Temp/Clients/Desktop, so
			// a copy of the one beside the wizard is placed there.
			File.Copy(Path.Combine(ProgramLib.MyFolder, "Soldevio.Desktop.exe"), Path.Combine(client, "Soldevio.Desktop.exe"));
			var zip = Path.Combine(Temp, "saved data.zip");
			Start("Goodbye name=Addon", "Done link=http://example.com/");
			Assert.Equal("Uninstall Addon", Find<Label>("labelCaption").Text);

			// The timer fills the .zip name box of the modal save dialog, skipping the filter box
			// that starts with "*", and then presses Save.
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
					if (dialog == null)
						return;
					timer.Stop();
					All(dialog).OfType<ComboBox>().First(c => c.Text.EndsWith(".zip") && !c.Text.StartsWith("*")).Text = zip;
					All(dialog).OfType<WinButton>().First(b => b.Text == "Save").PerformClick();
				};
				timer.Start();
				Find<WinButton>("bnSave").PerformClick();
			}
			Assert.Equal("Your personal linguistic settings have been saved.", Find<Label>("lblSaveData").Text);
			// The client process writes the zip, which may appear after the label changes, so the
			// test waits until the file is non-empty.
			WaitFor(() => File.Exists(zip) && new FileInfo(zip).Length > 0);

			Next();
			var done = Assert.IsType<Gui.Done>(Page);
			Assert.Equal("Addon has been removed from your computer. To exit, click \"Close\".", Find<Label>("labelText").Text);
			// After removal, Done offers its link only when LicenseState starts with "Activated",
			// ActivatedLease included; null and NotActivated turn it off.
			foreach (var state in new[] { null, "NotActivated", "Activated", "ActivatedLease" })
			{
				ProgramLib.SetVariable("LicenseState", state);
				Assert.Equal(state != null && state.StartsWith("Activated"), done.CanOpenLink);
			}
		}

		[Fact]
		public void DoneOffersTheProgramOrTellsOfARestart()
		{
			Start("Done run=app.exe name=App link=http://example.com/");
			var done = (Gui.Done)Page;
			Assert.True(done.HasProgramToRun && done.CanOpenLink);
			// The run path is resolved against RootFolder, so app.exe becomes Temp/app.exe.
			Assert.Equal(Path.Combine(Temp, "app.exe"), done.ProgramToRun);
			Assert.Equal("Run App", Find<CheckBox>("checkBoxRun").Text);
			Assert.Equal("Close", Find<WinButton>("buttonCancel").Text);
			Wizard.Dispose();

			// A needed restart hides the run option and shows a restart notice instead.
			ProgramLib.NeedRestart = true;
			Start("Welcome name=Addon", "Done run=app.exe");
			Next();
			Assert.False(((Gui.Done)Page).HasProgramToRun);
			Assert.Equal("Restart the computer to finish setting up Addon.", Find<Label>("needRestartLabel").Text);
			Wizard.Dispose();

			ProgramLib.ForceRestart = true;
			Start("Welcome name=Addon", "Location");
			// With ForceRestart set, the wizard ends at once and the restart text shows without
			// pressing Next.
			Assert.Equal("Setup is complete. Restart the computer now.", Find<Label>("labelText").Text);
		}
	}
}
