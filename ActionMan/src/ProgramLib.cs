/*
 * Process-wide static state and helpers for the action runner. The static constructor hooks
 * assembly resolution, names the database entries and parses command-line switches. Settings live
 * in a case-insensitive variable dictionary, which many properties wrap. Connection strings and
 * the DCS port come from server variables or from a config file under RootFolder. Action scripts
 * are read from disk and run through the script parser, with console and log tracing. LogName must
 * be set before anything is traced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.Windows;
using System.Security.Principal;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Security;
using System.Windows.Threading;
using System.IO.Compression;

namespace ActionMan
{
  public class ProgramLib
  {
    public static readonly string[] Arguments = null;
    public static readonly string IgnoreOsFlag = null;
    public static readonly string ActionsArgument = null;
    public static readonly bool SuppressConsoleOutput = false;
    public static readonly bool SuppressConsoleInput = false;
    public static readonly bool IgnoreErrors = false;
    /// <summary>
    /// Zero means not loaded yet, so DCSPort reads it from the config file on first use.
    /// </summary>
    static int _DCSPort = 0;
    /// <summary>
    /// Maps each Db member to its config entry name and a numeric type. Names are filled in by the
    /// static constructor.
    /// </summary>
    static Dictionary<Db, DbInfo> _dbInfos = new Dictionary<Db, DbInfo>()
    {
      {Db.Soldevio, new DbInfo(){CSName = "SoldevioConnectionString", Type=2} },
      {Db.ED, new DbInfo(){CSName = "SoldevioEDConnectionString", Type=2}},
      {Db.StaticED, new DbInfo(){CSName = "StaticEDConnectionString", Type=5}},
      {Db.App, new DbInfo(){CSName = "ApplicationServices", Type=1}},
      {Db.Stat, new DbInfo(){CSName = "LogConnectionString", Type=3}}
    };

    /// <summary>
    /// All static field initializers run before this body, so _dbInfos and _variables already exist
    /// when names are assigned and NeedRestart or ForceRestart are written.
    /// </summary>
    static ProgramLib()
    {
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolve);
      // Each database is named after its Db member, e.g. Db.ED is the database "ED".
      foreach (var dbInfo in _dbInfos) dbInfo.Value.Name = dbInfo.Key.ToString();
      // The first element, the executable path, is skipped.
      Arguments = CommandLine.Parse(Environment.CommandLine).Skip(1).ToArray();
      IgnoreOsFlag = Arguments.FirstOrDefault(arg => arg.TrimStart('/', '-').Equals("ignoreos", StringComparison.OrdinalIgnoreCase));
      // "q" is matched case-sensitively, while "nogui" ignores case.
      SuppressConsoleOutput = Arguments.FirstOrDefault(arg => arg.TrimStart('/', '-').Equals("q") || arg.TrimStart('/', '-').Equals("nogui", StringComparison.OrdinalIgnoreCase)) != null;
      // The first argument without a leading slash or dash, or with a slash past its first
      // character (a rooted Linux path), is taken as the actions name, with surrounding quotes
      // removed.
      ActionsArgument = Arguments.Where(arg => arg.TrimStart('/', '-') == arg || arg.LastIndexOf('/') > 0).Select(arg => arg.Trim('"')).FirstOrDefault();
      // Suppressed output always implies suppressed input.
      SuppressConsoleInput = SuppressConsoleOutput || Arguments.FirstOrDefault(arg => arg.TrimStart('/', '-').Equals("noinput", StringComparison.OrdinalIgnoreCase)) != null;
      IgnoreErrors = Arguments.FirstOrDefault(arg => arg.TrimStart('/', '-').Equals("force", StringComparison.OrdinalIgnoreCase)) != null;
      NeedRestart = Arguments.FirstOrDefault(arg => arg.TrimStart('/', '-').Equals("needrestart", StringComparison.OrdinalIgnoreCase)) != null;
      ForceRestart = Arguments.FirstOrDefault(arg => arg.TrimStart('/', '-').Equals("forcerestart", StringComparison.OrdinalIgnoreCase)) != null;
    }

    /// <summary>
    /// Supplies assemblies the runtime cannot find. The scripting interop DLL comes from an
    /// embedded resource. Any other DLL is looked up in RootFolder's Kernel folder once RootFolder
    /// is set. Returning null lets the failure continue.
    /// </summary>
    static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
    {
      const string IWshRuntimeLibrary = "Interop.IWshRuntimeLibrary.dll";

      var name = args.Name.Split(',')[0].Trim();
      // Names without an extension get ".dll", and names ending in ".pre" are kept as they are.
      if (!name.EndsWith(".dll") && !name.EndsWith(".pre"))
        name += ".dll";
      if (IWshRuntimeLibrary == name)
      {
        var rsrcName = "ActionMan.Resources." + name;
        using (Stream assemblyStream = Support.SelfAssembly.GetManifestResourceStream(rsrcName))
        using (MemoryStream mstr = new MemoryStream())
        {
          assemblyStream.CopyTo(mstr);
          mstr.Seek(0, SeekOrigin.Begin);
          return Assembly.Load(mstr.ToArray());
        }
      }
      else if(RootFolder != null)
      {
        name = PathEx.Combine(RootFolder, "Kernel", name);
        if (File.Exists(name))
        {
          var asm = Assembly.LoadFrom(name);
          if (name.EndsWith("Soldevio.Types.dll"))
          {
            Type type = asm.GetType("Soldevio.Resolver");
            // Passes RootFolder to a non-public static setter, so the loaded types assembly knows
            // the install root.
            type.GetMethod("set_SoldevioRootFolder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(type, new object[] { RootFolder });
          }
          return asm;
        }
      }
      return null;
    }

    internal static Dictionary<string, string> _variables = new Dictionary<string, string>();

    public static string ProgramFiles { get { return GetVariable("programfiles"); } }
    public static string DataFolder { get { return GetVariable("DataFolder"); } set { SetVariable("DataFolder", value); } }
    public static string ParentFolder { get { return GetVariable("ParentFolder"); } set { SetVariable("ParentFolder", value); } }
    public static string InstallDataFolder { get { return MyFolder; } }
    public static string MyFolder { get { return Path.GetDirectoryName(Support.SelfAssembly.Location); } }
    public static string RootFolder { get { return GetVariable("RootFolder"); } set { SetVariable("RootFolder", value); } }
    public static string OutValue { get { return GetVariable("OutValue"); } set { SetVariable("OutValue", value); } }
    /// <summary>
    /// A missing or unparsable variable reads as false.
    /// </summary>
    public static bool NeedRestart { get { bool b; bool.TryParse(GetVariable("needRestart"), out b); return b; } set { SetVariable("needRestart", value.ToString()); } }
    public static bool ForceRestart { get { bool b; bool.TryParse(GetVariable("forcerestart"), out b); return b; } set { SetVariable("forcerestart", value.ToString()); } }
    public static string UserName { get { return GetVariable("UserName"); } set { SetVariable("UserName", value); } }
    public static string CurrentLanguage { get { return GetVariable("CurrentLanguage"); } set { SetVariable("CurrentLanguage", value); } }
    /// <summary>
    /// Prefers the AS web.config under RootFolder and falls back to the desktop client config.
    /// Returns null when neither file exists.
    /// </summary>
    public static string AnyConfigPath
    {
      get
      {
        string configPath = PathEx.Combine(RootFolder, "AS", "web.config");
        if (!File.Exists(configPath))
          configPath = Path.Combine(RootFolder, "Clients\\Desktop\\Soldevio.Desktop.exe.config");
        if (!File.Exists(configPath))
          return null;
        return configPath;
      }
    }
    public static int DCSPort
    {
      get
      {
        if (_DCSPort == 0)
          _DCSPort = Int32.Parse((from element in XDocument.Load(AnyConfigPath).Descendants("add") where (string)element.Attribute("key") == "DcsPort" select element).Single().Attribute("value").Value);
        return _DCSPort;
      }
      set
      {
        _DCSPort = value;
      }
    }


    public static DbInfo GetDbInfo(Db db) { return _dbInfos[db]; }
    /// <summary>
    /// A db parameter wins, then the db variable, then the first database entry. The name must
    /// match a Db member exactly in case.
    /// </summary>
    public static Db GetDBFromParams(Dictionary<string, string> prms)
    {
      // A db parameter wins, then the db variable, then Soldevio; the name must match a Db member
      // exactly in case.
      return (Db)Enum.Parse(typeof(Db), Parameters.GetOptional(prms, "db", GetVariable("db") ?? Db.Soldevio.ToString()));
    }
    /// <summary>
    /// Unlike GetDBFromParams, the name here ignores case. An unknown name throws from Enum.Parse.
    /// An empty value makes CS resolve again on its next read.
    /// </summary>
    public static void SetConnectionString(string name, string value)
    {
      Db db = (Db)Enum.Parse(typeof(Db), name, true);
      _dbInfos[db].CS = value;
    }

    public static void TraceLine(string line, params string[] args) { TraceLine(string.Format(line, args)); }
    public static void TraceLine(string line)
    {
      if (!SuppressConsoleOutput)
        Console.WriteLine(line);
      LogLine(line);
    }

    public static string LogName = null;
    public static void LogLine(string line)
    {
      if (LogName == null)
        throw new Exception("Log file name is not set");
      // Each entry is the local timestamp, a tab, the text (or "null") and CRLF.
      var txt = DateTime.Now.ToString() + "\t";
      txt += line == null ? "null" : line;
      txt += "\r\n";
      File.AppendAllText(LogPath, txt);
    }
    public static string LogPath
    {
      get
      {
        // The log folder under the common application data folder is created on demand.
        string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SOLDEVIO");
        if (!Directory.Exists(logFolder))
          Directory.CreateDirectory(logFolder);
        return Path.Combine(logFolder, LogName);
      }
    }

    public static string GetVariable(string name)
    {
      var key = name.ToLowerInvariant();
      // Built-in values apply only when no variable with that key was set, so a stored variable
      // overrides them.
      if (!_variables.ContainsKey(key))
        switch (key)
        {
          case "installdatafolder": return InstallDataFolder;
          case "myfolder": return MyFolder;
          case "currentuser": return WindowsIdentity.GetCurrent().Name;
          case "programfiles": return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
          case "machinename": return Environment.MachineName;
          default: return null;
        }
      return _variables[key];
    }

    public static void SetVariable(string name, string value) { _variables[name.ToLowerInvariant()] = value; }

    /// <summary>
    /// For example, DBSServer "srv" with DBSPort "1433" gives "Data Source=srv,1433". MakeCS("ED")
    /// then adds "; Initial Catalog=ED". If either variable is missing, both return null.
    /// </summary>
    public static string MakeMainCS()
    {
      var dbsServer = GetVariable("DBSServer");
      var dbsPort = GetVariable("DBSPort");
      if (string.IsNullOrEmpty(dbsServer) || string.IsNullOrEmpty(dbsPort))
        return null;
      return "Data Source=" + dbsServer + "," + dbsPort;
    }

    public static string MakeCS(string name)
    {
      var main = MakeMainCS();
      if (string.IsNullOrEmpty(main) || string.IsNullOrEmpty(name))
        return null;
      return main + "; Initial Catalog=" + name;
    }

    /// <summary>
    /// Matching is case-sensitive, and an unknown type gives an empty string rather than null.
    /// </summary>
    public static string GetFolderByType(string folderType)
    {
      if (folderType == "root")
        return RootFolder;
      else if (folderType == "data")
        return DataFolder;
      else if (folderType == "installdata")
        return InstallDataFolder;
      else if (folderType == "my")
        return MyFolder;
      else
        return "";
    }

    public static string InterfaceLanguage { get { return GetVariable("InterfaceLanguage"); } set { SetVariable("InterfaceLanguage", value); } }

    public static string[] ReadActions(string name)
    {
      // Relative names resolve against the tool's own folder. If that file is missing, the same
      // path with an .amscript extension is tried, so "setup" becomes "setup.amscript". Null means
      // neither exists.
      var path = Path.IsPathRooted(name) ? name : Path.Combine(InstallDataFolder, name);
      if (!File.Exists(path)) path = Path.ChangeExtension(path, "amscript");
      if (File.Exists(path)) return Encryptor.ReadAllLines(path);
      return null;
    }

    public static void RunConsole(string[] actions)
    {
      Native.AllocConsole();

      try
      {
        Stopwatch sw = new Stopwatch();
        sw.Start();
        if (actions != null)
          ProgramLib.RunActions(actions, "actions", (category, action, progress) => { TraceLine(action); return true; });
        TraceLine(string.Format("Time elapsed: {0}", sw.Elapsed.ToString()));
        TraceLine("Setup succeeded!");
      }
      catch (Exception ex)
      {
        string msg = ex.Message;
        // The reported message comes from the innermost exception. Two exception types are
        // replaced by fixed wording, and the logged stack trace is that of the innermost one.
        while (ex.InnerException != null)
        {
          ex = ex.InnerException;

          if (ex is InvalidOsException)
            msg = "The current operating system is not supported";
          else if (ex is MultipleInstancesException)
            msg = "The computer already has this product installed";
          else
            msg = ex.Message;
        }
        TraceLine("Setup finished with error: {0}", msg);
        LogLine(string.Format("Stack Trace: {0}", ex.StackTrace));
        TraceLine("Log is located at \"{0}\".", LogPath);
      }

      // Waits for a key so the allocated console stays visible.
      if (!SuppressConsoleInput)
      {
        Console.Write("Press any key...");
        Console.ReadKey();
      }
    }

    public static void RunActions(string[] actions)
    {
      // Runs with no category and a progress callback that always continues.
      RunActions(actions, "", (x, y, z) => { return true; });
    }

    public static void RunActions(string[] actions, string category, Progress progress)
    {
      ScriptParser.Parse(actions, category, progress);
    }
  }
}
