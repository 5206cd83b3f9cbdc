// Stand-in for the product's desktop client (Soldevio.Desktop.exe), a host program not rebuilt
// here. It does the one job the setup wizard asks of it: "-save-user-data PATH" writes the user's
// personal linguistic data (the files under the user's application data folder "SOLDEVIO") into
// a zip at PATH.
using System;
using System.IO;
using System.IO.Compression;

namespace Soldevio.Desktop
{
	static class Program
	{
		static int Main(string[] args)
		{
			int i = Array.IndexOf(args, "-save-user-data");
			if (i < 0 || i + 1 >= args.Length)
			{
				Console.Error.WriteLine("usage: Soldevio.Desktop.exe -save-user-data PATH");
				return 1;
			}
			var zipPath = Path.GetFullPath(args[i + 1]);
			var userData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SOLDEVIO");
			Directory.CreateDirectory(userData);
			if (File.Exists(zipPath))
				File.Delete(zipPath);
			ZipFile.CreateFromDirectory(userData, zipPath);
			return 0;
		}
	}
}
