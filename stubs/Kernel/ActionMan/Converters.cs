// Stand-in for the product's translation kernel, not the kernel itself: its dictionary converters.
// A format is told from the file (its extension, or text that reads as UTF-8); an import through
// a converter records the dictionary and its format, not its content.
using System;
using System.IO;
using System.Text;

namespace Soldevio.Data.Services
{
	public class DictionaryConverterManager
	{
		readonly DataManager _manager;

		public DictionaryConverterManager(DataManager manager)
		{
			_manager = manager;
		}

		public DictionaryConverterFormat DetectFormat(string file)
		{
			if (string.Equals(Path.GetExtension(file), ".rpd", StringComparison.OrdinalIgnoreCase))
				return DictionaryConverterFormat.Rpd;
			try
			{
				new UTF8Encoding(false, true).GetString(File.ReadAllBytes(file));
				return DictionaryConverterFormat.TextDictUtf8;
			}
			catch (DecoderFallbackException)
			{
				return DictionaryConverterFormat.Unknown;
			}
		}

		public DictionaryInfo ImportDictionary(int dirId, bool general, string file, DictionaryConverterFormat format)
		{
			var info = _manager.ImportDictionary(dirId, file, new ImportDataEvents { Name = () => Path.GetFileNameWithoutExtension(file) });
			info.Format = format.ToString();
			_manager.SetDictionaryInfo(info);
			return info;
		}
	}
}
