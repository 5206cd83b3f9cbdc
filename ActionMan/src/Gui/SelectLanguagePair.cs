/*
 * Lists language pairs as radio buttons, one for each licence file with a matching name in the
 * PROTECT folder under ProgramLib.InstallDataFolder, and reports the chosen pair's code.
 * GetChoices builds a map from code to caption, FillChoices adds the buttons sorted by code and
 * selects the first, and SelectedLangPair reads back the Name of the checked button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Soldevio;

namespace ActionMan.Gui
{
	public class SelectLanguagePair : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

		#region Components
		private Label lblText;
		private FlowLayoutPanel flpChoices;
		#endregion

		public SelectLanguagePair()
		{
			InitializeComponent();
			lblText.Text = Localizer.Localize("SelectLanguagePair_Text");
			FillChoices();
		}

		public string SelectedLangPair()
		{
			var selectedRadioButton = flpChoices.Controls.OfType<RadioButton>().FirstOrDefault(r => r.Checked);
			// Returns an empty string when no button is checked, for example when no licence file
			// matched.
			return selectedRadioButton != null ? selectedRadioButton.Name : string.Empty;
		}

		private void FillChoices()
		{
			var langPairs = GetChoices();
			foreach (var item in langPairs.OrderBy(x => x.Key))
			{
				flpChoices.Controls.Add(new RadioButton() { Text = item.Value, Name = item.Key, AutoSize = true });
			}
			if (langPairs.Count > 0)
			{
				flpChoices.Controls.OfType<RadioButton>().First().Select();
			}
		}

		private Dictionary<string, string> GetChoices()
		{
			var langPairs = new Dictionary<string, string>();
			DirectoryInfo d = new DirectoryInfo(Path.Combine(ProgramLib.InstallDataFolder, "PROTECT"));

			foreach (var fi in d.GetFiles("*.lic"))
			{
				// The text before "license.lic" becomes the code; "ENRUlicense.lic" gives "ENRU".
				// Split is case-sensitive, so other casings leave the whole name, which then fails
				// the length check.
				var langCode =  fi.Name.Split(new string[] { "license.lic" }, StringSplitOptions.None).First();

				if (!string.IsNullOrWhiteSpace(langCode) && langCode.Length == 4)
				{
					// Only the first two characters are mapped to a direction id, and the caption
					// reads source, target, source.
					int dirId = langCode.Substring(0, 2).PrefixToDirId();
					var source = Localizer.Localize(string.Format("Lang_{0}", (int)dirId.GetSource()));
					var target = Localizer.Localize(string.Format("Lang_{0}", (int)dirId.GetTarget()));
					langPairs.Add(langCode, source + " - " + target + " - " + source);
				}
			}
			return langPairs;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region Component Designer generated code
        private void InitializeComponent()
		{
			lblText = new System.Windows.Forms.Label();
			flpChoices = new System.Windows.Forms.FlowLayoutPanel();
			SuspendLayout();
			// 
			// lblText
			// 
			lblText.Dock = System.Windows.Forms.DockStyle.Top;
			lblText.Font = new Font("Segoe UI", 9.75f);
			lblText.Location = new Point(0, 0);
			lblText.Name = "lblText";
			lblText.Size = new Size(405, 21);
			lblText.TabIndex = 0;
			lblText.Text = "Выберите языковую пару:";
			//
			// flpChoices
			//
			flpChoices.Dock = DockStyle.Fill;
			flpChoices.FlowDirection = FlowDirection.TopDown;
			flpChoices.Font = new Font("Segoe UI", 9.75f);
			flpChoices.Location = new Point(0, 21);
			flpChoices.Name = "flpChoices";
			flpChoices.Padding = new Padding(15, 5, 0, 0);
			flpChoices.Size = new Size(405, 198);
			flpChoices.TabIndex = 1;
			// 
			// SelectLanguagePair
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(flpChoices);
			Controls.Add(lblText);
			Name = "SelectLanguagePair";
			Size = new Size(405, 219);
			ResumeLayout(false);
		}
        #endregion
    }
}
