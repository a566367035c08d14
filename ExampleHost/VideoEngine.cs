// The video engine's part: plain coloured panels as video windows, handed to the video
// window through its delegates.
extern alias Video;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Video::VideoNamespace;

namespace ExampleHost
{
	/// <summary>
	/// Drives a DialogMain through its delegates from the host's menu, tracking which call ids
	/// exist and which of them are in the conference.
	/// </summary>
	public class VideoEngine
	{
		/// <summary>
		/// The call id modulo 6 picks the colour, so call 6 is SteelBlue again.
		/// </summary>
		private static readonly Color[] colors = { Color.SteelBlue, Color.SeaGreen, Color.IndianRed, Color.Goldenrod, Color.MediumPurple, Color.Teal };

		private DialogMain dialog;
		private readonly List<int> calls = new List<int>();
		private readonly List<int> conference = new List<int>();
		private int nextId;

		private DialogMain Dialog
		{
			get
			{
				// The dialog is made lazily. A new dialog also resets both lists and nextId, so
				// call ids start again at 0 after Close.
				if (dialog == null)
				{
					dialog = new DialogMain();
					calls.Clear();
					conference.Clear();
					nextId = 0;
				}
				return dialog;
			}
		}

		private static unsafe hwndClass Window(string text, Color color)
		{
			Panel panel = new Panel();
			panel.BackColor = color;
			Label label = new Label();
			label.Text = text;
			label.ForeColor = Color.White;
			label.AutoSize = true;
			panel.Controls.Add(label);
			// Reading Handle creates the panel's native window, whose HWND is what the dialog
			// reparents.
			return new hwndClass((_win32.HWND__*)panel.Handle.ToPointer());
		}

		private void Show()
		{
			// Option 1, not 0, asks for the window to be shown.
			Dialog.showHideDialogDelegate(new idClass(0), new optionClass(1));
		}

		public void Preview()
		{
			Console.WriteLine("video: preview");
			Dialog.addPreviewDelegate(Window("Preview", Color.DimGray), new idClass(0));
			Show();
		}

		public void AddCall()
		{
			DialogMain d = Dialog;
			int id = nextId++;
			Console.WriteLine("video: call " + id);
			d.addVideoDelegate(Window("Call " + id, colors[id % colors.Length]), new idClass(id));
			calls.Add(id);
			Show();
		}

		public void Join()
		{
			if (dialog == null || conference.Count == calls.Count)
				return;
			// The guard above ensures that some call is outside the conference; Find returns the
			// earliest added one.
			int id = calls.Find(c => !conference.Contains(c));
			Console.WriteLine("video: call " + id + " joins the conference");
			conference.Add(id);
			// State 1 moves the call into the conference; Leave sends 0 to move it out.
			dialog.changeVideoConferenceStateDelegate(new idClass(1), new idClass(id));
		}

		public void Leave()
		{
			if (dialog == null || conference.Count == 0)
				return;
			// The most recently joined call leaves first.
			int id = conference[conference.Count - 1];
			Console.WriteLine("video: call " + id + " leaves the conference");
			conference.Remove(id);
			dialog.changeVideoConferenceStateDelegate(new idClass(0), new idClass(id));
		}

		public void SwapPreview()
		{
			if (dialog == null || conference.Count == 0)
				return;
			int id = conference[conference.Count - 1];
			Console.WriteLine("video: call " + id + " swaps with the preview");
			dialog.setPreview(id);
		}

		public void Pause()
		{
			if (dialog == null || calls.Count == 0)
				return;
			// The newest call is paused and dropped from both lists, so Join can no longer pick
			// it.
			int id = calls[calls.Count - 1];
			Console.WriteLine("video: call " + id + " paused");
			calls.Remove(id);
			conference.Remove(id);
			dialog.pauseVideoDelegate(new idClass(id));
		}

		public void Close()
		{
			if (dialog == null)
				return;
			Console.WriteLine("video: conference closed");
			dialog.videoConferenceClose();
			// Cleared so that the next action builds a fresh dialog.
			dialog = null;
		}
	}
}
