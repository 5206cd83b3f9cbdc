using System;
using System.Collections.Generic;
using System.IO;

namespace ActionMan
{
	/// <summary>
	/// Script actions of the setup itself, beside the kernel's in KernelActions.
	/// </summary>
	public static class SetupActions
	{
		/// <summary>
		/// Sets RootFolder: the "folder" parameter, or else the product's folder under Program Files
		/// (ProgramFiles\SOLDEVIO, then ProductFamily\ProductVersion when a product was chosen).
		/// </summary>
		public static void AutosetRootFolder(Dictionary<string, string> prms)
		{
			ProgramLib.RootFolder = Parameters.GetOptional(prms, "folder", null) ?? PathEx.Combine(ProgramLib.ProgramFiles, "SOLDEVIO",
				ProgramLib.GetVariable("ProductFamily"), ProgramLib.GetVariable("ProductVersion"));
		}

		/// <summary>
		/// Sets DataFolder: the "folder" parameter, or else the product's folder under the common
		/// application data folder, beside the log.
		/// </summary>
		public static void AutosetDataFolder(Dictionary<string, string> prms)
		{
			ProgramLib.DataFolder = Parameters.GetOptional(prms, "folder", null) ?? PathEx.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"SOLDEVIO", ProgramLib.GetVariable("ProductFamily"), ProgramLib.GetVariable("ProductVersion"));
		}

		/// <summary>
		/// Throws NotEnoughDiskSpaceException when the drive of RootFolder has less free space than
		/// "spaceneeded", both in megabytes.
		/// </summary>
		public static void CheckDiskSpace(Dictionary<string, string> prms)
		{
			var needed = int.Parse(Parameters.Get(prms, "spaceneeded"));
			var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(ProgramLib.RootFolder)));
			var available = (int)(drive.AvailableFreeSpace / (1024 * 1024));
			if (available < needed)
				throw new NotEnoughDiskSpaceException(drive.Name, available, needed);
		}
	}
}
