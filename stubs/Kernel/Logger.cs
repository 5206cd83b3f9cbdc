// Stand-in for the translation kernel's log, not the product's kernel: it writes to standard
// error only, since a server's standard output carries its port.
using System;

namespace Soldevio.Logging
{
	public static partial class Logger
	{
		public static void Write(Exception ex)
		{
			Console.Error.WriteLine(ex);
		}
	}
}
