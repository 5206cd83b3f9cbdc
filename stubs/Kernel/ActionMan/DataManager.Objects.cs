// Stand-in for the product's translation kernel, not the kernel itself: the DataManager calls of
// the administration tool (ActionMan). Each call records what it does in the JSON-file database
// (StandInStore) and the reads return what was recorded. An import records the object (name,
// direction, source file), never its content: there is no linguistic processing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Soldevio.Data.Services;
using Soldevio.Dbs.AppDb;
using Soldevio.Dbs.Core;
using Soldevio.Dbs.KernelDb;
using Soldevio.DbsCore.Data;
using Soldevio.Types;

namespace Soldevio.Data
{
	public partial class DataManager
	{
		static readonly Guid StandardPreprocessorId = new Guid("718F4D3A-1EB9-4109-8752-EBDD7A659E87");
		static readonly Guid SmilesPreprocessorId = new Guid("991B25FC-1FB5-4D03-833F-F3ECCEA185F5");

		Guid _userId = BuildinPrincipals.SystemId;

		public DataManager(Guid userId, string connectionString) : this(connectionString)
		{
			_userId = userId;
		}

		public Guid UserId { get { return _userId; } }

		#region Records
		T[] All<T>(string table)
		{
			return Open().Read<T>(table);
		}

		/// <summary>Adds the record, after removing the records that <paramref name="replaces"/> picks.</summary>
		void Put(string table, object record, Func<JToken, bool> replaces = null)
		{
			var store = Open();
			if (replaces != null)
				foreach (var old in store.Table(table).Where(replaces).ToArray())
					old.Remove();
			store.Add(table, record);
		}

		void Drop(string table, Func<JToken, bool> which)
		{
			var store = Open();
			foreach (var old in store.Table(table).Where(which).ToArray())
				old.Remove();
			store.Save();
		}

		static Func<JToken, bool> Is(string key, object value)
		{
			return x => string.Equals((string)x[key], Convert.ToString(value), StringComparison.OrdinalIgnoreCase);
		}

		static void CheckFile(string path)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException("File not found: " + path, path);
		}

		/// <summary>Records an import of a file or data that the stand-in does not read.</summary>
		void RecordImport(string kind, int dirId, string file, object details = null)
		{
			if (file != null)
				CheckFile(file);
			Put("Imports", new { Kind = kind, DirId = dirId, File = file, Details = details });
		}

		static string NameOf(ImportDataEvents events, string file)
		{
			var name = events != null && events.Name != null ? events.Name() : null;
			return string.IsNullOrEmpty(name) ? Path.GetFileName(file) : name;
		}
		#endregion

		#region Directions
		public DirectionInfo[] AllDirections { get { return GetDirectionsForUser(); } }

		public T GetDirectionInfo<T>(int dirId, Func<DirectionInfo, T> selector)
		{
			return selector(GetDirectionsForUser().First(x => x.Id == dirId));
		}

		public void RemoveDirection(int dirId, bool removeUnreferencedModels)
		{
			Drop("Directions", Is("Id", dirId));
			foreach (var table in new[] { "Topics", "TopicData", "DirectionServices", "DirectionCaps" })
				Drop(table, Is("DirId", dirId));
			if (removeUnreferencedModels)
				Drop("SmtModels", Is("DirId", dirId));
		}

		public void UpdateDirectionCaps(int dirId, DirectionCaps caps)
		{
			Put("DirectionCaps", new { DirId = dirId, Caps = caps.ToString() }, Is("DirId", dirId));
		}

		public SoldevioDataProvider SoldevioDataProvider { get { return new SoldevioDataProvider(this); } }

		public ApplicationInfo Application
		{
			get
			{
				var app = All<ApplicationInfo>("Application").FirstOrDefault();
				if (app == null)
					Put("Application", app = new ApplicationInfo { Guid = Guid.NewGuid() });
				return app;
			}
		}
		#endregion

		#region Topics
		public TopicInfo GetGeneralTopicInfo(int dirId)
		{
			return GetTopicsForUser(dirId).First(x => x.Name == TopicInfo.GeneralTopicName);
		}

		public TopicInfo[] InnerGetTopicsForUser(int dirId)
		{
			return GetTopicsForUser(dirId);
		}

		public TopicInfo[] GetOwnerTopics(int dirId, Guid owner)
		{
			return GetTopicsForUser(dirId).Where(x => x.Owner == owner).ToArray();
		}

		public TopicInfo[] GetTopicsInfo(int dirId, Guid[] topics)
		{
			return GetTopicsForUser(dirId).Where(x => topics.Contains(x.Guid)).ToArray();
		}

		public void SetTopicInfo(TopicInfo info)
		{
			Put("Topics", info, Is("Guid", info.Guid));
		}

		/// <summary>The recorded data of the topic; lists that were never set read as empty.</summary>
		public TopicData GetTopicData(int dirId, Guid topic)
		{
			var record = Open().Table("TopicData").FirstOrDefault(x => (int)x["DirId"] == dirId && Is("Topic", topic)(x));
			var data = record == null ? new TopicData() : record["Data"].ToObject<TopicData>();
			data.Dictionaries = data.Dictionaries ?? new Guid[0];
			data.Memories = data.Memories ?? new Guid[0];
			data.Preprocessors = data.Preprocessors ?? new PreprocessorData[0];
			data.Settings = data.Settings ?? new Properties();
			return data;
		}

		/// <summary>Changes only the members that the update sets; a null member keeps the recorded one.</summary>
		public void UpdateTopicData(int dirId, Guid topic, TopicData data)
		{
			var stored = GetTopicData(dirId, topic);
			data = new TopicData {
				Dictionaries = data.Dictionaries ?? stored.Dictionaries, Memories = data.Memories ?? stored.Memories,
				Preprocessors = data.Preprocessors ?? stored.Preprocessors, Rules = data.Rules ?? stored.Rules, Settings = data.Settings ?? stored.Settings
			};
			Put("TopicData", new { DirId = dirId, Topic = topic, Data = data }, x => (int)x["DirId"] == dirId && Is("Topic", topic)(x));
		}

		/// <summary>The direction's rules with their default values, as recorded in the Rules table.</summary>
		public TransRuleSelectedValue[] GetTopicDefaultRules(int dirId)
		{
			return Open().Table("Rules").Where(Is("DirId", dirId)).Select(x => x.ToObject<TransRuleSelectedValue>()).ToArray();
		}

		/// <summary>The topic's rules whose value is not the direction's default.</summary>
		public TransRuleSelectedValue[] GetDiffRules(int dirId, TopicData data)
		{
			var defaults = GetTopicDefaultRules(dirId);
			return (data.Rules ?? new TransRuleSelectedValue[0])
				.Where(r => !defaults.Any(d => d.RuleId == r.RuleId && d.ValueId == r.ValueId)).ToArray();
		}

		public InnerTopicInfo[] GetInnerTopics(int dirId)
		{
			return All<InnerTopicInfo>("InnerTopics").Where(x => x.DirId == dirId || x.DirId == 0).ToArray();
		}

		/// <summary>Records the file's inner topics (domains) as one, named after the file, for every direction.</summary>
		public InnerTopicInfo[] ImportInnerTopics(string path, DataManager edDataManager)
		{
			CheckFile(path);
			var info = new InnerTopicInfo { Guid = Guid.NewGuid(), Name = Path.GetFileNameWithoutExtension(path), File = path };
			Put("InnerTopics", info, Is("File", path));
			return new[] { info };
		}

		public TextTypeInfo[] GetTextTypes(int dirId)
		{
			return All<UniversalTextTypeInfo>("TextTypes").Where(x => x.DirId == dirId || x.DirId == 0).ToArray();
		}

		public TextTypeInfo[] ImportTextTypesAllData(string path)
		{
			CheckFile(path);
			var info = new UniversalTextTypeInfo { Guid = Guid.NewGuid(), Name = Path.GetFileNameWithoutExtension(path), File = path };
			Put("TextTypes", info, Is("File", path));
			return new[] { info };
		}
		#endregion

		#region Dictionaries and memories
		public DictionaryInfo ImportDictionary(int dirId, string file, ImportDataEvents events)
		{
			CheckFile(file);
			var info = new DictionaryInfo { Guid = Guid.NewGuid(), DirId = dirId, Name = NameOf(events, file), File = file };
			Put("Dictionaries", info);
			return info;
		}

		public DictionaryInfo[] GetDictionaries(int dirId)
		{
			return All<DictionaryInfo>("Dictionaries").Where(x => x.DirId == dirId).ToArray();
		}

		public DictionaryInfo[] GetDictionariesForUser(int dirId)
		{
			return GetDictionaries(dirId);
		}

		public DictionaryInfo[] InnerGetDictionariesForUser(int dirId)
		{
			return GetDictionaries(dirId);
		}

		public DictionaryInfo[] InnerGetDictionariesInfo(int dirId, Guid[] ids)
		{
			return GetDictionaries(dirId).Where(x => ids.Contains(x.Guid)).ToArray();
		}

		public void SetDictionaryInfo(DictionaryInfo info)
		{
			Put("Dictionaries", info, Is("Guid", info.Guid));
		}

		public MemoryInfo ImportMemory(int dirId, string file, ImportDataEvents events)
		{
			CheckFile(file);
			var info = new MemoryInfo { Guid = Guid.NewGuid(), DirId = dirId, Name = NameOf(events, file), File = file };
			Put("Memories", info);
			return info;
		}

		public MemoryInfo ImportMemory(int dirId, object file, MemoryConverterFormat format, ImportDataEvents events)
		{
			CheckFile(Convert.ToString(file));
			var info = new MemoryInfo { Guid = Guid.NewGuid(), DirId = dirId, Name = NameOf(events, file.ToString()), File = file.ToString(), Format = format.ToString() };
			Put("Memories", info);
			return info;
		}

		public MemoryInfo[] GetMemories(int dirId)
		{
			return All<MemoryInfo>("Memories").Where(x => x.DirId == dirId).ToArray();
		}

		public MemoryInfo[] GetMemoriesForUser(int dirId)
		{
			return GetMemories(dirId);
		}

		public MemoryInfo[] InnerGetMemoriesForUser(int dirId)
		{
			return GetMemories(dirId);
		}

		public MemoryInfo[] InnerGetMemoriesInfo(int dirId, Guid[] ids)
		{
			return GetMemories(dirId).Where(x => ids.Contains(x.Guid)).ToArray();
		}

		public void SetMemoryInfo(MemoryInfo info)
		{
			Put("Memories", info, Is("Guid", info.Guid));
		}

		/// <summary>The records of the memories whose original matches the text, white space normalized.</summary>
		public MemoryPiece[] FindRecords(string original, string translation, RecordSearchModes modes, Guid[] memories, int dirId, Properties options)
		{
			var text = MemorySearchUtils.Normalize(original);
			return Open().Table("MemoryRecords")
				.Where(x => (int)x["DirId"] == dirId && memories.Any(m => Is("MemoryId", m)(x)))
				.Select(x => new MemoryPiece { MemoryId = (Guid)x["MemoryId"], rd = x.ToObject<MemoryRecordData>() })
				.Where(x => MemorySearchUtils.Normalize(x.rd.Original) == text)
				.ToArray();
		}

		public void DeleteMemoryRecord(int dirId, Guid memory, long originalCrc64, string originalMD5)
		{
			Drop("MemoryRecords", x => (int)x["DirId"] == dirId && Is("MemoryId", memory)(x)
				&& Murmur3.ComputerHash(MemorySearchUtils.Normalize((string)x["Original"])) == originalCrc64
				&& Soldevio.Data.Crypt.Md5.Hash((string)x["Original"]) == originalMD5);
		}

		public void ImportFlex(int dirId, string path) { RecordImport("Flex", dirId, path); }

		public void ImportSynonymicSetDict(string path, Slid lang) { RecordImport("SynonymicSetDict", 0, path, lang.ToString()); }

		public void SetupEDAlphaList(int dirId, string path) { RecordImport("EDAlphaList", dirId, path); }

		public void ImportBasicOntologyFromFile(string path) { RecordImport("BasicOntology", 0, path); }

		public void ImportUserOntologyFromFile(string path) { RecordImport("UserOntology", 0, path); }

		public void ImportRules(int dirId, int langCode, string path) { RecordImport("Rules", dirId, path, langCode); }

		public void ImportWwtClasses(int dirId, int langCode, string path) { RecordImport("WwtClasses", dirId, path, langCode); }

		public void ImportLingData(string name, byte[] data)
		{
			Put("Imports", new { Kind = "LingData", Name = name, Size = data.Length });
		}
		#endregion

		#region Permissions, roles, users, localized strings
		void Share(ObjectType type, int dirId, Guid id, ObjectPermissionType permission, Guid[] principals)
		{
			foreach (var principal in principals)
				Put("Permissions", new { Type = type.ToString(), DirId = dirId, ObjectId = id, Permission = permission.ToString(), Principal = principal },
					x => Is("Type", type)(x) && (int)x["DirId"] == dirId && Is("ObjectId", id)(x) && Is("Principal", principal)(x));
		}

		public void ShareDirection(int dirId, ObjectPermissionType permission, Guid[] principals) { Share(ObjectType.Dirrection, dirId, Guid.Empty, permission, principals); }

		public void ShareTopic(int dirId, Guid id, ObjectPermissionType permission, Guid[] principals) { Share(ObjectType.Topic, dirId, id, permission, principals); }

		public void ShareDictionary(int dirId, Guid id, ObjectPermissionType permission, Guid[] principals) { Share(ObjectType.Dictionary, dirId, id, permission, principals); }

		public void ShareMemory(int dirId, Guid id, ObjectPermissionType permission, Guid[] principals) { Share(ObjectType.Memory, dirId, id, permission, principals); }

		public void SharePreprocessor(Guid id, ObjectPermissionType permission, Guid[] principals) { Share(ObjectType.Preprocessor, 0, id, permission, principals); }

		public void ShareXmlTranslationRule(Guid id, ObjectPermissionType permission, Guid[] principals) { Share(ObjectType.XMLTranslationRule, 0, id, permission, principals); }

		public RoleInfo[] GetRoles() { return All<RoleInfo>("Roles"); }

		public bool RoleExists(string name) { return GetRoles().Any(x => x.Name == name); }

		public void CreateRole(RoleInfo role) { Put("Roles", role); }

		public UserInfo[] EnumAllUsers() { return All<UserInfo>("Users"); }

		public UserInfo[] GetUserInfos(Guid[] ids) { return EnumAllUsers().Where(x => ids.Contains(x.Guid)).ToArray(); }

		public void AddOrUpdateLocalizedString(string language, string key, string value)
		{
			Put("LocalizedStrings", new { Language = language, Key = key, Value = value }, x => Is("Language", language)(x) && Is("Key", key)(x));
		}

		public XmlTranslationRuleInfo[] GetXmlTranslationRulesInfo() { return All<XmlTranslationRuleInfo>("XmlTranslationRules"); }
		#endregion

		#region Services and models
		public ServiceInfo[] GetServicesInfo() { return All<ServiceInfo>("Services"); }

		public void AddService(Guid id, string name, bool isSmt, ServiceData data)
		{
			Put("Services", new { Id = id, Name = name, IsSmt = isSmt, Data = data });
		}

		public ServiceData GetServiceData(Guid id)
		{
			return Open().Table("Services").First(Is("Id", id))["Data"].ToObject<ServiceData>();
		}

		public void UpdateServiceData(Guid id, ServiceData data)
		{
			var info = GetServicesInfo().First(x => x.Id == id);
			Put("Services", new { Id = id, Name = info.Name, IsSmt = info.IsSmt, Data = data }, Is("Id", id));
		}

		public ServiceInfo[] GetDirectionServices(int dirId)
		{
			var ids = Open().Table("DirectionServices").Where(Is("DirId", dirId)).Select(x => (Guid)x["ServiceId"]).ToArray();
			return GetServicesInfo().Where(x => ids.Contains(x.Id)).ToArray();
		}

		public void AddDirectionService(int dirId, Guid serviceId, bool enabled)
		{
			Put("DirectionServices", new { DirId = dirId, ServiceId = serviceId, Enabled = enabled });
		}

		public SmtModelInfo[] GetSmtModels() { return All<SmtModelInfo>("SmtModels"); }

		public void AddSmtModel(SmtModelInfo info) { Put("SmtModels", info, Is("Guid", info.Guid)); }

		public void RemoveSmtModel(Guid id)
		{
			Drop("SmtModels", Is("Guid", id));
			Drop("SmtModelData", Is("Model", id));
		}

		public SmtModelData GetSmtModelData(Guid id)
		{
			var record = Open().Table("SmtModelData").FirstOrDefault(Is("Model", id));
			return record == null ? new SmtModelData { StorageCs = "" } : SmtModelData.FromBytesArray((byte[])record["Data"]);
		}

		internal void SetSmtModelData(Guid id, byte[] data)
		{
			Put("SmtModelData", new { Model = id, Data = data }, Is("Model", id));
		}

		/// <summary>Records the archive's size; the model's storage is this database.</summary>
		public void ImportSmtModelArchive(Guid id, string name, Stream archive)
		{
			if (!GetSmtModels().Any(x => x.Guid == id))
				throw new InvalidOperationException("Unknown SMT model: " + id);
			long size = 0;
			var buffer = new byte[81920];
			for (int read; (read = archive.Read(buffer, 0, buffer.Length)) > 0; )
				size += read;
			SetSmtModelData(id, new SmtModelData { StorageCs = ConnectionString, ArchiveSize = size }.ToBytesArray());
		}

		public void AddSmtModelService(Guid model, Guid service)
		{
			Put("SmtModelServices", new { Model = model, Service = service }, x => Is("Model", model)(x) && Is("Service", service)(x));
		}

		public SmtModelInfo[] GetPostEditModels(int dirId)
		{
			return All<SmtModelInfo>("PostEditModels").Where(x => x.DirId == dirId).ToArray();
		}

		public NmtModelInfo[] GetNmtModels() { return All<NmtModelInfo>("NmtModels"); }
		#endregion

		#region Preprocessors, parsers, IF converters
		static string KernelFolder(string name)
		{
			return Path.Combine(Resolver.SoldevioRootFolder, "Kernel", name);
		}

		public PreprocessorInfo[] GetPreprocessorsInfo() { return All<PreprocessorInfo>("Preprocessors"); }

		public byte[] GetPreprocessorData(Guid id)
		{
			var info = GetPreprocessorsInfo().FirstOrDefault(x => x.Guid == id);
			return info == null ? null : info.Data;
		}

		public void CreateDefaultPreprocessors()
		{
			var known = GetPreprocessorsInfo();
			if (!known.Any(x => x.Guid == StandardPreprocessorId))
				Put("Preprocessors", new PreprocessorInfo { Guid = StandardPreprocessorId, Name = "Standard" });
			if (!known.Any(x => x.Guid == SmilesPreprocessorId))
				Put("Preprocessors", new PreprocessorInfo { Guid = SmilesPreprocessorId, Name = "Smiles" });
		}

		/// <summary>Records each file of the kernel's Preprocessors folder that is not recorded yet.</summary>
		public void AddPreprocessorsFromFolder()
		{
			var folder = KernelFolder("Preprocessors");
			if (!Directory.Exists(folder))
				return;
			var known = GetPreprocessorsInfo();
			foreach (var file in Directory.GetFiles(folder).Where(f => !known.Any(x => x.File == f)))
				Put("Preprocessors", new PreprocessorInfo { Guid = Guid.NewGuid(), Name = Path.GetFileNameWithoutExtension(file), File = file });
		}

		public void AddParsers(ParserInfo[] parsers)
		{
			foreach (var parser in parsers)
				Put("Parsers", parser, x => (int)x["Id"] == parser.Id && (int)x["DirId"] == parser.DirId);
		}

		public void AddIFConvertersFromFileName(string file)
		{
			Put("IFConverters", new { Name = Path.GetFileNameWithoutExtension(file), File = Path.GetFileName(file) }, Is("File", Path.GetFileName(file)));
		}

		public void AddIFConvertersFromFolder(string folder)
		{
			foreach (var file in Directory.GetFiles(folder, "*.dll"))
				AddIFConvertersFromFileName(file);
		}

		/// <summary>The known converters are those of the kernel's IFConverters folder.</summary>
		public void AddIFConvertersFromKnown()
		{
			var folder = KernelFolder("IFConverters");
			if (Directory.Exists(folder))
				AddIFConvertersFromFolder(folder);
		}

		public void RemoveIFConvertersByFileName(string file)
		{
			Drop("IFConverters", Is("File", Path.GetFileName(file)));
		}
		#endregion
	}
}

namespace Soldevio.Dbs.Core
{
	/// <summary>The lower-level access to the database of a DataManager.</summary>
	public class SoldevioDataProvider
	{
		readonly Soldevio.Data.DataManager _manager;

		internal SoldevioDataProvider(Soldevio.Data.DataManager manager)
		{
			_manager = manager;
		}

		public string GetDirectionCaps(int dirId)
		{
			var record = Soldevio.Data.StandInStore.Open(_manager.ConnectionString).Table("DirectionCaps").FirstOrDefault(x => (int)x["DirId"] == dirId);
			return record == null ? "" : (string)record["Caps"];
		}

		public void SetSmtModelData(Guid id, byte[] data)
		{
			_manager.SetSmtModelData(id, data);
		}

		public PreprocessorInfo[] GetPreprocessorsByIds(Guid[] ids)
		{
			return _manager.GetPreprocessorsInfo().Where(x => ids.Contains(x.Guid)).ToArray();
		}
	}
}
