using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System
{
  [Flags]
  public enum StartProcessOptions
  {
    None = 0,
    HideWindow = 1
  }

  public static class Support
  {
    /// <summary>The program that runs: ActionMan.exe, or the host that loaded it.</summary>
    public static Assembly HostAssembly { get { return Assembly.GetEntryAssembly() ?? SelfAssembly; } }
    public static Assembly SelfAssembly { get { return typeof(Support).Assembly; } }

    /// <summary>
    /// The process that started this one, read from /proc on Linux; null when it cannot be read.
    /// </summary>
    public static Process GetParentProcess()
    {
      try
      {
        var stat = File.ReadAllText("/proc/self/stat");
        // The fields after the parenthesised name are: state, parent id, ...
        var parentId = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
        return Process.GetProcessById(parentId);
      }
      catch (Exception)
      {
        return null;
      }
    }

    public static Process StartProcess(string path, string arguments, StartProcessOptions options)
    {
      var hide = (options & StartProcessOptions.HideWindow) != 0;
      return Process.Start(new ProcessStartInfo(path, arguments)
      {
        UseShellExecute = !hide,
        CreateNoWindow = hide,
        WindowStyle = hide ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
      });
    }

    /// <summary>
    /// Starts a program as the user, not elevated; this process runs with no more than the
    /// user's rights, so a plain start is that.
    /// </summary>
    public static Process StartProcessNoPrivilege(string path)
    {
      return Process.Start(path);
    }

    /// <summary>The type of the drive this program runs from.</summary>
    public static DriveType GetCurrentDriveType()
    {
      return new DriveInfo(Path.GetPathRoot(SelfAssembly.Location)).DriveType;
    }

    public static bool IsValidAsciiPath(string path)
    {
      return !string.IsNullOrEmpty(path) && path.All(c => c >= ' ' && c < 128);
    }
  }
}
