// Stand-in for the product's translation kernel, not the kernel itself: the records that the
// administration tool (ActionMan) reads and writes through DataManager, kept in the JSON-file
// database of StandInStore.
using System;
using System.Text;
using Newtonsoft.Json;

namespace Soldevio.Data
{
	/// <summary>
	/// Enums, GUID constants and plain property holders; the only code is SmtModelData, which turns
	/// itself into UTF-8 JSON bytes and back with Json.NET, and ApplicationInfo.EveryoneId, which
	/// returns BuildinPrincipals.EveryoneId.
	/// </summary>
	public enum TopicType
	{
		Normal
	}

	public enum MemoryType
	{
		System,
		User
	}

	public enum ObjectType
	{
		Dirrection,
		Topic,
		Dictionary,
		Memory,
		Preprocessor,
		XMLTranslationRule
	}

	[Flags]
	public enum ObjectPermissionType
	{
		Use = 1
	}

	[Flags]
	public enum RecordSearchModes
	{
		None = 0
	}

	public static class BuildinPrincipals
	{
		public static readonly Guid EveryoneId = new Guid("B0E2B6A4-2D1E-4C55-9C1B-6F4B7E0E0001");
		public static readonly Guid SystemId = new Guid("B0E2B6A4-2D1E-4C55-9C1B-6F4B7E0E0002");
	}

	public partial class TopicInfo
	{
		public const string GeneralTopicName = "General";

		public TopicType Type { get; set; }

		public Guid Owner { get; set; }
	}

	public class TopicData
	{
		public Guid[] Dictionaries { get; set; }

		public Guid[] Memories { get; set; }

		public PreprocessorData[] Preprocessors { get; set; }

		public TransRuleSelectedValue[] Rules { get; set; }

		public Properties Settings { get; set; }
	}

	public class PreprocessorData
	{
		public Guid Id { get; set; }

		public byte[] Data { get; set; }
	}

	public class TransRuleSelectedValue
	{
		public string RuleId { get; set; }

		public string ValueId { get; set; }
	}

	/// <summary>A dictionary, memory, inner topic or text type: what was imported, from which file.</summary>
	public class ObjectInfo
	{
		public Guid Guid { get; set; }

		public int DirId { get; set; }

		public string Name { get; set; }

		public string File { get; set; }
	}

	public class DictionaryInfo : ObjectInfo
	{
		public string Format { get; set; }
	}

	public class MemoryInfo : ObjectInfo
	{
		public MemoryType Type { get; set; }

		public string Format { get; set; }
	}

	public class InnerTopicInfo : ObjectInfo
	{
	}

	public class TextTypeInfo : ObjectInfo
	{
	}

	public class UniversalTextTypeInfo : TextTypeInfo
	{
	}

	public class XmlTranslationRuleInfo : ObjectInfo
	{
	}

	public class SmtModelInfo : ObjectInfo
	{
	}

	public class NmtModelInfo : ObjectInfo
	{
	}

	public class ImportDataEvents
	{
		/// <summary>Names the imported object; without it the object is named after its file.</summary>
		public Func<string> Name;
	}

	public class UserInfo
	{
		public Guid Guid { get; set; }

		public string Name { get; set; }
	}

	public class RoleInfo
	{
		public Guid Guid { get; set; }

		public Guid ApplicationId { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }
	}

	public class ParserInfo
	{
		public short Id { get; set; }

		public int DirId { get; set; }

		public string Name { get; set; }

		public Guid Guid { get; set; }
	}

	/// <summary>One translation memory record.</summary>
	public class MemoryRecordData
	{
		public string Original { get; set; }

		public string Translation { get; set; }
	}

	/// <summary>A record found in a memory.</summary>
	public class MemoryPiece
	{
		public Guid MemoryId;
		public MemoryRecordData rd;
	}
}

namespace Soldevio.Data.Services
{
	public class ServiceInfo
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public bool IsSmt { get; set; }
	}

	public enum DictionaryConverterFormat
	{
		Unknown,
		Rpd,
		TextDictUtf8
	}

	public enum MemoryConverterFormat
	{
		Tmx,
		Txt
	}
}

namespace Soldevio.Data.Database
{
	public enum SoldevioDbType
	{
		Application = 1,
		Soldevio = 2,
		Log = 3,
		StaticED = 5
	}
}

namespace Soldevio.DbsCore.Data
{
	public enum ServiceState
	{
		Inactive,
		Active
	}

	public class ServiceData
	{
		public string Address { get; set; }

		public string BindingConfigurationName { get; set; }

		public string BindingType { get; set; }

		public ServiceState State { get; set; }

		public int Capacity { get; set; }
	}

	public class SmtModelData
	{
		public string StorageCs { get; set; }

		public long ArchiveSize { get; set; }

		public byte[] ToBytesArray()
		{
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
		}

		public static SmtModelData FromBytesArray(byte[] data)
		{
			return JsonConvert.DeserializeObject<SmtModelData>(Encoding.UTF8.GetString(data));
		}
	}
}

namespace Soldevio.Dbs.AppDb
{
	/// <summary>The application of the users and roles database.</summary>
	public class ApplicationInfo
	{
		public Guid Guid { get; set; }

		public Guid EveryoneId { get { return Soldevio.Data.BuildinPrincipals.EveryoneId; } }
	}
}

namespace Soldevio.Dbs.KernelDb
{
	public class PreprocessorInfo : Soldevio.Data.ObjectInfo
	{
		public byte[] Data { get; set; }
	}
}
