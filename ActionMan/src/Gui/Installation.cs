/*
 * Installation progress page: a localized fixed message, plus a status line and progress bar that
 * the caller updates through SetStatus and SetProgress.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	public class Installation : UserControl
	{
		private IContainer components;

		private Label labelText;
		private Label labelStatus;
		private ProgressBar progressBar;

		public Installation()
		{
			InitializeComponent();
			
			labelText.Text = Localizer.Localize("Installation_Text");
		}

		public void SetStatus(string text)
		{
			labelStatus.Text = text;
		}

		/// <summary>
		/// The cast truncates, so 42.9 shows as 42; the value must fall within the bar's default
		/// 0–100 range.
		/// </summary>
		public void SetProgress(double p)
		{
			progressBar.Value = (int) p;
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
			this.labelText = new Label();
			this.labelStatus = new Label();
			this.progressBar = new ProgressBar();
			this.SuspendLayout();
			// 
			// labelText
			// 
			this.labelText.BackColor = SystemColors.Control;
			this.labelText.Dock = DockStyle.Top;
			this.labelText.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (204)));
			this.labelText.Location = new Point(0, 0);
			this.labelText.Margin = new Padding(0);
			this.labelText.Name = "labelText";
			this.labelText.Size = new Size(453, 45);
			this.labelText.TabIndex = 1;
			this.labelText.Text = "Пожалуйста подождите пока программа установки завершит требуемые действия.";
			// 
			// labelStatus
			// 
			this.labelStatus.Dock = DockStyle.Top;
			this.labelStatus.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (204)));
			this.labelStatus.Location = new Point(0, 45);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new Size(453, 27);
			this.labelStatus.TabIndex = 2;
			this.labelStatus.Text = "Извлечение и копирование данных...";
			// 
			// progressBar
			// 
			this.progressBar.Dock = DockStyle.Top;
			this.progressBar.Location = new Point(0, 72);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(453, 23);
			this.progressBar.TabIndex = 3;
			// 
			// Installation
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.labelText);
			this.Name = "Installation";
			this.Size = new Size(453, 353);
			this.ResumeLayout(false);
		}
	}
}
