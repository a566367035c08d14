/*
 * Provides a static key-down handler that reacts to the Tab key by taking the sending control,
 * while the class itself holds no state.
 */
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

			// Modifiers are not checked, so Shift+Tab matches too.
			if (e.KeyValue == (int)Keys.Tab)
			{
				// The cast throws InvalidCastException if the handler is attached to a sender that
				// is not a Control.
				c = (Control) sender;
			}
		}


	}
 
}
