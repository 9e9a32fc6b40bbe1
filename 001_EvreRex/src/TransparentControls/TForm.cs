using System.Windows.Forms;

namespace EvreRex.TransparentControls
{
	/// <summary>
	/// Base form of the program's screens; a plain Form.
	/// </summary>
	public class TForm : Form
	{
	}
}
