// Stand-in for the translation kernel's DataManager, not the product's kernel: it records
// directions and topics in the JSON-file database of its connection string (see StandInStore).
using System;
using System.Linq;

namespace Soldevio.Data
{
	public partial class DataManager
	{
		public DataManager(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; private set; }

		/// <summary>Opens the database afresh, so that writes of other processes are seen.</summary>
		protected StandInStore Open()
		{
			return StandInStore.Open(ConnectionString);
		}

		public DirectionInfo[] GetDirectionsForUser()
		{
			return Open().Read<DirectionInfo>("Directions");
		}

		public TopicInfo[] GetTopicsForUser(int dirId)
		{
			return Open().Read<TopicInfo>("Topics").Where(x => x.DirId == dirId).ToArray();
		}

		public void SetupDirection(int dirId, DirectionOrigin origin)
		{
			var store = Open();
			var table = store.Table("Directions");
			foreach (var old in table.Where(x => (int)x["Id"] == dirId).ToArray())
				old.Remove();
			store.Add("Directions", new DirectionInfo { Id = dirId, Name = SlidExtensions.DirIdToHumanInfo(dirId), Origin = origin });
		}

		public void CreateTopic(TopicInfo info)
		{
			Open().Add("Topics", info);
		}

		/// <summary>The stand-in has no licence server: the check always fails.</summary>
		public bool TryCheckLicense(out LicenseState state, out DateTime expireDate)
		{
			state = LicenseState.NotActivated;
			expireDate = DateTime.MinValue;
			return false;
		}
	}
}
