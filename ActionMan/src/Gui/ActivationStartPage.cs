/*
 * Gathers a licence number and an activation mode, keeps the wizard's Next button enabled only
 * while the input is complete, and makes Next run Activate. HandleControl registers that action
 * and syncs the button, each text or mode change repeats the check, and Activate passes the
 * trimmed values to the wrapper and routes the outcome to its success or error page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	/// <summary>
	/// First activation page: asks for the licence number and whether to activate online or
	/// offline with an activation code. Next runs the activation through the wrapper, which then
	/// shows its success or error page.
	/// </summary>
	public class ActivationStartPage : UserControl, IControlable
	{
		private readonly ActivationWrapper _wrapper;

		private Label lblLicenseNumber;
		private TextBox textBoxLicenseNumber;
		private RadioButton rbOnline;
		private RadioButton rbOffline;
		private Label lblActivationCode;
		private TextBox textBoxActivationCode;

		public ActivationStartPage(ActivationWrapper wrapper)
		{
			_wrapper = wrapper;
			InitializeComponent();
			lblLicenseNumber.Text = Localizer.Localize("licenseNumber");
			rbOnline.Text = Localizer.Localize("activateOnline");
			rbOffline.Text = Localizer.Localize("activateOffline");
			lblActivationCode.Text = Localizer.Localize("activationCode");
		}

		public UserControl HandleControl(object args)
		{
			_wrapper.SetCustomNextAction(Activate);
			// Null sender and args: this syncs Next with the fields before the page shows, so an
			// empty licence number starts with Next disabled.
			UpdateNextButton(null, null);
			return this;
		}

		// Next is enabled once a licence number is given, and for offline activation a code too.
		private void UpdateNextButton(object sender, EventArgs e)
		{
			textBoxActivationCode.Enabled = rbOffline.Checked;
			if (textBoxLicenseNumber.Text.Trim().Length > 0 && (rbOnline.Checked || textBoxActivationCode.Text.Trim().Length > 0))
				_wrapper.EnableNextButton();
			else
				_wrapper.DisableNextButton();
		}

		private void Activate()
		{
			try
			{
				_wrapper.SetLicenseNumber(textBoxLicenseNumber.Text.Trim());
				if (rbOnline.Checked)
					_wrapper.ActivateOnline();
				else
					_wrapper.ActivateOffline(textBoxActivationCode.Text.Trim());
				// Success is judged by IsActivated after the call, not by the call itself; a false
				// result reaches OnError with null, and an exception reaches it as itself.
				if (_wrapper.IsActivated())
					_wrapper.OnSuccess();
				else
					_wrapper.OnError(null);
			}
			catch (Exception ex)
			{
				_wrapper.OnError(ex);
			}
		}

		/// <summary>
		/// Only rbOnline handles CheckedChanged; both radio buttons share this control, so choosing
		/// offline unchecks rbOnline and still re-runs the check.
		/// </summary>
		private void InitializeComponent()
		{
			lblLicenseNumber = new Label();
			textBoxLicenseNumber = new TextBox();
			rbOnline = new RadioButton();
			rbOffline = new RadioButton();
			lblActivationCode = new Label();
			textBoxActivationCode = new TextBox();
			SuspendLayout();
			lblLicenseNumber.AutoSize = true;
			lblLicenseNumber.Font = new Font("Segoe UI", 9.75F);
			lblLicenseNumber.Location = new Point(10, 10);
			lblLicenseNumber.Name = "lblLicenseNumber";
			textBoxLicenseNumber.Location = new Point(13, 34);
			textBoxLicenseNumber.Name = "textBoxLicenseNumber";
			textBoxLicenseNumber.Size = new Size(400, 20);
			textBoxLicenseNumber.TextChanged += new EventHandler(UpdateNextButton);
			rbOnline.AutoSize = true;
			rbOnline.Checked = true;
			rbOnline.Font = new Font("Segoe UI", 9.75F);
			rbOnline.Location = new Point(13, 70);
			rbOnline.Name = "rbOnline";
			rbOnline.CheckedChanged += new EventHandler(UpdateNextButton);
			rbOffline.AutoSize = true;
			rbOffline.Font = new Font("Segoe UI", 9.75F);
			rbOffline.Location = new Point(13, 96);
			rbOffline.Name = "rbOffline";
			lblActivationCode.AutoSize = true;
			lblActivationCode.Font = new Font("Segoe UI", 9.75F);
			lblActivationCode.Location = new Point(10, 130);
			lblActivationCode.Name = "lblActivationCode";
			textBoxActivationCode.Enabled = false;
			textBoxActivationCode.Location = new Point(13, 154);
			textBoxActivationCode.Name = "textBoxActivationCode";
			textBoxActivationCode.Size = new Size(400, 20);
			textBoxActivationCode.TextChanged += new EventHandler(UpdateNextButton);
			Controls.Add(lblLicenseNumber);
			Controls.Add(textBoxLicenseNumber);
			Controls.Add(rbOnline);
			Controls.Add(rbOffline);
			Controls.Add(lblActivationCode);
			Controls.Add(textBoxActivationCode);
			Name = "ActivationStartPage";
			Size = new Size(405, 219);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
