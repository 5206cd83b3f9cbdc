// Stand-in for the translation kernel's user data of a topic ("my data"), not the product's
// kernel: it names the direction, the topic and the application database they come from.
using System;
using Soldevio.Data.DbsClient;

namespace Soldevio.Data
{
	public partial class MyData
	{
		public int DirId { get; set; }

		public Guid Topic { get; set; }

		public ApplicationProvider Application { get; set; }
	}

	public abstract partial class MyDataImpl
	{
		protected abstract ApplicationProvider GetApplicationProvider();

		public MyData MakeMyDataForTopic(DataManager dataManager, int dirId, Guid topic)
		{
			return new MyData { DirId = dirId, Topic = topic, Application = GetApplicationProvider() };
		}
	}
}

namespace Soldevio.Data.DbsClient
{
	/// <summary>Stand-in for the client of the application (users and their data) database.</summary>
	public partial class ApplicationProvider
	{
		public ApplicationProvider(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; private set; }
	}
}
