/*
 * Shows license text read from a file, with an acceptance checkbox; each checkbox change is passed
 * to LicAccepted subscribers as the new checked state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	public class License : UserControl
	{
		private IContainer components;

		private Panel pnlLicense;
		private RichTextBox rtbLicense;
		private CheckBox cbLicense;
		private Label lblLicense;

		public delegate void LicAcceptedHandler(bool accepted);

		public License(string path)
		{
			InitializeComponent();

			// The file must contain RTF; it is read synchronously before the labels are localized.
			rtbLicense.Rtf = File.ReadAllText(path);
			lblLicense.Text = Localizer.Localize("licenseInfo");
			cbLicense.Text  = Localizer.Localize("acceptLicense");
		}

		public event LicAcceptedHandler LicAccepted;

		private void cbLicense_CheckedChanged(object sender, EventArgs e)
		{
			// The null check skips raising the event when nobody has subscribed; unchecking also
			// raises it, with false.
			if (LicAccepted != null)
			{
				LicAccepted.Invoke(cbLicense.Checked);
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
			this.pnlLicense = new Panel();
			this.rtbLicense = new RichTextBox();
			this.cbLicense = new CheckBox();
			this.lblLicense = new Label();
			this.pnlLicense.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlLicense
			// 
			this.pnlLicense.Controls.Add(this.rtbLicense);
			this.pnlLicense.Controls.Add(this.cbLicense);
			this.pnlLicense.Controls.Add(this.lblLicense);
			this.pnlLicense.Dock = DockStyle.Fill;
			this.pnlLicense.Location = new Point(0, 0);
			this.pnlLicense.Name = "pnlLicense";
			this.pnlLicense.Size = new Size(405, 219);
			this.pnlLicense.TabIndex = 2;
			// 
			// rtbLicense
			// 
			this.rtbLicense.Dock = DockStyle.Fill;
			this.rtbLicense.Location = new Point(0, 22);
			this.rtbLicense.Name = "rtbLicense";
			this.rtbLicense.ReadOnly = true;
			this.rtbLicense.Size = new Size(405, 171);
			this.rtbLicense.TabIndex = 2;
			this.rtbLicense.Text = "";
			// 
			// cbLicense
			// 
			this.cbLicense.AutoSize = true;
			this.cbLicense.Dock = DockStyle.Bottom;
			this.cbLicense.Font = new Font("Segoe UI", 9.75F);
			this.cbLicense.Location = new Point(0, 193);
			this.cbLicense.Name = "cbLicense";
			this.cbLicense.Padding = new Padding(0, 5, 0, 0);
			this.cbLicense.Size = new Size(405, 26);
			this.cbLicense.TabIndex = 1;
			this.cbLicense.Text = "Я согласен с условиями лицензионного соглашения.";
			this.cbLicense.UseVisualStyleBackColor = true;
			this.cbLicense.CheckedChanged += new EventHandler(this.cbLicense_CheckedChanged);
			// 
			// lblLicense
			// 
			this.lblLicense.AutoSize = true;
			this.lblLicense.Dock = DockStyle.Top;
			this.lblLicense.Font = new Font("Segoe UI", 9.75F);
			this.lblLicense.Location = new Point(0, 0);
			this.lblLicense.Name = "lblLicense";
			this.lblLicense.Padding = new Padding(0, 0, 0, 5);
			this.lblLicense.Size = new Size(404, 22);
			this.lblLicense.TabIndex = 0;
			this.lblLicense.Text = "Пожалуйста, внимательно прочитайте лицензионное соглашение.";
			// 
			// License
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.pnlLicense);
			this.Name = "License";
			this.Size = new Size(405, 219);
			this.pnlLicense.ResumeLayout(false);
			this.pnlLicense.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
