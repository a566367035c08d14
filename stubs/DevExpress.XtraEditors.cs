// Stand-in for the DevExpress XtraEditors controls: thin subclasses of the plain Windows Forms controls.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
	public class XtraForm : Form
	{
	}

	public class SimpleButton : Button
	{
	}
}
