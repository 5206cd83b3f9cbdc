using System.Collections.Generic;
using System.Text;

namespace ActionMan
{
  public static class CommandLine
  {
    /// <summary>
    /// Splits a command line into arguments at spaces outside double quotes; the quotes are
    /// dropped, so "a b" c gives { a b, c }.
    /// </summary>
    public static string[] Parse(string commandLine)
    {
      var args = new List<string>();
      var current = new StringBuilder();
      bool quoted = false, any = false;
      foreach (var c in commandLine ?? "")
      {
        if (c == '"')
        {
          quoted = !quoted;
          any = true;
        }
        else if (char.IsWhiteSpace(c) && !quoted)
        {
          if (any)
            args.Add(current.ToString());
          current.Clear();
          any = false;
        }
        else
        {
          current.Append(c);
          any = true;
        }
      }
      if (any)
        args.Add(current.ToString());
      return args.ToArray();
    }
  }
}
