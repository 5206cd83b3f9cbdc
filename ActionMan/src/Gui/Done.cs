/*
 * Shows the final page of an install or uninstall. The constructor picks the main message from the
 * uninstall flag and the ProgramLib restart flags. The host may then call SetProgramToRun or
 * SetLinkToOpen, or set ErrorMessage, and afterwards reads HasProgramToRun and CanOpenLink to
 * decide what to do once the page closes. Every change to the main text is followed by
 * AdjustTextHeight so the top-docked label grows to fit the wrapped text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	public class Done : UserControl
	{
		public bool Uninstall { get; private set; }
		private readonly string _productName;
		private System.ComponentModel.IContainer components;

		#region Components
		private System.Windows.Forms.Label labelText;
		private CheckBox checkBoxRun;
		private Label needRestartLabel;
		private Panel needRestartPanel;
		#endregion

		public Done(bool uninstall, string productName)
		{
			InitializeComponent();

			Uninstall = uninstall;
			_productName = productName;
			if (Uninstall)
			{
				labelText.Text = string.Format(Localizer.Localize("Done_Uninstall_Text"), _productName);
			}
			else
			{
				ProgramLib.TraceLine("Restart needed = {0}", ProgramLib.NeedRestart.ToString());
				labelText.Text = string.Format(Localizer.Localize("Done_Text"), _productName);
				// When a restart is needed the run option is unchecked and hidden, so
				// HasProgramToRun stays false even if a path is set later.
				if (ProgramLib.NeedRestart)
				{
					this.checkBoxRun.Checked = false;
					this.checkBoxRun.Visible = false;
					this.needRestartLabel.MaximumSize = new Size(500, 500);

					// Without a forced restart, the notice label below is shown. With a forced
					// restart, the main text is replaced instead and the notice stays hidden.
					if (!ProgramLib.ForceRestart)
					{
						this.needRestartPanel.Visible = true;
						this.needRestartLabel.Visible = true;
						this.needRestartLabel.Text = string.Format(Localizer.Localize("Done_NeedRestart_Text"), _productName);
					}
					else
					{
						labelText.Text = Localizer.Localize("Done_ForceRestart_MainLabel_Text");
					}
				}
			}
			AdjustTextHeight();
		}

		/// <summary>
		/// Measures at the label's current width with an unbounded height and word wrapping, so the
		/// result is the height of the wrapped text; a message that wraps to three lines gives
		/// three line heights.
		/// </summary>
		private void AdjustTextHeight()
		{
			var fakeSize = new Size(labelText.Width, System.Int32.MaxValue);
			labelText.Height = TextRenderer.MeasureText(labelText.Text, labelText.Font, fakeSize, TextFormatFlags.WordBreak).Height;
		}

		public string LinkToOpen { get; private set; }
		public void SetLinkToOpen(string link)
		{
			this.LinkToOpen = link;
		}

		public string ProgramToRun { get; private set; }
		public void SetProgramToRun(string path, string name)
		{
			// Ignored while a restart is pending, which keeps the checkbox unchecked and hidden as
			// the constructor left it.
			if (ProgramLib.NeedRestart)
			{
				return;
			}
			this.ProgramToRun = path;
			this.checkBoxRun.Text = string.Format(Localizer.Localize("Done_Run"), name);
			this.checkBoxRun.Checked = true;
			this.checkBoxRun.Visible = true;
		}

		public bool HasProgramToRun
		{
			get
			{
				return this.checkBoxRun.Checked && !string.IsNullOrEmpty(this.ProgramToRun);
			}
		}

		public bool CanOpenLink
		{
			get
			{
				// After an install any non-empty link may be opened. After an uninstall it may be
				// opened only when the LicenseState variable is "Activated" or "ActivatedLease"; a
				// missing or any other value gives false.
				if (string.IsNullOrEmpty(this.LinkToOpen))
					return false;
				if (!this.Uninstall)
					return true;
				string licenseState = ProgramLib.GetVariable("LicenseState");
				if (string.IsNullOrEmpty(licenseState))
					return false;
				if (licenseState == "Activated")
					return true;
				else if (licenseState == "ActivatedLease")
					return true;
				return false;
			}
		}

		/// <summary>
		/// Write-only, and it replaces the main text, so any restart text set by the constructor is
		/// overwritten.
		/// </summary>
		public string ErrorMessage
		{
			set
			{
				if (Uninstall)
				{
					labelText.Text = string.Format(Localizer.Localize("Done_Uninstall_Text_Error"), value);
				}
				else
				{
					labelText.Text = PrepareErrorMessage(value);
				}
				AdjustTextHeight();
			}
		}

		public string PrepareErrorMessage(string errormsg)
		{
			string strmsg = "";

			// Exact, case-sensitive match; any other text is inserted into the generic error
			// template.
			if (errormsg == "Product not installed")
			{
				strmsg = Localizer.Localize("Done_Product_Not_Installed");
			}
			else
			{
				strmsg = string.Format(Localizer.Localize("Done_Text_Error"), errormsg);
			}
			return strmsg;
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
			this.labelText = new System.Windows.Forms.Label();
			this.checkBoxRun = new System.Windows.Forms.CheckBox();
			this.needRestartLabel = new System.Windows.Forms.Label();
			this.needRestartPanel = new System.Windows.Forms.Panel();
			this.needRestartPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelText
			// 
			this.labelText.BackColor = SystemColors.Control;
			this.labelText.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelText.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelText.Location = new System.Drawing.Point(0, 0);
			this.labelText.Margin = new System.Windows.Forms.Padding(0);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(367, 24);
			this.labelText.TabIndex = 1;
			this.labelText.Text = "Установка {0} успешно завершена. Для выхода из программы нажмите кнопку \"Закрыть\"" +
				"";
			// 
			// checkBoxRun
			// 
			this.checkBoxRun.AutoSize = true;
			this.checkBoxRun.Dock = System.Windows.Forms.DockStyle.Top;
			this.checkBoxRun.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.checkBoxRun.Location = new System.Drawing.Point(0, 24);
			this.checkBoxRun.Margin = new System.Windows.Forms.Padding(0);
			this.checkBoxRun.Name = "checkBoxRun";
			this.checkBoxRun.Padding = new System.Windows.Forms.Padding(0, 30, 0, 0);
			this.checkBoxRun.Size = new System.Drawing.Size(367, 51);
			this.checkBoxRun.TabIndex = 2;
			this.checkBoxRun.Text = "Запустить {0}";
			this.checkBoxRun.UseVisualStyleBackColor = true;
			this.checkBoxRun.Visible = false;
			// 
			// needRestartLabel
			// 
			this.needRestartLabel.AutoSize = true;
			this.needRestartLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.needRestartLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.needRestartLabel.ForeColor = System.Drawing.Color.Red;
			this.needRestartLabel.Location = new System.Drawing.Point(0, 160);
			this.needRestartLabel.MaximumSize = new System.Drawing.Size(600, 0);
			this.needRestartLabel.MinimumSize = new System.Drawing.Size(600, 0);
			this.needRestartLabel.Name = "needRestartLabel";
			this.needRestartLabel.Size = new System.Drawing.Size(600, 17);
			this.needRestartLabel.TabIndex = 3;
			this.needRestartLabel.Text = "label1";
			this.needRestartLabel.Visible = false;
			// 
			// needRestartPanel
			// 
			this.needRestartPanel.Controls.Add(this.needRestartLabel);
			this.needRestartPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.needRestartPanel.Location = new System.Drawing.Point(0, 75);
			this.needRestartPanel.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.needRestartPanel.Name = "needRestartPanel";
			this.needRestartPanel.Size = new System.Drawing.Size(367, 177);
			this.needRestartPanel.TabIndex = 4;
			this.needRestartPanel.Visible = false;
			// 
			// Done
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.needRestartPanel);
			this.Controls.Add(this.checkBoxRun);
			this.Controls.Add(this.labelText);
			this.Name = "Done";
			this.Size = new System.Drawing.Size(367, 252);
			this.needRestartPanel.ResumeLayout(false);
			this.needRestartPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
