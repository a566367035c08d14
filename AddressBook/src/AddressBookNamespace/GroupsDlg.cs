/*
 * Lists the undeleted groups beside Add, Rename, Delete and Close buttons, and asks for names in a
 * small modal prompt. Add and Rename refuse a blank name or one already taken. Every accepted
 * change funnels through Save, which stores the group, refreshes the list and starts the contact
 * list's synchronization without waiting for it.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using VippieCommon;

namespace AddressBookNamespace
{
	/// <summary>
	/// The groups dialog: adds, renames and deletes groups. Each change goes to the local store,
	/// is marked for synchronization, and the synchronization refreshes the group combo.
	/// </summary>
	public class GroupsDlg : XtraForm
	{
		private readonly ListBox list = new ListBox();

		/// <summary>
		/// Read through AddressBook.objectAddressBook on each use, so the dialog works on whatever
		/// list the address book holds at that moment.
		/// </summary>
		private static ContactList contactList
		{
			get { return AddressBook.objectAddressBook.contactList; }
		}

		public static void Edit()
		{
			// The dialog is modal, and the using block disposes the form once it closes.
			using (GroupsDlg dlg = new GroupsDlg())
				dlg.ShowDialog();
		}

		private GroupsDlg()
		{
			Text = AddressBook.groups_str;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(300, 220);

			list.Bounds = new Rectangle(8, 8, 190, 204);
			Controls.Add(list);
			AddButton(12017, 8, delegate { AddGroup(); });
			AddButton(12018, 40, delegate { RenameGroup(); });
			AddButton(12001, 72, delegate { DeleteGroup(); });
			// The Close button is also the CancelButton, so Escape closes the dialog.
			CancelButton = AddButton(12019, 186, delegate { Close(); });
			FillList();
		}

		private SimpleButton AddButton(int textId, int top, System.EventHandler click)
		{
			SimpleButton button = new SimpleButton();
			button.Text = DataLibEx.Inst.LoadLibraryString(textId);
			button.Bounds = new Rectangle(206, top, 86, 26);
			button.Click += click;
			Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Groups appear under their name through Group.ToString; groups marked deleted are left
		/// out.
		/// </summary>
		private void FillList()
		{
			list.Items.Clear();
			foreach (Group group in contactList.grouplist.groups)
			{
				if (group.deleted == 0)
					list.Items.Add(group);
			}
		}

		/// <summary>Asks for a group's name; null when cancelled or left empty.</summary>
		private static string AskName(string title, string name)
		{
			using (Form form = new Form())
			{
				TextEdit text = new TextEdit();
				SimpleButton ok = new SimpleButton();
				SimpleButton cancel = new SimpleButton();
				form.Text = title;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterScreen;
				form.ClientSize = new Size(260, 70);
				text.Bounds = new Rectangle(8, 8, 244, 20);
				text.Text = name;
				ok.Text = DataLibEx.Inst.LoadLibraryString(12020);
				ok.Bounds = new Rectangle(90, 38, 78, 26);
				ok.DialogResult = DialogResult.OK;
				cancel.Text = AddressBook.cancel_str;
				cancel.Bounds = new Rectangle(174, 38, 78, 26);
				cancel.DialogResult = DialogResult.Cancel;
				form.Controls.AddRange(new Control[] { text, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				// Only OK with some non-blank text gives a name; a name made only of spaces counts
				// as empty.
				if (form.ShowDialog() != DialogResult.OK || text.Text.Trim().Length == 0)
					return null;
				return text.Text.Trim();
			}
		}

		/// <summary>A name another group has is refused with a message.</summary>
		private static bool NameTaken(string name, Group group)
		{
			// The group being renamed is passed along; a new group passes null.
			if (!contactList.GroupNameExist(name, group))
				return false;
			XtraMessageBox.Show(AddressBook.name_exist, AddressBook.groups_str);
			return true;
		}

		private void Save(Group group)
		{
			// The flag is set before saving, so both the stored row and the next gathering of
			// local changes treat the group as unsent.
			group.synchronized = false;
			AddrBookSQLite.saveGroup(group);
			FillList();
			// BeginInvoke returns at once, so the synchronization runs off the UI thread and
			// nothing here waits for it.
			contactList.synchronizeDelegate.BeginInvoke(null, null);
		}

		private void AddGroup()
		{
			string name = AskName(AddressBook.adding_group, string.Empty);
			if (name == null || NameTaken(name, null))
				return;

			Group group = new Group(name);
			group.local_id = AddressBook.objectAddressBook.local_group_id;
			// Until the portal gives the group an id, its id equals its local id, so a lookup by
			// either one finds it.
			group.id = group.local_id;
			contactList.checkGroupID(group);
			contactList.grouplist.groups.Add(group);
			Save(group);
		}

		private void RenameGroup()
		{
			Group group = list.SelectedItem as Group;
			if (group == null)
				return;

			string name = AskName(AddressBook.renaming_group, group.name);
			if (name == null || NameTaken(name, group))
				return;

			group.name = name;
			Save(group);
		}

		private void DeleteGroup()
		{
			Group group = list.SelectedItem as Group;
			if (group == null)
				return;

			if (XtraMessageBox.Show(AddressBook.are_you_sure + " \"" + group.name + "\"?", AddressBook.deleting_group, MessageBoxButtons.YesNo) != DialogResult.Yes)
				return;

			// The group is only flagged: it stays in the group list and the store so the deletion
			// can be sent, and FillList hides it.
			group.deleted = 1;
			Save(group);
		}
	}
}
