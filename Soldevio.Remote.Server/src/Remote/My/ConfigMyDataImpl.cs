/*
 * Gives MyDataImpl an ApplicationProvider built from the "ApplicationServices" connection string
 * in the application configuration file. RemoteServer creates one for each format translation to
 * build per-topic data.
 */
using System.Configuration;

using Soldevio.Data;
using Soldevio.Data.DbsClient;

namespace Soldevio.Remote.My
{
	internal class ConfigMyDataImpl : MyDataImpl
	{
		internal static string AppConnectionString
		{
			get
			{
				return ConfigurationManager.ConnectionStrings["ApplicationServices"].ConnectionString;
			}
		}

		protected override ApplicationProvider GetApplicationProvider()
		{
			return new ApplicationProvider(AppConnectionString);
		}
	}
}
