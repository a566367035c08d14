using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using VippieCommon;

namespace AddressBookNamespace
{
    public partial class AddressBook
    {
        /// <summary>
        /// Loads the part's strings and images, and builds and joins the toolbar, the search box,
        /// the group combo and the contact list.
        /// </summary>
        private void InitializeComponent()
        {
            cancel_str = DataLibEx.Inst.LoadLibraryString(12000);
            delete_str = DataLibEx.Inst.LoadLibraryString(12001);
            view_modify_str = DataLibEx.Inst.LoadLibraryString(12002);
            name_exist = DataLibEx.Inst.LoadLibraryString(12003);
            adding_group = DataLibEx.Inst.LoadLibraryString(12004);
            renaming_group = DataLibEx.Inst.LoadLibraryString(12005);
            deleting_group = DataLibEx.Inst.LoadLibraryString(12006);
            address_book = DataLibEx.Inst.LoadLibraryString(12007);
            default_str = DataLibEx.Inst.LoadLibraryString(12008);
            are_you_sure = DataLibEx.Inst.LoadLibraryString(12009);
            add_contact = DataLibEx.Inst.LoadLibraryString(12010);
            groups_str = DataLibEx.Inst.LoadLibraryString(12011);

            ViewInList.menuViewModifyString = view_modify_str;
            ViewInList.menuRemoveString = delete_str;
            ViewInList.phoneImage = DataLibEx.Inst.LoadLibraryBitmap(12300);
            ViewInList.phoneDisabledImage = DataLibEx.Inst.LoadLibraryBitmap(12301);
            ViewInList.videoImage = DataLibEx.Inst.LoadLibraryBitmap(12302);
            ViewInList.videoDisabledImage = DataLibEx.Inst.LoadLibraryBitmap(12303);
            ViewInList.smsImage = DataLibEx.Inst.LoadLibraryBitmap(12304);
            ViewInList.smsDisabledImage = DataLibEx.Inst.LoadLibraryBitmap(12305);
            ViewInList.imImage = DataLibEx.Inst.LoadLibraryBitmap(12306);
            ViewInList.imDisabledImage = DataLibEx.Inst.LoadLibraryBitmap(12307);
            ViewInList.menuViewModifyImage = DataLibEx.Inst.LoadLibraryBitmap(12308);
            ViewInList.menuRemoveImage = DataLibEx.Inst.LoadLibraryBitmap(12309);
            selectedBitmap = DataLibEx.Inst.LoadLibraryBitmap(12310);
            findImage = DataLibEx.Inst.LoadLibraryBitmap(12311);
            groupImage = DataLibEx.Inst.LoadLibraryBitmap(12312);

            // New groups take local ids from -3 down, below the default group's -2.
            local_group_id = -3;

            this.SuspendLayout();
            this.Size = new Size(300, 450);

            // 
            // mainToolStrip
            // 
            mainToolStrip = new ToolStrip();
            mainToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            addContactToolStripButton = new ToolStripButton(add_contact, DataLibEx.Inst.LoadLibraryBitmap(12313), addContactButton_Click);
            groupsToolStripButton = new ToolStripButton(groups_str, DataLibEx.Inst.LoadLibraryBitmap(12314), manageGroupsButton_Click);
            mainToolStrip.Items.Add(addContactToolStripButton);
            mainToolStrip.Items.Add(groupsToolStripButton);

            // 
            // panelM: the search box and the group combo
            // 
            panelM = new Panel();
            panelM.Dock = DockStyle.Top;
            panelM.Size = new Size(300, 56);

            findPictureBox = new PictureBox();
            findPictureBox.Image = findImage;
            findPictureBox.Bounds = new Rectangle(4, 6, 16, 16);
            findTextEdit = new TextEdit();
            findTextEdit.Bounds = new Rectangle(24, 4, 268, 20);
            findTextEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            findTextEdit.EditValueChanged += new System.EventHandler(findTextEdit_EditValueChanged);
            findTextEdit.KeyDown += new KeyEventHandler(findTextEdit_KeyDown);

            groupPictureBox = new PictureBox();
            groupPictureBox.Image = groupImage;
            groupPictureBox.Bounds = new Rectangle(4, 32, 16, 16);
            groupComboBox = new VippieCommon.CtrlUtils.LockedComboBoxEdit();
            groupComboBox.Bounds = new Rectangle(24, 30, 268, 20);
            groupComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupComboBox.SelectedIndexChanged += new System.EventHandler(groupComboBox_SelectedIndexChanged);
            groupComboBox.KeyDown += new KeyEventHandler(groupComboBox_KeyDown);

            panelM.Controls.Add(findPictureBox);
            panelM.Controls.Add(findTextEdit);
            panelM.Controls.Add(groupPictureBox);
            panelM.Controls.Add(groupComboBox);

            // 
            // contactListWraper
            // 
            contactList = new ContactList(groupComboBox);
            contactList.Dock = DockStyle.Fill;
            contactListWraper = new PanelControl();
            contactListWraper.Dock = DockStyle.Fill;
            contactListWraper.Controls.Add(contactList);

            this.Controls.Add(contactListWraper);
            this.Controls.Add(panelM);
            this.Controls.Add(mainToolStrip);
            this.ResumeLayout(false);
        }
    }
}
