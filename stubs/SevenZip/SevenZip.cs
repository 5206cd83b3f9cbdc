// Stand-in for SevenZipSharp (namespace SevenZip), the managed wrapper of 7-Zip's 7z.dll: the
// members IOUtils calls. Extraction is handed to Debian's 7z program (package p7zip-full).
using System;
using System.Diagnostics;
using System.IO;

namespace SevenZip
{
	public static class SevenZipLibraryManager
	{
		public static bool IsLoaded { get; private set; }

		/// <summary>The 7z.dll path is not loaded here: the 7z program does the work.</summary>
		public static void LoadFrom(string libraryPath)
		{
			IsLoaded = true;
		}
	}

	public class ProgressEventArgs : EventArgs
	{
		public ProgressEventArgs(byte percentDone) { PercentDone = percentDone; }
		public byte PercentDone { get; private set; }
	}

	public class SevenZipExtractor : IDisposable
	{
		readonly string _archive = Path.GetTempFileName();

		public event EventHandler<ProgressEventArgs> Extracting;

		public SevenZipExtractor(Stream archiveStream)
		{
			using (var file = File.Create(_archive))
				archiveStream.CopyTo(file);
		}

		public void ExtractArchive(string directory)
		{
			var info = new ProcessStartInfo("7z", string.Format("x -y \"-o{0}\" \"{1}\"", directory, _archive))
			{
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
			};
			using (var process = Process.Start(info))
			{
				process.StandardOutput.ReadToEnd();
				var error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new IOException("7z failed: " + error.Trim());
			}
			if (Extracting != null)
				Extracting(this, new ProgressEventArgs(100));
		}

		public void Dispose()
		{
			File.Delete(_archive);
		}
	}
}
