/*
 * Hosts video windows created elsewhere inside one resizable form and lays them out according to
 * call state. Other code reaches the form through the static objectDM and the public delegate
 * fields, which point at AddVideo, AddPreview, VideoConferenceClose and similar methods.
 * Conference windows occupy twelve fixed MyHwnd slots and are tracked in listVideoConf and
 * listVideoActive, while hPreview holds the local preview window. ResizeContent reads those lists
 * to pick a layout, and it runs again after a drag-resize ends, when the preview changes and when
 * a preview button is clicked.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using VippieCommon;

namespace VideoNamespace
{
	/// <summary>
	/// Pointer types cannot be boxed to object, so this wrapper lets an HWND travel where an object
	/// is required, such as a delegate argument.
	/// </summary>
	public class hwndClass // Wrapper class for HWND
	{
		private unsafe _win32.HWND__* hwnd;
		public unsafe hwndClass(_win32.HWND__* hwnd)
		{
			this.hwnd = hwnd;
		}
		public unsafe _win32.HWND__* get_hwnd()
		{
			return hwnd;
		}
	} // End of hwndClass class declaration

	public class idClass // Wrapper class for int (id)
	{
		private int id;
		public idClass(int id)
		{
			this.id = id;
		}
		public int get_id()
		{
			return id;
		}
	} // End of  class declaration

	public class optionClass // Wrapper class for int (option)
	{
		private int option;
		public optionClass(int option)
		{
			this.option = option;
		}
		public int get_option()
		{
			return option;
		}
	} // End of  class declaration

	public class noParamClass // Wrapper class for no parameters
	{
		public noParamClass() {}
	} // End of noParamClass class declaration

	/// <summary>
	/// One video window slot: FillData marks it active, while ClearData and the parameterless
	/// constructor leave it empty and inactive. isPreview marks the conference window that swaps
	/// into the large cell of the six-way layout.
	/// </summary>
	public class MyHwnd //wrapper class for hwnd to save some info
	{
		public unsafe _win32.HWND__* hwnd;
		public bool inConf;
		public bool isActive;
		public bool isPreview;

		public unsafe MyHwnd(_win32.HWND__* h)
		{
			this.hwnd = h;

			this.inConf = false;
			this.isActive = true;
			this.isPreview = false;
		}

		public unsafe MyHwnd()
		{
			this.hwnd = null;

			this.inConf = false;
			this.isActive = false;
			this.isPreview = false;
		}
        unsafe public void FillData(_win32.HWND__* h)
        {
            hwnd = h;

            inConf = false;
            isActive = true;
            isPreview = false;
        }
        unsafe public void ClearData()
        {
            hwnd = null;

            inConf = false;
            isActive = false;
            isPreview = false;
        }
		~MyHwnd()
		{

		}
		public void wv()
		{   
			GC.SuppressFinalize(this);
		}
	}


	public partial class DialogMain : DevExpress.XtraEditors.XtraForm
	{
        public delegate void NoParamVideoDelegate(idClass ido);
        public delegate void ShowHideDialogDelegate(idClass ido, optionClass option);
        public delegate void AddVideoDelegate(hwndClass hWnd, idClass ido);
        public delegate void ChangeVideoConferenceStateDelegate(idClass state, idClass callId);
        public delegate void VideoConferenceCloseDelegate();

		/// <summary>
		/// Sent when the user finishes moving or resizing the window, so WndProc lays out the
		/// content once at the end instead of on every intermediate size.
		/// </summary>
		private const int WM_EXITSIZEMOVE = 0x0232;

		private DevExpress.XtraEditors.SimpleButton btnShowPreview;
		private DevExpress.XtraEditors.SimpleButton btnHidePreview;
		private System.ComponentModel.Container components;
		private int width;
		private int height;
		private int previewId;
		
		public static DialogMain objectDM = null;
        public string exe_file_name;
        public unsafe _win32.HWND__*hVideo;
        public MyHwnd hPreview;
		/// <summary>
		/// Twelve fixed slots, and getId and VideoConferenceClose both loop over exactly this many.
		/// </summary>
		public MyHwnd[] hVideoConf;
		/// <summary>
		/// Static, yet assigned anew each time a DialogMain is constructed; VideoConferenceClose
		/// holds it while tearing down the slots.
		/// </summary>
		public static Mutex mutex;

		public LinkedList<MyHwnd> listVideoConf;
		public LinkedList<MyHwnd> listVideoActive;
		public bool forceClose;
		public bool isPrevVisible;
		public DialogMain.ShowHideDialogDelegate showHideDialogDelegate;
		public DialogMain.AddVideoDelegate addVideoDelegate;
		public DialogMain.AddVideoDelegate addPreviewDelegate;
		public DialogMain.NoParamVideoDelegate pauseVideoDelegate;
		public DialogMain.ChangeVideoConferenceStateDelegate changeVideoConferenceStateDelegate;
		public DialogMain.VideoConferenceCloseDelegate videoConferenceClose;

		/// <summary>
		/// Layout modes chosen in ResizeContent: S_PREVIEW shows only the local preview, S_NO shows
		/// one full video, S_QARTERS a 2x2 grid and S_CUSTOM a 3x3 grid with one 2x2 cell.
		/// </summary>
		private enum SplitScreenE : int
		{
			S_CUSTOM = 3,
			S_QARTERS = 2,
			S_NO = 1,
			S_PREVIEW = 0,
		};

        public DialogMain()
		{
			objectDM = this;
			//
			// Required for Win Form Designer support
			//
			InitializeComponent();
			InitializeComponentComplete();
		}
		/// <summary>
		/// Linear search of the twelve slots that returns -1 when no slot holds the window. A null
		/// argument matches the first empty slot, because cleared slots hold null.
		/// </summary>
		public unsafe int getId(_win32.HWND__* hwnd)
		{
			for (int i = 0; i < 12; ++i)
			{
				if (objectDM.hVideoConf[i].hwnd == hwnd)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Negative ids are ignored; otherwise id must index hVideoConf (0-11). The old preview
		/// flag is cleared only when previewId is in range, which skips the initial -1.
		/// </summary>
		public void setPreview(int id)
		{	
			if(id < 0)
				return;

			if (previewId >= 0 && previewId < 12)
				hVideoConf[previewId].isPreview = false;
			hVideoConf[id].isPreview = true;
			previewId = id;

			ResizeContent();
		}

        /// <summary>
        /// Intercept the main window messages
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
			if( m.Msg == WM_EXITSIZEMOVE )
            {
                // A hidden form has nothing to lay out, and in that case the message is not passed
                // on to the base handler.
                if (!Visible)
                    return;

                SuspendLayout();
                ResizeContent();
                ResumeLayout();
            }

            base.WndProc(ref m);
        }

		private void InitializeComponentComplete()
		{
			exe_file_name = System.IO.Path.GetFileName(Application.ExecutablePath);

			// import image
			System.Drawing.Bitmap image = null;

			isPrevVisible = false;
			forceClose = false;
			previewId = -1;
			// Slots are pre-filled with empty MyHwnd objects so later code can compare and clear
			// them without null checks.
			hVideoConf = new MyHwnd[12];
			for (int i = 0; i < 12; ++i)
				hVideoConf[i] = new MyHwnd();
			hPreview = new MyHwnd();
			mutex = new Mutex();

			listVideoConf = new LinkedList<MyHwnd>();
			listVideoActive = new LinkedList<MyHwnd>();

			Text = DataLibEx.Inst.LoadLibraryString(19000);

			// set delegate functions
			this.showHideDialogDelegate = new VideoNamespace.DialogMain.ShowHideDialogDelegate(this.ShowHideDialog);
			this.addVideoDelegate = new VideoNamespace.DialogMain.AddVideoDelegate(this.AddVideo);
			this.addPreviewDelegate = new VideoNamespace.DialogMain.AddVideoDelegate(this.AddPreview);
			this.pauseVideoDelegate = new VideoNamespace.DialogMain.NoParamVideoDelegate(this.PauseVideo);
			this.changeVideoConferenceStateDelegate = new VideoNamespace.DialogMain.ChangeVideoConferenceStateDelegate(this.ChangeVideoConferenceState);
			this.videoConferenceClose = new VideoNamespace.DialogMain.VideoConferenceCloseDelegate(this.VideoConferenceClose);

			//load pause
			image = DataLibEx.Inst.LoadLibraryBitmap((int)VippieCommon.Bitmaps.IDB_VIDEO_PAUSE);

			// Create the window handles
			ShowInTaskbar = false;
			// Showing and then hiding off-screen, with no taskbar entry in between, gives the form
			// its native handle without the user seeing it.
			this.Location = new Point(-1000, -1000);
			this.Show();
			this.Hide();
			this.ShowInTaskbar = true;

			// set correct icon to dialog AND taskbar
			this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath);
			this.ShowIcon = true;

			RefreshUI();
		}

		private void RefreshUI()
		{

		}

		/// <summary>
		/// Picks a layout from the list counts, fits a centred 4:3 area into the client rectangle,
		/// then positions the windows. Grid moves go into one deferred batch that is opened here
		/// and committed by EndDeferWindowPos at the end. The preview-only and single-video cases
		/// call SetWindowPos directly, but the batch is still opened and closed.
		/// </summary>
		private unsafe void ResizeContent()
		{
			int height;
			int width;

			const int SWP_FLAGS = 0x0100;// SWP_NOCOPYBITS

			SplitScreenE sse = SplitScreenE.S_NO;
            int left;
            int top;
			int widthVideo;
			int heightVideo;

			System.Collections.Generic.LinkedListNode<MyHwnd> node = null;
			System.Collections.Generic.LinkedListNode<MyHwnd> node_r;
			node_r = null;

			int count;
			count = listVideoConf.Count;
			void* hdwp;
			// Two or three remote videos plus the preview fill four tiles (S_QARTERS). Four or
			// more use S_CUSTOM's five tiles plus one large cell, hence batch sizes 4 and 6.
			if (count > 1)
			{ // several videos in conference -> split to 4 or 6 windows
				this.btnShowPreview.Visible = false;
				this.btnHidePreview.Visible = false;
				if(count < 4)
				{
					sse = SplitScreenE.S_QARTERS;
					hdwp = Module1.BeginDeferWindowPos(4);
				}
				else
				{
					sse = SplitScreenE.S_CUSTOM;
					hdwp = Module1.BeginDeferWindowPos(6);
				}

			}  
			else if (listVideoActive.Count == 0)
			{
					// No more than one conference video and nothing active, so only the local
					// preview is shown.
					sse = SplitScreenE.S_PREVIEW;
					hdwp = Module1.BeginDeferWindowPos(1);
			}
			else
				hdwp = Module1.BeginDeferWindowPos(2);

			// set videoWindow Size && location
            width = this.ClientRectangle.Width;
			height = this.ClientRectangle.Height;

			// Example: an 800x450 client is wider than 4:3, so width becomes 450*4/3 = 600, left =
			// (800-600)/2 = 100 and top = 0. A taller client keeps its width and is centred
			// vertically instead.
			if((float) width/height > (4f/3))
			{
				width = (int) (height * (4f/3));
				top = 0;
				left = (this.ClientRectangle.Width - width) / 2;
			}
			else
			{
				height = (int) (width * (3f/4));
				left = 0;
				top = (this.ClientRectangle.Height - height) / 2;
			}

            widthVideo = left;
            heightVideo = top;

			switch(sse)
			{
				case SplitScreenE.S_PREVIEW:
                    Module1.SetParent(objectDM.hPreview.hwnd, this.Handle.ToInt32());
                    Module1.SetWindowPos(objectDM.hPreview.hwnd, 0, widthVideo, heightVideo, width, height, 0);
                    this.btnShowPreview.Visible = false;
                    this.btnHidePreview.Visible = false;
					break;
				// The fitted area becomes a 3x3 grid. With the 600x450 example each tile is
				// 200x150: j=0..2 run along the top row from x=100, j=3 and j=4 fill the right
				// column below, and the bottom-left 2x2 cell at (100,150), 400x300, holds the
				// preview.
				case SplitScreenE.S_CUSTOM:
					width /= 3;
					height /= 3;

					// When no conference window is marked as preview, the local preview takes the
					// large cell.
					if(previewId == -1)
						Module1.DeferWindowPos(hdwp, objectDM.hPreview.hwnd, 0, widthVideo, heightVideo + height, width * 2, height * 2, SWP_FLAGS | 0x0040/*SWP_SHOWWINDOW*/);
					node_r = this.listVideoConf.First;
					for(int j = 0; j < count; ++j)
					{
						left = 0;
						top = 0;
						switch(j)
						{
							case 0:
								left = widthVideo;
								top = heightVideo;
								break;
							case 1:
								left = widthVideo + width;
								top = heightVideo;
								break;
							case 2:
								left = widthVideo + width * 2;
								top = heightVideo;
								break;
							case 3:
								left = widthVideo + width * 2;
								top = heightVideo + height;
								break;
							case 4:
								left = widthVideo + width * 2;
								top = heightVideo + height * 2;
								break;
						}
						// A window marked isPreview swaps places with the local preview: it takes
						// the large cell and the local preview takes its tile.
						if(node_r.Value.isPreview == true)
						{
							Module1.DeferWindowPos(hdwp, node_r.Value.hwnd, 0, widthVideo, heightVideo + height, width * 2, height * 2, SWP_FLAGS | 0x0040/*SWP_SHOWWINDOW*/);
							Module1.DeferWindowPos(hdwp, objectDM.hPreview.hwnd, 0, left, top, width, height, SWP_FLAGS);
						}	
						else
							Module1.DeferWindowPos(hdwp, node_r.Value.hwnd, 0, left, top, width, height, SWP_FLAGS);
						
						if (node_r.Next == null)
							break;
						node_r = node_r.Next;
					}
					break;
				// Split into 2x2 tiles of 300x225 for the 600x450 example: the preview sits
				// bottom-left at (100,225), and remote videos fill top-left, top-right and
				// bottom-right in list order.
				case SplitScreenE.S_QARTERS:
					width /= 2;
					height /= 2;

					Module1.DeferWindowPos(hdwp, objectDM.hPreview.hwnd, 0, widthVideo, heightVideo + height, width, height, SWP_FLAGS | 0x0040/*SWP_SHOWWINDOW*/);
					node = this.listVideoConf.First;
					for(int i = 0; i < count; ++i)
					{
						switch(i)
						{
							case 0:
								Module1.DeferWindowPos(hdwp, node.Value.hwnd, 0, widthVideo, heightVideo, width, height, SWP_FLAGS);
								break;
							case 1:
								Module1.DeferWindowPos(hdwp, node.Value.hwnd, 0, widthVideo + width, heightVideo, width, height, SWP_FLAGS);
								break;
							case 2:
								Module1.DeferWindowPos(hdwp, node.Value.hwnd, 0, widthVideo + width, heightVideo + height, width, height, SWP_FLAGS);
								break;
						}
						if (node.Next == null)
							break;
						node = node.Next;
					}
					break;
				default:
					Module1.SetWindowPos(objectDM.hVideo, 0, widthVideo, heightVideo, width, height, 0);
					if (objectDM.isPrevVisible)
					{ // show preview poverflow preview window
						if (objectDM.hPreview == null)
						{
							Module1.EndDeferWindowPos(hdwp);
							return;
						}
                        Module1.SetParent(objectDM.hPreview.hwnd, this.Handle.ToInt32());

                        // The hide button is reparented into the preview window, so the
                        // coordinates given below are relative to the preview's own top-left
                        // corner.
                        Module1.SetParent(objectDM.btnHidePreview.Handle.ToInt32(), objectDM.hPreview.hwnd);

						// The preview overlays the bottom-left 30% of the video; for 600x450 it is
						// 180x135 with its top at 315.
						int v_top = (int) (heightVideo + (0.7 * height));
						int v_height = (int) (0.3 * height);
						int v_width = (int) (0.3 * width);

						Module1.SetWindowPos(objectDM.hPreview.hwnd, 0, widthVideo, v_top, v_width, v_height, 0x0040/*SWP_SHOWWINDOW*/);
						this.btnShowPreview.Visible = false;
						this.btnHidePreview.Visible = true;
						placeButtonHidePreview(v_width - this.btnHidePreview.Width, 0);
					}
					else	// hide preview
					{
						if (objectDM.hPreview == null)
						{
							Module1.EndDeferWindowPos(hdwp);
							return;
						}
						// The show button moves into hVideo at the bottom-left of the fitted
						// height, and the preview is hidden with zero size.
						Module1.SetParent(objectDM.btnShowPreview.Handle.ToInt32(), objectDM.hVideo);
						Module1.SetWindowPos(objectDM.hPreview.hwnd, 0, 0, heightVideo, 0, 0, 0x0080/*SWP_HIDEWINDOW*/);
						this.btnHidePreview.Visible = false;
						if (objectDM.hPreview == null || objectDM.hPreview.hwnd == null)
						{
							this.btnShowPreview.Visible = false;
						}
						else
						{
							this.btnShowPreview.Visible = true;
						}
						placeButtonShowPreview(0, height - this.btnShowPreview.Height);
					}
					break;
			}
			Module1.EndDeferWindowPos(hdwp);
		}

		private void PauseVideo(idClass ido)
		{
            PauseVideo(ido.get_id());
		}

		/// <summary>
		/// While holding the mutex, empties all twelve slots and drops them from both lists
		/// (LinkedList.Remove returns false for absent items), clears the preview, then closes the
		/// form. forceClose is set before Close so it is already true when the Closing event fires.
		/// </summary>
		unsafe private void VideoConferenceClose()
		{
			mutex.WaitOne();

            for (int i = 0; i < 12; ++i)
			{
				objectDM.hVideoConf[i].ClearData();
                listVideoConf.Remove(objectDM.hVideoConf[i]);
                listVideoActive.Remove(objectDM.hVideoConf[i]);
			}

			objectDM.forceClose = true;
			objectDM.hPreview.ClearData();
			objectDM.Close();

			mutex.ReleaseMutex();
		}

		/// <summary>
		/// Chooses hVideo when there is at most one conference window: the single conference entry,
		/// or otherwise the first active window. With neither, the dialog is hidden. Two or more
		/// entries leave state unchanged, and nothing here triggers a relayout.
		/// </summary>
		unsafe private void RearrangeVideo()
		{
			int count;
			System.Collections.Generic.LinkedListNode<MyHwnd> node, node_a;
			node = null;
			node_a = null;

			count = this.listVideoConf.Count;
			switch (count)
			{
				case 0:
					if (this.listVideoActive.Count > 0)
					{
						node_a = listVideoActive.First;
						this.hVideo = node_a.Value.hwnd;
						if (objectDM.hPreview != null)
						{
							objectDM.isPrevVisible = true;
						}
					}
					else
					{
						objectDM.Hide();
						return;
					}
					break;
				case 1:
					node = listVideoConf.First;
					this.hVideo = node.Value.hwnd;
					if (objectDM.hPreview != null)
					{
						objectDM.isPrevVisible = true;
					}
					break;
			}
		}

		private void placeButtonShowPreview(int _left, int _top)
		{
			this.btnShowPreview.Left = _left;
			this.btnShowPreview.Top = _top;
		}

		private void placeButtonHidePreview(int _left, int _top)
		{
			this.btnHidePreview.Left = _left;
			this.btnHidePreview.Top = _top;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// btnShowPreview
			// 
			btnShowPreview = new SimpleButton();
            btnShowPreview.Image = DataLibEx.Inst.LoadLibraryBitmap((int)VippieCommon.Bitmaps.IDB_VIDEO_SHOW);
            this.btnShowPreview.Width = btnShowPreview.Image.Width + 2;
            this.btnShowPreview.Height = btnShowPreview.Image.Height + 2;
			this.btnShowPreview.Click += new EventHandler(btnShowPreview_Click);
			this.btnShowPreview.Visible = false;

			// 
			// btnHidePreview
			// 
			this.btnHidePreview = new SimpleButton();
            btnHidePreview.Image = DataLibEx.Inst.LoadLibraryBitmap((int)VippieCommon.Bitmaps.IDB_VIDEO_HIDE);
            this.btnHidePreview.Width = btnHidePreview.Image.Width + 2;
            this.btnHidePreview.Height = btnHidePreview.Image.Height + 2;
			this.btnHidePreview.Click += new EventHandler(btnHidePreview_Click);
			this.btnHidePreview.Visible = false;

			// 
			// DialogWindow
			// 
			Size size = new Size(320, 240);
			this.ClientSize = size;
			this.BackColor = Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = false;
			this.MinimizeBox = true;
			this.Name = "DialogMain";
			this.ShowIcon = true;
			this.ShowInTaskbar = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
			this.PerformLayout();

			size = new Size(320, 240); // frame size included
			this.MinimumSize = size;
			
			// 
			// DialogWindow
			// 
			this.Closing += new System.ComponentModel.CancelEventHandler(DialogMain_Closing);

		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		/// <summary>
		/// Both preview buttons only flip isPrevVisible and lay out again; the S_NO branch of
		/// ResizeContent does the actual showing or hiding.
		/// </summary>
		private void btnHidePreview_Click(object sender, System.EventArgs e)
		{
			objectDM.isPrevVisible = false;
			this.ResizeContent();
		}

		private void btnShowPreview_Click(object sender, System.EventArgs e)
        {
			objectDM.isPrevVisible = true;
			this.ResizeContent();
		}
	}
}
