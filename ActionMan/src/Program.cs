/*
 * Entry point of the installer. It sets the UI language, log name and parent folder first. With no
 * actions argument it runs every "variables" script in the install data folder, then shows the GUI
 * script actions_gui.txt in MainForm. Any other case, including suppressed console output or a GUI
 * script that returns null, runs the argument's script or actions.txt in console mode.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

namespace ActionMan
{
    static class Program
    {
        // By default, the name of the script file is actions.txt.
        // You can specify another file via command line Program.exe action_file.txt.
        public static readonly string ActionsFile = "actions.txt";

        [STAThread]
        static void Main(string[] args)
        {
            // A Language entry in the app settings wins over the two-letter code of the current UI
            // culture.
            var language = ConfigurationManager.AppSettings["Language"] ?? Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            Localizer.Init(language);
            ProgramLib.CurrentLanguage = language;
            ProgramLib.LogName = "actionman.log";
            SetDefaultVariables();
            string[] actions = null;
            if (ProgramLib.ActionsArgument == null)
            {
                // Each variables script is run before the GUI script is read. A file that returns
                // null is skipped.
                foreach (var file in GetAllVariablesFiles())
                {
                    actions = ProgramLib.ReadActions(file);
                    if (actions != null)
                        ProgramLib.RunActions(actions);
                }
                actions = ProgramLib.ReadActions("actions_gui.txt");
                // With console output suppressed, no window is shown. Root and data folders are
                // set automatically and the console run below is used.
                if (ProgramLib.SuppressConsoleOutput)
                {
                    actions = null;
                    SetupActions.AutosetRootFolder(null);
                    SetupActions.AutosetDataFolder(null);
                }
                if (actions != null)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm(actions));
                    return;
                }
            }
            // Also reached when actions_gui.txt gives null. The script is the command-line one or
            // actions.txt.
            actions = ProgramLib.ReadActions(ProgramLib.ActionsArgument ?? ActionsFile);
            ProgramLib.RunConsole(actions);
        }

        static string[] GetAllVariablesFiles()
        {
            // Keeps files whose name without extension ends with "variables" and whose extension
            // is .txt or .amscript. For example, "user_variables.txt" matches and "variables.ini"
            // does not.
            return Directory.GetFiles(ProgramLib.InstallDataFolder).Where(file =>
            {
                var extension = Path.GetExtension(file);
                return Path.GetFileNameWithoutExtension(file).EndsWith("variables")
                    && (extension == ".txt" || extension == ".amscript");
            }).ToArray();
        }

        static void SetDefaultVariables()
        {
            try
            {
                // ParentFolder becomes the directory of the launching process's executable. If
                // there is no parent process, it is left unchanged.
                Process parentProcess = Support.GetParentProcess();
                if (parentProcess != null && parentProcess.Id > 0)
                {
                    string fileName = parentProcess.MainModule.FileName;
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        ProgramLib.ParentFolder = Path.GetDirectoryName(fileName);
                    }
                }
            }
            // Sharing violation 
            // https://msdn.microsoft.com/en-us/library/system.diagnostics.process.mainmodule.aspx
            catch (Exception)
            {
                // If any exception occurs, for example while reading the parent's main module, the
                // current directory is used instead.
                ProgramLib.ParentFolder = Environment.CurrentDirectory;
                return;
            }
        }
    }
}
