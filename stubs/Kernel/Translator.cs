// Stand-in for the translation kernel's Translator, not the product's kernel: no linguistic
// processing, a translation writes the source text to the output file unchanged.
using System;
using System.Configuration;
using System.IO;
using Soldevio.Data;

namespace Soldevio.Translation
{
	public partial class Translator
	{
		/// <summary>The database is the config file's SoldevioConnectionString.</summary>
		public Translator(string user, bool remote)
		{
			User = user;
			DataManager = new DataManager(ConfigurationManager.ConnectionStrings["SoldevioConnectionString"].ConnectionString);
		}

		public string User { get; private set; }

		public DataManager DataManager { get; private set; }

		public void TranslateFormat(string source, string output, Properties properties, int dirId, Guid topic, MyData myData)
		{
			File.Copy(source, output, true);
		}
	}
}
