using System.Drawing;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	/// <summary>
	/// A page that shows one message, such as the outcome of an activation.
	/// </summary>
	public class InfoPage : UserControl
	{
		private Label lblMessage;

		public InfoPage(string message)
		{
			lblMessage = new Label();
			lblMessage.Dock = DockStyle.Fill;
			lblMessage.Font = new Font("Segoe UI", 9.75F);
			lblMessage.Name = "lblMessage";
			lblMessage.Text = message;
			Controls.Add(lblMessage);
			Name = "InfoPage";
		}
	}
}
