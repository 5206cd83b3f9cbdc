/*
 * Maintenance actions that each read string parameters from a dictionary and drive the shared
 * DataManager, or EDDataManager when the db parameter selects ED. They set up translation
 * directions and cross directions, attach services and parsers, and import dictionaries,
 * translation memories, ontologies and rule files. They also do regex bulk replacement in config
 * files, SMT model storage strings and service addresses, and back up, restore, create or delete
 * databases. Batch importers reuse the single-file importers by overwriting the "path" entry of
 * the caller's dictionary for each file, so prms is changed by the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Soldevio;
using Soldevio.Data;
using Soldevio.Data.Crypt;
using Soldevio.Data.Database;
using Soldevio.Data.Extensions;
using Soldevio.Data.Services;
using Soldevio.Translation;

namespace ActionMan
{
	public static partial class KernelActions
	{
		/// <summary>
		/// For every ordered pair of distinct source languages found among existing directions,
		/// creates the missing direction as Cross when its hops are all known direct directions. It
		/// tries via English first, then via Russian, then a three-hop chain through Russian and
		/// English in either order. Only the three-hop case also creates a general topic that
		/// records the chain; the two-hop cases just set up the direction.
		/// </summary>
		public static void AddAllCrossDirections(Dictionary<string, string> prms)
		{
			var dm = DataManager;
			// Includes cross directions too, so pairs that already exist in any form are skipped
			// below.
			var dirIds = GetAllDirections(dm).Select(x => x.Id).ToArray();
			// Get direction IDs that we have direct directions for (not cross).
			var knownDirIds = dirIds.Where(x => dm.GetDirectionInfo(x, di => di.Origin != DirectionOrigin.Cross)).ToArray();
			// Get languages that we have source logic for.
			var langs = dirIds.Select(x => x.GetSourceSlid()).Distinct().ToArray();
			// Formats a hop list for tracing, joining each hop's RFC prefix with "+".
			Func<int[], string> dirsToTrace = x => String.Join("+", x.Select(dirId => dirId.DirIdToRFCPrefix()));
			foreach (var language in langs)
			{
				// Because langs is distinct and only equal languages are excluded, both a->b and
				// b->a are considered as separate candidates.
				var new_langs = langs.Where(x => x != language);
				foreach (var new_lang in new_langs)
				{
					// Get cross cirection ID
					var newDirId = language.MakeDirId(new_lang);
					// If a cross direction with target language has been created via topic setup, we don't need to re-create it
					if (!dirIds.Contains(newDirId)) 
					{
						// Check if new language can be translated to EN via existing directions
						var newDirIdTranslationOption = new int[] { language.MakeDirId(Slid.English), Slid.English.MakeDirId(new_lang) };
						// Except leaves only hops that are not known direct directions, so an
						// empty result means the whole chain is usable. Example: for de->fr with
						// de->en and en->fr both direct, nothing remains and de->fr is set up.
						// When either end is English, one hop is English to English and passes
						// only if that ID is itself known.
						if (!newDirIdTranslationOption.Except(knownDirIds).Any())
						{
							dm.SetupDirection(newDirId, DirectionOrigin.Cross);
							ProgramLib.TraceLine(newDirId.DirIdToRFCPrefix() + ": " + dirsToTrace(newDirIdTranslationOption)); // OK
						}
						else 
						{
							// Check if new language can be translated to RU via existing directions
							newDirIdTranslationOption = new int[] { language.MakeDirId(Slid.Russian), Slid.Russian.MakeDirId(new_lang) };
							if (!newDirIdTranslationOption.Except(knownDirIds).Any())
							{
								dm.SetupDirection(newDirId, DirectionOrigin.Cross);
								ProgramLib.TraceLine(newDirId.DirIdToRFCPrefix() + ": " + dirsToTrace(newDirIdTranslationOption)); // OK
							}
							else 
							{
								// Check if new language can be translated via a chain of RU and EN directions
								var newDirIdTranslationOption_rus_first = new int[] { language.MakeDirId(Slid.Russian), Slid.Russian.MakeDirId(Slid.English), Slid.English.MakeDirId(new_lang) };
								var newDirIdTranslationOption_eng_first = new int[] { language.MakeDirId(Slid.English), Slid.English.MakeDirId(Slid.Russian), Slid.Russian.MakeDirId(new_lang) };
								// Prefers the Russian-first chain; null means neither three-hop
								// chain is fully known and no direction is created.
								newDirIdTranslationOption = !newDirIdTranslationOption_rus_first.Except(knownDirIds).Any() ?
									newDirIdTranslationOption_rus_first : (!newDirIdTranslationOption_eng_first.Except(knownDirIds).Any() ? newDirIdTranslationOption_eng_first : null);
								if (newDirIdTranslationOption != null)
								{
									dm.SetupDirection(newDirId, DirectionOrigin.Cross);
									// The new direction needs its own general topic to hold the
									// chain, and it is read back through GetGeneralTopicInfo to
									// reach its data.
									dm.CreateTopic(new TopicInfo {
										Guid = Guid.NewGuid(), DirId = newDirId, Name = TopicInfo.GeneralTopicName, Type = TopicType.Normal
									});
									var generalTopicInfo = dm.GetGeneralTopicInfo(newDirId);
									var generalTopicData = dm.GetTopicData(newDirId, generalTopicInfo.Guid);
									// Pairs each hop's direction ID with the Guid of that hop's
									// general topic, so every hop direction must already have a
									// general topic.
									generalTopicData.SetCrossChain(newDirIdTranslationOption
										.Select(x => new KeyValuePair<int, Guid>(x, dm.GetGeneralTopicInfo(x).Guid))
										.ToArray());
									dm.UpdateTopicData(newDirId, generalTopicInfo.Guid, generalTopicData);
									ProgramLib.TraceLine(newDirId.DirIdToRFCPrefix() + ": " + dirsToTrace(newDirIdTranslationOption)); // sort of OK
								}
								else
								{
									// Unlike the success traces, this one uses DirIdToPrefix
									// rather than the RFC prefix.
									ProgramLib.TraceLine("Cross not created: " + newDirId.DirIdToPrefix());
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A dirId of 0 means every direction visible to the user; otherwise only that direction. A
		/// direction that already has any service is skipped. Service "*" adds every non-SMT
		/// service; any other value adds each service whose name matches it case-insensitively, so
		/// duplicates by name are all added.
		/// </summary>
		public static void AddDirectionService(Dictionary<string, string> prms)
		{
			var dirId = Parameters.GetDirId(prms);
			var allServicesInfo = DataManager.GetServicesInfo();
			foreach (var curDirId in (dirId == 0) ?
				Translator.DataManager.GetDirectionsForUser().Select(x => x.Id).ToArray() :
				new int[] {dirId})
			{
				if (DataManager.GetDirectionServices(curDirId).Length != 0) continue;
				var serviceName = Parameters.Get(prms, "service").ToLower();
				if (serviceName == "*")
				{
					foreach (var serviceInfo in allServicesInfo)
					{
						if (serviceInfo.IsSmt) continue;
						DataManager.AddDirectionService(curDirId, serviceInfo.Id, true);
					}
					continue;
				}

				foreach (var serviceInfo in allServicesInfo)
				{
					if (serviceInfo.Name.ToLower() != serviceName) continue;
					DataManager.AddDirectionService(curDirId, serviceInfo.Id, true);
				}
			}
		}

		/// <summary>
		/// Registers one parser whose Id is the direction's source value cast to short and whose
		/// name is that source's text form.
		/// </summary>
		public static void AddParsersToDb(Dictionary<string, string> prms)
		{
			var dirId = Parameters.GetDirId(prms);
			DataManager.AddParsers(new[] {new ParserInfo { Id = (short)dirId.GetSource(), DirId = dirId,
				Name = dirId.GetSource().ToString(), Guid = Guid.NewGuid()
			}});
		}

		public static void ImportBasicOntologyFromFile(Dictionary<string, string> prms) =>
			DataManager.ImportBasicOntologyFromFile(Parameters.GetPath(prms));

		public static void ImportUserOntologyFromFile(Dictionary<string, string> prms) =>
			DataManager.ImportUserOntologyFromFile(Parameters.GetPath(prms));

		public static void ImportFlex(Dictionary<string, string> prms)
		{
			var dm = ProgramLib.GetDBFromParams(prms) == Db.ED ? EDDataManager : DataManager;
			dm.ImportFlex(Parameters.GetDirId(prms), Parameters.GetPath(prms));
		}

		/// <summary>
		/// Grants Use permission on the dictionary to the principal produced by
		/// parsePrincipal("*").
		/// </summary>
		public static void ShareDictionary(int dirId, Guid dictId) =>
			DataManager.ShareDictionary(dirId, dictId, ObjectPermissionType.Use, new[] {parsePrincipal("*")});

		public static void ShareTM(int dirId, Guid TMId) =>
			DataManager.ShareMemory(dirId, TMId, ObjectPermissionType.Use, new[] {parsePrincipal("*")});

		/// <summary>
		/// With general=true the file is imported through the converter in Rpd format and the
		/// method returns early, so no sharing or profile update happens. Otherwise the format is
		/// detected only to name plain UTF-8 text dictionaries after their file. The share value
		/// defaults to "*", so the dictionary is shared with everyone unless a share value without
		/// "*" is passed.
		/// </summary>
		public static void ImportDictionary(Dictionary<string, string> prms)
		{
			var dm = ProgramLib.GetDBFromParams(prms) == Db.ED ? EDDataManager : DataManager;
			var useExportedConverter = Boolean.Parse(Parameters.GetOptional(prms, "general", "false"));
			var dirId = Parameters.GetDirId(prms);
			var file = Parameters.GetPath(prms);

			if (File.Exists(file))
			{
				// Cleared before reading so the import sees the file without its zone marker;
				// skipped when the path is not an existing file.
				IOUtils.RemoveFileZoneIdentifier(file);
			}
			var converterManager = new DictionaryConverterManager(dm);
			if (useExportedConverter)
			{
				converterManager.ImportDictionary(dirId, true, file, DictionaryConverterFormat.Rpd);
				return;
			}

			var format = converterManager.DetectFormat(file);
			var info = dm.ImportDictionary(dirId, file, new ImportDataEvents { Name = format == DictionaryConverterFormat.TextDictUtf8 ?
				() => Path.GetFileNameWithoutExtension(file) : default(Func<string>) });
			var share = Parameters.GetOptional(prms, "share", "*");
			if (!String.IsNullOrEmpty(share) && share.Contains("*"))
			{
				dm.ShareDictionary(dirId, info.Guid, ObjectPermissionType.Use, new[] { BuildinPrincipals.EveryoneId });
			}
			// Null means no profile update; an empty string selects the general topic; any other
			// value must match exactly one user topic by name, since Single throws on zero or
			// several.
			var profile = Parameters.GetOptional(prms, "profile", null);
			if (profile != null)
			{
				var topicInfo = String.IsNullOrEmpty(profile) ? dm.GetGeneralTopicInfo(dirId) :
					dm.GetTopicsForUser(dirId).Single(x => x.Name == profile);
				var data = dm.GetTopicData(dirId, topicInfo.Guid);
				var list = data.Dictionaries.ToList();
				// Keeps the topic's dictionary list free of duplicates when the same dictionary is
				// imported again.
				if (!list.Contains(info.Guid))
					list.Add(info.Guid);

				// The TopicData passed here carries only the Dictionaries list.
				dm.UpdateTopicData(dirId, topicInfo.Guid,
					new TopicData {
						Dictionaries = list.ToArray()
					});
			}
		}

		/// <summary>
		/// Imports every file in the folder that matches mask, with an empty mask meaning "*". The
		/// loop runs on a task that is waited on at once, so files are processed one after another
		/// and any failure surfaces through Wait. After the call prms["path"] holds the last file.
		/// </summary>
		public static void ImportDictionaries(Dictionary<string, string> prms)
		{
			var path = Parameters.GetPath(prms);
			var mask = Parameters.GetOptional(prms, "mask", null);
			if (String.IsNullOrEmpty(mask))
				mask = "*";
			Task.Factory.StartNew(() =>
			{
				foreach (var file in Directory.GetFiles(path, mask))
				{
					prms["path"] = file;
					ProgramLib.TraceLine(Path.GetFileName(file));
					ImportDictionary(prms);
				}
			}).Wait();
		}

		public static void ImportLingData(Dictionary<string, string> prms)
		{
			var dm = ProgramLib.GetDBFromParams(prms) == Db.ED ? EDDataManager : DataManager;
			var path = Parameters.GetPath(prms);
			if (File.Exists(path))
				IOUtils.RemoveFileZoneIdentifier(path);
			// The whole file is read into memory and stored under the given name.
			dm.ImportLingData(Parameters.Get(prms, "name"), File.ReadAllBytes(path));
		}

		public static MemoryInfo ImportMemoryWithFormat(int dirId, object tmFile, MemoryConverterFormat format, ImportDataEvents events) =>
			DataManager.ImportMemory(dirId, tmFile, format, events);

		/// <summary>
		/// An empty format lets DataManager pick the converter; otherwise the name is parsed
		/// case-insensitively as MemoryConverterFormat, and an unknown name throws. Both paths name
		/// the memory after its file.
		/// </summary>
		public static void ImportMemory(Dictionary<string, string> prms)
		{
			var dirId = Parameters.GetDirId(prms);
			var tmFile = Parameters.GetPath(prms);
			var format = Parameters.GetOptional(prms, "format", null);
			var type = Parameters.GetOptional(prms, "type", "user");

			if (File.Exists(tmFile))
			{
				IOUtils.RemoveFileZoneIdentifier(tmFile);
			}
			MemoryInfo info = null;
			if (String.IsNullOrEmpty(format))
			{
				info = DataManager.ImportMemory(dirId, tmFile, new ImportDataEvents {
					Name = () => Path.GetFileNameWithoutExtension(tmFile) });
			}
			else
			{
				var converter = (MemoryConverterFormat) Enum.Parse(typeof(MemoryConverterFormat), format, ignoreCase: true);
				info = ImportMemoryWithFormat(dirId, tmFile, converter, new ImportDataEvents {
					Name = () => Path.GetFileNameWithoutExtension(tmFile) });
			}

			MemoryType memoryType;
			// Only a type parsing to User, the default, rewrites the type; any other or unparsable
			// value leaves the type chosen by the import.
			var isUserMemory = Enum.TryParse(type, ignoreCase: true, out memoryType) && memoryType == MemoryType.User;
			if (isUserMemory) {
				// Re-assign type
				info.Type = MemoryType.User;
				DataManager.SetMemoryInfo(info);
			}
			var share = Parameters.GetOptional(prms, "share", "*");
			if (!String.IsNullOrEmpty(share) && share.Contains("*"))
			{
				DataManager.ShareMemory(dirId, info.Guid, ObjectPermissionType.Use, new[] { BuildinPrincipals.EveryoneId });
			}
			var profile = Parameters.GetOptional(prms, "profile", null);
			if (profile != null)
			{
				// Profile names match case-insensitively here, unlike ImportDictionary, and both
				// zero and several matches raise an error.
				var topics = DataManager.GetTopicsForUser(dirId).Where((TopicInfo ti) =>
					String.Compare(ti.Name, profile, ignoreCase: true) == 0).ToArray();
				if (topics.Length < 1)
					throw new Exception($"Profile \"{profile}\" not found");
				if (topics.Length > 1)
				{
					var owners = topics.Select((TopicInfo ti) => ti.Owner).ToArray();
					// The system principal has no user record, so it is added to the owner list by
					// hand as "System".
					var isSystem = owners.Contains(BuildinPrincipals.SystemId);
					var ownerNames = DataManager.GetUserInfos(owners).Select((UserInfo ui) => ui.Name).ToList();
					if (isSystem) ownerNames.Add("System");
					throw new Exception($"Found more than one profile \"{profile}\". Owners: " + String.Join(",", ownerNames));
				}

				var topicInfo = topics[0];
				var lst = DataManager.GetTopicData(dirId, topicInfo.Guid).Memories.ToList();
				if (!lst.Contains(info.Guid))
					lst.Add(info.Guid);
				DataManager.UpdateTopicData(dirId, topicInfo.Guid, new TopicData {
					Memories = lst.ToArray()
				});
			}
			var locs = Parameters.GetLocalizations(prms, "locs");
			if (locs.Count > 0)
			{
				foreach (var kv in locs)
				{
					// Each localization becomes a string keyed "Memory_" plus the memory Guid,
					// with the entry's key passed first.
					DataManager.AddOrUpdateLocalizedString(kv.Key, "Memory_" + info.Guid, kv.Value);
				}
			}
		}

		/// <summary>
		/// Imports every file in the folder, with no mask, one after another; each pass overwrites
		/// prms["path"].
		/// </summary>
		public static void ImportMemories(Dictionary<string, string> prms)
		{
			foreach (var file in Directory.GetFiles(Parameters.GetPath(prms)))
			{
				prms["path"] = file;
				ProgramLib.TraceLine(Path.GetFileName(file));
				ImportMemory(prms);
			}
		}

		public static void ImportSynonymicSetDict(Dictionary<string, string> prms)
		{
			// The language defaults to "ru" when not given.
			var lang = SlidExtensions.RFCPrefixToSlid(Parameters.GetOptional(prms, "lang", "ru"));
			DataManager.ImportSynonymicSetDict(Parameters.GetPath(prms), lang);
		}
		/// <summary>
		/// Does nothing when the direction is not among those visible to the user; otherwise models
		/// it alone used are removed too.
		/// </summary>
		public static void RemoveDirection(Dictionary<string, string> prms)
		{
			var dirId = Parameters.GetDirId(prms);
			if (!DataManager.GetDirectionsForUser().Any(direction => direction.Id == dirId))
				return;
			DataManager.RemoveDirection(dirId, removeUnreferencedModels: true);
		}

		/// <summary>
		/// The old value is a regex pattern matched case-insensitively, so the new value may use
		/// group references such as $1. Every *.config file under the root folder, searched
		/// recursively, is reported, but a file is rewritten only when it has matches.
		/// </summary>
		public static void ReplaceStringInAllConfigFiles(Dictionary<string, string> prms)
		{
			var oldValue = Parameters.Get(prms, "old");
			var newValue = Parameters.Get(prms, "new");

			foreach (var file in Directory.EnumerateFiles(ProgramLib.RootFolder, "*.config", SearchOption.AllDirectories))
			{
				Console.Write("Processing \"{0}\"...", file);
				var content = File.ReadAllText(file);
				var matches = Regex.Matches(content, oldValue, RegexOptions.IgnoreCase);
				if (matches.Count != 0)
				{
					File.WriteAllText(file, Regex.Replace(content, oldValue, newValue, RegexOptions.IgnoreCase));
				}
				Console.WriteLine("{0} matches", matches.Count);
			}
		}
		/// <summary>
		/// Same replacement applied to each SMT model's StorageCs, saved back as bytes through the
		/// data provider only when it changed.
		/// </summary>
		public static void ReplaceStringInAllModelStorageCs(Dictionary<string, string> prms)
		{
			var oldValue = Parameters.Get(prms, "old");
			var newValue = Parameters.Get(prms, "new");

			foreach (var modelInfo in DataManager.GetSmtModels())
			{
				var modelData = DataManager.GetSmtModelData(modelInfo.Guid);
				Console.Write("Processing \"{0}\"...", modelData.StorageCs);
				var matches = Regex.Matches(modelData.StorageCs, oldValue, RegexOptions.IgnoreCase);
				if (matches.Count != 0)
				{
					modelData.StorageCs = Regex.Replace(modelData.StorageCs, oldValue, newValue, RegexOptions.IgnoreCase);
					DataManager.SoldevioDataProvider.SetSmtModelData(modelInfo.Guid, modelData.ToBytesArray());
				}
				Console.WriteLine("{0} matches", matches.Count);
			}
		}

		/// <summary>
		/// Same replacement applied to each service address, saved only when it changed.
		/// </summary>
		public static void ReplaceStringInAllServiceAddresses(Dictionary<string, string> prms)
		{
			var oldValue = Parameters.Get(prms, "old");
			var newValue = Parameters.Get(prms, "new");

			foreach (var serviceInfo in DataManager.GetServicesInfo())
			{
				var serviceData = DataManager.GetServiceData(serviceInfo.Id);
				Console.Write("Processing \"{0}\"...", serviceData.Address);
				var matches = Regex.Matches(serviceData.Address, oldValue, RegexOptions.IgnoreCase);
				if (matches.Count != 0)
				{
					serviceData.Address = Regex.Replace(serviceData.Address, oldValue, newValue, RegexOptions.IgnoreCase);
					DataManager.UpdateServiceData(serviceInfo.Id, serviceData);
				}
				Console.WriteLine("{0} matches", matches.Count);
			}
		}
		public static void RestoreDb(Dictionary<string, string> prms)
		{
			var dbInfo = ProgramLib.GetDbInfo(ProgramLib.GetDBFromParams(prms));
			var backupPath = Parameters.GetPath(prms);
			// A folder path must contain exactly one file matching mask, default "*.backup", or
			// Single throws.
			if (!File.Exists(backupPath) && Directory.Exists(backupPath))
			{
				var mask = Parameters.GetOptional(prms, "mask", "*.backup");
				backupPath = Directory.GetFiles(backupPath, mask).Single();
			}

			if (File.Exists(backupPath))
			{
				IOUtils.RemoveFileZoneIdentifier(backupPath);
			}
			// On a fixed drive the folder is opened to everyone and the backup is restored in
			// place.
			if (Support.GetCurrentDriveType() == DriveType.Fixed)
			{
				IOUtils.SetAccessToEveryone(Path.GetDirectoryName(backupPath));
				Soldevio.Data.DbsClient.Dbs16Provider.Restore(ProgramLib.MakeMainCS(), dbInfo.Name, backupPath);
				return;
			}
			// If a restore target drive is not Fixed (e.g. it is mapped to network folder)
			// then SQL instance service may have no access to the folder.
			// In this case we make a temp copy in the local temp folder.
			var tempPath = Path.GetTempFileName();
			try
			{
				File.Copy(backupPath, tempPath, overwrite: true);
				IOUtils.SetAccessToEveryone(tempPath);
				Soldevio.Data.DbsClient.Dbs16Provider.Restore(ProgramLib.MakeMainCS(), dbInfo.Name, tempPath);
			}
			finally
			{
				// Errors while deleting the temp copy are ignored so they cannot hide the outcome
				// of the restore.
				try
				{
					File.SetAttributes(tempPath, FileAttributes.Normal);
					File.Delete(tempPath);
				}
				catch {}
			}
		}

		/// <summary>
		/// Creates the database only when it does not exist, so repeated runs do nothing.
		/// </summary>
		public static void SetupDb(Dictionary<string, string> prms)
		{
			var dbInfo = ProgramLib.GetDbInfo(ProgramLib.GetDBFromParams(prms));
			if (!DataManager.IsDbExists(ProgramLib.MakeMainCS(), dbInfo.Name))
				DataManager.SetupDb(ProgramLib.MakeMainCS(), dbInfo.Name, (SoldevioDbType)dbInfo.Type);
		}

		public static void DeleteDb(Dictionary<string, string> prms)
		{
			var dbInfo = ProgramLib.GetDbInfo(ProgramLib.GetDBFromParams(prms));
			if (DataManager.IsDbExists(ProgramLib.MakeMainCS(), dbInfo.Name))
				DataManager.DeleteDb(ProgramLib.MakeMainCS(), dbInfo.Name);
		}

		/// <summary>
		/// The server writes the backup to its own backup location; the file whose name without
		/// extension equals the database name, which must be unique, is then moved to the requested
		/// path. An existing target is first cleared of attributes such as read-only and deleted,
		/// since File.Move does not overwrite.
		/// </summary>
		public static void BackupDb(Dictionary<string, string> prms)
		{
			var backupPath = Parameters.GetPath(prms);
			var dbInfo = ProgramLib.GetDbInfo(ProgramLib.GetDBFromParams(prms));
			Soldevio.Data.DbsClient.Dbs16Provider.Backup(ProgramLib.MakeMainCS(), dbInfo.Name);
			var dbFileName = Soldevio.Data.DbsClient.Dbs16Provider.GetBackupedFiles(ProgramLib.MakeMainCS()).Single(
				x => Path.GetFileNameWithoutExtension(x) == dbInfo.Name);
			if (File.Exists(backupPath))
			{
				File.SetAttributes(backupPath, FileAttributes.Normal);
				File.Delete(backupPath);
			}
			File.Move(dbFileName, backupPath);
			IOUtils.ResetInheritance(backupPath);
		}

		public static void SetupEDAlphaList(Dictionary<string, string> prms)
		{
			var dm = ProgramLib.GetDBFromParams(prms) == Db.ED ? EDDataManager : DataManager;
			dm.SetupEDAlphaList(Parameters.GetDirId(prms),
				Parameters.GetPath(prms));
		}

		/// <summary>
		/// Creates default preprocessors, adds those found in the folder, then shares every known
		/// preprocessor with everyone, not just the new ones.
		/// </summary>
		public static void AddPreprocessors(Dictionary<string, string> prms)
		{
			DataManager.CreateDefaultPreprocessors();
			DataManager.AddPreprocessorsFromFolder();
			foreach (var preprocessor in DataManager.GetPreprocessorsInfo())
			{
				DataManager.SharePreprocessor(preprocessor.Guid, ObjectPermissionType.Use, new []
				{
					DataManager.Application.EveryoneId
				});
			}
		}

		/// <summary>
		/// With no path it falls back to the folder layout of ImportAlgoAndWwt with wwt turned off;
		/// a missing file is only traced.
		/// </summary>
		public static void ImportAlgo(Dictionary<string, string> prms)
		{
			var path = Parameters.GetOptional(prms, "path", null);
			if (String.IsNullOrEmpty(path))
			{
				prms["wwt"] = "false";
				ImportAlgoAndWwt(prms);
				return;
			}

			if (!File.Exists(path))
			{
				ProgramLib.TraceLine("File not exits: {0}", path);
				return;
			}

			var lang = Parameters.GetOptional(prms, "lang", "ru");
			var dirId = Parameters.GetDirId(prms);
			var language = new System.Globalization.CultureInfo(lang);
			// A specific culture maps to its parent's LCID, so "ru-RU" yields the LCID of neutral
			// "ru", while a neutral culture keeps its own.
			var langCode = (!language.IsNeutralCulture && language.Parent != null) ?
				language.Parent.LCID : language.LCID;
			DataManager.ImportRules(dirId, langCode, path);
		}

		/// <summary>
		/// With no path it falls back to ImportAlgoAndWwt with algo turned off; a missing file is
		/// only traced.
		/// </summary>
		public static void ImportWwt(Dictionary<string, string> prms)
		{
			var path = Parameters.GetOptional(prms, "path", null);
			if (String.IsNullOrEmpty(path))
			{
				prms["algo"] = "false";
				ImportAlgoAndWwt(prms);
				return;
			}

			if (!File.Exists(path))
			{
				ProgramLib.TraceLine("File not exits: {0}", path);
				return;
			}

			if (File.Exists(path))
			{
				IOUtils.RemoveFileZoneIdentifier(path);
			}

			var lang = Parameters.GetOptional(prms, "lang", "ru");
			var dirId = Parameters.GetDirId(prms);
			var language = new System.Globalization.CultureInfo(lang);
			var langCode = (!language.IsNeutralCulture && language.Parent != null) ?
			language.Parent.LCID : language.LCID;
			DataManager.ImportWwtClasses(dirId, langCode, path);
		}

		/// <summary>
		/// Builds file paths as dirs_path/prefix/algo.prefix and dirs_path/prefix/wwt.prefix, both
		/// on by default. The prefix pairs the direction's source with the language given by lang;
		/// when lang equals the source, the direction's target is used instead. Example: for an
		/// en-&gt;ru direction, lang "ru" gives en-&gt;ru and lang "en" also falls back to
		/// en-&gt;ru.
		/// </summary>
		public static void ImportAlgoAndWwt(Dictionary<string, string> prms)
		{
			var lang = Parameters.GetOptional(prms, "lang", "ru");
			var dirId = Parameters.GetDirId(prms);
			var algo = Boolean.Parse(Parameters.GetOptional(prms, "algo", "true"));
			var wwt = Boolean.Parse(Parameters.GetOptional(prms, "wwt", "true"));
			var dirsPath = Parameters.Get(prms, "dirs_path");
			if (!Directory.Exists(dirsPath))
				throw new DirectoryNotFoundException("Directory not dound: " + dirsPath);
			var language = new System.Globalization.CultureInfo(lang);
			var langCode = (!language.IsNeutralCulture && language.Parent != null) ?
				language.Parent.LCID : language.LCID;
			var source = dirId.GetSource();
			var target = SlidExtensions.RFCPrefixToSlid(lang);
			if (source == target)
				target = dirId.GetTarget();
			var prefix = SlidExtensions.MakeDirId(source, target).ToPrefix();
			if (algo)
			{
				var pathAlgo = Path.Combine(dirsPath, prefix, "algo." + prefix);
				DataManager.ImportRules(dirId, langCode, pathAlgo);
			}

			if (wwt)
			{
				var pathWwt = Path.Combine(dirsPath, prefix, "wwt." + prefix);
				DataManager.ImportWwtClasses(dirId, langCode, pathWwt);
			}
		}
	}
}
