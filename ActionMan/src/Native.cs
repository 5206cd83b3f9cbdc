using System.Runtime.InteropServices;

namespace ActionMan
{
  public static class Native
  {
    /// <summary>Gives the process a console window (kernel32; on Mono see ActionMan.exe.config).</summary>
    [DllImport("kernel32")]
    public static extern bool AllocConsole();
  }
}
