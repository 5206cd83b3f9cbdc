/*
 * Runs a step-by-step installer window whose steps are script lines. The constructor stores the
 * lines and calls NextStep, which skips lines that do not parse, finds a public method of the form
 * whose name matches the action case-insensitively, and calls it with the action's parameter
 * dictionary. Most actions put one control in panelMiddle through ReplaceControl. The Next button
 * then calls DefaultButtonNextAction, which checks _error, validates the current step with
 * CheckStep and only then advances. Some actions advance by themselves. RunActions runs the
 * install script on a worker task and re-enters the same path when the task ends.
 */
using Soldevio.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ActionMan
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Script lines from the constructor. _step indexes into this array.
        /// </summary>
        private string[] _actions = null;
        /// <summary>
        /// Index of the action now shown. It stays -1 until the first NextStep, so CheckStep has
        /// nothing to validate before then.
        /// </summary>
        private int _step = -1;
        /// <summary>
        /// Holds the worker task and its continuation that RunActions starts in async mode.
        /// </summary>
        private Task _taskInstall = null;
        /// <summary>
        /// Product name from the "name" parameter of Welcome or Goodbye. It is formatted into every
        /// caption and passed to the Done control.
        /// </summary>
        private static string _windowTitle = "";
        /// <summary>
        /// Set when RunActions or SelectProduct fails. While it is set, CheckError shows Done with
        /// this message instead of advancing.
        /// </summary>
        private string _error = null;
        /// <summary>
        /// Set by Goodbye and passed to Gui.Done, so the final page knows the run was an uninstall.
        /// </summary>
        private static bool _uninstallMode = false;

        /// <summary>
        /// Flags and the system-menu command id that PreventClosing passes to EnableMenuItem to
        /// gray or restore the Close item.
        /// </summary>
        const uint MF_BYCOMMAND = 0x00000000;
        const uint MF_ENABLED = 0x00000000;
        const uint MF_GRAYED = 0x00000001;
        const uint MF_DISABLED = 0x00000002;
        const uint SC_CLOSE = 0xF060;

        /// <summary>
        /// Gets the window's system menu. With bRevert false, Win32 returns the current menu
        /// without resetting it.
        /// </summary>
        [DllImport("user32", EntryPoint = "GetSystemMenu")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// Sets the enabled or grayed state of one menu item. With MF_BYCOMMAND the item is chosen
        /// by command id.
        /// </summary>
        [DllImport("user32", EntryPoint = "EnableMenuItem")]
        static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        /// <summary>
        /// Only Button.Next is handled. Any other value is ignored.
        /// </summary>
        public void DisableButton(Button button)
        {
            switch (button)
            {
                case Button.Next:
                    buttonNext.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Only Button.Next is handled. Any other value is ignored.
        /// </summary>
        public void EnableButton(Button button)
        {
            switch (button)
            {
                case Button.Next:
                    buttonNext.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Handles Next and Cancel. Any other value is ignored.
        /// </summary>
        public void ShowButton(Button button)
        {
            switch (button)
            {
                case Button.Next:
                    buttonNext.Visible = true;
                    break;
                case Button.Cancel:
                    buttonCancel.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Only the Next button's text can be set here.
        /// </summary>
        public void SetButtonText(Button button, string text)
        {
            switch (button)
            {
                case Button.Next:
                    buttonNext.Text = text;
                    break;
            }
        }

        /// <summary>
        /// The first action runs inside the constructor, so its control is already in place when
        /// Application.Run shows the form.
        /// </summary>
        public MainForm(string[] actions)
        {
            InitializeComponent();
            buttonNext.Text = Localizer.Localize("Next");
            buttonCancel.Text = Localizer.Localize("Cancel");
            labelCopyright.Text = Localizer.Localize("Copyright");
            CenterToScreen();
            _actions = actions;
            _step = -1;
            NextStep();
        }

        /// <summary>
        /// Validates the step being left, before NextStep moves _step on. It returns false, after
        /// showing a message box, to keep the wizard on the current step.
        /// </summary>
        private bool CheckStep()
        {
            if (_step < 0)
                return true;

            try
            {
                ScriptAction action;
                // The line is parsed again with variables replaced at this moment, so it can give
                // different values than when the step was shown.
                if (!ScriptParser.TryParseAction(ScriptParser.ReplaceVariables(_actions[_step]), out action))
                    throw new Exception("Command parsing error");
                switch (action.Name)
                {
                    // Location needs enough disk space for "spaceneeded" and a root folder path
                    // that passes the ASCII check. Either failure is thrown and reported below.
                    case "Location":
                        var spaceNeeded = Parameters.Get(action.Parameters, "spaceneeded");
                        SetupActions.CheckDiskSpace(new Dictionary<string, string> { { "spaceneeded", spaceNeeded } });
                        if (!System.Support.IsValidAsciiPath(ProgramLib.RootFolder))
                            throw new Exception("nonAsciiSymbolsPath");
                        break;
                    case "SelectLanguagePair":
                        // Stores the pair chosen in the SelectLanguagePair control as the
                        // SelectedPair variable for later script lines.
                        ProgramLib.SetVariable("SelectedPair", (panelMiddle.Controls["SOLDEVIO"] as Gui.SelectLanguagePair).SelectedLangPair());
                        break;
                    case "CloseApplications":
                        // Next is refused while any listed application is still running.
                        return !(panelMiddle.Controls["SOLDEVIO"] as Gui.CloseApplications).AreRunning;
                }
                return true;
            }
            catch (NotEnoughDiskSpaceException ex)
            {
                string message = string.Format(Localizer.Localize("notEnoughDiskSpace"),
                    ex.Disk, ex.Available, ex.Needed);
                MessageBox.Show(this, message, Localizer.Localize("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // The exception message is used as a localization key. For example,
                // "nonAsciiSymbolsPath" is shown in the user's language.
                MessageBox.Show(this, Localizer.Localize(ex.Message), Localizer.Localize("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        // Call method corresponded to command
        private void NextStep()
        {
            ScriptAction action;
            do
            {
                _step++;
                if (_step >= _actions.Length)
                    return;

            } while (!ScriptParser.TryParseAction(ScriptParser.ReplaceVariables(_actions[_step]), out action));

            MethodInfo method = null;
            // The lookup ignores case, so an action named "welcome" calls Welcome. The first
            // public method whose name matches is used.
            foreach (MethodInfo methodInfo in this.GetType().GetMethods())
                if (methodInfo.Name.ToLowerInvariant() == action.Name.ToLowerInvariant())
                {
                    method = methodInfo;
                    break;
                }
            // An action with no matching method does nothing. The wizard then waits on the current
            // control.
            if (null == method)
                return;
            method.Invoke(this, new object[] { action.Parameters });
        }

        // Replace control in middle panel
        public void ReplaceControl(Control ctrl)
        {
            // Only one control, keyed "SOLDEVIO", lives in the middle panel. CheckStep and
            // GetSoldevioCtrl find the current page by this key.
            panelMiddle.Controls.RemoveByKey("SOLDEVIO");
            int INDENTATION_WIDTH = 10;
            ctrl.Dock = DockStyle.Fill;
            ctrl.Padding = new Padding(INDENTATION_WIDTH);
            ctrl.Name = "SOLDEVIO";
            panelMiddle.Controls.Add(ctrl);
        }

        // --- Action implementations ---
        // Place to central control
        public void CloseApplications(Dictionary<string, string> prms)
        {
            Gui.CloseApplications ctrl = new Gui.CloseApplications();
            // The single parameter is a list of application names split on commas or semicolons.
            // Empty entries are dropped and names are lower-cased.
            ctrl.Applications = Parameters.GetSingle(prms)
                .Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.ToLowerInvariant()).ToArray();
            ctrl.Message = Localizer.Localize("CloseApplications_Text");
            // If none of the applications is running, the page is never shown and the script moves
            // straight on.
            if (!ctrl.AreRunning)
            {
                NextStep();
                return;
            }
            ReplaceControl(ctrl);
        }

        public void LocalizeMainForm()
        {
            buttonNext.Text = Localizer.Localize("Next");
            buttonCancel.Text = Localizer.Localize("Cancel");
            labelCopyright.Text = Localizer.Localize("Copyright");
            labelCaption.Text = string.Format(Localizer.Localize("Caption"), _windowTitle);
            Text = Localizer.Localize("Title");
        }

        // Setup window with logo and welcome Control
        public void Welcome(Dictionary<string, string> prms)
        {
            _windowTitle = Parameters.Get(prms, "name");
            // When present, font_size must be an integer, because it goes through int.Parse below.
            string fontSize = Parameters.GetOptional(prms, "font_size", null);
            Text = Localizer.Localize("Title");

            if (!string.IsNullOrEmpty(fontSize))
            {
                labelCaption.Font = new Font(labelCaption.Font.FontFamily.Name, int.Parse(fontSize), labelCaption.Font.Style);
            }

            labelCaption.Text = string.Format(Localizer.Localize("Caption"), _windowTitle);

            // In forced-restart mode the welcome page is skipped and the Done page is shown at
            // once.
            if (ProgramLib.ForceRestart)
            {
                Done(new Dictionary<string, string>());
                return;
            }

            var welcomeControl = new Gui.Welcome(_windowTitle, LocalizeMainForm);
            welcomeControl.IsLangSelectorEnabled = Parameters.GetOptional(prms, "selectlang", false);
            welcomeControl.FillLangs();
            ReplaceControl(welcomeControl);
        }

        //  ---    license folder ---
        public void License(Dictionary<string, string> prms)
        {
            // The parameter must name a directory. A file path throws ArgumentException.
            var folder = Parameters.GetPath(prms);
            if (!File.GetAttributes(folder).HasFlag(FileAttributes.Directory))
                throw new ArgumentException("incorrect license folder path: " + folder);

            var files = new DirectoryInfo(folder).GetFiles();
            // Picks the file whose name without extension ends with the current language code, for
            // example "license_en" for "en". If none matches, it falls back to the default
            // language. SingleOrDefault throws if more than one file matches.
            var fileInfo = files.SingleOrDefault(x => Path.GetFileNameWithoutExtension(x.Name).EndsWith(Localizer.Language))
                ?? files.SingleOrDefault(x => Path.GetFileNameWithoutExtension(x.Name).EndsWith(Localizer.DefaultLanguage));
            if (fileInfo == null)
                throw new FileNotFoundException("No license file found");

            var licenseControl = new Gui.License(fileInfo.FullName);
            ReplaceControl(licenseControl);
            Text = Localizer.Localize("Title");
            // Next stays disabled until the license control reports acceptance. It is disabled
            // again if acceptance is withdrawn.
            buttonNext.Enabled = false;
            licenseControl.LicAccepted += delegate(bool accepted)
            {
                if (accepted)
                    buttonNext.Enabled = true;
                else
                    buttonNext.Enabled = false;
            };
            labelCaption.Text = string.Format(Localizer.Localize("Caption"), _windowTitle);
        }

        public void Activate(Dictionary<string, string> prms)
        {
            // With skip=true, the step passes straight through the normal Next path.
            if (Parameters.GetOptional<bool>(prms, "skip", false))
            {
                DefaultButtonNextAction();
                return;
            }

            var info = DataManager.ParseLicenseFile(Parameters.GetPath(prms));
            var activator = new Gui.ActivationWrapper(this, info);

            var isRegistered = false;
            // A missing product is created first. isRegistered comes from the existence check, so
            // activation starts only for an unregistered product.
            if (!activator.IsProductExist(out isRegistered))
            {
                activator.CreateProduct();
            }
            if (!isRegistered)
            {
                activator.StartActivation();
            }
            else
            {
                DefaultButtonNextAction();
            }
        }

        public void Location(Dictionary<string, string> prms)
        {
            // setdatafolder defaults to true. The chosen folders are validated later, in
            // CheckStep's Location case.
            var locationCtrl = new Gui.Location(Parameters.GetOptional<bool>(prms, "setdatafolder", true));
            ReplaceControl(locationCtrl);
            Text = Localizer.Localize("Title");
            labelCaption.Text = string.Format(Localizer.Localize("Caption"), _windowTitle);
        }

        public void SelectProduct(Dictionary<string, string> prms)
        {
            string target_product_families = Parameters.GetOptional(prms, "target_product_families", "");
            string target_product_versions = Parameters.GetOptional(prms, "target_product_versions", "");
            // Both parameters are required. An empty or missing one throws before any control is
            // built.
            if (string.IsNullOrEmpty(target_product_families) || string.IsNullOrEmpty(target_product_versions))
                throw new System.Exception();
            try
            {
                var selectProductCtrl = new Gui.SelectProductControl(target_product_families, target_product_versions);
                ReplaceControl(selectProductCtrl);
            }
            catch (System.Exception ex)
            {
                // If the control cannot be built, the error is recorded. DefaultButtonNextAction
                // then sees it through CheckError and shows Done.
                _error = ex.Message;
                DefaultButtonNextAction();
            }
            Text = Localizer.Localize("Title");
            labelCaption.Text = string.Format(Localizer.Localize("Caption"), _windowTitle);
        }

        // Setup window with logo and goodbye Control
        public void Goodbye(Dictionary<string, string> prms)
        {
            _uninstallMode = true;
            _windowTitle = Parameters.Get(prms, "name");
            string fontSize = Parameters.GetOptional(prms, "font_size", null);
            // saveuserlingdata defaults to true. A missing or non-boolean value keeps the default.
            bool saveUserLingData = true;
            bool parsedSaveUserLingData;
            if (bool.TryParse(Parameters.GetOptional(prms, "saveuserlingdata", null), out parsedSaveUserLingData))
            {
                saveUserLingData = parsedSaveUserLingData;
            }
            var goodbyeControl = new Gui.Goodbye(saveUserLingData);
            ReplaceControl(goodbyeControl);
            Text = Localizer.Localize("Title");

            if (!string.IsNullOrEmpty(fontSize))
            {
                labelCaption.Font = new Font(labelCaption.Font.FontFamily.Name, int.Parse(fontSize), labelCaption.Font.Style);
            }

            // Uses the uninstall caption instead of the install one.
            labelCaption.Text = string.Format(Localizer.Localize("CaptionUninstall"), _windowTitle);
        }

        public void RunActions(Dictionary<string, string> prms)
        {
            // With prevent_closing, the window cannot be closed while the script runs. Closing is
            // restored after the run in both the async and the sync path.
            var preventClosing = Parameters.GetOptional<bool>(prms, "prevent_closing", false);
            if (preventClosing)
                PreventClosing(true);
            // Without a "file" parameter, the default script file from Program is run.
            var actionsFile = Parameters.GetOptional(prms, "file", null) ?? Program.ActionsFile;
            var async = Parameters.GetOptional<bool>(prms, "async", true);

            var installCtrl = new Gui.Installation();
            ReplaceControl(installCtrl);
            // Both buttons are hidden, so the user cannot leave or cancel the page while the run
            // is in progress.
            buttonNext.Visible = false;
            buttonCancel.Visible = false;
            var installAction = new System.Action(() =>
            {
                try
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    // The progress callback runs on the worker thread in async mode, so status and
                    // progress are marshalled to the UI thread with Invoke.
                    ProgramLib.RunActions(ProgramLib.ReadActions(actionsFile), "actions", new Progress((category, action, progress) =>
                    {
                        installCtrl.Invoke(new Action<string>(installCtrl.SetStatus), Localizer.Localize(category));
                        installCtrl.Invoke(new Action<double>(installCtrl.SetProgress), progress);
                        ProgramLib.LogLine(action);
                        return true;
                    }));
                    ProgramLib.LogLine(string.Format("Time elapsed: {0}", sw.Elapsed.ToString()));
                }
                catch (Exception ex)
                {
                    // A cancelled run returns without recording an error, so the wizard continues
                    // as after a success.
                    if (ex is OperationCanceledException)
                        return;

                    // The chain is walked to its innermost exception, and _error and the logged
                    // stack trace describe that one; an exception with none describes itself.
                    _error = ex.Message;
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;

                        if (ex is RootFolderNotFoundException)
                        {
                            // Known failures found in the chain get localized messages. Any other
                            // exception keeps its own message.
                            _error = Localizer.Localize("rootFolderNotFound");
                        }
                        else if (ex is InvalidOsException)
                        {
                            _error = Localizer.Localize("invalidOsMessage") + " ";
                            _error += string.Join(", ", (ex as InvalidOsException).OsVersions);
                        }
                        else if (ex is MultipleInstancesException)
                        {
                            _error = String.Format("{0} {1}", Localizer.Localize("multipleInstancesMessage"), (ex as MultipleInstancesException).Program);
                        }
                        else
                        {
                            _error = ex.Message;
                        }
                    }

                    // Logs the final error text and the stack trace of the exception it came from.
                    ProgramLib.LogLine("Error: " + _error);
                    ProgramLib.LogLine(String.Format("Stack Trace: {0}", ex.StackTrace));
                }
            });
            if (async)
            {
                // The continuation runs when the task ends, whether it succeeded or failed. It
                // goes back to the UI thread and takes the normal Next path, which shows Done if
                // _error was set.
                _taskInstall = Task.Factory.StartNew(installAction).ContinueWith(x =>
                {
                    return Invoke(new Action(() =>
                    {
                        // Closing is allowed again once the run has ended.
                        if (preventClosing)
                            PreventClosing(false);
                        DefaultButtonNextAction();
                    }));
                });
            }
            else
            {
                // The synchronous path runs the script on the UI thread, so the window does not
                // respond until it finishes.
                installAction();
                if (preventClosing)
                    PreventClosing(false);
                DefaultButtonNextAction();
            }
        }

        public void SelectLanguagePair(Dictionary<string, string> prms)
        {
            var pairCtrl = new Gui.SelectLanguagePair();
            ReplaceControl(pairCtrl);

            Text = Localizer.Localize("Title");
        }

        public void PreventClosing(Dictionary<string, string> prms)
        {
            bool prevent;
            // The single parameter must be "true" or "false". Any other value returns without
            // calling NextStep, so the script stops at this step.
            if (!bool.TryParse(Parameters.GetSingle(prms), out prevent))
                return;
            PreventClosing(prevent);
            NextStep();
        }

        /// <summary>
        /// Grays the system-menu Close item and adds a FormClosing handler that cancels closing.
        /// Passing false restores the item and removes the handler.
        /// </summary>
        public void PreventClosing(bool prevent)
        {
            uint uEnable = prevent ? MF_GRAYED : MF_ENABLED;
            EnableMenuItem(GetSystemMenu(this.Handle, false), SC_CLOSE, MF_BYCOMMAND | uEnable);
            if (prevent)
                FormClosing += OnPreventClosing;
            else
                FormClosing -= OnPreventClosing;
        }

        private void OnPreventClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
        }

        // Setup window with logo and done Control
        public void Done(Dictionary<string, string> prms)
        {
            // On the final page Next is hidden and Cancel becomes Close. Its click handler runs
            // the chosen program or link and then exits.
            buttonNext.Visible = false;
            buttonCancel.Visible = true;
            buttonCancel.Text = Localizer.Localize("Close");
            var doneCtrl = new Gui.Done(_uninstallMode, _windowTitle);
            // After an error only the message is shown, and the run and link parameters are
            // ignored.
            if (_error != null)
            {
                doneCtrl.ErrorMessage = _error;
            }
            else
            {
                string programToLaunch = Parameters.GetOptional(prms, "run", null);
                if (!string.IsNullOrEmpty(programToLaunch))
                {
                    // A relative run path is resolved against the root folder. Without a "name",
                    // the title is the file name without extension, so "app.exe" gives "app".
                    if (!Path.IsPathRooted(programToLaunch))
                        programToLaunch = Path.Combine(ProgramLib.RootFolder, programToLaunch);

                    var programTitle = Parameters.GetOptional(prms, "name", null);
                    if (string.IsNullOrEmpty(programTitle))
                        programTitle = Path.GetFileNameWithoutExtension(programToLaunch);
                    doneCtrl.SetProgramToRun(programToLaunch, programTitle);
                }
                string linkToOpen = Parameters.GetOptional(prms, "link", null);
                if (!string.IsNullOrEmpty(linkToOpen))
                    doneCtrl.SetLinkToOpen(linkToOpen);
            }
            ReplaceControl(doneCtrl);
        }

        // Cancel the process
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Leaving from the Done page first starts the chosen program without elevated rights
            // and opens the link. Every path ends in Environment.Exit, which does not raise
            // FormClosing.
            if (GetSoldevioCtrl() is Gui.Done doneCtrl)
            {
                if (doneCtrl.HasProgramToRun)
                    Support.StartProcessNoPrivilege(doneCtrl.ProgramToRun);
                // Mono opens no link through the shell, so on Linux xdg-open is asked to.
                if (doneCtrl.CanOpenLink && Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", doneCtrl.LinkToOpen);
                else if (doneCtrl.CanOpenLink)
                    Process.Start(doneCtrl.LinkToOpen);
            }
            Environment.Exit(0);
        }

        /// <summary>
        /// Returns the current middle-panel page, or null when none has been placed yet.
        /// </summary>
        private Control GetSoldevioCtrl()
        {
            int idx = panelMiddle.Controls.IndexOfKey("SOLDEVIO");
            if (idx >= 0)
                return panelMiddle.Controls[idx];
            else
                return null;
        }

        /// <summary>
        /// Returns false after showing the Done page when an error has been recorded.
        /// </summary>
        private bool CheckError()
        {
            if (_error != null)
            {
                Done(new Dictionary<string, string>());
                return false;
            }
            else
            {
                return true;
            }
        }

        // Call next step or process
        private void DefaultButtonNextAction()
        {
            // The error is checked first, so a failed step shows Done rather than being validated.
            if (!CheckError())
                return;
            if (!CheckStep())
                return;
            NextStep();
        }

        // Process Next button
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // A handler stored in ButtonNextEventHandler replaces the default Next behaviour.
            // While it is set, the wizard advances only if that handler makes it do so.
            if (ButtonNextEventHandler != null)
            {
                ButtonNextEventHandler?.Invoke(sender, e);
                return;
            }
            DefaultButtonNextAction();
        }

        /// <summary>
        /// Public field. While it is non-null, buttonNext_Click calls it instead of
        /// DefaultButtonNextAction.
        /// </summary>
        public System.EventHandler ButtonNextEventHandler;

        /// <summary>
        /// Resizes the caption to the wrapped height of its text at the current width (Mono draws
        /// no line that does not fit whole).
        /// </summary>
        private void labelCaption_TextChanged(object sender, EventArgs e)
        {
            using (Graphics g = CreateGraphics())
            {
                // The height is rounded to whole pixels, for example 31.6 becomes 32.
                labelCaption.Height = (int)Math.Round(g.MeasureString(labelCaption.Text, labelCaption.Font, labelCaption.Width).Height, 0);
            }
        }
    }
}
