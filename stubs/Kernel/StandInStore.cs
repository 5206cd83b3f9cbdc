// Stand-in for the translation kernel's SQL Server databases, not the product's kernel: one
// database is one JSON file, named after the connection string's Initial Catalog, in a folder for
// its Data Source under the folder that SOLDEVIO_STANDIN_DATA names (default: the temp folder).
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Soldevio.Data
{
	public class StandInStore
	{
		static readonly object _sync = new object();

		readonly string _path;
		readonly JObject _data;

		public static string Root
		{
			get
			{
				var root = Environment.GetEnvironmentVariable("SOLDEVIO_STANDIN_DATA");
				return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "soldevio-standin") : root;
			}
		}

		static string Part(DbConnectionStringBuilder builder, string key)
		{
			object value;
			return builder.TryGetValue(key, out value) ? Convert.ToString(value).Trim() : "";
		}

		static string Safe(string name)
		{
			return new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ',' ? '_' : c).ToArray());
		}

		/// <summary>The folder of the connection string's Data Source.</summary>
		public static string ServerFolder(string connectionString)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
			var server = Part(builder, "Data Source");
			return Path.Combine(Root, Safe(server == "" ? "local" : server));
		}

		public static string FileOf(string connectionString, string dbName = null)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
			var name = dbName ?? Part(builder, "Initial Catalog");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("The connection string names no database: " + connectionString);
			return Path.Combine(ServerFolder(connectionString), Safe(name) + ".json");
		}

		StandInStore(string path)
		{
			_path = path;
			_data = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
		}

		/// <summary>Opens the database of the connection string; a missing file opens empty.</summary>
		public static StandInStore Open(string connectionString, string dbName = null)
		{
			lock (_sync)
				return new StandInStore(FileOf(connectionString, dbName));
		}

		public bool Exists { get { return File.Exists(_path); } }

		/// <summary>The records of one kind, created on first use.</summary>
		public JArray Table(string name)
		{
			var table = _data[name] as JArray;
			if (table == null)
				_data[name] = table = new JArray();
			return table;
		}

		public T[] Read<T>(string name)
		{
			return Table(name).Select(x => x.ToObject<T>()).ToArray();
		}

		public void Add(string name, object record)
		{
			Table(name).Add(JToken.FromObject(record));
			Save();
		}

		public void Save()
		{
			lock (_sync)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_path));
				File.WriteAllText(_path, _data.ToString(Formatting.Indented));
			}
		}
	}
}
