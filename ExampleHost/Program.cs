// The example host: does the native softphone's part for the three plug-ins, and no more.
extern alias Video;
extern alias CallHistory;
extern alias AddressBook;

using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExampleHost
{
	/// <summary>
	/// Holds the features and settings the parts read, and the two host functions whose pointers
	/// fill the PLUGINLINK handed to every part.
	/// </summary>
	public static class Program
	{
		/// <summary>What the host offers: the parts ask for these by name through ServiceExists.</summary>
		public static bool bSiplink = true, bVideo = true, bSMS = true;
		/// <summary>
		/// login goes to the address book. portal becomes the address book's portal_url and
		/// defaults to a folder under the user's application data.
		/// </summary>
		public static string login = "user", portal;

		// The host's functions behind the PLUGINLINK, kept alive as long as the link.
		private static readonly PLUGINLINK.ServiceExistsFunc serviceExists = ServiceExists;
		private static readonly PLUGINLINK.CallServiceFunc callService = CallService;

		/// <summary>
		/// ExampleHost.exe [data folder] [--no-video] [--no-sms] [--login NAME] [--portal FOLDER]
		/// </summary>
		[STAThread]
		public static unsafe void Main(string[] args)
		{
			// Without a folder argument, data lives in an ExampleHost folder under the user's
			// application data.
			string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string data = Path.Combine(appData, "ExampleHost");
			portal = Path.Combine(appData, "ExampleHostPortal");
			// Flags and a folder may come in any order. Any argument that is not a flag becomes
			// the data folder, and the last one wins. A --login or --portal given last, with no
			// value after it, makes args[++i] throw IndexOutOfRangeException. Example: "C:\d
			// --no-sms" gives data folder C:\d with SMS off.
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--no-video")
					bVideo = false;
				else if (args[i] == "--no-sms")
					bSMS = false;
				else if (args[i] == "--login")
					login = args[++i];
				else if (args[i] == "--portal")
					portal = Path.GetFullPath(args[++i]);
				else
					data = Path.GetFullPath(args[i]);
			}
			// Set before any part is created, so the parts see these folders. CreateDirectory does
			// nothing when the folder already exists.
			VippieCommon.Env.FolderAppDataDataUser = data;
			VippieCommon.Env.FolderAppRecordingsUser = Path.Combine(data, "Recordings");
			Directory.CreateDirectory(VippieCommon.Env.FolderAppRecordingsUser);

			// All three parts get the same link, and they get it before the form is built, because
			// the call history's ServiceExists treats a null Loader.pLink as having no services.
			IntPtr link = NewLink();
			Video::Loader.mInitializePluginLink(link);
			CallHistory::Loader.mInitializePluginLink(link);
			AddressBook::Loader.mInitializePluginLink(link);

			Application.Run(new HostForm());
		}

		public static IntPtr NewLink()
		{
			PLUGINLINK pluginLink = new PLUGINLINK();
			// GetFunctionPointerForDelegate does not keep its delegate alive. The static readonly
			// fields are what keep these pointers callable for the whole process.
			pluginLink.ServiceExists = Marshal.GetFunctionPointerForDelegate(serviceExists);
			pluginLink.CallService = Marshal.GetFunctionPointerForDelegate(callService);
			IntPtr link = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PLUGINLINK)));
			// false because the block is freshly allocated and holds no old structure to release.
			Marshal.StructureToPtr(pluginLink, link, false);
			return link;
		}

		private static int ServiceExists(string service)
		{
			// "Call" maps to bSiplink, "VideoCall" to bVideo and "SMS" to bSMS. Any other name,
			// "Chat" included, is reported absent.
			bool exists = service == "Call" ? bSiplink : service == "VideoCall" ? bVideo : service == "SMS" ? bSMS : false;
			return exists ? 1 : 0;
		}

		/// <summary>Prints each request: the service and the number it concerns.</summary>
		private static int CallService(string service, IntPtr wParam, IntPtr lParam)
		{
			// wParam is read as UTF-16, matching the StringToHGlobalUni buffer the address book
			// passes. lParam is ignored, and every request returns 0.
			Console.WriteLine(service + ": " + Marshal.PtrToStringUni(wParam));
			return 0;
		}
	}

	public class HostForm : Form
	{
		private readonly MenuStrip menu = new MenuStrip();
		private readonly VideoEngine video = new VideoEngine();

		public HostForm()
		{
			Text = "Example host";
			ClientSize = new Size(680, 480);
			StartPosition = FormStartPosition.Manual;
			Location = new Point(660, 0);

			ToolStripMenuItem videoMenu = new ToolStripMenuItem("Video");
			AddItem(videoMenu, "Preview", Keys.F2, video.Preview);
			AddItem(videoMenu, "Call's video", Keys.F3, video.AddCall);
			AddItem(videoMenu, "Join conference", Keys.F4, video.Join);
			AddItem(videoMenu, "Leave conference", Keys.F5, video.Leave);
			AddItem(videoMenu, "Pause", Keys.F6, video.Pause);
			AddItem(videoMenu, "Close conference", Keys.F7, video.Close);
			AddItem(videoMenu, "Swap preview", Keys.F8, video.SwapPreview);
			menu.Items.Add(videoMenu);
			MainMenuStrip = menu;

			// Set up in this order: finish the components, open the database, then load the
			// entries.
			CallHistory::CallHistoryNamespace.CallHistory callHistory = new CallHistory::CallHistoryNamespace.CallHistory();
			callHistory.InitializeComponentComplete();
			callHistory.InitializeDB();
			callHistory.LoadCallHistory();
			callHistory.Dock = DockStyle.Right;
			AddressBook::AddressBookNamespace.AddressBook addressBook = NewAddressBook();
			// Synch runs when the form is first shown, not in the constructor.
			Shown += delegate { addressBook.contactList.Synch(); };
			// Windows Forms docks controls in reverse order of adding. The menu, added last, takes
			// the top edge; the call history takes the right edge; the address book fills what
			// remains.
			Controls.Add(addressBook);
			Controls.Add(callHistory);
			Controls.Add(menu);
		}

		/// <summary>
		/// The address book with the host's features, login and portal.
		/// </summary>
		public static AddressBook::AddressBookNamespace.AddressBook NewAddressBook()
		{
			// These are static fields, so they are set before the instance exists and hold for
			// every address book.
			AddressBook::AddressBookNamespace.AddressBook.bSiplink = Program.bSiplink;
			AddressBook::AddressBookNamespace.AddressBook.bVideo = Program.bVideo;
			AddressBook::AddressBookNamespace.AddressBook.bSMS = Program.bSMS;
			AddressBook::AddressBookNamespace.AddressBook addressBook = new AddressBook::AddressBookNamespace.AddressBook();
			addressBook.login = Program.login;
			addressBook.password = "secret";
			addressBook.server = "localhost";
			addressBook.portal_url = Program.portal;
			addressBook.Dock = DockStyle.Fill;
			// Called only after login, server and portal_url are set.
			addressBook.InitializeComponentComplete();

			AddressBook::AddressBookNamespace.ContactList contactList = addressBook.contactList;
			// The contact list gets its services and credentials together with their data types,
			// each Type matching the object set beside it.
			Portal.ClientCred cred = new Portal.ClientCred();
			cred.login = addressBook.login;
			cred.password = addressBook.password;
			contactList.services = new Portal.Services(addressBook.portal_url);
			contactList.servicesType = typeof(Portal.Services);
			contactList.clientCred = cred;
			contactList.clientCredType = typeof(Portal.ClientCred);
			contactList.synchDataType = typeof(Portal.SynchData);
			contactList.synchDataResultType = typeof(Portal.SynchDataResult);
			return addressBook;
		}

		private static void AddItem(ToolStripMenuItem parent, string text, Keys key, Action action)
		{
			// The anonymous handler lets a parameterless Action serve as the click handler.
			// ShortcutKeys make the key work without opening the menu.
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, delegate { action(); });
			item.ShortcutKeys = key;
			parent.DropDownItems.Add(item);
		}
	}
}
