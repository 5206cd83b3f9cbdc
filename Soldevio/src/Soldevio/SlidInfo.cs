/*
 * One row of the SlidExtensions table: a Slid with its short prefix and RFC-style prefix.
 */
using Soldevio.Remote;

namespace Soldevio
{
	public struct SlidInfo
	{
		public Slid Slid;
		public string Prefix;
		public string RFCPrefix;

		public SlidInfo(Slid Slid, string Prefix, string RFCPrefix)
		{
			this.Slid = Slid;
			this.Prefix = Prefix;
			this.RFCPrefix = RFCPrefix;
		}
	}
}
