/*
 * Welcome page with a greeting formatted with the product title and an optional interface-language
 * picker. FillLangs shows the picker or hides it, narrowing a fixed language list by the license
 * file. The commit handler switches Localizer, re-localizes this page and calls the callback.
 * FillLangs is not called by the constructor; set IsLangSelectorEnabled first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	public class Welcome : UserControl
	{
		private readonly string _title;
		private readonly System.Action _onLocalizationChange = null;

		private IContainer components;

		private Label lblMessage;
		private Label localizationLbl;
		private ComboBox localizationSelectBox;

		public bool IsLangSelectorEnabled { get; set; }

		public Welcome(string title, System.Action onLocalizationChange)
		{
			_title = title;
			_onLocalizationChange = onLocalizationChange;

			InitializeComponent();
			Localize();
		}

		private void Localize()
		{
			this.localizationLbl.Text = Localizer.Localize("SelectLang");
			// Welcome_Text is a format string whose {0} receives the title.
			this.lblMessage.Text = string.Format(Localizer.Localize("Welcome_Text"), _title);
		}

		public void FillLangs()
		{
			if (!IsLangSelectorEnabled)
			{
				this.localizationLbl.Visible = false;
				this.localizationSelectBox.Visible = false;

				return;
			}

			List<string> curLangs = new List<string> {"de", "en", "es", "fr", "ru", "zh"};

			string licenseFile = Path.Combine(ProgramLib.ParentFolder, "PROTECT", "license.lic");
		
			if (File.Exists(licenseFile))
			{
				XmlReader licReader = XmlReader.Create(licenseFile);
				licReader.MoveToContent();
				while (licReader.Read())
				{
					if (licReader.Name == "localizations")
					{
						// Keeps only the languages listed in the first attribute of the first
						// localizations element, split on ';'. Order follows the fixed list, so
						// "ru;en;it" leaves en, ru.
						curLangs = curLangs.Intersect(licReader.GetAttribute(0).Split(';')).ToList();
						break;
					}
				}
			}

			// With zero or one language there is nothing to choose, so the picker stays hidden.
			if (curLangs.Count > 1)
			{
				this.InitLocalizationsSelectBox(curLangs, Localizer.Language, Localizer.DefaultLanguage);
			}
			else
			{
				this.localizationLbl.Visible = false;
				this.localizationSelectBox.Visible = false;
			}
		}

		private void InitLocalizationsSelectBox(ICollection<string> prefixes, string lang, string defaultLang)
		{
			var localizationsList = prefixes
				.Select(prefix => new {Prefix = prefix, HumanName = Localizer.PrefixToHumanName(prefix)})
				.ToList();

			this.localizationSelectBox.DataSource = localizationsList;
			this.localizationSelectBox.ValueMember = "Prefix";
			this.localizationSelectBox.DisplayMember = "HumanName";

			// Prefers the active language, then the default; if neither is offered, the selection
			// made by data binding stays.
			if (prefixes.Contains(lang))
			{
				this.localizationSelectBox.SelectedValue = lang;
			}
			else if (prefixes.Contains(defaultLang))
			{
				this.localizationSelectBox.SelectedValue = defaultLang;
			}

			// Applies the preselected language at once, as if the user had committed it.
			this.localizationSelectBox_SelectionChangeCommitted(null, null);
		}

		private void localizationSelectBox_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			var lang = (string) this.localizationSelectBox.SelectedValue;

			// Skips empty values and the already active language, so the callback and saved
			// setting change only on a real switch.
			if (!string.IsNullOrEmpty(lang) && lang != Localizer.Language)
			{
				Localizer.Init(lang);
				this.Localize();

				_onLocalizationChange?.Invoke();

				ProgramLib.InterfaceLanguage = lang;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.localizationLbl = new System.Windows.Forms.Label();
			this.localizationSelectBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
			this.lblMessage.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblMessage.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (204)));
			this.lblMessage.Location = new System.Drawing.Point(0, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(405, 38);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.Text = "Добро пожаловать в программу установки \"{0}\". Для продолжения установки нажмите кнопку \"Далее\".";
			//
			// localizationLbl
			//
			this.localizationLbl.AutoSize = true;
			this.localizationLbl.BackColor = System.Drawing.SystemColors.Control;
			this.localizationLbl.Dock = System.Windows.Forms.DockStyle.Top;
			this.localizationLbl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.localizationLbl.Location = new System.Drawing.Point(0, 38);
			this.localizationLbl.Name = "localizationLbl";
			this.localizationLbl.Padding = new System.Windows.Forms.Padding(0, 20, 0, 10);
			this.localizationLbl.Size = new Size(164, 47);
			this.localizationLbl.TabIndex = 1;
			this.localizationLbl.Text = "Выберите язык установки:";
			// 
			// localizationSelectBox
			// 
			this.localizationSelectBox.Dock = DockStyle.Top;
			this.localizationSelectBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.localizationSelectBox.FormattingEnabled = true;
			this.localizationSelectBox.Location = new Point(0, 85);
			this.localizationSelectBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.localizationSelectBox.Name = "localizationSelectBox";
			this.localizationSelectBox.Size = new Size(405, 21);
			this.localizationSelectBox.TabIndex = 2;
			this.localizationSelectBox.SelectionChangeCommitted += new EventHandler(this.localizationSelectBox_SelectionChangeCommitted);
			// 
			// Welcome
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.localizationSelectBox);
			this.Controls.Add(this.localizationLbl);
			this.Controls.Add(this.lblMessage);
			this.Name = "Welcome";
			this.Size = new Size(405, 219);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
