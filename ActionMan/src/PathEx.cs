using System.IO;
using System.Linq;

namespace ActionMan
{
  public static class PathEx
  {
    /// <summary>
    /// Path.Combine that skips null or empty parts and keeps a later part that starts with a
    /// separator under the parts before it, so ("C:\A", "\B") gives "C:\A\B".
    /// </summary>
    public static string Combine(params string[] parts)
    {
      return parts.Where(x => !string.IsNullOrEmpty(x)).Aggregate((a, b) => Path.Combine(a, b.TrimStart('\\', '/')));
    }
  }
}
