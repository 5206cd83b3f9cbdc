/*
 * Administrative actions that each take a string-keyed parameter dictionary, read their arguments
 * through Parameters, and perform one operation through DataManager, RawDataManager, IISmanager or
 * ProgramLib. Results needed by later steps are not returned; they are written to a named variable
 * with ProgramLib.SetVariable. Several actions resolve objects by name before acting. Sharing
 * resolves principals first and the target object second, and renaming uses a generic helper that
 * reaches Name through dynamic. Most failures are reported by throwing, but some actions swallow
 * errors or return without doing anything. License checks run their DataManager calls through
 * PrmtProThread.Instance.Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using Soldevio;
using Soldevio.Data;
using Soldevio.Data.Extensions;
using System.Data.Common;
using Soldevio.Extensions;
using Soldevio.DbsCore.Data;
using Soldevio.Translation;
using Soldevio.Types;
using System.Net;

namespace ActionMan
{
    public partial class KernelActions
    {
        /// <summary>
        /// Grants one permission on one object to a set of principals. The object is named by
        /// "type" plus either "id" or "name". All principals are resolved before the object is
        /// looked up, so an unknown group or user fails the call before any object lookup runs.
        /// </summary>
        public static void ShareObject(Dictionary<string, string> prms)
        {
            var dirId = Parameters.GetOptionalDirId(prms);
            var typeStr = Parameters.Get(prms, "type");
            ObjectType type;
            try
            {
                // The parse ignores case, so "topic" and "Topic" both match. Enum.Parse also
                // accepts a numeric string. Any failure, including a missing type string, is
                // rethrown with a message that names the bad value.
                type = (ObjectType)Enum.Parse(typeof(ObjectType), typeStr, true);
            }
            catch
            {
                throw new Exception("Unknown object type: " + typeStr);
            }
            var objectName = Parameters.GetOptional(prms, "name", "");
            Guid objectId;
            // The TryParse result is ignored. A missing or malformed id leaves objectId as
            // Guid.Empty, which the code below treats as "no id given".
            Guid.TryParse(Parameters.GetOptional(prms, "id", ""), out objectId);
            // A direction is identified by dirId alone, so only that type may omit both name and
            // id.
            if (string.IsNullOrEmpty(objectName) && objectId == Guid.Empty && type != ObjectType.Dirrection)
            {
                throw new Exception("Name or Id not found");
            }
            // This flag is captured before the switch because the name lookups below overwrite
            // objectId.
            var idAssigned = objectId != Guid.Empty;
            var permission = parsePermission(Parameters.Get(prms, "permission"));
            var principals = new List<Guid>();
            // The list is split on commas, empty entries are dropped and each entry is trimmed, so
            // "Admins, ,Editors" yields two group names. Each name goes through parsePrincipal.
            foreach (var groupName in Parameters.GetOptional(prms, "groups", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray())
            {
                principals.Add(parsePrincipal(groupName));
            }
            foreach (var userName in Parameters.GetOptional(prms, "users", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray())
            {
                // Users are matched by exact, case-sensitive name, and the full user list is
                // enumerated again for each name. Duplicates are kept, so a repeated name adds its
                // guid twice.
                var userInfo = DataManager.EnumAllUsers().FirstOrDefault(x => x.Name == userName);
                if (userInfo == null)
                {
                    throw new Exception("Unknown user name: " + userName);
                }
                principals.Add(userInfo.Guid);
            }
            // If neither groups nor users were given, the call fails. The message uses objectName,
            // which is empty when only an id was passed.
            if (principals.Count == 0)
            {
                throw new Exception("Empty principals for object " + objectName);
            }
            switch (type)
            {
                case ObjectType.Dirrection:
                    DataManager.ShareDirection(dirId, permission, principals.ToArray());
                    break;
                case ObjectType.Topic:
                    // A topic name is resolved from three sources in order: topics owned by the
                    // current user in the direction, then InnerGetTopicsForUser, then
                    // GetTopicsForUser. The first exact match wins, and the call throws only if
                    // all three sources miss.
                    if (!idAssigned)
                    {
                        var infosForUser = DataManager.GetOwnerTopics(dirId, DataManager.UserId);
                        var info = infosForUser.FirstOrDefault(x => x.Name == objectName);
                        if (info == null)
                        {
                            var userInfo = DataManager.InnerGetTopicsForUser(dirId).FirstOrDefault(x => x.Name == objectName);
                            if (userInfo == null)
                            {
                                // When FirstOrDefault finds nothing, the throw expression runs
                                // before .Guid is read, so a null never reaches the property
                                // access.
                                objectId = (DataManager.GetTopicsForUser(dirId).FirstOrDefault(x => x.Name == objectName) ?? throw new Exception("Unknown object name: " + objectName)).Guid;
                            }
                            else
                            {
                                objectId = userInfo.Guid;
                            }
                        }
                        else
                        {
                            objectId = info.Guid;
                        }
                    }
                    DataManager.ShareTopic(dirId, objectId, permission, principals.ToArray());
                    break;
                case ObjectType.Dictionary:
                    if (!idAssigned)
                    {
                        // Dictionaries, and memories below, are looked up inside the direction.
                        // The first case-sensitive exact name match is used.
                        objectId = (DataManager.GetDictionaries(dirId).FirstOrDefault(x => x.Name == objectName) ?? throw new Exception("Unknown object name: " + objectName)).Guid;
                    }
                    DataManager.ShareDictionary(dirId, objectId, permission, principals.ToArray());
                    break;
                case ObjectType.Memory:
                    if (!idAssigned)
                    {
                        objectId = (DataManager.GetMemories(dirId).FirstOrDefault(x => x.Name == objectName) ?? throw new Exception("Unknown object name: " + objectName)).Guid;
                    }
                    DataManager.ShareMemory(dirId, objectId, permission, principals.ToArray());
                    break;
                case ObjectType.Preprocessor:
                    if (!idAssigned)
                    {
                        // Preprocessors and XML translation rules are looked up and shared without
                        // dirId, so the direction parameter plays no part for these two types.
                        objectId = (DataManager.GetPreprocessorsInfo().FirstOrDefault(x => x.Name == objectName) ?? throw new Exception("Unknown object name: " + objectName)).Guid;
                    }
                    DataManager.SharePreprocessor(objectId, permission, principals.ToArray());
                    break;
                case ObjectType.XMLTranslationRule:
                    if (!idAssigned)
                    {
                        objectId = (DataManager.GetXmlTranslationRulesInfo().FirstOrDefault(x => x.Name == objectName) ?? throw new Exception("Unknown object name: " + objectName)).Guid;
                    }
                    DataManager.ShareXmlTranslationRule(objectId, permission, principals.ToArray());
                    break;
                // Any other parsed ObjectType is rejected here, after the principals have already
                // been resolved.
                default:
                    throw new Exception("No actions available for type " + type);
            }
        }

        /// <summary>
        /// Parses a case-insensitive ObjectPermissionType name. Any failure becomes an exception
        /// that names the source string.
        /// </summary>
        private static ObjectPermissionType parsePermission(string source)
        {
            try
            {
                return (ObjectPermissionType)Enum.Parse(typeof(ObjectPermissionType), source, true);
            }
            catch
            {
                throw new Exception("Unknown permission type: " + source);
            }
        }

        /// <summary>
        /// Maps a group token to a principal guid. "*", "everyone" and "Everyone" return the
        /// built-in everyone principal, and "system" and "System" return the built-in system
        /// principal, with no lookup. Other spellings such as "EVERYONE" fall through to the role
        /// search. Any other name must match a role Name exactly, or the call throws.
        /// </summary>
        private static Guid parsePrincipal(string source)
        {
            switch (source)
            {
                case "*":
                case "everyone":
                case "Everyone":
                    return BuildinPrincipals.EveryoneId;
                case "system":
                case "System":
                    return BuildinPrincipals.SystemId;
                default:
                    var role = DataManager.GetRoles().FirstOrDefault(x => x.Name == source);
                    if (role == null)
                    {
                        throw new Exception("Unknown principal name: " + source);
                    }
                    return role.Guid;
            }
        }

        /// <summary>
        /// Builds a role in the current application with a fresh guid and an optional description.
        /// If a role with that name already exists, nothing is created and no error is raised.
        /// </summary>
        public static void AddGroup(Dictionary<string, string> prms)
        {
            var role = new RoleInfo
            {
                Guid = Guid.NewGuid(),
                ApplicationId = DataManager.Application.Guid,
                Name = Parameters.Get(prms, "name"),
                Description = Parameters.GetOptional(prms, "description", null)
            };
            if (!DataManager.RoleExists(role.Name))
            {
                DataManager.CreateRole(role);
            }
        }

        /// <summary>
        /// Chooses one converter source in priority order: "folder" when non-empty, else "files",
        /// else the known converters. If both folder and files are given, files is ignored.
        /// </summary>
        public static void AddIFConverters(Dictionary<string, string> prms)
        {
            var folder = Parameters.GetOptional(prms, "folder", null);
            if (!string.IsNullOrEmpty(folder))
            {
                DataManager.AddIFConvertersFromFolder(folder);
                return;
            }
            var files = Parameters.GetOptional(prms, "files", null);
            if (!string.IsNullOrEmpty(files))
            {
                // Names may be separated by commas, semicolons or spaces, so "a.dll; b.dll" gives
                // two entries, and a path that contains a space is split into pieces.
                foreach (var file in files.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    DataManager.AddIFConvertersFromFileName(file.Trim());
                }
                return;
            }
            DataManager.AddIFConvertersFromKnown();
        }

        /// <summary>
        /// "files" is required here. It is split with the same separators as in AddIFConverters,
        /// and each trimmed name is removed in order.
        /// </summary>
        public static void RemoveIFConverters(Dictionary<string, string> prms)
        {
            var files = Parameters.Get(prms, "files");
            foreach (var file in files.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DataManager.RemoveIFConvertersByFileName(file.Trim());
            }
        }

        /// <summary>
        /// "langs" is split on commas or spaces, and an empty or missing value passes null. "throw"
        /// goes through bool.Parse, so any text other than true or false (in any case) raises
        /// FormatException before the sync starts. A WebException is swallowed unless throw is
        /// true; other exceptions always propagate.
        /// </summary>
        public static void SyncDataTRRU(Dictionary<string, string> prms)
        {
            var langs = Parameters.GetOptional(prms, "langs", null);
            var @throw = bool.Parse(Parameters.GetOptional(prms, "throw", "false"));
            var langsArray = string.IsNullOrEmpty(langs) ? null : langs.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                RawDataManager.SyncDataTRRU(false, langsArray);
            }
            catch (WebException)
            {
                if (@throw)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The file's existence is checked first, so a missing file raises FileNotFoundException
        /// with the path. The zone identifier is stripped before the import reads the file, and a
        /// null import result is turned into InvalidOperationException.
        /// </summary>
        public static void ImportInnerTopics(Dictionary<string, string> prms)
        {
            var path = Parameters.GetPath(prms);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found: " + path);
            }
            IOUtils.RemoveFileZoneIdentifier(path);
            if (DataManager.ImportInnerTopics(path, EDDataManager) == null)
            {
                throw new InvalidOperationException("Import failed");
            }
        }

        /// <summary>
        /// Uses the same existence guard and null-result check as ImportInnerTopics, but does not
        /// strip a zone identifier.
        /// </summary>
        public static void ImportTextTypes(Dictionary<string, string> prms)
        {
            var file = Parameters.GetPath(prms);
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("File not dound: " + file);
            }
            if (DataManager.ImportTextTypesAllData(file) == null)
            {
                throw new InvalidOperationException("Import failed");
            }
        }

        /// <summary>
        /// "productname" is optional and may be null. The update runs inside
        /// PrmtProThread.Instance.Invoke, with the lambda capturing the value.
        /// </summary>
        public static void UpdatePrmtPro(Dictionary<string, string> prms)
        {
            var productName = Parameters.GetOptional(prms, "productname", null);
            PrmtProThread.Instance.Invoke(new Action(() =>
            {
                DataManager.UpdatePrmtProInfo(productName);
            }));
        }

        /// <summary>
        /// Writes the current license state, as its enum name, to the "LicenseState" variable. Any
        /// exception is swallowed, so on failure the variable keeps whatever value it had.
        /// </summary>
        public static void AutosetLicenseState(Dictionary<string, string> prms)
        {
            try
            {
                ProgramLib.SetVariable("LicenseState", DataManager.LicenseInfo.State.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns normally only when TryCheckLicense succeeds and reports Active or TrialActive. A
        /// failed check, any other state, or an exception inside the invoked lambda all fall
        /// through to the localized exception below.
        /// </summary>
        public static void CheckLicense(Dictionary<string, string> prms)
        {
            string productName = Parameters.GetOptional(prms, "product_name", "");
            try
            {
                if (PrmtProThread.Instance.Invoke(() =>
                    {
                        // productName is captured by the closure and filled from ProductInfo when
                        // not given, so the error message can name the product. It is used only in
                        // that message and is not passed to TryCheckLicense. If an exception
                        // occurs before this assignment, the message shows an empty name.
                        if (string.IsNullOrEmpty(productName))
                        {
                            productName = DataManager.ProductInfo.ProductName;
                        }
                        LicenseState licenseState;
                        DateTime expireDate;
                        if (DataManager.TryCheckLicense(out licenseState, out expireDate))
                        {
                            if (licenseState == LicenseState.Active || licenseState == LicenseState.TrialActive)
                                return true;
                        }
                        return false;
                    }))
                {
                    return;
                }
            }
            catch
            {
            }
            throw new Exception(string.Format(Localizer.Localize("activatedProductRequired"), productName));
        }

        public static void DeleteMemoryRecord(Dictionary<string, string> prms)
        {
            var dm = DataManager;
            var dirId = Parameters.GetDirId(prms);
            // The memory name is compared after lowercasing both sides with the invariant culture.
            // Single throws InvalidOperationException when no memory, or more than one memory,
            // matches.
            var memory = dm.GetMemoriesForUser(dirId).Single(x => x.Name.ToLowerInvariant() == Parameters.Get(prms, "memory").ToLowerInvariant());
            if (memory == null)
            {
                throw new Exception("Memory not found");
            }
            // The "original" text is searched only in the chosen memory, and exactly one hit is
            // required.
            var pieces = dm.FindRecords(Parameters.Get(prms, "original"), null, RecordSearchModes.None, new[] { memory.Guid }, dirId, null);
            if (pieces == null || pieces.Length == 0)
            {
                throw new Exception("Record not found");
            }
            if (pieces.Length > 1)
            {
                throw new Exception("Found more than one record");
            }
            // The record is identified by two hashes of the stored original from the hit, not of
            // the parameter text: Murmur3 over the normalized text and MD5 over the raw text.
            var originalCrc64 = Murmur3.ComputerHash(MemorySearchUtils.Normalize(pieces[0].rd.Original));
            var originalMD5 = pieces[0].rd.Original.ToMD5Hash();
            dm.DeleteMemoryRecord(dirId, memory.Guid, originalCrc64, originalMD5);
        }

        /// <summary>
        /// Returns without doing anything when name or prop is missing or empty; an empty value is
        /// allowed. IISmanager.Init runs before the property is set.
        /// </summary>
        public static void SetAppPoolPropValue(Dictionary<string, string> prms)
        {
            var name = Parameters.GetOptional(prms, "name", "");
            var propName = Parameters.GetOptional(prms, "prop", "");
            var value = Parameters.GetOptional(prms, "value", "");
            if (name == "" || propName == "")
                return;
            IISmanager.Init();
            IISmanager.SetAppPoolPropValue(name, propName, value);
        }
        /// <summary>
        /// With overwrite, an existing application of the same name is deleted first. Otherwise a
        /// numeric suffix starting at 2 is appended until the name is free. The final name is
        /// written to "out_name" when given, and then the application is created. The createpool
        /// and privateMemory values are read but not used below.
        /// </summary>
        public static void CreateIISSite(Dictionary<string, string> prms)
        {
            var name = Parameters.GetOptional(prms, "name", "");
            var folder = Parameters.GetOptional(prms, "folder", "");
            var overwrite = Parameters.GetOptional<bool>(prms, "overwrite", false);
            var createpool = Parameters.GetOptional<bool>(prms, "createpool", true);
            var privateMemoryLimit = Parameters.GetOptional<int>(prms, "privateMemory", 0);
            var nameOut = Parameters.GetOptional(prms, "out_name", null);
            IISmanager.Init();
            string append = "";
            if (overwrite)
            {
                if (IISmanager.VDirExists(name))
                    IISmanager.DeleteApp(name, null, false);
            }
            else
            {
                int appendIndex = 2;
                // Example: if "Site" and "Site2" exist, the loop tries "Site", then "Site2", then
                // "Site3", and stops at "Site3".
                while (IISmanager.VDirExists(name + append))
                {
                    append = string.Format("{0}", appendIndex);
                    appendIndex++;
                }
                name = name + append;
            }
            if (!string.IsNullOrEmpty(nameOut))
            {
                ProgramLib.SetVariable(nameOut, name);
            }
            // The folder is resolved relative to RootFolder. If folder is an absolute path,
            // Path.Combine returns it unchanged.
            IISmanager.AddWebApplication(name, Path.Combine(ProgramLib.RootFolder, folder), true);
        }
        public static void AddService(Dictionary<string, string> prms)
        {
            var newName = Parameters.GetOptional(prms, "name", "");
            DataManager.AddService(
                Guid.NewGuid(),
                newName,
                false,
                new ServiceData
                {
                    Address = string.Format("http://{0}/{1}/Translator.svc", System.Net.Dns.GetHostName(), newName),
                    BindingConfigurationName = "KeepAliveHttpBinding",
                    BindingType = "customBinding",
                    State = ServiceState.Active,
                    Capacity = 4
                });
        }
        /// <summary>
        /// "deletepool" defaults to true, and "name" may be null when only the path is given.
        /// </summary>
        public static void IISDeleteApp(Dictionary<string, string> prms)
        {
            var path = Parameters.GetPath(prms);
            var name = Parameters.GetOptional(prms, "name", null);
            var deletepool = Parameters.GetOptional<bool>(prms, "deletepool", true);
            IISmanager.Init();
            IISmanager.DeleteApp(name, path, deletepool);
        }
        /// <summary>
        /// Renames a topic, dictionary or memory within a direction; other types throw
        /// NotSupportedException. from and to must both be non-empty, and this is checked before
        /// the type string is parsed.
        /// </summary>
        public static void RenameObject(Dictionary<string, string> prms)
        {
            var dirId = Parameters.GetOptionalDirId(prms);
            var typeStr = Parameters.Get(prms, "type");
            var from = Parameters.Get(prms, "from");
            var to = Parameters.Get(prms, "to");
            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
            {
                throw new ArgumentException("from and to params are required");
            }
            ObjectType type;
            if (!Enum.TryParse(typeStr, true, out type))
            {
                throw new Exception("Unknown object type: " + typeStr);
            }
            switch (type)
            {
                case ObjectType.Topic:
                    // Each case passes the list for its type and the matching save call. The
                    // generic helper changes Name and then calls the save call.
                    RenameObject(from, to, DataManager.InnerGetTopicsForUser(dirId), (topic) =>
                    {
                        DataManager.SetTopicInfo(topic);
                    });
                    break;
                case ObjectType.Dictionary:
                    RenameObject(from, to, DataManager.InnerGetDictionariesForUser(dirId), (dict) =>
                    {
                        DataManager.SetDictionaryInfo(dict);
                    });
                    break;
                case ObjectType.Memory:
                    RenameObject(from, to, DataManager.InnerGetMemoriesForUser(dirId), (mem) =>
                    {
                        DataManager.SetMemoryInfo(mem);
                    });
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Matches Name with an invariant, case-insensitive comparison. T has no shared constraint,
        /// so Name is reached through dynamic, and a type without Name fails at run time.
        /// SingleOrDefault throws if two objects match. If nothing matches, the method returns
        /// without error or change.
        /// </summary>
        private static void RenameObject<T>(string from, string to, IEnumerable<T> infos, Action<T> setInfoAction)
        {
            var info = infos.SingleOrDefault(x => ((dynamic)x).Name.Equals(from, StringComparison.InvariantCultureIgnoreCase));
            if (info != null)
            {
                ((dynamic)info).Name = to;
                setInfoAction(info);
            }
        }
        public static void UpdateDirectionCaps(Dictionary<string, string> prms)
        {
            var dirId = Parameters.GetDirId(prms);
            var currentCaps = DirectionCaps.Parse(DataManager.SoldevioDataProvider.GetDirectionCaps(dirId));
            var newCapsParams = Parameters.Get(prms, "caps");
            foreach (var param in newCapsParams.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(param))
                {
                    var pair = param.Split(new[] { ':' });
                    if (pair.Length == 2)
                    {
                        var key = pair[0].Trim();
                        var value = pair[1].Trim();
                        currentCaps.SetProperty(key, value);
                    }
                }
            }
            DataManager.UpdateDirectionCaps(dirId, currentCaps);
        }
        /// <summary>
        /// Writes all direction ids, in prefix form and joined with commas, to the variable named
        /// by "out".
        /// </summary>
        public static void GetDirections(Dictionary<string, string> prms)
        {
            var dirs = DataManager.AllDirections;
            ProgramLib.SetVariable(Parameters.Get(prms, "out"), string.Join(",", dirs.Select(x => x.Id.ToPrefix())));
        }
        /// <summary>
        /// Writes the direction's origin, as its enum name, to the variable named by "out".
        /// </summary>
        public static void GetDirectionOrigin(Dictionary<string, string> prms)
        {
            var dirId = Parameters.GetDirId(prms);
            ProgramLib.SetVariable(Parameters.Get(prms, "out"), DataManager.GetDirectionInfo<DirectionOrigin>(dirId, x => x.Origin).ToString());
        }
        
        /// <summary>
        /// Appends one tab-separated line (objtype, objname, dir, topic) ending in "\n". If the
        /// file does not exist, nothing is written and no error is raised.
        /// </summary>
        public static void SetPredefinedTopic(Dictionary<string, string> prms)
        {
            var path = Parameters.GetPath(prms);
            var topicName = Parameters.Get(prms, "topic");
            var objType = Parameters.Get(prms, "objtype");
            var objName = Parameters.Get(prms, "objname");
            var dir = Parameters.Get(prms, "dir");
            var line = string.Format("{0}\t{1}\t{2}\t{3}\n", objType, objName, dir, topicName);
            if (File.Exists(path))
            {
                File.AppendAllText(path, line);
            }
        }
        /// <summary>
        /// If the feature exists, its value must parse as a boolean and is written as "True" or
        /// "False"; a non-boolean value throws ArgumentException. If the feature is absent, the
        /// "default" parameter is written instead, falling back to false.
        /// </summary>
        public static void CheckLicenseFeature(Dictionary<string, string> prms)
        {
            var featureName = Parameters.Get(prms, "name");
            var outName = Parameters.Get(prms, "out");
            string value;
            if (DataManager.LicenseInfo.Features.TryGetValue(featureName, out value))
            {
                bool boolValue;
                if (bool.TryParse(value, out boolValue))
                {
                    ProgramLib.SetVariable(outName, boolValue.ToString());
                    return;
                }
                throw new ArgumentException("name");
            }
            ProgramLib.SetVariable(outName, Parameters.GetOptional<bool>(prms, "default", false).ToString());
        }

        /// <summary>
        /// Replaces any model in the direction with the same name, compared case-insensitively. The
        /// old model is removed, a new one with a fresh guid is registered, and then the archive is
        /// imported. The file is opened only after registration, so a missing file leaves the new
        /// model registered with nothing imported.
        /// </summary>
        public static void ImportSmtModel(Dictionary<string, string> prms)
        {
            var dirId = Parameters.GetDirId(prms);
            var model = Parameters.Get(prms, "model");
            var smtInfo = DataManager.GetSmtModels().FirstOrDefault(x => string.Compare(x.Name, model, true) == 0 && x.DirId == dirId);
            if (smtInfo != null)
            {
                DataManager.RemoveSmtModel(smtInfo.Guid);
            }
            smtInfo = new SmtModelInfo
            {
                DirId = dirId,
                Guid = Guid.NewGuid(),
                Name = model,
            };
            DataManager.AddSmtModel(smtInfo);
            using (var stream = File.OpenRead(Parameters.GetPath(prms, true)))
            {
                DataManager.ImportSmtModelArchive(smtInfo.Guid, null, stream);
            }
        }

        /// <summary>
        /// Has two modes. With auto=true, the general topic's SMT model is copied to the topic
        /// named by "profile". Otherwise the model is looked up by name and assigned to the named
        /// topic, or to the general topic when profile is empty.
        /// </summary>
        public static void SetTopicSmtModel(Dictionary<string, string> prms)
        {
            var dirId = Parameters.GetDirId(prms);
            if (bool.Parse(Parameters.GetOptional(prms, "auto", "false")))
            {
                var profile = Parameters.Get(prms, "profile");
                var generalGuid = DataManager.GetGeneralTopicInfo(dirId).Guid;
                var generalSmtModelId = DataManager.GetTopicData(dirId, generalGuid).GetSmtModel();
                // The profile must match exactly one topic name, compared after invariant
                // lowercasing, or Single throws.
                var topicGuid = DataManager.GetTopicsForUser(dirId).Single(x => x.Name.ToLowerInvariant() == profile.ToLowerInvariant()).Guid;
                var topicData = DataManager.GetTopicData(dirId, topicGuid);
                topicData.SetSmtModel(generalSmtModelId);
                DataManager.UpdateTopicData(dirId, topicGuid, topicData);
            }
            else
            {
                var model = Parameters.GetOptional(prms, "model", null);
                var profile = Parameters.GetOptional(prms, "profile", "");
                var postEdit = bool.Parse(Parameters.GetOptional(prms, "postedit", "false"));
                var topicGuid = string.IsNullOrEmpty(profile) ? DataManager.GetGeneralTopicInfo(dirId).Guid : DataManager.GetTopicsForUser(dirId).Single(x => x.Name.ToLowerInvariant() == profile.ToLowerInvariant()).Guid;
                // When "model" is absent, Guid.Empty is written to the topic.
                var smtModelGuid = Guid.Empty;
                if (model != null)
                {
                    // With postedit, the name is searched among the direction's post-edit models;
                    // otherwise it is searched among the SMT models of this direction. First
                    // throws if nothing matches.
                    smtModelGuid = postEdit ? DataManager.GetPostEditModels(dirId).First(x => string.Compare(x.Name, model, true) == 0).Guid : DataManager.GetSmtModels().First(x => string.Compare(x.Name, model, true) == 0 && x.DirId == dirId).Guid;
                }
                var topicData = DataManager.GetTopicData(dirId, topicGuid);
                // Only post-edit models in a TextTransferSystem direction go through
                // SetSmtModel4SMT; every other case uses SetSmtModel.
                if (postEdit)
                {
                    if (DataManager.GetDirectionInfo<bool>(dirId, x => x.Origin == DirectionOrigin.TextTransferSystem))
                    {
                        topicData.SetSmtModel4SMT(smtModelGuid);
                    }
                    else
                    {
                        topicData.SetSmtModel(smtModelGuid);
                    }
                }
                else
                {
                    topicData.SetSmtModel(smtModelGuid);
                }
                DataManager.UpdateTopicData(dirId, topicGuid, topicData);
            }
        }
        /// <summary>
        /// Finds the model and the service by lowercased name, and First throws if either is
        /// missing. The model search is not limited to a direction, so the first match across all
        /// models is used. Both guids are traced before they are linked.
        /// </summary>
        public static void AddSmtModelService(Dictionary<string, string> prms)
        {
            var modelGuid = DataManager.GetSmtModels().First(x => x.Name.ToLowerInvariant() == Parameters.Get(prms, "model").ToLowerInvariant()).Guid;
            var serviceGuid = DataManager.GetServicesInfo().First(x => x.Name.ToLowerInvariant() == Parameters.Get(prms, "service").ToLowerInvariant()).Id;
            ProgramLib.TraceLine(string.Format("Model guid: {0}", modelGuid.ToString()));
            ProgramLib.TraceLine(string.Format("Service guid: {0}", serviceGuid.ToString()));
            DataManager.AddSmtModelService(modelGuid, serviceGuid);
        }
    }
}
