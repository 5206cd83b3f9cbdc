using System.Runtime.InteropServices;

namespace ActionMan
{
  /// <summary>
  /// COM interop declarations of the Windows shell's zone identifier (the Zone.Identifier stream
  /// of a downloaded file), used by IOUtils.RemoveFileZoneIdentifier.
  /// </summary>
  [ComImport, Guid("0968e258-16c7-4dba-aa86-462dd61e31a3")]
  public class PersistentZoneIdentifier
  {
  }

  [ComImport, Guid("cd45f185-1b21-48e2-967b-ead743a8914e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IZoneIdentifier
  {
    void GetId(out URLZONE pdwZone);
    void SetId(URLZONE dwZone);
    void Remove();
  }

  public enum URLZONE
  {
    INVALID = -1,
    PREDEFINED_MIN = 0,
    LOCAL_MACHINE = 0,
    INTRANET = 1,
    TRUSTED = 2,
    INTERNET = 3,
    UNTRUSTED = 4
  }
}
