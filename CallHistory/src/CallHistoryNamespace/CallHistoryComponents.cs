/*
 * Connects a call history panel to its host. It asks the host which services exist, builds a tab
 * control whose five pages share one list and search box, and carries out the context menu's
 * commands. ServiceExists and CallService both call through function pointers in Loader.pLink, so
 * that link must be set before the panel is used. Without the link, ServiceExists reports every
 * service as absent. Commands on selected rows map list positions back to database indices through
 * ListViewFiltered, change the database, then reload and redraw the whole list.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using VippieCommon;
using VippieCommon.CtrlUtils.DxWrappers;

namespace CallHistoryNamespace
{
    public partial class CallHistory
    {
        //--------------------------------------------------------------
        // Method:CheckPlugins
        // Purpose:  Takes the features the host reports
        //--------------------------------------------------------------
        private void CheckPlugins()
        {
            // Each flag is true only when the host answers non-zero for that name. The example
            // host answers zero for "Chat", so bChat stays false there.
            bSiplink = ServiceExists("Call");
            bVideo = ServiceExists("VideoCall");
            bSMS = ServiceExists("SMS");
            bChat = ServiceExists("Chat");
        }

        private unsafe bool ServiceExists(string service)
        {
            // With no link, or no function in it, the feature reads as off instead of calling
            // through a null pointer.
            if (Loader.pLink == null || Loader.pLink->ServiceExists == IntPtr.Zero)
                return false;

            PLUGINLINK.ServiceExistsFunc serviceExists = (PLUGINLINK.ServiceExistsFunc)Marshal.GetDelegateForFunctionPointer(Loader.pLink->ServiceExists, typeof(PLUGINLINK.ServiceExistsFunc));
            // The native answer is an int, and any non-zero value counts as present.
            return serviceExists(service) != 0;
        }

        //--------------------------------------------------------------
        // Method:CallService
        // Purpose:  Hands the clicked number to the host's service
        //--------------------------------------------------------------
        private unsafe void CallService(string service)
        {
            // Unlike ServiceExists, this expects Loader.pLink and its CallService pointer to be
            // set. The host gets the service name, the number field cast to a pointer as wParam,
            // and zero as lParam.
            PLUGINLINK.CallServiceFunc callService = (PLUGINLINK.CallServiceFunc)Marshal.GetDelegateForFunctionPointer(Loader.pLink->CallService, typeof(PLUGINLINK.CallServiceFunc));
            callService(service, (IntPtr)number, IntPtr.Zero);
        }

        /// <summary>
        /// Loads the texts for ids 12100 to 12115 (an id the table lacks gives an empty string) and
        /// the images. It then builds the five tabs, the list with three headerless columns and the
        /// media player. The list, labels and search box start on tabAll only.
        /// </summary>
        private void InitializeComponent()
        {
            all = DataLibEx.Inst.LoadLibraryString(12100);
            dialed = DataLibEx.Inst.LoadLibraryString(12101);
            received = DataLibEx.Inst.LoadLibraryString(12102);
            missed = DataLibEx.Inst.LoadLibraryString(12103);
            voicemail = DataLibEx.Inst.LoadLibraryString(12104);
            str_recordings = DataLibEx.Inst.LoadLibraryString(12105);
            call = DataLibEx.Inst.LoadLibraryString(12106);
            video_call = DataLibEx.Inst.LoadLibraryString(12107);
            chat = DataLibEx.Inst.LoadLibraryString(12108);
            remove = DataLibEx.Inst.LoadLibraryString(12109);
            send_sms = DataLibEx.Inst.LoadLibraryString(12110);
            add_2_ab = DataLibEx.Inst.LoadLibraryString(12111);
            str_rec_play = DataLibEx.Inst.LoadLibraryString(12112);
            str_rec_stop = DataLibEx.Inst.LoadLibraryString(12113);
            str_rec_delete = DataLibEx.Inst.LoadLibraryString(12114);

            MajorOSVersion = Environment.OSVersion.Version.Major;

            findImage = DataLibEx.Inst.LoadPNGorBitmap(1120);
            bmpRecPlay16 = (Bitmap)DataLibEx.Inst.LoadPNGorBitmap16(1123);
            bmpRecStop16 = (Bitmap)DataLibEx.Inst.LoadPNGorBitmap16(1124);

            this.SuspendLayout();
            this.Size = new Size(340, 450);

            // 
            // tabControl
            // 
            tabControl = new XtraTabControl();
            tabControl.Dock = DockStyle.Fill;
            tabAll = NewTab(all);
            tabDialed = NewTab(dialed);
            tabReceived = NewTab(received);
            tabMissed = NewTab(missed);
            tabRecordings = NewTab(str_recordings);
            tabControl.SelectedPageChanged += new TabPageChangedEventHandler(TabSelected);
            this.Controls.Add(tabControl);

            // 
            // the list and the search box, which TabSelected moves into the chosen page
            // 
            listViewLabel = new LabelControl();
            listViewLabel.Location = new Point(6, 6);
            listViewLabel.AutoSize = true;
            listViewLabel.Text = all;

            findPictureBox = new PictureBox();
            findPictureBox.Image = findImage;
            findPictureBox.Bounds = new Rectangle(6, 30, 16, 16);

            searchLabel = new LabelControl();
            searchLabel.Location = new Point(26, 31);
            searchLabel.AutoSize = true;
            searchLabel.Text = DataLibEx.Inst.LoadLibraryString(12115);

            searchText = new TextEdit();
            searchText.Bounds = new Rectangle(90, 27, 190, 20);
            searchText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            searchText.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(searchText_EditValueChanging);

            listViewDevEx = new ListViewDevEx();
            listViewDevEx.Bounds = new Rectangle(6, 54, 274, 340);
            listViewDevEx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listViewDevEx.ViewEx.View = View.Details;
            listViewDevEx.ViewEx.HeaderStyle = ColumnHeaderStyle.None;
            listViewDevEx.ViewEx.Columns.Add("", 120);
            listViewDevEx.ViewEx.Columns.Add("", 105);
            listViewDevEx.ViewEx.Columns.Add("", 70);
            listViewDevEx.ViewEx.FullRowSelect = true;
            listViewDevEx.ViewEx.MouseClick += new MouseEventHandler(listViewEx_MouseClick);
            listViewFiltered = new ListViewFiltered(listViewDevEx);

            tabAll.Controls.Add(listViewLabel);
            tabAll.Controls.Add(listViewDevEx);
            tabAll.Controls.Add(searchLabel);
            tabAll.Controls.Add(searchText);
            tabAll.Controls.Add(findPictureBox);

            // 
            // wmPlayer
            // 
            wmPlayer = new WMPLib.WindowsMediaPlayer();
            wmPlayer.PlayStateChange += new WMPLib._WMPOCXEvents_PlayStateChangeEventHandler(wmPlayer_PlayStateChange);
            wmPlayer.MediaError += new WMPLib._WMPOCXEvents_MediaErrorEventHandler(wmPlayer_MediaError);

            this.ResumeLayout(false);
        }

        private XtraTabPage NewTab(string text)
        {
            XtraTabPage page = new XtraTabPage();
            page.Text = text;
            // The size that the controls' bounds are laid out for, until the tab control sizes it.
            page.Size = new Size(286, 400);
            // Read before Add, so pages are numbered in creation order: all 0, dialed 1, received
            // 2, missed 3, recordings 4.
            page.TabIndex = tabControl.TabPages.Count;
            tabControl.TabPages.Add(page);
            return page;
        }

        //--------------------------------------------------------------
        // Method:RefreshPlayStop
        // Purpose:  The play/stop item follows the player
        //--------------------------------------------------------------
        private void RefreshPlayStop()
        {
            // Only the playing state shows Stop; paused, stopped, buffering or any other state
            // shows Play.
            if (wmPlayer.playState == WMPLib.WMPPlayState.wmppsPlaying)
            {
                menu_item_rec_playstop.Caption = str_rec_stop;
                menu_item_rec_playstop.Glyph = bmpRecStop16;
            }
            else
            {
                menu_item_rec_playstop.Caption = str_rec_play;
                menu_item_rec_playstop.Glyph = bmpRecPlay16;
            }
        }

        //--------------------------------------------------------------
        // Method:GetNumberFromRecord
        // Purpose:  The number of an entry's caption, "name <number>" or the number alone
        //--------------------------------------------------------------
        private string GetNumberFromRecord(string record)
        {
            // Using the last '<' and the last '>' means "desk <1> <200>" yields "200". With no
            // '<', or with a '>' only before it, the whole trimmed caption is returned.
            int start = record.LastIndexOf('<');
            int end = record.LastIndexOf('>');

            if (start >= 0 && end > start)
                return record.Substring(start + 1, end - start - 1).Trim();

            return record.Trim();
        }

        //--------------------------------------------------------------
        // Event Name :barManager_ItemClick
        // Purpose :   Carries out the context menu's items
        //--------------------------------------------------------------
        private void barManager_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Items are matched by reference, and an item not listed here does nothing. Deleting a
            // recording passes true; removing an entry passes false.
            if (e.Item == menu_item_call)
                CallService("Call");
            else if (e.Item == menu_item_video)
                CallService("VideoCall");
            else if (e.Item == menu_item_send_sms)
                CallService("SMS");
            else if (e.Item == menu_item_chat)
                CallService("Chat");
            else if (e.Item == menu_item_rec_playstop)
                RecTogglePlayStop();
            else if (e.Item == menu_item_rec_delete)
                ChangeSelected(true);
            else if (e.Item == menu_item_remove)
                ChangeSelected(false);
        }

        //--------------------------------------------------------------
        // Method:ChangeSelected
        // Purpose:  Deletes the selected entries' recordings, or removes the entries
        //--------------------------------------------------------------
        private void ChangeSelected(bool recordingOnly)
        {
            HistoryItemData data = null;
            int index;

            // IndexOf searches every kept row, not only the filtered rows on screen, so a row's
            // position is the same whatever tab or search text is active.
            foreach (ListViewItem item in listViewFiltered.View.ViewEx.SelectedItems)
            {
                data = item.Tag as HistoryItemData;
                // Rows were inserted in front, so the list's first row is the table's last.
                index = CallHisSQLite.getCallHisCount() - 1 - listViewFiltered.IndexOf(item);

                // With 5 stored entries, list row 1 maps to table index 5 - 1 - 1 = 3. Removing
                // drops the whole entry. The recording branch needs a file name and otherwise
                // leaves the entry untouched.
                if (!recordingOnly)
                {
                    CallHisSQLite.removeCallHisAtInd(index);
                }
                else if (data != null && !String.IsNullOrEmpty(data.m_rec_file))
                {
                    // The file is deleted from the user's recordings folder before its name is
                    // cleared in the database.
                    File.Delete(Env.FolderAppRecordingsUser + "\\" + data.m_rec_file);
                    CallHisSQLite.clearRecordingAtInd(index);
                }
            }

            // Rebuilds the list from the database, so it reflects every change made in the loop
            // above.
            LoadCallHistory();
            UpdateListView();
        }
    }
}
