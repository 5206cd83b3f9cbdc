using System.IO;

namespace ActionMan
{
  public static class Encryptor
  {
    /// <summary>Reads a script's lines as they stand; nothing is decoded.</summary>
    public static string[] ReadAllLines(string path)
    {
      return File.ReadAllLines(path);
    }
  }
}
