/*
 * Shows the uninstall start text and, when the caller asks, a row for saving personal linguistic
 * settings to a zip archive before removal. The save button builds a default file name from the
 * Windows account name and asks the user for a target path. It then starts the desktop client
 * found under ProgramLib.RootFolder, passing a save argument. The result is shown either by
 * replacing the save label's text or by an error message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	/// <summary>
	/// Uninstall start page. It can save personal linguistic settings to a zip before removal.
	/// </summary>
	public class Goodbye : System.Windows.Forms.UserControl
	{
		#region Components
		private Panel pnlText;
		private Label lblText;
		private System.Windows.Forms.Button bnSave;
		private Label lblSaveData;
		private TableLayoutPanel tlpSave;
		#endregion

		private System.ComponentModel.IContainer components;

		public Goodbye(bool saveLingSettings)
		{
			InitializeComponent();

			lblText.Text = string.Format(Localizer.Localize("Goodbye_Text"), ProgramLib.GetVariable("ProductName"));

			lblSaveData.Text = string.Format(Localizer.Localize("SaveData_Text"));
			bnSave.Text = Localizer.Localize("SaveData_Btn");
			// The save row appears only when the caller asks for it.
			tlpSave.Visible = saveLingSettings;
		}

		private void bnSave_Click(object sender, EventArgs e)
		{
			var userName = WindowsIdentity.GetCurrent().Name;
			if (!string.IsNullOrWhiteSpace(userName))
			{
				// Every character that Path.GetInvalidFileNameChars lists becomes an underscore,
				// so an account name such as "DOMAIN\jdoe" becomes "DOMAIN_jdoe" and then
				// "DOMAIN_jdoe.zip".
				var userNameArray = userName.ToArray();
				var invalidChars = Path.GetInvalidFileNameChars();
				// The index starts at -1 and is raised before use, so it always equals the
				// position of the current character.
				var index = -1;
				foreach (var invalidChar in userNameArray)
				{
					index += 1;
					if (invalidChars.Contains(invalidChar))
						userNameArray[index] = '_';
				}
				userName = new string(userNameArray);
			}
			else
			{
				// Fallback file name when the account name is blank.
				userName = "SOLDEVIO_User";
			}
			using (
				var saveFileDialog = new SaveFileDialog
				{
					InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
					OverwritePrompt = true,
					Filter = "*.zip|*.zip",
					FileName = userName + ".zip"
				})
			{
				// Cancelling the dialog leaves the page unchanged and the button still available.
				if (saveFileDialog.ShowDialog() != DialogResult.OK)
					return;

				var success = true;
				try
				{
					var programToRun = @"Clients\Desktop\Soldevio.Desktop.exe";
					// Clicking before any other page has run can leave the root folder unset.
					if (ProgramLib.RootFolder == null) // if clicked right away, folder can be null
					{
						SetupActions.AutosetRootFolder(null);
					}
					// Combine returns a rooted path only when RootFolder is rooted; only then is
					// the desktop client started.
					programToRun = Path.Combine(ProgramLib.RootFolder, programToRun);
					if (Path.IsPathRooted(programToRun))
					{
						// The archive path is quoted so a path with spaces reaches the client as
						// one argument.
						Support.StartProcess(programToRun, string.Format("-save-user-data \"{0}\"", saveFileDialog.FileName), StartProcessOptions.HideWindow);
						success = true;
					}
				}
				catch (Exception)
				{
					// Any exception from resolving or starting the client ends here. This includes
					// the ArgumentNullException from Path.Combine when RootFolder is still null.
					success = false;
				}
				finally
				{
					if (success)
					{
						lblSaveData.Text = Localizer.Localize("userDataSaved");
						// Hiding the button prevents a second save after success.
						bnSave.Visible = false;
					}
					else
					{
						MessageBox.Show(Localizer.Localize("userDataSaveError"), Localizer.Localize("error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}

				}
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

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.pnlText = new System.Windows.Forms.Panel();
			this.lblText = new System.Windows.Forms.Label();
			this.bnSave = new System.Windows.Forms.Button();
			this.lblSaveData = new System.Windows.Forms.Label();
			this.tlpSave = new System.Windows.Forms.TableLayoutPanel();
			this.pnlText.SuspendLayout();
			this.tlpSave.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlText
			// 
			this.pnlText.Controls.Add(this.lblText);
			this.pnlText.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlText.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.pnlText.Location = new System.Drawing.Point(0, 0);
			this.pnlText.Name = "pnlText";
			this.pnlText.Size = new System.Drawing.Size(405, 101);
			this.pnlText.TabIndex = 0;
			// 
			// lblText
			// 
			this.lblText.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblText.Location = new System.Drawing.Point(0, 0);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(405, 116);
			this.lblText.TabIndex = 0;
			this.lblText.Text = "Эта программа удалит \"{0}\" с Вашего компьютера. Для продолжения нажмите кнопку \"Да" +
				"лее\".";
			// 
			// bnSave
			// 
			this.bnSave.AutoSize = true;
			this.bnSave.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.bnSave.Location = new System.Drawing.Point(321, 3);
			this.bnSave.Name = "bnSave";
			this.bnSave.Size = new System.Drawing.Size(81, 27);
			this.bnSave.TabIndex = 1;
			this.bnSave.Text = "Сохранить";
			this.bnSave.UseVisualStyleBackColor = true;
			this.bnSave.Click += new System.EventHandler(this.bnSave_Click);
			// 
			// lblSaveData
			// 
			this.lblSaveData.AutoSize = true;
			this.lblSaveData.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblSaveData.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.lblSaveData.Location = new System.Drawing.Point(3, 0);
			this.lblSaveData.Name = "lblSaveData";
			this.lblSaveData.Size = new System.Drawing.Size(312, 34);
			this.lblSaveData.TabIndex = 0;
			this.lblSaveData.Text = "Для сохранения Ваших личных лингвистических настроек нажмите кнопку Сохранить.";
			// 
			// tlpSave
			// 
			this.tlpSave.ColumnCount = 2;
			this.tlpSave.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpSave.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpSave.Controls.Add(this.bnSave, 1, 0);
			this.tlpSave.Controls.Add(this.lblSaveData, 0, 0);
			this.tlpSave.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tlpSave.Location = new System.Drawing.Point(0, 119);
			this.tlpSave.Name = "tlpSave";
			this.tlpSave.RowCount = 1;
			this.tlpSave.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpSave.Size = new System.Drawing.Size(405, 100);
			this.tlpSave.TabIndex = 2;
			// 
			// Goodbye
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tlpSave);
			this.Controls.Add(this.pnlText);
			this.Name = "Goodbye";
			this.Size = new System.Drawing.Size(405, 219);
			this.pnlText.ResumeLayout(false);
			this.tlpSave.ResumeLayout(false);
			this.tlpSave.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
