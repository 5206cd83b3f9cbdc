/*
 * Lets the user choose the installation folder and, optionally, a data folder.
 * ProgramLib.RootFolder and ProgramLib.DataFolder are kept equal to the text boxes. The
 * constructor fills the boxes with defaults from SetupActions. After that, typed edits and
 * folder-dialog picks both reach ProgramLib only through the TextChanged handlers. Each browse
 * button opens its dialog at the nearest existing ancestor of the current text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


namespace ActionMan.Gui
{
	public class Location : UserControl
	{
		private System.ComponentModel.IContainer components;

		#region Components
		private System.Windows.Forms.Panel pnlLocation;
		private System.Windows.Forms.Button buttonFolder;
		private TextBox textBoxFolder;
		private Label labelFolder;
		private Label labelData;
		private TextBox textBoxData;
		private TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Button buttonData;
		#endregion
		
		/// <summary>
		/// setDataFolder decides whether the data-folder row is filled and shown.
		/// </summary>
		public Location(bool setDataFolder)
		{
			InitializeComponent();
			labelFolder.Text = string.Format(Localizer.Localize("installationFolder"), ProgramLib.GetVariable("ProductName"));
			buttonFolder.Text = Localizer.Localize("selectFolder");

			if (setDataFolder)
			{
				// The product name is placed into the localized label text. When setDataFolder is
				// false, the designer text stays, but the label is hidden below.
				labelData.Text = string.Format(Localizer.Localize("installationDataFolder"), ProgramLib.GetVariable("ProductName"));
				buttonData.Text = Localizer.Localize("selectFolder");
			}

			// Defaults are computed before the boxes are filled. Setting Text fires TextChanged,
			// which writes the same value back to ProgramLib.
			SetupActions.AutosetRootFolder(null);
			textBoxFolder.Text = ProgramLib.RootFolder;

			if (setDataFolder)
			{
				SetupActions.AutosetDataFolder(null);
				textBoxData.Text = ProgramLib.DataFolder;
			}

			// Hidden data controls leave ProgramLib.DataFolder as it was, because nothing here
			// assigns it.
			labelData.Visible = setDataFolder;
			buttonData.Visible = setDataFolder;
			textBoxData.Visible = setDataFolder;
		}

		private void buttonFolder_Click(object sender, System.EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				// The dialog opens at the nearest existing ancestor of the typed path, or at
				// Program Files (x86) if there is none.
				dialog.SelectedPath = this.GetLastExistedDirectoryFor(textBoxFolder.Text) ?? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
				if (dialog.ShowDialog() != DialogResult.OK)
					return;
				// Assigning Text raises textBoxFolder_TextChanged, which stores the chosen path in
				// ProgramLib.
				textBoxFolder.Text = dialog.SelectedPath;
			}
		}

		/// <summary>
		/// Every edit, including partial typing, goes straight to ProgramLib.RootFolder without
		/// validation.
		/// </summary>
		private void textBoxFolder_TextChanged(object sender, System.EventArgs e)
		{
			ProgramLib.RootFolder = textBoxFolder.Text;
		}

		private void textBoxData_TextChanged(object sender, EventArgs e)
		{
			// This fires only when the data box text changes. When the data row is hidden, the box
			// is never filled, so DataFolder is never touched.
			ProgramLib.DataFolder = textBoxData.Text;
		}

		private void buttonData_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				// When no part of the typed path exists, the dialog falls back to the common
				// application data folder.
				dialog.SelectedPath = this.GetLastExistedDirectoryFor(textBoxData.Text) ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				if (dialog.ShowDialog() != DialogResult.OK)
					return;
				textBoxData.Text = dialog.SelectedPath;
			}
		}

		/// <summary>
		/// Walks up parent folders: for "C:\A\B\C" where only "C:\A" exists, it returns "C:\A". It
		/// returns null for null or empty input, or when not even the root exists.
		/// </summary>
		private string GetLastExistedDirectoryFor(string path)
		{
			while (!string.IsNullOrEmpty(path))
			{
				if (Directory.Exists(path))
					return path;
				// At a drive root such as "C:\", GetDirectoryName returns null. For a bare name
				// such as "abc", it returns an empty string. Either way the loop ends with a null
				// result.
				path = Path.GetDirectoryName(path);
			}
			return null;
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
		/// <summary>
		/// Row 2 holds no control and serves as a 15-pixel gap between the installation folder
		/// group and the data folder group.
		/// </summary>
		private void InitializeComponent()
		{
			pnlLocation = new System.Windows.Forms.Panel();
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			buttonFolder = new System.Windows.Forms.Button();
			textBoxFolder = new System.Windows.Forms.TextBox();
			labelFolder = new System.Windows.Forms.Label();
			labelData = new System.Windows.Forms.Label();
			textBoxData = new System.Windows.Forms.TextBox();
			buttonData = new System.Windows.Forms.Button();
			pnlLocation.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// pnlLocation
			// 
			pnlLocation.Controls.Add(tableLayoutPanel1);
			pnlLocation.Dock = DockStyle.Fill;
			pnlLocation.Location = new Point(0, 0);
			pnlLocation.Margin = new Padding(3, 2, 3, 3);
			pnlLocation.Name = "pnlLocation";
			pnlLocation.Size = new Size(596, 400);
			pnlLocation.TabIndex = 2;
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.ColumnCount = 2;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 76.00671F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 23.99329F));
			tableLayoutPanel1.Controls.Add(buttonFolder, 1, 1);
			tableLayoutPanel1.Controls.Add(textBoxFolder, 0, 1);
			tableLayoutPanel1.Controls.Add(labelFolder, 0, 0);
			tableLayoutPanel1.Controls.Add(labelData, 0, 3);
			tableLayoutPanel1.Controls.Add(textBoxData, 0, 4);
			tableLayoutPanel1.Controls.Add(buttonData, 1, 4);
			tableLayoutPanel1.Dock = DockStyle.Top;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 5;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 15F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 15F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 15F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			tableLayoutPanel1.Size = new Size(596, 105);
			tableLayoutPanel1.TabIndex = 6;
			// 
			// buttonFolder
			// 
			buttonFolder.Dock = DockStyle.Top;
			buttonFolder.Location = new Point(455, 17);
			buttonFolder.Margin = new Padding(3, 2, 3, 3);
			buttonFolder.Name = "buttonFolder";
			buttonFolder.Size = new Size(138, 22);
			buttonFolder.TabIndex = 0;
			buttonFolder.Text = "Select";
			buttonFolder.UseVisualStyleBackColor = true;
			buttonFolder.Click += new EventHandler(buttonFolder_Click);
			// 
			// textBoxFolder
			// 
			textBoxFolder.Dock = DockStyle.Top;
			textBoxFolder.Location = new Point(3, 18);
			textBoxFolder.Name = "textBoxFolder";
			textBoxFolder.Size = new Size(446, 20);
			textBoxFolder.TabIndex = 1;
			textBoxFolder.TextChanged += new EventHandler(textBoxFolder_TextChanged);
			// 
			// labelFolder
			// 
			labelFolder.AutoSize = true;
			labelFolder.Dock = DockStyle.Left;
			labelFolder.Location = new Point(3, 0);
			labelFolder.Name = "labelFolder";
			labelFolder.Size = new Size(89, 15);
			labelFolder.TabIndex = 2;
			labelFolder.Text = "Installation folder:";
			// 
			// labelData
			// 
			labelData.AutoSize = true;
			labelData.Dock = DockStyle.Left;
			labelData.Location = new Point(3, 60);
			labelData.Name = "labelData";
			labelData.Size = new Size(89, 15);
			labelData.TabIndex = 5;
			labelData.Text = "Installation folder:";
			// 
			// textBoxData
			// 
			textBoxData.Dock = DockStyle.Fill;
			textBoxData.Location = new Point(3, 78);
			textBoxData.Name = "textBoxData";
			textBoxData.Size = new Size(446, 20);
			textBoxData.TabIndex = 4;
			textBoxData.TextChanged += new EventHandler(textBoxData_TextChanged);
			// 
			// buttonData
			// 
			buttonData.Dock = DockStyle.Top;
			buttonData.Location = new Point(455, 77);
			buttonData.Margin = new Padding(3, 2, 3, 3);
			buttonData.Name = "buttonData";
			buttonData.Size = new Size(138, 22);
			buttonData.TabIndex = 3;
			buttonData.Text = "Select";
			buttonData.UseVisualStyleBackColor = true;
			buttonData.Click += new EventHandler(buttonData_Click);
			// 
			// Location
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(pnlLocation);
			Name = "Location";
			Size = new Size(596, 400);
			pnlLocation.ResumeLayout(false);
			pnlLocation.PerformLayout();
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			ResumeLayout(false);
		}
		#endregion
	}
}
