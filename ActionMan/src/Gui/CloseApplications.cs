using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	/// <summary>
	/// Lists those of the named programs that are still running, refreshed every second; the
	/// wizard's Next waits until none is left.
	/// </summary>
	public class CloseApplications : UserControl
	{
		private IContainer components;

		private Label lblMessage;
		private ListBox lbRunning;
		private Timer timerRefresh;

		/// <summary>
		/// Process names in lower case, with or without ".exe".
		/// </summary>
		public string[] Applications { get; set; }

		public string Message { set { lblMessage.Text = value; } }

		public bool AreRunning { get { return GetRunning().Length > 0; } }

		public CloseApplications()
		{
			InitializeComponent();
		}

		private string[] GetRunning()
		{
			// Names are matched exactly as given, so they must be lower case. ".exe" is cut
			// because ProcessName omits it: "app.exe" matches "app".
			var names = (Applications ?? new string[0]).Select(x => x.EndsWith(".exe") ? x.Substring(0, x.Length - 4) : x);
			// Distinct lists a program with several processes once. Null names from exited
			// processes match no entry.
			return Process.GetProcesses().Select(NameOf).Where(names.Contains).Distinct().OrderBy(x => x).ToArray();
		}

		// A process that exits while the list is read has no name any more.
		private static string NameOf(Process process)
		{
			try
			{
				return process.ProcessName.ToLowerInvariant();
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Fills the list on load instead of waiting for the first one-second tick.
			timerRefresh_Tick(null, null);
		}

		private void timerRefresh_Tick(object sender, EventArgs e)
		{
			var running = GetRunning();
			// The list is rebuilt only when the sorted names differ, so an unchanged tick keeps
			// its selection.
			if (!running.SequenceEqual(lbRunning.Items.Cast<string>()))
			{
				lbRunning.Items.Clear();
				lbRunning.Items.AddRange(running);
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
			this.components = new Container();
			this.lblMessage = new Label();
			this.lbRunning = new ListBox();
			this.timerRefresh = new Timer(this.components);
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Dock = DockStyle.Top;
			this.lblMessage.Font = new Font("Segoe UI", 9.75F);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(405, 45);
			this.lblMessage.TabIndex = 0;
			// 
			// lbRunning
			// 
			this.lbRunning.Dock = DockStyle.Fill;
			this.lbRunning.Font = new Font("Segoe UI", 9.75F);
			this.lbRunning.Name = "lbRunning";
			this.lbRunning.TabIndex = 1;
			// 
			// timerRefresh
			// 
			this.timerRefresh.Enabled = true;
			this.timerRefresh.Interval = 1000;
			this.timerRefresh.Tick += new EventHandler(this.timerRefresh_Tick);
			// 
			// CloseApplications
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.lbRunning);
			this.Controls.Add(this.lblMessage);
			this.Name = "CloseApplications";
			this.Size = new Size(405, 219);
			this.ResumeLayout(false);
		}
	}
}
