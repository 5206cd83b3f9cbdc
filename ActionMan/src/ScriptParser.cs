/*
 * Runs a script line by line: variable lines set values through ProgramLib, and action lines are
 * parsed by TryParseAction and run through Run. Run calls a public static method of KernelActions
 * or SetupActions by name. Lines are expanded lazily inside the loop, so a %name% sees every
 * variable set on earlier lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ActionMan
{
  /// <summary>
  /// Told each script line before it runs; returning false cancels the run.
  /// </summary>
  public delegate bool Progress(string category, string action, double progress);

  /// <summary>
  /// Runs action scripts: one action a line, "Name key=value key="value with spaces"", where a
  /// value without a key is the action's single parameter. A line "name=value" sets a variable;
  /// blank lines and lines starting with '#' are skipped.
  /// </summary>
  public static class ScriptParser
  {
    /// <summary>
    /// \G makes each match start where the last ended, so a line's matches are contiguous and never
    /// skip text.
    /// </summary>
    static readonly Regex Token = new Regex(@"\G\s*(?:(?<key>[^\s=""]+)=(?:""(?<value>[^""]*)""|(?<value>[^\s""]*))|""(?<value>[^""]*)""|(?<value>[^\s""]+))");
    static readonly Regex Variable = new Regex(@"^\s*(?<name>[^\s=""#][^\s=""]*)=(?<value>.*)$");
    static readonly Regex VariableRef = new Regex(@"%(?<name>[^%\s]+)%");

    public static void Parse(string[] lines, string category, Progress progress)
    {
      // Counted on the raw lines before expansion; done counts started actions, so the first
      // reports 0%.
      var total = lines.Count(line => { ScriptAction a; return TryParseAction(line, out a); });
      var done = 0;
      foreach (var line in lines.Select(ReplaceVariables))
      {
        var variable = Variable.Match(line);
        ScriptAction action;
        if (variable.Success)
          ProgramLib.SetVariable(variable.Groups["name"].Value, variable.Groups["value"].Value.Trim().Trim('"'));
        else if (TryParseAction(line, out action))
        {
          if (!progress(category, line.Trim(), done++ * 100.0 / total))
            throw new OperationCanceledException();
          try
          {
            Run(action);
          }
          catch (Exception ex)
          {
            if (!ProgramLib.IgnoreErrors)
              throw;
            // Invoke wraps errors in TargetInvocationException, so the innermost message is the
            // action's own.
            while (ex.InnerException != null)
              ex = ex.InnerException;
            ProgramLib.TraceLine("Error ignored: " + ex.Message);
          }
        }
      }
    }

    static void Run(ScriptAction action)
    {
      // KernelActions is searched first, so its method wins over a SetupActions method of the same
      // name; names match ignoring case.
      var method = new[] { typeof(KernelActions), typeof(SetupActions) }
        .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
        .FirstOrDefault(m => m.Name.Equals(action.Name, StringComparison.OrdinalIgnoreCase)
          && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(Dictionary<string, string>) }));
      if (method == null)
        throw new Exception("Unknown action: " + action.Name);
      method.Invoke(null, new object[] { action.Parameters });
    }

    public static bool TryParseAction(string line, out ScriptAction action)
    {
      action = null;
      if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#") || Variable.IsMatch(line))
        return false;
      var tokens = Token.Matches(line.TrimEnd()).Cast<Match>().ToArray();
      // Matches cover the line only if their lengths sum to its length. For example, Copy from="a
      // b" to=c gives Copy with from and to.
      if (tokens.Sum(t => t.Length) != line.TrimEnd().Length || tokens[0].Groups["key"].Success)
        return false;
      action = new ScriptAction { Name = tokens[0].Groups["value"].Value, Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
      foreach (var token in tokens.Skip(1))
        action.Parameters[token.Groups["key"].Success ? token.Groups["key"].Value : Parameters.SingleKey] = token.Groups["value"].Value;
      return true;
    }

    /// <summary>
    /// Puts each %name% through ProgramLib.GetVariable; an unknown name stays as written.
    /// </summary>
    public static string ReplaceVariables(string line)
    {
      return line == null ? null : VariableRef.Replace(line, m => ProgramLib.GetVariable(m.Groups["name"].Value) ?? m.Value);
    }
  }
}
