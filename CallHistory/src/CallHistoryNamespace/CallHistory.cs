/*
 * Shows the call history as a panel of tabs that filter one shared list by call kind and search
 * text, with a context menu for calling, messaging and recordings. InitializeDB opens the
 * database, and LoadCallHistory reloads it through CallHisSQLite and rebuilds the list newest
 * first, keeping each entry's recording file in its Tag. Switching tabs moves the list and search
 * controls onto the new page, reapplies the filter and restores that page's scroll position. A
 * click stores the selected entry's number, and a right click also updates which menu items are
 * enabled before the menu opens. Recordings play through a Windows Media Player object whose state
 * changes refresh the play/stop item.
 */
using System;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using VippieCommon;
using VippieCommon.CtrlUtils.DxWrappers;
using System.Drawing;

using System.IO;
using DevExpress.XtraTab;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;


namespace CallHistoryNamespace
{
    public class Global
    {
    };

    /// <summary>
    /// Attached as the Tag of each list item; m_rec_file is empty when the call has no recording.
    /// </summary>
    public class HistoryItemData
    {
        public string m_rec_file;
    };

    public partial class CallHistory : Panel
    {
        /// <summary>
        /// SetFilter compares the selected tab's text with all, dialed, received, missed and
        /// str_recordings, so these must equal the tab captions. InitializeComponentComplete copies
        /// the menu texts at its call, so they must be set before it.
        /// </summary>
        public string all;
        public string dialed;
        public string received;
        public string missed;
        public string voicemail;
        public string str_recordings;
        public string call;
        public string video_call;
        public string chat;
        public string remove;
        public string send_sms;
        public string add_2_ab;
        public string str_rec_play;
        public string str_rec_stop;
        public string str_rec_delete;

        /// <summary>
        /// Feature switches read by RefreshMenu; bVideo also decides in InitializeComponentComplete
        /// whether the video item is put in the menu.
        /// </summary>
        public bool bSiplink;
        public bool bVideo;
        public bool bSMS;
        public bool bChat;

        /// <summary>
        /// Set by the constructor to the latest instance; LoadCallHistory reads MajorOSVersion
        /// through it.
        /// </summary>
        public static CallHistory objectCallHistory;

        public ListViewDevEx listViewDevEx;
        public ListViewFiltered listViewFiltered;

        public LinkPersistInfo lpiSendSMS;
        public BarManager barManager;
        public PopupMenu menu;
        
        private LabelControl listViewLabel;
        private LabelControl searchLabel;
        private TextEdit searchText;

        private XtraTabControl tabControl;
        private XtraTabPage tabAll;
        private XtraTabPage tabDialed;
        private XtraTabPage tabMissed;
        private XtraTabPage tabReceived;
        private XtraTabPage tabVoicemail;
        private XtraTabPage tabRecordings;

        public System.Int32 MajorOSVersion;
        /// <summary>
        /// Saved vertical scroll value per tab, indexed by the tab page's TabIndex; -1 means
        /// nothing saved yet.
        /// </summary>
        private Int32[] scroll_pos;
        private BarButtonItem menu_item_call;
        private BarButtonItem menu_item_video;
        private BarButtonItem menu_item_send_sms;
        private BarButtonItem menu_item_chat;
        private BarButtonItem menu_item_rec_playstop;
        private BarButtonItem menu_item_rec_delete;
        private BarButtonItem menu_item_remove;
        /// <summary>
        /// Unmanaged BSTR holding the number of the entry last clicked; this class frees and
        /// replaces it.
        /// </summary>
        private unsafe char* number;
        private unsafe char* details;
        private Image findImage;
        private Bitmap bmpRecPlay16;
        private Bitmap bmpRecStop16;
        private PictureBox findPictureBox;
        private WMPLib.WindowsMediaPlayer wmPlayer;

        public CallHistory()
        {
            CheckPlugins();

            objectCallHistory = this;
            scroll_pos = new Int32[] { -1, -1, -1, -1, -1 };
            InitializeComponent();
        }

        private bool MyCompare(ListViewItem item1, ListViewItem item2)
        {
            // Compares the texts of the subitems position by position with ordinal string
            // equality; item2 needs at least as many subitems as item1.
            for (var i = 0; i < item1.SubItems.Count; i++)
                if (item1.SubItems[i].Text != item2.SubItems[i].Text)
                    return false;

            return true;
        }


        private void RefreshMenu()
        {
            ListView view = null;

            view = listViewDevEx.ViewEx;

            int selected_count = view.SelectedItems.Count;

            bool bHasSelectedRecordingWithMetadata = RecSelectedHasAtLeastOne();
            
            // Runs before the menu pops up, so the items are set while it is still hidden.
            // Calling, messaging and chat act on one number, so they need exactly one selected
            // entry.
            menu_item_call.Enabled = bSiplink && selected_count == 1;
            menu_item_video.Enabled = bSiplink && bVideo && selected_count == 1;
            menu_item_send_sms.Enabled = bSMS && selected_count == 1;
            menu_item_chat.Enabled = bChat && selected_count == 1;
            // With one entry selected, RecSelectedHasAtLeastOne is true exactly when that entry
            // has a recording.
            menu_item_rec_playstop.Enabled = bHasSelectedRecordingWithMetadata && selected_count == 1;
            // Delete works on several entries, so it is enabled when any selected entry has a
            // recording.
            menu_item_rec_delete.Enabled = bHasSelectedRecordingWithMetadata;
            menu_item_remove.Enabled = true;

            RefreshPlayStop();
        }
        
        //Initialize context menu
        public void InitializeComponentComplete()
        {
            // VIDEO_BEGIN
            int video_menu_item_offset = 0;
            // VIDEO_END

            menu = new PopupMenu();
            barManager = new BarManager();

            // 11 pixels, keeping the font family the manager started with.
            barManager.ItemsFont = new Font(barManager.ItemsFont.FontFamily, 11, System.Drawing.GraphicsUnit.Pixel);
            
            menu.Manager = this.barManager;
            barManager.Form = this;
            // The items are built between BeginInit and EndInit; the handler below receives clicks
            // from every item.
            barManager.BeginInit();

            // Call
            menu_item_call = new BarButtonItem();
            menu_item_call.Caption = call;
            menu_item_call.Glyph = DataLibEx.Inst.LoadPNGorBitmap(1077);
            menu_item_call.Id = 0;
            // The true argument starts a new group in the menu.
            menu.LinksPersistInfo.Add(new LinkPersistInfo(menu_item_call, true));

            // VIDEO_BEGIN
            // The item exists without the video feature too, since RefreshMenu always sets it;
            // only its link is left out.
            menu_item_video = new BarButtonItem();
            if (bVideo)
            {            
                menu_item_video.Caption = video_call;
                menu_item_video.Glyph = DataLibEx.Inst.LoadPNGorBitmap(1080);
                menu_item_video.Id = 1;
                menu.LinksPersistInfo.Add(new LinkPersistInfo(menu_item_video));

                video_menu_item_offset++;
            }
            // VIDEO_END

            // Send SMS
            menu_item_send_sms = new BarButtonItem();
            menu_item_send_sms.Caption = send_sms;
            menu_item_send_sms.Glyph = DataLibEx.Inst.LoadPNGorBitmap(924);
            // The ids shift by one when the video item exists: without video they are 0 to 5, with
            // video 0 to 6.
            menu_item_send_sms.Id = (1 + video_menu_item_offset);
            lpiSendSMS = new LinkPersistInfo(menu_item_send_sms);
            menu.LinksPersistInfo.Add(lpiSendSMS);

            // Chat
            menu_item_chat = new BarButtonItem();
            // Starts disabled; RefreshMenu sets it again before every popup.
            menu_item_chat.Enabled = false;
            menu_item_chat.Caption = chat;
            menu_item_chat.Glyph = DataLibEx.Inst.LoadPNGorBitmap16(1100);
            menu_item_chat.Id = (2 + video_menu_item_offset);
            menu.LinksPersistInfo.Add(new LinkPersistInfo(menu_item_chat));

            // Recording - Play/Stop
            menu_item_rec_playstop = new BarButtonItem();
            menu_item_rec_playstop.Enabled = true;
            menu_item_rec_playstop.Id = (3 + video_menu_item_offset);
            menu_item_rec_playstop.Caption = str_rec_play;
            // Takes whatever bmpRecPlay16 holds at this call.
            menu_item_rec_playstop.Glyph = bmpRecPlay16;
            menu.LinksPersistInfo.Add(new LinkPersistInfo(menu_item_rec_playstop, true));

            // Recording - Delete
            menu_item_rec_delete = new BarButtonItem();
            menu_item_rec_delete.Enabled = true;
            menu_item_rec_delete.Caption = str_rec_delete;
            menu_item_rec_delete.Glyph = DataLibEx.Inst.LoadPNGorBitmap16(1122);
            menu_item_rec_delete.Id = (4 + video_menu_item_offset);
            menu.LinksPersistInfo.Add(new LinkPersistInfo(menu_item_rec_delete));

            //Remove entry
            menu_item_remove = new BarButtonItem();
            menu_item_remove.Caption = remove;
            menu_item_remove.Glyph = DataLibEx.Inst.LoadPNGorBitmap(923);
            menu_item_remove.Id = (5 + video_menu_item_offset);
            menu.LinksPersistInfo.Add(new LinkPersistInfo(menu_item_remove, true));

            this.barManager.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barManager_ItemClick);
            ((System.ComponentModel.ISupportInitialize)this.barManager).EndInit();
        }

        public unsafe void LoadCallHistory()
        {
            ListViewItem listviewitem = null;
            CALL_HISTORY_STRUCT* callRecord;
            ListViewItem.ListViewSubItem subItemTo;
            ListViewItem.ListViewSubItem subItemMyNumber;
            HistoryItemData data = null;

            subItemTo = null;
            subItemMyNumber = null;

            // Reloads the snapshot first; the record pointers read below stay valid until the next
            // reload.
            CallHisSQLite.updateCallHis();

            listViewFiltered.Clear();
            listViewFiltered.BeginUpdate();
            
            // Records come oldest first and each is inserted at position 0, so the newest call
            // ends at the top: ids 1, 2, 3 are shown as 3, 2, 1.
            for (int i = 0; i < CallHisSQLite.getCallHisCount(); i++)
            {
                callRecord = CallHisSQLite.getCallHisAtInd(i);
                
                // The record's fields are read by name: the caption and, as image index, the call
                // kind; the pointers' size differs between 32- and 64-bit processes.
                listviewitem = new ListViewItem(new string(callRecord->caption), callRecord->type);
                
                // Windows versions below 6 get an 8-point caption, later ones 7-point.
                if (objectCallHistory.MajorOSVersion < 6)//XP
                    listviewitem.Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
                else//Vista or greater
                    listviewitem.Font = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Bold);

                data = new HistoryItemData();
                // Kept in the Tag so the recording commands can find the file without the
                // database.
                data.m_rec_file = new string(callRecord->recFile);
                listviewitem.Tag = data;

                subItemTo = new ListViewItem.ListViewSubItem();
                // Column 1 holds the call time and column 2 the local number, both in small gray
                // text.
                subItemTo.Text = new string(callRecord->details);
                subItemTo.Font = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular);
                subItemTo.ForeColor = Color.Gray;
                listviewitem.SubItems.Add(subItemTo);

                subItemMyNumber = new ListViewItem.ListViewSubItem();
                subItemMyNumber.Text = new string(callRecord->myNumber);
                subItemMyNumber.Font = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular);
                subItemMyNumber.ForeColor = Color.Gray;
                listviewitem.SubItems.Add(subItemMyNumber);

                listViewFiltered.Insert(0, listviewitem);
            }

            listViewFiltered.EndUpdate();
        }

        //--------------------------------------------------------------
        // Method:   InitializeDB
        // Purpose:  To Initialize the DataBase
        //--------------------------------------------------------------
        public void InitializeDB()
        {
            // Must run before LoadCallHistory, since setFile also creates the table.
            CallHisSQLite.setFile(Path.Combine(VippieCommon.Env.FolderAppDataDataUser, "AppData.db"));
        }

        public void SetFilter(string tabName, string searchText)
        {
            // Each tab maps to the call kind numbers of CALL_HISTORY_STRUCT.type, -1 for All and
            // both recorded kinds for Recordings. A tab text matching none of these, as the
            // voicemail text could, leaves the filter as it was.
            if (string.Compare(tabName, all) == 0)
            {
                listViewFiltered.SetFilter(-1, searchText);
            }
            else if (string.Compare(tabName, received) == 0)
            {
                listViewFiltered.SetFilter(1, searchText);
            }
            else if (string.Compare(tabName, missed) == 0)
            {
                listViewFiltered.SetFilter(3, searchText);
            }
            else if (string.Compare(tabName, dialed) == 0)
            {
                listViewFiltered.SetFilter(0, searchText);
            }
            else if (string.Compare(tabName, str_recordings) == 0)
            {
                int[] filter_field = new int[] {5, 4};

                listViewFiltered.SetFilter(filter_field, searchText);
            }
        }

        public void UpdateListView()
        {
            // Reapplies the filter for the current tab and search text, for use after the list is
            // reloaded.
            SetFilter(tabControl.SelectedTabPage.Text, searchText.Text);
        }

        public string RecSelectedFilePath()
        {
            HistoryItemData data = null;

            // Only the first selected entry counts; null means nothing is selected or it has no
            // recording.
            if (listViewFiltered.View.ViewEx.SelectedItems.Count == 0)
                return null;
            
            data = listViewFiltered.View.ViewEx.SelectedItems[0].Tag as HistoryItemData;

            if (data == null || String.IsNullOrEmpty(data.m_rec_file))
                return null;

            // The stored value is a file name, joined to the user's recordings folder.
            return Env.FolderAppRecordingsUser + "\\" + data.m_rec_file;
        }

        public void RecSelectedPlay()
        {
            String file_path = null;

            file_path = RecSelectedFilePath();
            if (file_path == null)
                return;

            wmPlayer.URL = file_path;
            wmPlayer.controls.play();
        }

        public void RecTogglePlayStop()
        {
            // Any state other than playing, paused included, starts the selected recording again
            // through RecSelectedPlay.
            if (wmPlayer.playState != WMPLib.WMPPlayState.wmppsPlaying)
                RecSelectedPlay();
            else
                wmPlayer.controls.stop();
        }

        public bool RecSelectedHasAtLeastOne()
        {
            HistoryItemData data = null;

            for (var i = 0; i < listViewFiltered.View.ViewEx.SelectedItems.Count; i++)
            {
                data = listViewFiltered.View.ViewEx.SelectedItems[i].Tag as HistoryItemData;
                // Stops at the first selected entry with a recording; with nothing selected the
                // result is false.
                if ((data != null) && !String.IsNullOrEmpty(data.m_rec_file))
                    return true;
            }

            return false;
        }

        //--------------------------------------------------------------
        // Event Name :wmPlayer_PlayStateChange 
        // Purpose :     Handles Play State Change
        // <param name="NewState">New media player state</param>
        //--------------------------------------------------------------
        void wmPlayer_PlayStateChange(int newState)
        {
            // Actually it is WMPPlayState
            if (newState == (int)WMPLib.WMPPlayState.wmppsPlaying
                || newState == (int)WMPLib.WMPPlayState.wmppsStopped)
            {
                // Only playing and stopped refresh the menu; other states such as buffering are
                // ignored. After a stop the URL is cleared.
                if (newState == (int)WMPLib.WMPPlayState.wmppsStopped)
                    wmPlayer.URL = "";

                RefreshPlayStop();
            }
        }

        //--------------------------------------------------------------
        // Event Name :wmPlayer_MediaError
        // Purpose :    Shows a message when the media cannot be played
        // <param name="pMediaObject">Media Object</param>
        //--------------------------------------------------------------
        private void wmPlayer_MediaError(object pMediaObject)
        {
            // Shown for every media error, with a fixed English text.
            MessageBox.Show("Cannot play media file.", "CallHistory");
        }

        //--------------------------------------------------------------
        // Event Name :searchText_EditValueChanging
        // Purpose :   Handles the search text editor value changing event
        //----------------------------------------------------

        private void searchText_EditValueChanging(object sender, ChangingEventArgs e)
        {
            // The editor still holds the old text here, so the filter takes the new value.
            SetFilter(tabControl.SelectedTabPage.Text, e.NewValue as string);
        }

        //--------------------------------------------------------------
        // Method:TabSelected 
        // Purpose:  Handles tab selected event
        //--------------------------------------------------------------
        private void TabSelected(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            XtraTabPage selectedPage = null;

            // The scroll value is saved under the previous page's TabIndex before the list moves
            // away.
            if (listViewDevEx.Scrollable != null)
                scroll_pos[e.PrevPage.TabIndex] = listViewDevEx.Scrollable.VerticalScroll.Value;


            selectedPage = (sender as XtraTabControl).SelectedTabPage;

            if (selectedPage == null)
                return;

            // A WinForms control has one parent, so adding these to the new page takes them off
            // the old one; the tabs share a single list and search box.
            selectedPage.Controls.Add(listViewLabel);
            selectedPage.Controls.Add(listViewDevEx);
            selectedPage.Controls.Add(searchLabel);
            selectedPage.Controls.Add(searchText);
            selectedPage.Controls.Add(findPictureBox);

            listViewLabel.Text = selectedPage.Text;

            SetFilter(selectedPage.Text, searchText.Text);

            // Restores the saved position only if this page has one; a first visit keeps the
            // current scroll.
            if (listViewDevEx.Scrollable != null && scroll_pos[e.Page.TabIndex] >= 0)
                listViewDevEx.Scrollable.VerticalScroll.Value = scroll_pos[e.Page.TabIndex];
        }

        //--------------------------------------------------------------
        // Method:listViewEx_MouseClick
        // Purpose:     Handles list view mouse click event
        //--------------------------------------------------------------
        private unsafe void listViewEx_MouseClick(object sender, MouseEventArgs e)
        {
            System.IntPtr ptr_number = default(System.IntPtr);
            ListView theListViewEx;

            theListViewEx = sender as ListView; 
            // Without a selection the stored number stays as it was and no menu opens.
            if (theListViewEx == null || theListViewEx.SelectedItems.Count == 0)
                return;

            // The selected entry's number is copied into a BSTR that number points at; each click
            // allocates a new BSTR and frees the one before.
            if (number != null)
                System.Runtime.InteropServices.Marshal.FreeBSTR((System.IntPtr)number);
            ptr_number = System.Runtime.InteropServices.Marshal.StringToBSTR(GetNumberFromRecord(theListViewEx.SelectedItems[0].Text));
            number = (char*)ptr_number.ToPointer();
            
            // A left click only updates number; a right click also sets the menu items and then
            // shows the menu at the cursor.
            if (e.Button == MouseButtons.Right)
            {
                RefreshMenu();

                menu.ShowPopup(Control.MousePosition);
            }
        }

    }
}
