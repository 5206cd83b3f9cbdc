using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Soldevio;

namespace ActionMan
{
  /// <summary>
  /// Reads an action's parameters; keys match ignoring case in a parsed script line.
  /// </summary>
  public static class Parameters
  {
    /// <summary>The key of the value given without a key.</summary>
    public const string SingleKey = "";

    public static string Get(Dictionary<string, string> prms, string name)
    {
      string value;
      if (prms == null || !prms.TryGetValue(name, out value))
        throw new ArgumentException(string.Format("Parameter \"{0}\" is required", name));
      return value;
    }

    public static string GetOptional(Dictionary<string, string> prms, string name, string defaultValue)
    {
      string value;
      return prms != null && prms.TryGetValue(name, out value) ? value : defaultValue;
    }

    public static T GetOptional<T>(Dictionary<string, string> prms, string name, T defaultValue)
    {
      string value;
      return prms != null && prms.TryGetValue(name, out value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
    }

    public static string GetSingle(Dictionary<string, string> prms)
    {
      string value;
      if (prms == null || !prms.TryGetValue(SingleKey, out value))
        throw new ArgumentException("A value without a key is required");
      return value;
    }

    /// <summary>
    /// Reads "path"; a relative path is taken under ProgramLib.InstallDataFolder.
    /// </summary>
    public static string GetPath(Dictionary<string, string> prms, bool mustExist = false)
    {
      var path = Get(prms, "path");
      if (!Path.IsPathRooted(path))
        path = Path.Combine(ProgramLib.InstallDataFolder, path);
      if (mustExist && !File.Exists(path))
        throw new FileNotFoundException("File not found: " + path, path);
      return path;
    }

    /// <summary>Reads "dir" as a direction prefix, such as "er" or "e[lv]".</summary>
    public static int GetDirId(Dictionary<string, string> prms)
    {
      return Get(prms, "dir").PrefixToDirId();
    }

    /// <summary>0 when no "dir" is given.</summary>
    public static int GetOptionalDirId(Dictionary<string, string> prms)
    {
      var dir = GetOptional(prms, "dir", null);
      return string.IsNullOrEmpty(dir) ? 0 : dir.PrefixToDirId();
    }

    /// <summary>
    /// Reads "language:text;language:text", for example locs="en:Medical;ru:Медицина".
    /// </summary>
    public static Dictionary<string, string> GetLocalizations(Dictionary<string, string> prms, string name)
    {
      return GetOptional(prms, name, "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(x => x.Split(new[] { ':' }, 2)).Where(x => x.Length == 2)
        .ToDictionary(x => x[0].Trim(), x => x[1].Trim());
    }
  }
}
