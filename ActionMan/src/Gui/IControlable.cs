using System.Windows.Forms;

namespace ActionMan.Gui
{
	/// <summary>
	/// A wizard page that prepares itself for the given arguments and returns the control to show.
	/// </summary>
	public interface IControlable
	{
		UserControl HandleControl(object args);
	}
}
