/*
 * Backs a dialog for adding or editing one contact and the panel that hosts the address book. The
 * panel puts itself in a static field when constructed, and the dialog reads groups, the group
 * selector and the SMS flag through that field. Add and Edit load a working copy of a contact into
 * the dialog's controls through WriteUI. On save, SaveData reads the controls back, may switch the
 * panel's group view, and gives the copy to the contact list as a new entry or as a replacement
 * for the original. The panel's toolbar, search box and group selector forward to the contact
 * list, and a delete asks for confirmation first.
 */
using VippieCommon;

namespace AddressBookNamespace
{
    #region ContactDlg

    public partial class ContactDlg : ContactDlgBase
    {
        /// <summary>
        /// Set by Add and Edit before the dialog is shown; SaveData reads it to choose between
        /// adding a new list entry and updating the original.
        /// </summary>
        private bool addMode;

        private string str_contact_add;
        private string str_contact_edit;
        private string str_contact_name_notfilled;
        private string str_error;

        /// <summary>
        /// The contact passed to Edit; it is only replaced through UpdateContactLv in SaveData, and
        /// it is null in add mode.
        /// </summary>
        private Contact contactOriginal;
        /// <summary>
        /// Working copy shown in the controls and filled back by ReadUI when saving.
        /// </summary>
        private Contact contactEdited;

        private ContactList contactList;
        /// <summary>
        /// Maps each default-phone combo item to the text box of that phone, so the combo can offer
        /// only phones that have a number.
        /// </summary>
        private System.Collections.Generic.Dictionary<ComboBoxEditItem, DevExpress.XtraEditors.TextEdit> phoneDefToEditBoxDict;
        /// <summary>
        /// Maps a phone name such as "HOME" to its combo item; WriteUI indexes it with the name of
        /// any phone marked default, so that name must be a key or the dictionary indexer throws.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, ComboBoxEditItem> stringToPhoneDefDict;

        /// <summary>
        /// Keeps the list that SaveData later adds to or updates, then adjusts layout and SMS
        /// control visibility once for the dialog's lifetime.
        /// </summary>
        public ContactDlg(ContactList contactList)
        {
            this.contactList = contactList;
            InitializeComponentComplete();
            ApplyConditions();
        }

        /// <summary>
        /// Shared tail of Add and Edit: fills the controls from contactEdited and then shows the
        /// dialog modally, so the call returns only after the dialog closes.
        /// </summary>
        private void Edit()
        {
            WriteUI(contactEdited);
            UpdateUI();
            ShowDialog();
        }

        /// <summary>
        /// Edits a copy, so the original object is only changed through the list update in
        /// SaveData.
        /// </summary>
        public void Edit(Contact contact)
        {
            addMode = false;
            Text = str_contact_edit;
            contactOriginal = contact;
            contactEdited = new Contact();
            contactEdited.Copy(contactOriginal);
            Edit();
        }

        /// <summary>
        /// The argument is an optional template; null starts from an empty contact.
        /// </summary>
        public void Add(Contact e)
        {
            addMode = true;
            Text = str_contact_add;
            contactEdited = new Contact();
            contactOriginal = null;

            if (null != e)
                contactEdited.Copy(e);

            // Overrides any group copied from the template. WriteUI then selects a group only if
            // its id or local_id equals -2; otherwise the default group at index 0 stays selected.
            contactEdited.id_group = -2;
            Edit();
        }

        /// <summary>
        /// Reports whether the dialog is currently shown.
        /// </summary>
        public bool IsBusy() { return Visible; }

        #region OverloadedFunctions

        protected override void IMChanged()
        {
            UpdateUI();
        }

        /// <summary>
        /// Returns false and leaves the list unchanged when ReadUI rejects the input.
        /// </summary>
        protected override bool SaveData()
        {
            Group group = null;

            if (!ReadUI(contactEdited))
                return false;

            contactEdited.SetPossibilities();

            group = ReadUIGroup();
            // The "all" view is detected by comparing ids, while the inner test compares group
            // objects. For example, if group A is shown and the contact is saved into group B, the
            // panel selector is set to B.
            if(AddressBook.objectAddressBook.contactList.showingGroup.id != AddressBook.objectAddressBook.contactList.group_all.id)
            {
                //when a single group is shown, switch the view to the contact's group
                //so the contact stays visible
                if (AddressBook.objectAddressBook.contactList.showingGroup != group)
                    AddressBook.objectAddressBook.groupComboBox.SelectedItem = group;
            }

            if(addMode)
            {
                contactList.AddContactLv(contactEdited);
            }
            else
            {
                // Refreshes the list row's name label right away as "first last"; an empty last
                // name leaves a trailing space.
                contactEdited.vil.name.Text = contactEdited.firstName + " " + contactEdited.lastName; //be sure to update quickly name change
                contactList.UpdateContactLv(contactOriginal, contactEdited);
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the default-phone choices so that only phones whose text box is non-blank after
        /// trimming are listed. The order follows the dictionary's enumeration.
        /// </summary>
        protected override void ComboDefPhonesUpdate()
        {
            ComboBoxEditItem item = null;
            DevExpress.XtraEditors.TextEdit txt = null;

            cbPhoneDefault.Properties.Items.Clear();
            foreach (var pair in phoneDefToEditBoxDict)
            {
                item = pair.Key;
                txt = phoneDefToEditBoxDict[item];

                if (!string.IsNullOrEmpty(txt.Text.Trim()))
                {
                    cbPhoneDefault.Properties.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// If the selected default phone's text box has become blank, the selection is cleared so
        /// the default cannot point to an empty number. With no selection, nothing changes.
        /// </summary>
        protected override void ComboDefPhonesUpdateText()
        {
            ComboBoxEditItem item = null;
            item = cbPhoneDefault.SelectedItem as ComboBoxEditItem;
             
            if (null == item)
            {
               
            }
            else if (string.IsNullOrEmpty(phoneDefToEditBoxDict[item].Text.Trim()))
            {
                cbPhoneDefault.SelectedItem = null;
            }
        }
        #endregion

        #region PrivateFunctions

        private void ApplyConditions()
        {
            // The difference is negative when panelIM sits above panelBottom. For example, with
            // panelIM.Top 200 and panelBottom.Top 260, the difference is -60; panelBottom moves up
            // to 200 and the dialog becomes 60 pixels shorter.
            int difference = panelIM.Top - panelBottom.Top;

            #region PanelVisibility
            panelIM.Visible = false;
            panelBottom.Top = panelIM.Top;
            Height = Height + difference;
            #endregion
            #region TextVisibility
            // The static flag is read only here, from the constructor, so a later change to bSMS
            // does not affect an existing dialog.
            labPhoneSMS.Visible = AddressBook.bSMS;
            chkPhoneOther.Visible = AddressBook.bSMS;
            chkPhoneSIP.Visible = AddressBook.bSMS;
            chkPhoneWork.Visible = AddressBook.bSMS;
            chkPhoneMobile.Visible = AddressBook.bSMS;
            chkPhoneHome.Visible = AddressBook.bSMS;
            chkCall2PbxIdSubscribe.Visible = false;
            #endregion
        }

        /// <summary>
        /// Clears every phone and custom field first so nothing from a previously shown contact
        /// remains. A null contact leaves all controls as they are.
        /// </summary>
        private void WriteUI(Contact contact)
        {
            Phone phone = null;
            Custom custom = null;

            Group group = null;

            if (null == contact)
                return;

            #region MainPage
            txtPhoneHome.Text = string.Empty;
            chkPhoneHome.Checked = false;

            txtPhoneMobile.Text = string.Empty;
            chkPhoneMobile.Checked = false;

            txtPhoneWork.Text = string.Empty;
            chkPhoneWork.Checked = false;

            txtPhoneSIP.Text = string.Empty;
            chkPhoneSIP.Checked = false;

            txtPhoneOther.Text = string.Empty;
            chkPhoneOther.Checked = false;


            txtFirstName.Text = contact.firstName;
            txtLastName.Text = contact.lastName;

            txtIMId.Text = string.Empty;

            // The default group is always item 0 and stays selected unless a listed group matches
            // the contact.
            cbGroup.Properties.Items.Clear();
            cbGroup.Properties.Items.Add(AddressBook.objectAddressBook.contactList.group_default);
            cbGroup.SelectedIndex = 0;

            // idx counts only non-deleted groups, so it stays equal to the combo index. For
            // example, with groups [A deleted, B, C] and the contact in C, the items are default,
            // B, C and C gets index 2. If several groups match, the last one wins.
            for (int i = 0, idx = 0; i < AddressBook.objectAddressBook.contactList.grouplist.groups.Count; i++)
            {
                group = (Group)AddressBook.objectAddressBook.contactList.grouplist.groups[i];
                if (0 == group.deleted)
                {
                    idx++;
                    cbGroup.Properties.Items.Add(group);
                    if (contact.id_group == group.id || contact.id_group == group.local_id)
                    {
                        cbGroup.SelectedIndex = idx;
                    }
                }
            }
            #endregion
            #region PhonesPage
            //max phones 5
            for (int i = 0; i < System.Math.Min(5, contact.phones.Count); i++)
            {
                // Only the first five phone entries are read. Each recognized name fills its own
                // box, unknown names are ignored, and a repeated name overwrites the earlier
                // value.
                phone = contact.phones[i] as Phone;
                if (null == phone)
                    continue;

                if (phone.name.Equals("HOME"))
                {
                    txtPhoneHome.Text = phone.number;
                    chkPhoneHome.Checked = phone.canSMS;
                }
                else if (phone.name.Equals("MOBILE"))
                {
                    txtPhoneMobile.Text = phone.number;
                    chkPhoneMobile.Checked = phone.canSMS;
                }
                else if (phone.name.Equals("WORK"))
                {
                    txtPhoneWork.Text = phone.number;
                    chkPhoneWork.Checked = phone.canSMS;
                }
                else if (phone.name.Equals("SIP"))
                {
                    txtPhoneSIP.Text = phone.number;
                    chkPhoneSIP.Checked = phone.canSMS;
                }
                else if (phone.name.Equals("OTHER"))
                {
                    txtPhoneOther.Text = phone.number;
                    chkPhoneOther.Checked = phone.canSMS;
                }
            }

            // Must run after the phone boxes are filled, because it lists only phones with a
            // non-blank number.
            ComboDefPhonesUpdate();

            cbPhoneDefault.SelectedItem = null;//take out selection
            //max phones 5
            for (int i = 0; i < System.Math.Min(5, contact.phones.Count); i++)
            {
                phone = contact.phones[i] as Phone;
                if (null == phone)
                    continue;

                // If several phones are marked default, the last one among the first five is
                // selected.
                if (phone.def)
                    cbPhoneDefault.SelectedItem = stringToPhoneDefDict[phone.name];
            }
            #endregion
            #region DetailsPage
            txtEMail.Text = contact.email;

            txtHomepage.Text = contact.homepage;
            memStreet.Text = contact.street;
            txtCity.Text = contact.city;
            txtPostalCode.Text = contact.postalCode;
            txtState.Text = contact.state;
            txtCountry.Text = contact.country;

            memCustom.Text = string.Empty;
            txtCustom1.Text = string.Empty;
            txtCustom2.Text = string.Empty;
            txtCustom3.Text = string.Empty;
            txtCustom4.Text = string.Empty;

            //max custom 5
            for (int i = 0; i < System.Math.Min(5, contact.customs.Count); i++)
            {
                custom = contact.customs[i] as Custom;
                if (null == custom)
                    continue;

                // CUSTOM#0 goes to the memo and CUSTOM#1 to CUSTOM#4 go to the four text boxes.
                // Other keys are ignored, and only the first five entries are examined.
                if (custom.column1.Equals("CUSTOM#0"))
                {
                    memCustom.Text = custom.column2;
                }
                else if (custom.column1.Equals("CUSTOM#1"))
                {
                    txtCustom1.Text = custom.column2;
                }
                else if (custom.column1.Equals("CUSTOM#2"))
                {
                    txtCustom2.Text = custom.column2;
                }
                else if (custom.column1.Equals("CUSTOM#3"))
                {
                    txtCustom3.Text = custom.column2;
                }
                else if (custom.column1.Equals("CUSTOM#4"))
                {
                    txtCustom4.Text = custom.column2;
                }
            }
            #endregion
        }

        private Group ReadUIGroup()
        {
            // Returns null when nothing is selected.
            return (Group)cbGroup.SelectedItem;
        }

        private void UpdateUI()
        {

        }

        #endregion
    }
    #endregion
}
namespace AddressBookNamespace
{
    using System;

    public partial class AddressBook : System.Windows.Forms.Panel
    {
        #region PublicEnums
        public enum InactiveTimersEnum
        {
            ITE_SIP_SIMPLE = 1,
            ITE_XMPP = 0
        };
        public enum PresenceEnum { offline = 5, online = 4, xa = 3, busy = 2, chat = 1, away = 0 };
        #endregion
        #region ObjectInfo
        /// <summary>
        /// Set by every constructor, so it holds the most recently created panel; ContactDlg
        /// reaches the contact list and group selector through it.
        /// </summary>
        public static AddressBook objectAddressBook;
        #endregion
        #region Info
        public string url;
        #endregion
        #region Dialogs
        public ContactDlg contactDlg;
        #endregion
        #region UserControls
        public DevExpress.XtraEditors.PanelControl contactListWraper;
        public ContactList contactList;
        public VippieCommon.CtrlUtils.LockedComboBoxEdit groupComboBox;
        #endregion

        #region Login
        public string login;
        public string server;
        public string password;
        public string portal_url;
        public int local_group_id;
        #endregion

        #region SearchInit
        
        public DevExpress.XtraEditors.TextEdit findTextEdit;
        
        #endregion

        public System.Windows.Forms.ToolStrip mainToolStrip;

        public System.Windows.Forms.Panel panelM;
        #region Resources
        private System.Drawing.Image findImage;
        private System.Drawing.Image groupImage;
        private System.Windows.Forms.PictureBox findPictureBox;
        private System.Windows.Forms.PictureBox groupPictureBox;
        #endregion

        public static string cancel_str;
        public static string delete_str;
        public static string view_modify_str;
        public static string name_exist;

        public static string adding_group;
        public static string renaming_group;
        public static string deleting_group;
        public static string address_book;
        public static string default_str;

        /// <summary>
        /// Controls whether ContactDlg shows its SMS label and checkboxes.
        /// </summary>
        public static bool bSMS;
        public static bool bVideo;
        public static bool bSiplink;
        public static string are_you_sure;
        public static string add_contact;
        public static string groups_str;

        public System.Drawing.Bitmap selectedBitmap;

        private System.Windows.Forms.ToolStripButton addContactToolStripButton;
        private System.Windows.Forms.ToolStripButton groupsToolStripButton;

        private Contact con;
        /// <summary>
        /// Static, so it is shared by all panels; it holds the untrimmed length of the last search
        /// text.
        /// </summary>
        private static int previousSearchNameLength = 0;

        private DevExpress.XtraEditors.SimpleButton advSearchButton; //advanced search
        private System.Collections.ArrayList contacts;

        /// <summary>
        /// Must run after InitializeComponent, because the dialog created here keeps the
        /// contactList reference as it is at this moment.
        /// </summary>
        public void InitializeComponentComplete()
        {
            //create the contact popup menu and its bar manager
            ViewInList.menu = new DevExpress.XtraBars.PopupMenu();
            // The popup menu and bar manager are static members of ViewInList, so each call
            // replaces them for every list item.
            DevExpress.XtraBars.BarManager barManager = ViewInList.barManager = new DevExpress.XtraBars.BarManager();
            // Keeps the existing font family but sets the menu item size to 11 pixels.
            barManager.ItemsFont = new System.Drawing.Font(barManager.ItemsFont.FontFamily, 11.0f, System.Drawing.GraphicsUnit.Pixel);
            ViewInList.menu.Manager = ViewInList.barManager;
            ViewInList.barManager.Form = this;

            this.mainToolStrip.BackColor = this.BackColor;

            this.contactDlg = new ContactDlg(this.contactList);
            this.contactDlg.ShowInTaskbar = true;
            this.contactDlg.BringToFront();
        }

        public AddressBook()
        {
            // Registered before InitializeComponent so code run during initialization already
            // finds this instance.
            objectAddressBook = this;
            InitializeComponent();
        }

        public void SetUserInactivityTimer(AddressBook.InactiveTimersEnum it, uint period)
        {
            switch (it)
            {
                case AddressBook.InactiveTimersEnum.ITE_SIP_SIMPLE:
                    {

                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        #region PublicFunctions
        /// <summary>
        /// Opens the dialog in edit mode on a copy of the given contact.
        /// </summary>
        public void ViewContact(Contact contact)
        {
            contactDlg.Edit(contact);
        }

        public void AddContact()
        {
            // Does nothing while the contact list is locked. Otherwise it clears the list
            // selection and opens the dialog for an empty contact.
            if (contactList.IsLock())
                return;

            contactList.selectedContact = null;
            contactDlg.Add(null);
        }

        public void ManageGroups()
        {
            GroupsDlg.Edit();
        }

        #region Contact
        public void ContactDelete(Contact contact)
        {
            ContactRange contactRange = null;
        
            // A null contact is ignored; otherwise it is wrapped in a one-element range so single
            // and multiple deletes follow the same path.
            if (null == contact)
                return;

            contactRange = new ContactRange();
            contactRange.Add(contact);
            ContactDeleteRange(contactRange);
        }

        public void ContactDeleteRange(ContactRange contactRange)
        {
            int i;
            Contact contact = null;

            // A null range, or a locked contact list, returns without deleting anything.
            if (null == contactRange || contactList.IsLock())
                return;

            for (i = 0; i < contactRange.Count; i++)
            {
                contact = contactRange[i];
                if (null == contact)
                    continue;
            }

            contactList.ContactDeleteRange(contactRange);
        }

        public void ContactDeleteSelected(Contact con)
        {
            // Only an explicit No cancels the delete. The contact must be non-null because its
            // names are read to build the message.
            if (DevExpress.XtraEditors.XtraMessageBox.Show(are_you_sure + " \"" + con.firstName + " " + con.lastName + "\"?", AddressBook.address_book, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                return;

            ContactDelete(con);
        }


        #endregion
        
        #endregion
        #region Events
        private void addContactButton_Click(object sender, System.EventArgs e)
        {
            AddContact();
        }

        private void manageGroupsButton_Click(object sender, System.EventArgs e)
        {
            ManageGroups();
        }

        /// <summary>
        /// Shows the chosen group in the list; SaveData also ends up here when it changes the
        /// selection in code.
        /// </summary>
        private void groupComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Group group = null;

            group = (Group)this.groupComboBox.SelectedItem;

            contactList.ShowGroup(group);
        }

        private void findTextEdit_EditValueChanged(object sender, System.EventArgs e)
        {
            string name = null;
            bool bFilter;

            name = findTextEdit.Text.Trim();
            
            // Compares untrimmed lengths: typing "Jo" then "Joh" gives 2 < 3, so the list narrows
            // the current results; deleting a character gives false.
            if (AddressBook.previousSearchNameLength < findTextEdit.Text.Length)
                bFilter = true;
            else
                bFilter = false;

            AddressBook.previousSearchNameLength = findTextEdit.Text.Length;

            // The trimmed text is searched. The box turns white on a match and MistyRose when
            // nothing is found.
            if (this.contactList.FindContact(name, true, bFilter))
            {
                this.findTextEdit.BackColor = System.Drawing.Color.White;
            }
            else
            {
                this.findTextEdit.BackColor = System.Drawing.Color.MistyRose;
            }

        }

        private void groupComboBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Shift+Tab moves to the search box and a plain Tab moves into the contact list.
            if (e.KeyCode == System.Windows.Forms.Keys.Tab)
            {
                if (e.Shift)
                {
                    this.findTextEdit.Focus();
                }
                else
                {
                    this.contactList.Focus(false);
                }
            }
        }

        /// <summary>
        /// Shift+Tab moves back into the contact list. Escape clears the search text and resets the
        /// background to white.
        /// </summary>
        private void findTextEdit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Tab)
            {
                if (e.Shift)
                {
                    this.contactList.Focus(true);
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                this.findTextEdit.BackColor = System.Drawing.Color.White;
                this.findTextEdit.Text = "";
                this.findTextEdit.EditValue = "";
            }
        }
        
        #endregion
    }
    
}
