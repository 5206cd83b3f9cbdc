using System;
using System.Collections.Generic;
using System.Linq;
using Soldevio.Data;
using Soldevio.Translation;

namespace ActionMan
{
	public static partial class KernelActions
	{
		// Each use opens the database afresh, as the System principal, so an action sees what the
		// actions before it did, and a database set up or restored by the script.
		public static DataManager DataManager { get { return new DataManager(BuildinPrincipals.SystemId, ProgramLib.GetDbInfo(Db.Soldevio).CS); } }
		public static DataManager EDDataManager { get { return new DataManager(BuildinPrincipals.SystemId, ProgramLib.GetDbInfo(Db.ED).CS); } }
		public static RawDataManager RawDataManager { get { return new RawDataManager(ProgramLib.GetDbInfo(Db.Soldevio).CS); } }
		public static Translator Translator { get { return new Translator(DataManager); } }

		static DirectionInfo[] GetAllDirections(DataManager dm)
		{
			return dm.AllDirections;
		}

		/// <summary>
		/// Prints a topic's settings as text ("dicts: A, B;" and so on), and stores it in the
		/// variable "out" when given. The profile is matched as TopicDataEditor matches names.
		/// </summary>
		public static void GetTopicData(Dictionary<string, string> prms)
		{
			var dm = DataManager;
			var dirId = Parameters.GetDirId(prms);
			var profile = Parameters.Get(prms, "profile");
			var info = dm.InnerGetTopicsForUser(dirId).Single(x => string.Compare(x.Name, profile, true) == 0);
			var text = new TopicDataEditorGenerator(dm, info).GenerateData();
			ProgramLib.TraceLine(text);
			ProgramLib.SetVariable(Parameters.GetOptional(prms, "out", "OutValue"), text);
		}

		/// <summary>
		/// Applies settings text to a topic, in the form GetTopicData prints: a list replaces, and
		/// items marked + or - are added or removed, e.g. data="dicts: +Medical; tmoptions: c".
		/// </summary>
		public static void UpdateTopicData(Dictionary<string, string> prms)
		{
			new TopicDataEditor(DataManager).GetTopicDataAdapter(Parameters.GetDirId(prms), Parameters.Get(prms, "profile"))
				.UpdateData(Parameters.Get(prms, "data")).Commit();
		}
	}
}
