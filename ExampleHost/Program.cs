// The example host: does the native softphone's part for the three plug-ins, and no more.
extern alias Video;

using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExampleHost
{
	public static class Program
	{
		[STAThread]
		public static unsafe void Main(string[] args)
		{
			IntPtr link = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PLUGINLINK)));
			Marshal.StructureToPtr(new PLUGINLINK(), link, false);
			Video::Loader.mInitializePluginLink(link);

			Application.Run(new HostForm());
		}
	}

	public class HostForm : Form
	{
		private readonly MenuStrip menu = new MenuStrip();
		private readonly VideoEngine video = new VideoEngine();

		public HostForm()
		{
			Text = "Example host";
			ClientSize = new Size(640, 480);
			StartPosition = FormStartPosition.Manual;
			Location = new Point(660, 0);

			ToolStripMenuItem videoMenu = new ToolStripMenuItem("Video");
			AddItem(videoMenu, "Preview", Keys.F2, video.Preview);
			AddItem(videoMenu, "Call's video", Keys.F3, video.AddCall);
			AddItem(videoMenu, "Join conference", Keys.F4, video.Join);
			AddItem(videoMenu, "Leave conference", Keys.F5, video.Leave);
			AddItem(videoMenu, "Pause", Keys.F6, video.Pause);
			AddItem(videoMenu, "Close conference", Keys.F7, video.Close);
			menu.Items.Add(videoMenu);
			MainMenuStrip = menu;
			Controls.Add(menu);
		}

		private static void AddItem(ToolStripMenuItem parent, string text, Keys key, Action action)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, delegate { action(); });
			item.ShortcutKeys = key;
			parent.DropDownItems.Add(item);
		}
	}
}
