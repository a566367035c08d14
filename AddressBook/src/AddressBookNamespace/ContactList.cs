/*
 * Shows an address book as a scrollable column of contact rows and handles selecting, searching,
 * filtering by group, adding, editing and deleting contacts. Each ViewInList is one row bound to
 * one Contact, and the binding runs both ways through the contact's vil field, which ContactList
 * follows to reach a contact's row. ContactList keeps every row in vils, sorted by contact, and
 * copies only the rows of the shown group into its Controls. Search hides rows by giving them zero
 * height instead of removing them. Writes go to the local SQLite store first and then start
 * Synchronize asynchronously, and the list stays locked and empty until SynchComplete rebuilds it.
 */
namespace AddressBookNamespace{
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;

using VippieCommon;

    public partial class ViewInList : TableLayoutPanel, System.IComparable
    {
		public DevExpress.XtraEditors.LabelControl name;
		public DevExpress.XtraEditors.LabelControl statusField;

		/// <summary>
		/// The one highlighted row across all instances; Select and Unselect move the highlight by
		/// clearing the old row's background before setting the new one.
		/// </summary>
		private static ViewInList selected = null;

		/// <summary>
		/// Shared icons and menu texts for every row, assigned outside this class; rows read them
		/// when built and whenever CheckPossibilities runs, and a null image leaves the icon blank.
		/// </summary>
		public static System.Drawing.Image smsImage = null;
		public static System.Drawing.Image phoneImage = null;
		public static System.Drawing.Image videoImage = null;
		public static System.Drawing.Image imImage = null;
		public static System.Drawing.Image smsDisabledImage = null;
		public static System.Drawing.Image phoneDisabledImage = null;
		public static System.Drawing.Image videoDisabledImage = null;
		public static System.Drawing.Image imDisabledImage = null;

		public static System.Drawing.Image menuViewModifyImage = null;
		public static System.Drawing.Image menuRemoveImage = null;

		public static string menuViewModifyString = null;
		public static string menuRemoveString = null;

		/// <summary>
		/// One popup menu and bar manager shared by all rows: each opening clears their items and
		/// refills them for the clicked row, so the menu's items always act on the last row that
		/// opened it.
		/// </summary>
		public static DevExpress.XtraBars.PopupMenu menu = null;
		public static DevExpress.XtraBars.BarManager barManager;

        private Contact con;
        private System.Windows.Forms.PictureBox avatarPic;
        private System.Windows.Forms.PictureBox statusPic;
        private System.Windows.Forms.PictureBox phonePic;
        private System.Windows.Forms.PictureBox videoPic;
        private System.Windows.Forms.PictureBox smsPic;
        private System.Windows.Forms.PictureBox imPic;

        /// <summary>
        /// Scratch reference to the menu item being built; it holds nothing once the menu is
        /// filled.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem buttonItem;

        /// <summary>
        /// The row has four columns, five when video is on: the name fills column 0, the only
        /// percent-sized column, and the icons sit to its right at indexes shifted by cols, e.g.
        /// with video off SMS is column 2 and phone column 3, with video on they move to 3 and 4.
        /// </summary>
        public ViewInList(Contact contact)
        {
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			DoubleBuffered = true;

			BackColor = System.Drawing.Color.White;
			Dock = System.Windows.Forms.DockStyle.Top;

			int cols=0;

			if (AddressBook.bVideo)
			{
			    cols = 1;
			}

			ColumnCount = 4+cols;
			RowCount = 1;
			ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent,100.0F));

			// Height 20 is the shown height; FindContact hides a row by setting height 0 and shows
			// it again with this same size.
			Size = new System.Drawing.Size(10, 20);

			Margin = new System.Windows.Forms.Padding(0);
            // Double-click on the row, its label or its icons toggles selection, and right
            // mouse-up on the row or label opens the view/remove menu.
            SetControlMouseEvent(this);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(Contact_MouseUp);

            name = new DevExpress.XtraEditors.LabelControl();
			name.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			name.Font = new System.Drawing.Font(name.Font.FontFamily, 12, System.Drawing.GraphicsUnit.Pixel);
			name.BackColor = System.Drawing.Color.Transparent;
			name.Location = new System.Drawing.Point(3, 2);
			name.Dock = System.Windows.Forms.DockStyle.Fill;
			name.AutoEllipsis = true;
			name.ToolTip = name.Text;
			SetControlMouseEvent(name);
			name.MouseUp += new System.Windows.Forms.MouseEventHandler(Contact_MouseUp);

			Controls.Add(name, 0, 0);

            if (AddressBook.bVideo)
            {
			    SetUpPicture(ref videoPic, 5);
			    videoPic.Image = videoDisabledImage;
			    videoPic.MouseDown += new System.Windows.Forms.MouseEventHandler(phonePic_MouseDown);
            }

            if (AddressBook.bSMS)
            {
			    SetUpPicture(ref smsPic, 2+cols);
			    smsPic.Image = smsDisabledImage;
			    smsPic.MouseDown += new System.Windows.Forms.MouseEventHandler(smsPic_MouseDown);
            }

            SetUpPicture(ref phonePic, 3+cols);
			phonePic.Image = phoneDisabledImage;
			phonePic.MouseDown += new System.Windows.Forms.MouseEventHandler(phonePic_MouseDown);

			// SetContact must come after the icon boxes are created, because CheckPossibilities
			// writes their images.
			SetContact(contact);
			KeyDown += new System.Windows.Forms.KeyEventHandler(vil_KeyDown);
        }

        #region IComparable Members

        /// <summary>
        /// Rows sort by their contacts' own ordering, which every vils.Sort uses; the cast throws
        /// if the other object isn't a ViewInList.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            return ((IComparable)con).CompareTo(((ViewInList)obj).con);
        }

        #endregion

        public void SetContact(Contact contact)
        {
            this.con = contact;
			name.Text = contact.firstName + " " + contact.lastName;
			name.ToolTip = name.Text;
			name.ForeColor = System.Drawing.Color.Black;

			CheckPossibilities();

		    // Links the contact back to this row, so a later row built for the same contact takes
		    // over the link.
		    contact.vil = this;
        }

        public void CheckPossibilities()
        {
            if (con.canPhone)
            {
                phonePic.Image = phoneImage;
            }
            else
            {
                phonePic.Image = phoneDisabledImage;
            }

            // Video follows the same canPhone flag as phone. The video and SMS boxes exist only
            // when their flags are on, so the same flags guard them here.
            if (AddressBook.bVideo)
            {
			    if (con.canPhone)
			    {
				    videoPic.Image = videoImage;
			    }
			    else
			    {
				    videoPic.Image = videoDisabledImage;
			    }
            }

            if (AddressBook.bSMS)
            {
			    if (con.canSms)
			    {
				    smsPic.Image = smsImage;
			    }
			    else
			    {
				    smsPic.Image = smsDisabledImage;
			    }
            }
        }

        public int GetGroup()
        {
            return con.id_group;
        }

        public Contact GetContact()
        {
            return con;
        }

        public void Select()
        {
            // Does nothing when this row is already selected or has no contact; otherwise it
            // focuses the row and records its contact as the list's selectedContact.
            if (object.ReferenceEquals(selected, this) || con == null) return;
            if(selected != null)
                selected.BackgroundImage = null;
            selected = this;
            Focus();
            BackgroundImage = AddressBook.objectAddressBook.selectedBitmap;
			AddressBook.objectAddressBook.contactList.selectedContact = con;
        }

        public static void Unselect()
        {
            if(selected != null)
                selected.BackgroundImage = null;
            selected = null;
			AddressBook.objectAddressBook.contactList.selectedContact = null;
        }

		/// <summary>
		/// Tab and Shift+Tab reach vil_KeyDown, which moves the focus on.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData & ~Keys.Shift) == Keys.Tab || base.IsInputKey(keyData);
		}

		/// <summary>
		/// Rows dock to the top in reverse of their order in Parent.Controls, so the highest index
		/// is the top row: Up raises the index and Home jumps to Count-1, Down lowers it and End
		/// jumps to 0, each clamped at the ends. E.g. with 5 rows and the top one (index 4)
		/// focused, Up stays at 4 and no reselect happens. Tab moves focus out without changing the
		/// index.
		/// </summary>
		private void vil_KeyDown(object sender, KeyEventArgs e)
		{
			int index = Parent.Controls.IndexOf(this);

			int index2 = index;

			if (e.KeyCode == Keys.Up)
			{
				index2 ++;
				if (index2 >= Parent.Controls.Count)
				{
					index2 = Parent.Controls.Count-1;
				}
			}
			else if (e.KeyCode == Keys.Down)
			{
				index2 --;

				if (index2 < 0)
				{
					index2 = 0;
				}
			}
			else if (e.KeyCode == Keys.Home)
			{
				index2 = Parent.Controls.Count-1;
			}
			else if (e.KeyCode == Keys.End)
			{
				index2 = 0;
			}
			else if (e.KeyCode == Keys.Tab)
			{
				if (e.Shift)
				{
					AddressBook.objectAddressBook.groupComboBox.Focus();
				}
				else
				{
					AddressBook.objectAddressBook.findTextEdit.Focus();
				}
			}

			if (index != index2)
			{
				((ViewInList)Parent.Controls[index2]).Select();
			}
		}

		private void SetUpPicture(ref System.Windows.Forms.PictureBox pic, int col)
		{
			// The parameter is passed by ref so the caller's field receives the new box.
			pic = new System.Windows.Forms.PictureBox();
			pic.SizeMode = PictureBoxSizeMode.CenterImage;

			SetControlMouseEvent(pic);
			pic.Dock = System.Windows.Forms.DockStyle.Right;
			pic.BackColor = System.Drawing.Color.Transparent;
			pic.Size = new System.Drawing.Size(16, 16);
			pic.Margin = new Padding(1);
			Controls.Add(pic, col, 0);
		}

		/// <summary>
		/// Handles both the phone and the video icon.
		/// </summary>
		private void phonePic_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int j;
			int defPhone;
			string num = null;

			System.Windows.Forms.PictureBox pic = null;
			pic = sender as System.Windows.Forms.PictureBox;

			int isVideo = 0;

			// Counts as video only when the box shows the enabled video image, so a greyed video
			// icon acts as phone.
			if (ReferenceEquals(pic.Image, videoImage))
				isVideo = 1;

			// Selecting first makes this contact the list's selectedContact before any call or
			// menu.
			Select();
			defPhone = -1;

		    // The loop doesn't stop at a hit, so if several phones are marked default the last one
		    // wins.
		    for (j = 0; j < con.phones.Count; j++)
		    {
			    if (((Phone)con.phones[j]).def)
			    {
				    defPhone = j;
			    }
		    }

			// A left click with a default number calls it directly, and an empty default does
			// nothing. Any other button, or no default, opens a menu of every non-empty number.
			if (((e.Button == System.Windows.Forms.MouseButtons.Left) && (defPhone > -1)))
		    {
				if (string.IsNullOrEmpty(((Phone)con.phones[defPhone]).number))
					return;
				Call(((Phone)con.phones[defPhone]).number, isVideo);
		    }
		    else
		    {
				barManager.BeginInit();
				barManager.Items.Clear();
				menu.LinksPersistInfo.Clear();

				for (int i = 0; i < con.phones.Count; i++)
			    {
				    num = ((Phone)con.phones[i]).number;
					if (string.IsNullOrEmpty(num))
						continue;
				    buttonItem = new DevExpress.XtraBars.BarButtonItem();
				    buttonItem.Caption = num;
				    // Id is the phone's index in con.phones, so skipped empty numbers leave gaps
				    // in the Ids.
				    buttonItem.Id = i;

				    if (isVideo == 0)
				    {
					    buttonItem.Glyph = phoneImage;
					    buttonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(phone_Click);
				    }
				    else
				    {
					    buttonItem.Glyph = videoImage;
					    buttonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(video_Click);
				    }

				    barManager.Items.Add(buttonItem);
				    menu.LinksPersistInfo.Add(new DevExpress.XtraBars.LinkPersistInfo(buttonItem));
			    }

			    barManager.EndInit();
				menu.ShowPopup(System.Windows.Forms.Control.MousePosition);
		    }
		}

		private void imPic_Click(object sender, EventArgs e)
		{
			Select();
		}

		private void Contact_MouseEnter(object sender, EventArgs e)
		{
		}

		private void Contact_MouseLeave(object sender, EventArgs e)
		{
		}

		private void phone_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Menu captions are the phone numbers themselves, so the caption is what goes to Call;
			// video_Click passes 1 to mark video.
			Call(e.Item.Caption,0);
		}

		private void video_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			Call(e.Item.Caption,1);
		}

		private void im_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			SendMessage(e.Item.Caption);
		}

		private void SendMessage(string id)
		{
			if (id == null)
				return;

			IntPtr mStringPtr;

		    mStringPtr = Marshal.StringToHGlobalAnsi(id);
		    Marshal.FreeHGlobal(mStringPtr);
		}

		private void view_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			AddressBook.objectAddressBook.ViewContact(con);
		}

		private void remove_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			AddressBook.objectAddressBook.ContactDeleteSelected(con);
		}

		/// <summary>
		/// Wired to double-click: a double-click on the already selected row clears the selection,
		/// and right-button double-clicks are ignored.
		/// </summary>
		private void Contact_Click(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				return;
			if (object.ReferenceEquals(selected, this))
			{
				Unselect();
			}
			else
			{
				Select();
			}
		}

        private void SetControlMouseEvent(System.Windows.Forms.Control control)
        {
			control.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(Contact_Click);
        }

		private void Contact_MouseUp(object sender, MouseEventArgs e)
		{
			// Only the right button opens this menu; its two items act on this row's contact
			// through view_Click and remove_Click.
			if (e.Button != MouseButtons.Right)
				return;

			barManager.BeginInit();
			barManager.Items.Clear();
			menu.LinksPersistInfo.Clear();

			buttonItem = new DevExpress.XtraBars.BarButtonItem();
			buttonItem.Caption = menuViewModifyString;
			buttonItem.Glyph = menuViewModifyImage;
			buttonItem.Id = 0;
			buttonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(view_Click);
			barManager.Items.Add(buttonItem);
			menu.LinksPersistInfo.Add(new DevExpress.XtraBars.LinkPersistInfo(buttonItem));

			buttonItem = new DevExpress.XtraBars.BarButtonItem();
			buttonItem.Caption = menuRemoveString;
			buttonItem.Glyph = menuRemoveImage;
			buttonItem.Id = 2;
			buttonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(remove_Click);
			barManager.Items.Add(buttonItem);
			menu.LinksPersistInfo.Add(new DevExpress.XtraBars.LinkPersistInfo(buttonItem));

			barManager.EndInit();
			menu.ShowPopup(System.Windows.Forms.Control.MousePosition);
		}
    }
    
    public partial class ContactList : DevExpress.XtraEditors.XtraScrollableControl
    {
		/// <summary>
		/// Pseudo-groups: group_all has id 0 and shows every row; group_default has id -2 and takes
		/// contacts with id_group -2 or whose group grouplist can't find.
		/// </summary>
		public Group group_all;
		public Group group_default;

		private ArrayList serverChanges = null;
		private ArrayList localChanges = null;
		/// <summary>
		/// Every row built by RefreshList or AddContactLv, kept sorted; Controls holds only the
		/// rows of the shown group.
		/// </summary>
		private ArrayList vils = null;

	    public VippieCommon.CtrlUtils.LockedComboBoxEdit comboBoxGroup;
		/// <summary>
		/// Static, so the last search result is shared by all lists; FindContact reads and updates
		/// it.
		/// </summary>
		static bool previousSearchNameWasFound = false;

		public object services = null;
		public object clientCred = null;
		public object synchData = null;

        public System.Type clientCredType = null;
        public System.Type servicesType = null;
        public System.Type synchDataType = null;
        public System.Type synchDataResultType = null;

		string[] columnNames;

		/// <summary>
		/// Every loaded Contact, including deleted ones, which only carry deleted = 1.
		/// </summary>
		public ArrayList contacts = null;

		public delegate void SynchronizeDelegate();
		public SynchronizeDelegate synchronizeDelegate;
		public SynchronizeDelegate synchCompleteDelegate;

		public delegate void ContactDelegate(Contact con);
		public ContactDelegate showContactDelegate;

		public int last_synchro_time = 0;


        public Contact selectedContact = null;

        public GroupList grouplist = null;

        public Group showingGroup;

		public ViewInList foundVil = null;

		/// <summary>
		/// True until SynchComplete; while set, ShowGroup sorts but leaves Controls untouched.
		/// </summary>
		bool locked = true;

		public ContactList(VippieCommon.CtrlUtils.LockedComboBoxEdit comboGroup)
        {
			comboBoxGroup = comboGroup;

			group_all = new Group(VippieCommon.DataLibEx.Inst.LoadLibraryString(12016));
			group_all.synchronized = true;
			group_all.id = 0;

			group_default = new Group(AddressBook.default_str);
			group_default.synchronized = true;
			group_default.id = -2;

			showingGroup = group_all;

			columnNames = new string[] {
                "id",
                "firstname",
                "lastname",
                "id_group",
                "timezone",
                "street",
                "city",
                "state",
                "country",
                "postal",
                "email",
                "homepage",
                "phones",
                "notes",
                "instantmsg",
                "custom",
                "change_time",
                "deleted"
			};

			grouplist = new GroupList(this);

            synchronizeDelegate = new SynchronizeDelegate(Synchronize);
            synchCompleteDelegate = new SynchronizeDelegate(SynchComplete);
			showContactDelegate = new ContactDelegate(ShowContact);

			Appearance.BorderColor = System.Drawing.Color.Black;

			vils = new ArrayList();
			contacts = new ArrayList();
		}

		/// <summary>
		/// Keeps the address book's local_group_id below every local id seen, e.g. a group with
		/// local_id -3 and a counter of -3 moves the counter to -4; a counter already at -5 stays.
		/// </summary>
		public void checkGroupID(Group group)
		{
			if (group.local_id <= AddressBook.objectAddressBook.local_group_id)
			{
				AddressBook.objectAddressBook.local_group_id = group.local_id-1;
			}
		}

		/// <summary>
		/// With no rows, focus passes on as Tab does from a row: Shift to the group combo, else to
		/// the find box. Otherwise it refocuses the selected row, or selects the top row, which is
		/// last in Controls.
		/// </summary>
		public void Focus(bool shift)
		{
			ViewInList vil = null;

			if (Controls.Count == 0)
			{
				if (shift)
				{
					AddressBook.objectAddressBook.groupComboBox.Focus();
				}
				else
				{
					AddressBook.objectAddressBook.findTextEdit.Focus();
				}
				return;
			}

			if (selectedContact != null)
			{
				selectedContact.vil.Focus();
				return;
			}

			vil = (ViewInList)Controls[Controls.Count-1];
			vil.Select();
			vil.Focus();
		}

		/// <summary>
		/// Walks from the top row, or from the row below the selection when fromBeginning is false,
		/// down to index 0. Matching uppercases both sides and looks for the key inside "first
		/// last", e.g. key "an" is found in "JANE DOE" at index 1.
		/// </summary>
		public bool FindContact(string key, bool fromBeginning, bool shrinkList)
		{
			ViewInList vil = null;
			int cindex;
			string name;
			bool foundInList = false;
			int iresult;
			Contact con = null;

			name = null;
			key = key.ToUpper();
			// An empty key matches every row, so clearing the box doesn't report a miss.
			foundInList = String.IsNullOrEmpty(key);

			if (fromBeginning || selectedContact == null)
			{
				cindex = Controls.Count-1;
			}
			else
			{
				// If the selected row isn't in Controls, IndexOf gives -1 and no row is tested.
				cindex = Controls.IndexOf(selectedContact.vil) - 1;
			}

			bool found;

			iresult = -1;
			SuspendLayout();

			for  (; cindex >= 0;cindex--)
			{
				vil = (ViewInList)Controls[cindex];
				con = vil.GetContact();

				// shrinkList tests only rows now shown and hides misses; otherwise it tests only
				// hidden rows and shows hits, so each search only moves rows one way.
				if((shrinkList && vil.Size.Height > 0) || (!shrinkList && vil.Size.Height == 0))
				{
				    if (String.IsNullOrEmpty(key))
				    {
					    vil.Size = new System.Drawing.Size(10, 20);
				    }
				    else
				    {
					    name = con.firstName + " " + con.lastName;
					    name = name.ToUpper();
                        iresult = name.IndexOf(key);
						if (iresult > -1)
					    {
						    vil.Size = new System.Drawing.Size(10, 20);
						    foundInList = true;
					    }
					    else
					    {
						    vil.Size = new System.Drawing.Size(10, 0);
					    }
				    }
				}
			}

			ResumeLayout();
			// Widening after a search that found something returns true without looking at this
			// pass; every other case stores this pass's result for the next call.
			if (previousSearchNameWasFound && !shrinkList)
				found = true;
			else
			{						
				previousSearchNameWasFound = foundInList;
				found = foundInList;
			}

			return found;
		}

		/// <summary>
		/// New contacts start unsynchronized with id -1 and are saved to SQLite before their row
		/// exists. The row is sorted into vils, ShowContact shows and selects it, and the sync then
		/// starts on a pool thread.
		/// </summary>
		public void AddContactLv(Contact con)
		{
			ViewInList vil = null;
			contacts.Add(con);

			con.synchronized = false;
			con.id = -1;
			AddrBookSQLite.addContact(con);

			vil = new ViewInList(con);
			vil.Visible = false;
			vils.Add(vil);
			vils.Sort();
			vil.Visible = true;
			ShowContact(con);
			synchronizeDelegate.BeginInvoke(null, null);
		}

		public void SortVils()
		  {
		  vils.Sort();
		  }
		
		public void UpdateContactLv(Contact original, Contact modified)
		{
			// Copies modified into the existing Contact, so the original object and its row keep
			// their identity. No row is rebuilt or re-sorted here.
			original.Copy(modified);
			original.synchronized = false;

			// id_db below zero means no local record yet, so the contact is inserted rather than
			// updated.
			if (modified.id_db < 0)
				AddrBookSQLite.addContact(modified);
			else
				AddrBookSQLite.modifyContact(modified);
			
			synchronizeDelegate.BeginInvoke(null, null);
		}

		/// <summary>
		/// Deletion only flags each contact, stamps it with Unix seconds, marks it unsynchronized
		/// and hides its row; null entries are skipped.
		/// </summary>
		public void ContactDeleteRange(ContactRange contactRange)
		{
			Contact con = null;
			for(int i=0;i<contactRange.Count;i++)
			{
				con = contactRange[i];
				if(con == null)
					continue;
				con.deleted = 1;

				AddrBookSQLite.deleteContact(con);
				con.synchronized = false;
				con.change_time = this.GetTimeInSeconds();

				if(con.vil != null)
					con.vil.Visible = false;
			}

			// Nothing stays selected, and the keyboard goes from the hidden rows to the list.
			Unselect();
			Focus();
			synchronizeDelegate.BeginInvoke(null, null);
		}

		public void ShowContact(Contact con)
		{
			// Under the all group the list is rebuilt in place; otherwise the combo box moves to
			// the contact's group. The final Select needs con.vil set.
			if (showingGroup.id == 0)
			{
				ShowGroup(showingGroup);
			}
			else
			{
				comboBoxGroup.SelectedItem = grouplist.GetGroup(con.id_group);
			}

			con.vil.Select();
		}

		public void ShowGroup(Group group)
		{
			Contact con = null;

			SortVils();

			// Nothing is laid out until SynchComplete clears locked after the first sync, but the
			// rows are still sorted.
			if (locked)
				return;
			if(group != null)
			{
				showingGroup = group;
				SuspendLayout();
				Controls.Clear();
				// Rows are added from the end of vils to the start, so vils[0] is added last and
				// docks at the top, matching sorted order.
				for(int i=vils.Count-1;i>=0;i--)
				{
					if(group.id == 0)
					{
						Controls.Add((ViewInList)vils[i]);
					}
					else 
						if(group.id == -2)
					{
						con = ((ViewInList)vils[i]).GetContact();
					    Group conGroup = grouplist.GetGroup(con.id_group);
						if(con.id_group == -2 || conGroup == null)
						{
							Controls.Add((ViewInList)vils[i]);
						}
					}
					else
					{
						con = ((ViewInList)vils[i]).GetContact();
						// A contact's id_group may match either the group's id or its local_id.
						if(group.id == con.id_group || group.local_id == con.id_group)
						{
							Controls.Add((ViewInList)vils[i]);
						}
					}
				}
				// Layout is held until all rows are added, then done once.
				ResumeLayout(false);
				PerformLayout();
			}
		}

		public void ShowGroup(int id_group)
		{
			// An id grouplist can't resolve gives null, which ShowGroup(Group) ignores after
			// sorting.
			Group group = grouplist.GetGroup(id_group);
			ShowGroup(group);
		}

		public void Unselect()
		{
			ViewInList.Unselect();
		}

		/// <summary>
		/// Exact, case-sensitive comparison; the two pseudo-group names always count as taken.
		/// without_group is skipped by reference, so renaming a group to its own name isn't a
		/// clash. Groups marked deleted are still compared.
		/// </summary>
		public bool GroupNameExist(string name, Group without_group)
		{
			Group group;

			if ((name.Equals(group_default.name)) || (name.Equals(group_all.name)))
			{
				return true;
			}

			for (int i = 0; i < grouplist.groups.Count; i ++)
			{
				group = (Group)grouplist.groups[i];

				if (object.ReferenceEquals(without_group, group))
				{
					continue;
				}

				if (name.Equals(group.name))
				{
					return true;
				}
			}

			return false;
		}

		public void Synch()
		{
			string login = null;
			login = (string)clientCredType.GetProperty("login").GetValue(clientCred,null);

			// The sync starts on a pool thread before LoadFromLocalDB runs here, so the two may
			// run at the same time.
			synchronizeDelegate.BeginInvoke(null, null);

			LoadFromLocalDB();
		}

		public long GetTimeInSeconds()
		{
			// 621355968000000000 is the tick count of 1970-01-01 UTC, so this gives Unix seconds; a
			// time 90 seconds after the epoch has 900,000,000 more ticks and returns 90.
			return (DateTime.UtcNow.Ticks-621355968000000000)/TimeSpan.TicksPerSecond;
		}

		public Group GetGroupByIdx(int idx)
		{
			// Index into grouplist.groups, whose order RefreshList sets by sorting; an index out
			// of range throws.
			return (Group)grouplist.groups[idx];
		}

		public void ShowFound(ViewInList vil)
		{
			vil.Select();
		}

		/// <summary>
		/// Linear search returning the first contact with this id, or null; new contacts all share
		/// id -1.
		/// </summary>
		private Contact GetContact(int id)
		{
			Contact con;

			for(int i=0;i<contacts.Count;i++)
			{
			    con = (Contact)contacts[i];
			    if(id == con.id)
			    {
			        return con;
			    }
			}
			return null;
		}

		void SynchComplete()
		{
			// Clearing locked first lets the ShowGroup call inside RefreshList fill the list.
			locked = false;
			RefreshList();
		}

		/// <summary>
		/// SetPossibilities runs before each row is built, since the row's constructor reads
		/// canPhone and canSms to pick icons. Deleted or unnamed contacts get no row.
		/// </summary>
		private void RefreshList()
		{
			Contact con;
			Group group;

			// The old rows are replaced by new ones, so their controls are released.
			foreach (ViewInList vil in vils)
				vil.Dispose();
			vils.Clear();
			for  (int i = 0; i < contacts.Count; i ++)
			{
			    con = (Contact)contacts[i];
			    con.SetPossibilities();
				// id_group 0 becomes -2, so these contacts land in the default group instead of
				// matching group_all's id 0.
				if (con.id_group == 0) 
					con.id_group = -2;
				if (!string.IsNullOrEmpty(con.contactName()) && (con.deleted == 0))
				{
				    vils.Add(new ViewInList(con));
				}
			}
			vils.Sort();

			grouplist.groups.Sort();
			// The combo lists the two pseudo-groups first, then the sorted groups not marked
			// deleted.
			comboBoxGroup.Properties.Items.Clear();
			comboBoxGroup.Properties.Items.Add(group_all);
			comboBoxGroup.Properties.Items.Add(group_default);

			for (int i = 0; i < grouplist.groups.Count; i ++)
			{
				group = (Group)grouplist.groups[i];
				if (group.deleted == 0)
				{
					comboBoxGroup.Properties.Items.Add(group);
				}
			}

			// The rebuilt combo box shows the group that is shown.
			comboBoxGroup.SelectedItem = showingGroup;
			ShowGroup(showingGroup);

			if(selectedContact != null)
				selectedContact.vil.Select();
		}

		public bool IsLock()
		{
			return locked;
		}
    }

	/// <summary>
	/// Shows its description but equals and hashes by name, so two items with the same name match
	/// whatever their descriptions.
	/// </summary>
	class ComboBoxEditItem
	{
		public string name;
		public string description;

		public ComboBoxEditItem(string name, string descr)
		{
			this.name = name;
			this.description = descr;
		}

		public override string ToString()
		{
			return description;
		}

		public override int GetHashCode ()
		{
			return name.GetHashCode ();
		}

		public override bool Equals (object obj)
		{
			ComboBoxEditItem item = obj as ComboBoxEditItem;
			if (item == null)
				return false;
			return this.name.Equals(item.name);
		}
	}
}
