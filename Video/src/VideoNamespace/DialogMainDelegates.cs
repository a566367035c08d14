using System;
using System.ComponentModel;

namespace VideoNamespace
{
	public partial class DialogMain
	{
		/// <summary>
		/// Option 0 hides the window; any other option lays the videos out and shows it.
		/// </summary>
		private void ShowHideDialog(idClass ido, optionClass option)
		{
			if (option.get_option() == 0)
			{
				Hide();
				return;
			}

			if (Location.X < 0)
				Location = new System.Drawing.Point(0, 0);
			Show();
			ResizeContent();
			BringToFront();
		}

		/// <summary>
		/// A call's video window fills hVideoConf[id] and joins the active videos.
		/// </summary>
		unsafe private void AddVideo(hwndClass hWnd, idClass ido)
		{
			int id = ido.get_id();

			mutex.WaitOne();

			hVideoConf[id].FillData(hWnd.get_hwnd());
			Module1.SetParent(hVideoConf[id].hwnd, this.Handle.ToInt32());
			Module1.SetWindowPos(hVideoConf[id].hwnd, 0, 0, 0, 0, 0, 0x0040/*SWP_SHOWWINDOW*/);
			listVideoActive.Remove(hVideoConf[id]);
			listVideoActive.AddLast(hVideoConf[id]);

			RearrangeVideo();
			ResizeContent();

			mutex.ReleaseMutex();
		}

		/// <summary>
		/// The local camera's window fills hPreview.
		/// </summary>
		unsafe private void AddPreview(hwndClass hWnd, idClass ido)
		{
			mutex.WaitOne();

			hPreview.FillData(hWnd.get_hwnd());
			hPreview.isPreview = true;
			Module1.SetParent(hPreview.hwnd, this.Handle.ToInt32());

			RearrangeVideo();
			ResizeContent();

			mutex.ReleaseMutex();
		}

		/// <summary>
		/// A paused call's window leaves the active videos and the conference, and is hidden.
		/// </summary>
		unsafe private void PauseVideo(int id)
		{
			mutex.WaitOne();

			hVideoConf[id].isActive = false;
			hVideoConf[id].inConf = false;
			listVideoActive.Remove(hVideoConf[id]);
			listVideoConf.Remove(hVideoConf[id]);
			Module1.SetWindowPos(hVideoConf[id].hwnd, 0, 0, 0, 0, 0, 0x0080/*SWP_HIDEWINDOW*/);

			RearrangeVideo();
			ResizeContent();

			mutex.ReleaseMutex();
		}

		/// <summary>
		/// A non-zero state moves the call into the conference, zero moves it out
		/// and takes its window out of the picture until a layout uses it again.
		/// </summary>
		unsafe private void ChangeVideoConferenceState(idClass state, idClass callId)
		{
			MyHwnd call = hVideoConf[callId.get_id()];

			mutex.WaitOne();

			listVideoConf.Remove(call);
			call.inConf = state.get_id() != 0;
			if (call.inConf)
				listVideoConf.AddLast(call);
			else
				Module1.SetWindowPos(call.hwnd, 0, 0, 0, 0, 0, 0x0040/*SWP_SHOWWINDOW*/);

			RearrangeVideo();
			ResizeContent();

			mutex.ReleaseMutex();
		}

		/// <summary>
		/// The close box only hides the window; VideoConferenceClose sets forceClose to close it.
		/// </summary>
		private void DialogMain_Closing(object sender, CancelEventArgs e)
		{
			if (forceClose)
				return;

			e.Cancel = true;
			Hide();
		}
	}
}
