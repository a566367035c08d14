using System.Resources;
using System.Windows.Forms;
using System.Xml.XPath;

using agsXMPP;
using agsXMPP.protocol.iq.roster;
using agsXMPP.protocol.iq.vcard;
using agsXMPP.protocol.client;

using DevExpress.XtraEditors;
using System.Xml.Serialization;

namespace AddressBookNamespace
{
	public class TabOperator2
	{
		public TabOperator2()
		{
		}

		public static void control_KeyDown(object sender, KeyEventArgs e)
		{
			Control c = null;

			// Key value 9 is Tab; modifiers are not checked, so Shift+Tab matches too.
			if (e.KeyValue == 9)
			{
				// Throws InvalidCastException if sender is not a Control.
				c = (Control) sender;
			}
		}


	}
 
}
