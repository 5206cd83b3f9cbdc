/*
 * Sends each command to the remote server through RemoteProxy with JSON-serialized parameters, and
 * parses the JSON answers. Connect must run first: it loads the user's directions into _dirs,
 * which the index-based getters and the topic dialog read. Topics are fetched for a direction on
 * first request and cached in _topics from then on. The chosen topic of each direction is stored
 * in UriBuilder under the direction id as text, so UriBuilder must be set before any profile is
 * read or written. ActiveDirId picks the direction that the Tmpl members and ActiveTplId work on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sdl.LanguagePlatform.TranslationMemoryApi;
using Soldevio.Remote;

namespace ObleRix.Connectors
{
	/// <summary>
	/// Connector over the remote server (RemoteProxy): directions and their topics as the server
	/// lists them for the user, translation through P4TTranslateFormat. The chosen topic (profile)
	/// of each direction is kept in the provider's URI builder under the direction id.
	/// </summary>
	public class SoldevioConnector : ISoldevioConnector
	{
		/// <summary>
		/// Pairs of direction id and display name, in the server's order; empty until Connect
		/// succeeds, so the index getters throw before then.
		/// </summary>
		private KeyValuePair<Int32, String>[] _dirs = new KeyValuePair<Int32, String>[0];
		/// <summary>
		/// Cache of topic lists keyed by direction id; nothing here clears it, and an empty server
		/// answer is cached as an empty list.
		/// </summary>
		private readonly Dictionary<Int32, KeyValuePair<Guid, String>[]> _topics = new Dictionary<Int32, KeyValuePair<Guid, String>[]>();
		private String _title;

		/// <summary>
		/// Reads the directions of the user. Returns true when the server was reached and the
		/// license check passed.
		/// </summary>
		public bool Connect(string clientName, string title)
		{
			_title = title;
			try
			{
				var par = new GetDirectionsForUserParameters { CurrentUIlanguage = CultureInfo.CurrentUICulture.Name };
				var dirs = JArray.Parse(Invoke("GetDirectionsForUser", par));
				_dirs = dirs.Select(x => new KeyValuePair<Int32, String>((Int32)x["Id"], (String)x["Name"])).ToArray();
				// Set once the directions are read, before the licence check, so IsInit can be
				// true while Connect returns false.
				IsInit = true;
				// The check passes only when the answer is exactly "True"; an empty or any other
				// answer gives false.
				return Invoke("CheckLicense", null) == Boolean.TrueString;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static String Invoke(String command, Object parameters)
		{
			// A null answer becomes an empty string, so callers can test Length instead of null.
			return RemoteProxy.Instance.Invoke(command, JsonConvert.SerializeObject(parameters)) ?? String.Empty;
		}

		public string TranslateText(string text, Int32 dirId, string template)
		{
			// An empty template means Guid.Empty, no topic; a non-empty one must be a Guid string,
			// or the Guid constructor throws.
			var par = new P4TTranslateFormatParameters { Text = text, DirId = dirId, Topic = String.IsNullOrEmpty(template) ? Guid.Empty : new Guid(template) };
			return Invoke("P4TTranslateFormat", par);
		}

		private KeyValuePair<Guid, String>[] Topics(Int32 dirId)
		{
			KeyValuePair<Guid, String>[] topics;
			if (!_topics.TryGetValue(dirId, out topics))
			{
				var par = new GetTopicsForUserParameters { CurrentUIlanguage = CultureInfo.CurrentUICulture.Name, DirId = dirId };
				var answer = Invoke("GetTopicsForUser", par);
				topics = answer.Length == 0 ? new KeyValuePair<Guid, String>[0] :
					JArray.Parse(answer).Select(x => new KeyValuePair<Guid, String>((Guid)x["Guid"], (String)x["Name"])).ToArray();
				_topics[dirId] = topics;
			}
			return topics;
		}

		public string GetDirName(Int32 index)
		{
			return _dirs[index].Value;
		}

		public Int32 GetDirID(Int16 index)
		{
			return _dirs[index].Key;
		}

		public string GetTmplName(Int16 index)
		{
			return Topics(ActiveDirId)[index].Value;
		}

		public string GetTmplGuid(Int16 index)
		{
			return Topics(ActiveDirId)[index].Key.ToString();
		}

		public void DlgEditTopic()
		{
			DlgEditTopicForDirections(new[] { ActiveDirId });
		}

		/// <summary>
		/// One topic choice per direction; OK stores the chosen topics as the directions' profiles.
		/// Directions that are not installed (0 among them) get no row.
		/// </summary>
		public void DlgEditTopicForDirections(Int32[] directions)
		{
			// Duplicates drop out and ids missing from _dirs get no row; for example, { 5, 5, 0 }
			// with only 5 installed gives one row.
			var rows = directions.Distinct().Where(d => _dirs.Any(x => x.Key == d)).ToArray();
			using (var form = new Form { Text = _title, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterScreen })
			{
				var boxes = new ComboBox[rows.Length];
				for (int i = 0; i < rows.Length; i++)
				{
					var topics = Topics(rows[i]);
					form.Controls.Add(new Label { Text = _dirs.First(x => x.Key == rows[i]).Value, Location = new Point(12, 15 + i * 30), AutoSize = true });
					boxes[i] = new ComboBox { Name = rows[i].ToString(), DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(200, 12 + i * 30), Width = 220 };
					boxes[i].Items.AddRange(topics.Select(x => x.Value).ToArray());
					// Preselects the stored profile; with none stored or an unknown id, FindIndex
					// gives -1 and the box starts empty.
					boxes[i].SelectedIndex = Array.FindIndex(topics, x => x.Key.ToString() == GetProfileId4Dir(rows[i]));
					form.Controls.Add(boxes[i]);
				}
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(264, 20 + rows.Length * 30) };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(345, 20 + rows.Length * 30) };
				form.Controls.Add(ok);
				form.Controls.Add(cancel);
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				form.ClientSize = new Size(432, 55 + rows.Length * 30);
				if (form.ShowDialog() == DialogResult.OK)
				{
					for (int i = 0; i < rows.Length; i++)
					{
						// A box left empty keeps that direction's stored profile as it was.
						if (boxes[i].SelectedIndex >= 0)
						{
							SetProfileId4Dir(rows[i], Topics(rows[i])[boxes[i].SelectedIndex].Key.ToString());
						}
					}
				}
			}
		}

		public void SetProfileId4Dir(Int32 dirID, String profileId)
		{
			UriBuilder[dirID.ToString()] = profileId;
		}

		public String GetProfileId4Dir(Int32 dirID)
		{
			return UriBuilder[dirID.ToString()];
		}

		public String ProfileId2Name(Int32 dirID, String profileId)
		{
			// An unknown profile id yields the default pair, so the name is null.
			return Topics(dirID).FirstOrDefault(x => x.Key.ToString() == profileId).Value;
		}

		public Boolean IsInit { get; private set; }

		public Int32 DirsCount
		{
			get { return _dirs.Length; }
		}

		public Int32 TmplsCount
		{
			get { return Topics(ActiveDirId).Length; }
		}

		public Int32 ActiveDirId { get; set; }

		public String ActiveDirName
		{
			get { return _dirs.FirstOrDefault(x => x.Key == ActiveDirId).Value; }
		}

		public String ActiveTplId
		{
			get { return GetProfileId4Dir(ActiveDirId); }
			set { SetProfileId4Dir(ActiveDirId, value); }
		}

		public TranslationProviderUriBuilder UriBuilder { get; set; }
	}
}
