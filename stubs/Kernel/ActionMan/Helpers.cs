// Stand-in for the product's translation kernel, not the kernel itself: the helpers that the
// administration tool (ActionMan) takes from it (settings, topic data accessors, hashes, direction
// capabilities, the kernel's root folder and the PrmtPro thread).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Soldevio.Data;

namespace Soldevio
{
	[JsonConverter(typeof(PropertiesConverter))]
	public partial class Properties
	{
		public T GetValue<T>(string name, T defaultValue)
		{
			object value;
			if (!_values.TryGetValue(name, out value) || value == null)
				return defaultValue;
			return value is T ? (T)value : JToken.FromObject(value).ToObject<T>();
		}

		public bool Remove(string name)
		{
			return _values.Remove(name);
		}

		/// <summary>Stores the settings as one JSON object of name and value.</summary>
		class PropertiesConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(Properties);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				serializer.Serialize(writer, ((Properties)value)._values);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
					return null;
				var result = new Properties();
				foreach (var pair in JObject.Load(reader))
					result._values[pair.Key] = pair.Value is JValue ? ((JValue)pair.Value).Value : pair.Value.ToString();
				return result;
			}
		}
	}

	/// <summary>The kernel's root folder, which ActionMan sets when it loads the kernel from there.</summary>
	internal static class Resolver
	{
		static string _root;

		internal static string SoldevioRootFolder
		{
			get { return _root ?? ConfigurationManager.AppSettings["SoldevioRootFolder"] ?? AppDomain.CurrentDomain.BaseDirectory; }
			set { _root = value; }
		}
	}

	/// <summary>The one thread on which the licensing calls (PrmtPro) run.</summary>
	public class PrmtProThread
	{
		public static readonly PrmtProThread Instance = new PrmtProThread();

		readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

		PrmtProThread()
		{
			var thread = new Thread(() => { foreach (var work in _queue.GetConsumingEnumerable()) work(); });
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public T Invoke<T>(Func<T> func)
		{
			T result = default(T);
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				_queue.Add(() =>
				{
					try { result = func(); }
					catch (Exception ex) { error = ex; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		public void Invoke(Action action)
		{
			Invoke(() => { action(); return true; });
		}
	}
}

namespace Soldevio.Data.Extensions
{
	/// <summary>Topic settings kept in TopicData.Settings.</summary>
	public static class TopicDataExtensions
	{
		static Properties Settings(TopicData data)
		{
			return data.Settings ?? (data.Settings = new Properties());
		}

		public static void SetCrossChain(this TopicData data, KeyValuePair<int, Guid>[] chain)
		{
			Settings(data).SetValue("CrossChain", string.Join(";", chain.Select(x => x.Key + ":" + x.Value)));
		}

		public static Guid GetSmtModel(this TopicData data)
		{
			return Settings(data).GetValue("SmtModel", Guid.Empty);
		}

		public static void SetSmtModel(this TopicData data, Guid model)
		{
			Settings(data).SetValue("SmtModel", model);
		}

		public static void SetSmtModel4SMT(this TopicData data, Guid model)
		{
			Settings(data).SetValue("SmtModel4SMT", model);
		}

		public static void SetNmtModel(this TopicData data, Guid model)
		{
			Settings(data).SetValue("NmtModel", model);
		}

		public static void SetNmtModelPostEdit(this TopicData data, Guid model)
		{
			Settings(data).SetValue("NmtModelPostEdit", model);
		}

		public static void SetInnerTopic(this TopicData data, Guid topic)
		{
			Settings(data).SetValue("InnerTopic", topic);
		}

		public static void CleartInnerTopic(this TopicData data)
		{
			Settings(data).Remove("InnerTopic");
		}

		public static void SetTextType(this TopicData data, Guid textType)
		{
			Settings(data).SetValue("TextType", textType);
		}

		public static void ClearTextType(this TopicData data)
		{
			Settings(data).Remove("TextType");
		}
	}
}

namespace Soldevio.Data
{
	public static class MemorySearchUtils
	{
		/// <summary>The form records are compared in: trimmed, with each run of white space made one space.</summary>
		public static string Normalize(string text)
		{
			return Regex.Replace(text ?? "", @"\s+", " ").Trim();
		}
	}
}

namespace Soldevio.Data.Crypt
{
	public static class Md5
	{
		/// <summary>The MD5 of the text's UTF-8 bytes, in lower-case hex.</summary>
		public static string Hash(string text)
		{
			using (var md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
		}
	}
}

namespace Soldevio.Extensions
{
	public static class StringExtensions
	{
		public static string ToMD5Hash(this string text)
		{
			return Soldevio.Data.Crypt.Md5.Hash(text);
		}
	}
}

namespace Soldevio.Types
{
	/// <summary>MurmurHash3 (x64, 128 bits, seed 0) of the text's UTF-16 bytes; the first 64 bits.</summary>
	public static class Murmur3
	{
		const ulong C1 = 0x87c37b91114253d5, C2 = 0x4cf5ad432745937f;

		static ulong Rotl(ulong x, int r) { return (x << r) | (x >> (64 - r)); }

		static ulong Mix(ulong k)
		{
			k ^= k >> 33; k *= 0xff51afd7ed558ccd;
			k ^= k >> 33; k *= 0xc4ceb9fe1a85ec53;
			return k ^ (k >> 33);
		}

		public static long ComputerHash(string text)
		{
			var data = Encoding.Unicode.GetBytes(text ?? "");
			ulong h1 = 0, h2 = 0;
			int blocks = data.Length / 16;
			for (int i = 0; i < blocks; i++)
			{
				ulong k1 = BitConverter.ToUInt64(data, i * 16), k2 = BitConverter.ToUInt64(data, i * 16 + 8);
				h1 ^= Rotl(k1 * C1, 31) * C2;
				h1 = (Rotl(h1, 27) + h2) * 5 + 0x52dce729;
				h2 ^= Rotl(k2 * C2, 33) * C1;
				h2 = (Rotl(h2, 31) + h1) * 5 + 0x38495ab5;
			}
			ulong t1 = 0, t2 = 0;
			int tail = blocks * 16, rest = data.Length & 15;
			for (int i = rest - 1; i >= 8; i--)
				t2 = (t2 << 8) | data[tail + i];
			for (int i = Math.Min(rest, 8) - 1; i >= 0; i--)
				t1 = (t1 << 8) | data[tail + i];
			if (rest > 8)
				h2 ^= Rotl(t2 * C2, 33) * C1;
			if (rest > 0)
				h1 ^= Rotl(t1 * C1, 31) * C2;
			h1 ^= (ulong)data.Length; h2 ^= (ulong)data.Length;
			h1 += h2; h2 += h1;
			h1 = Mix(h1); h2 = Mix(h2);
			return (long)(h1 + h2);
		}
	}

	/// <summary>A direction's capabilities, written "name:value;name:value".</summary>
	public class DirectionCaps
	{
		readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public static DirectionCaps Parse(string caps)
		{
			var result = new DirectionCaps();
			foreach (var pair in (caps ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(':')).Where(x => x.Length == 2))
				result.SetProperty(pair[0].Trim(), pair[1].Trim());
			return result;
		}

		public void SetProperty(string name, string value)
		{
			_values[name] = value;
		}

		public override string ToString()
		{
			return string.Join(";", _values.Select(x => x.Key + ":" + x.Value));
		}
	}
}
