/*
 * File-system helpers for an installer-style tool: copying, moving, deleting and sizing folders,
 * clearing read-only flags, widening Windows access rules, making temp folders, reading host
 * resources and extracting 7-Zip archives. CopyFolder and CopyFileWithCheck chain together, and
 * each copied file also has its read-only flag and zone identifier cleared. MoveFolder relies on
 * DeleteFolder and ResetInheritance. The 7-Zip native library is loaded once per process under a
 * shared lock before any extraction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using SevenZip;
using System.Threading;

namespace ActionMan
{
  public class IOUtils
	{
    /// <summary>
    /// Guards the one-time load of the 7-Zip native library.
    /// </summary>
    private static Object SevenZipLocker = new Object();

    /// <summary>
    /// With rec set, every subfolder is created first, so files can then be copied into it. Without
    /// rec, only top-level files are copied and no folders are created. Destination paths come from
    /// replacing src with dst in each source path.
    /// </summary>
    public static void CopyFolder(string src, string dst, bool rec)
    {
      if (rec)
      {
        foreach (string dirPath in Directory.GetDirectories(src, "*", SearchOption.AllDirectories))
          if (!Directory.Exists(dirPath.Replace(src, dst)))
            Directory.CreateDirectory(dirPath.Replace(src, dst));
      }
      foreach (string filePath in Directory.GetFiles(src, "*.*", rec ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
      {
        string dstFilePath = filePath.Replace(src, dst);
        CopyFileWithCheck(filePath, dstFilePath);
      }
    }

    public static bool CopyFileWithCheck(string src, string dst)
    {
      if (File.Exists(dst) && File.Exists(src))
      {
        if (Path.GetExtension(dst).EndsWith("dll", StringComparison.InvariantCultureIgnoreCase) || Path.GetExtension(dst).EndsWith("exe", StringComparison.InvariantCultureIgnoreCase))
        {
          FileVersionInfo verInfoDst = FileVersionInfo.GetVersionInfo(dst);
          FileVersionInfo verInfoSrc = FileVersionInfo.GetVersionInfo(src);
          Version verSrc = new Version(string.Format("{0}.{1}.{2}.{3}", verInfoSrc.FileMajorPart, verInfoSrc.FileMinorPart, verInfoSrc.FileBuildPart, verInfoSrc.FilePrivatePart));
          Version verDst = new Version(string.Format("{0}.{1}.{2}.{3}", verInfoDst.FileMajorPart, verInfoDst.FileMinorPart, verInfoDst.FileBuildPart, verInfoDst.FilePrivatePart));
          if (verSrc < verDst)
            return false;
        }
      }
      // Clearing read-only first lets the overwrite succeed. Clearing it again afterwards drops a
      // read-only flag carried over from the source.
      MakeNotReadOnly(dst);
      File.Copy(src, dst, true);
      MakeNotReadOnly(dst);
      //http://www.pinvoke.net/default.aspx/urlmon_dll/IsFileSourceSafe.html
      RemoveFileZoneIdentifier(dst);
      return true;
    }

    /// <summary>
    /// The target is removed first because Directory.Move fails when the destination exists. The
    /// moved tree then takes inherited permissions and loses read-only flags.
    /// </summary>
    public static void MoveFolder(string src, string dst)
    {
      DeleteFolder(dst);
      Directory.Move(src, dst);
      ResetInheritance(dst);
      foreach (string path in Directory.GetFiles(dst, "*.*", SearchOption.AllDirectories))
        MakeNotReadOnly(path);
    }

    public static void DeleteFolder(string path)
    {
      if (!Directory.Exists(path))
        return;
      DirectoryInfo dirInfo = new DirectoryInfo(path);
      // Read-only files would otherwise make the recursive delete fail.
      foreach (FileInfo fileInfo in dirInfo.GetFiles("*", SearchOption.AllDirectories))
        fileInfo.Attributes = FileAttributes.Normal;
      dirInfo.Delete(true);
    }

    public static void ResetInheritance(string path)
    {
      // Unix file modes have no Windows access rules to reset or grant (here or below).
      if (Environment.OSVersion.Platform == PlatformID.Unix) return;
      FileSecurity fSecurity = File.GetAccessControl(path);
      // Turning protection off makes the item inherit rules from its parent again. The second
      // false has no effect when protection is off.
      fSecurity.SetAccessRuleProtection(false, false);
      File.SetAccessControl(path, fSecurity);
    }

    public static void SetAccessToEveryone(string path)
    {
      if (Environment.OSVersion.Platform == PlatformID.Unix) return;
      if (Directory.Exists(path))
      {
        DirectoryInfo dInfo = new DirectoryInfo(path);
        DirectorySecurity dSecurity = dInfo.GetAccessControl();
        SecurityIdentifier everyoneId = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        // The first rule covers the folder itself. The inherit-only rule applies the same full
        // control to every subfolder and file beneath it.
        FileSystemAccessRule folderRule = new FileSystemAccessRule(everyoneId, FileSystemRights.FullControl, AccessControlType.Allow);
        FileSystemAccessRule childrenRule = new FileSystemAccessRule(everyoneId, FileSystemRights.FullControl,
              InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
        dSecurity.AddAccessRule(folderRule);
        dSecurity.AddAccessRule(childrenRule);
        dInfo.SetAccessControl(dSecurity);
      }
      else if (File.Exists(path))
      {
        FileInfo fInfo = new FileInfo(path);
        FileSecurity fSecurity = fInfo.GetAccessControl();
        SecurityIdentifier everyoneId = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        FileSystemAccessRule newRule = new FileSystemAccessRule(everyoneId, FileSystemRights.FullControl, AccessControlType.Allow);
        fSecurity.AddAccessRule(newRule);
        fInfo.SetAccessControl(fSecurity);
      }
      else
        throw new FileNotFoundException(path);
    }

    public static void MakeNotReadOnly(string path)
    {
      if (File.Exists(path))
      {
        FileInfo fi = new FileInfo(path);
        fi.IsReadOnly = false;
      }
    }

    /// <summary>
    /// Returns the first host resource whose name contains the given text, ignoring case, or null
    /// when none matches or any error occurs. The caller must dispose the stream.
    /// </summary>
    public static Stream GetHostResourceStream(string name)
    {
      try
      {
        string[] names = Support.HostAssembly.GetManifestResourceNames();
        if (names == null) return null;
        string matchedName = Support.HostAssembly.GetManifestResourceNames().FirstOrDefault(x => x.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) >= 0);
        if (matchedName == null) return null;
        return Support.HostAssembly.GetManifestResourceStream(matchedName);
      }
      catch
      { }
      return null;
    }

    /// <summary>
    /// Sums file lengths in bytes, recursing into every subfolder.
    /// </summary>
    public static long CalculateFolderSize(string path)
    {
      long size = 0;
      DirectoryInfo root = new DirectoryInfo(path);

      foreach (FileInfo f in root.GetFiles())
        size += f.Length;

      foreach (DirectoryInfo d in root.GetDirectories())
        size += CalculateFolderSize(d.FullName);

      return size;
    }

    public static string GetTempFolder()
    {
      string tmp_folder;
      // Keeps drawing random names until one is free, then creates that folder.
      do
      {
        tmp_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      } while (Directory.Exists(tmp_folder));

      Directory.CreateDirectory(tmp_folder);
      return tmp_folder;
    }

    /// <summary>
    /// Strips the zone identifier that marks a file as downloaded. Files in the local-machine zone,
    /// or ones that cannot be opened for access, are left as they are. Any other failure is
    /// swallowed, and the COM objects are released in every case.
    /// </summary>
    public static void RemoveFileZoneIdentifier(string filename)
    {
      IPersistFile persistFile = null;
      IZoneIdentifier zoneId = null;
      try
      {
        persistFile = new PersistentZoneIdentifier() as IPersistFile;
        URLZONE zone;

        try
        {
          // STGM_READWRITE | STGM_SHARE_EXCLUSIVE
          persistFile.Load(filename, 0x12);

          zoneId = persistFile as IZoneIdentifier;
          zoneId.GetId(out zone);
        }
        catch (FileNotFoundException)
        {
          zone = URLZONE.PREDEFINED_MIN;
        }
        catch (UnauthorizedAccessException)
        {
          zone = URLZONE.INVALID;
        }

        if (zone == URLZONE.LOCAL_MACHINE
          || zone == URLZONE.INVALID)
        {
          return;
        }

        zoneId.Remove();

        persistFile.Save(filename, true);
      }
      catch
      {
        return;
      }
      finally
      {
        if (persistFile != null) Marshal.ReleaseComObject(persistFile);
        if (zoneId != null) Marshal.ReleaseComObject(zoneId);
      }
    }


    // must be called to avoid concurrent sevenzip extracting
    static void SevenZipEnsureLoaded()
    {
      if (SevenZipLibraryManager.IsLoaded) return;
      lock (SevenZipLocker)
      {
        if (SevenZipLibraryManager.IsLoaded) return;
        SevenZipLibraryManager.LoadFrom(Path.Combine(Path.GetDirectoryName(Support.SelfAssembly.Location), "7z.dll"));
      }
    }

    /// <summary>
    /// The progress callback is optional and receives the percentage done. The archive stream stays
    /// owned by the caller.
    /// </summary>
    public static void SevenZipExtract(Stream archive, string folder, Action<int> progress)
    {
      SevenZipEnsureLoaded();
      using (var extractor = new SevenZipExtractor(archive))
      {
        extractor.Extracting += (s, e) =>
          {
            if (progress != null)
              progress(e.PercentDone);
          };
        extractor.ExtractArchive(folder);
      }
    }
  }
}
