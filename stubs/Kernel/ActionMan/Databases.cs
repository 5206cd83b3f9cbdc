// Stand-in for the product's translation kernel, not the kernel itself: its SQL Server databases
// are JSON files (see StandInStore). Setting up a database creates its file, deleting removes it; a
// backup is a copy in the server folder's Backup folder, and a restore copies a backup back.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Soldevio.Data.Database;

namespace Soldevio.Data
{
	public partial class DataManager
	{
		public static bool IsDbExists(string connectionString, string dbName)
		{
			return File.Exists(StandInStore.FileOf(connectionString, dbName));
		}

		public static void SetupDb(string connectionString, string dbName, SoldevioDbType type)
		{
			var store = StandInStore.Open(connectionString, dbName);
			store.Table("Database").Add(JToken.FromObject(new { Name = dbName, Type = type.ToString() }));
			store.Save();
		}

		public static void DeleteDb(string connectionString, string dbName)
		{
			File.Delete(StandInStore.FileOf(connectionString, dbName));
		}
	}

	/// <summary>The remote data server that the stand-in cannot reach.</summary>
	public class RawDataManager
	{
		public RawDataManager(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; private set; }

		public void SyncDataTRRU(bool force, string[] languages)
		{
			throw new WebException("The remote data server could not be reached", WebExceptionStatus.NameResolutionFailure);
		}
	}
}

namespace Soldevio.Data.DbsClient
{
	public static class Dbs16Provider
	{
		const string BackupExtension = ".bak";

		static string BackupFolder(string connectionString)
		{
			return Path.Combine(StandInStore.ServerFolder(connectionString), "Backup");
		}

		public static void Backup(string connectionString, string dbName)
		{
			Directory.CreateDirectory(BackupFolder(connectionString));
			File.Copy(StandInStore.FileOf(connectionString, dbName), Path.Combine(BackupFolder(connectionString), dbName + BackupExtension), true);
		}

		public static string[] GetBackupedFiles(string connectionString)
		{
			var folder = BackupFolder(connectionString);
			return Directory.Exists(folder) ? Directory.GetFiles(folder, "*" + BackupExtension) : new string[0];
		}

		/// <summary>Replaces the database with the backup, which must be a database file.</summary>
		public static void Restore(string connectionString, string dbName, string backupPath)
		{
			JObject.Parse(File.ReadAllText(backupPath));
			var file = StandInStore.FileOf(connectionString, dbName);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.Copy(backupPath, file, true);
		}
	}
}
