/*
 * Drives the address book part through the example host in Windows Forms, with SMS and video
 * turned on. Each test gets a temp folder whose portal subfolder backs the contact sync, captures
 * the host's console output, and opens a book on the data folder one. Open, Settle and WaitFor
 * pump messages until a sync is done. Answer answers modal dialogs from a timer. Private fields
 * and handlers are reached through reflection. Reopening one, or opening two on the same portal,
 * checks what was stored and synchronized.
 */
extern alias AddressBook;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AddressBook::AddressBookNamespace;
using DevExpress.XtraEditors;
using Xunit;
using Book = AddressBook::AddressBookNamespace.AddressBook;

public class AddressBookTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test gets its own folder, portal store
	/// and output, all removed in Dispose.
	/// </summary>
	private readonly string folder = Path.Combine(Path.GetTempPath(), "ab" + Guid.NewGuid().ToString("N"));
	private readonly StringWriter hostOutput = new StringWriter();
	private readonly TextWriter console = Console.Out;
	private Book book;

	public AddressBookTests()
	{
		// The data folders one and two share this portal folder, which is how a book opened on two
		// receives what one stored.
		ExampleHost.Program.portal = Path.Combine(folder, "portal");
		ExampleHost.Program.bSMS = ExampleHost.Program.bVideo = true;
		AddressBook::Loader.mInitializePluginLink(ExampleHost.Program.NewLink());
		// Set after the link is made; from here Output sees each request the part hands the host,
		// as lines such as Call: +1002.
		Console.SetOut(hostOutput);
		book = Open("one");
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(folder, true);
	}

	/// <summary>Shows the host's address book on a data folder, synchronized.</summary>
	private Book Open(string data)
	{
		// The folder is set before the book is made, so Open on one again reads what earlier steps
		// stored there.
		VippieCommon.Env.FolderAppDataDataUser = Path.Combine(folder, data);
		Directory.CreateDirectory(VippieCommon.Env.FolderAppDataDataUser);
		Book addressBook = ExampleHost.HostForm.NewAddressBook();
		Form form = new Form();
		form.ClientSize = new System.Drawing.Size(300, 400);
		form.Controls.Add(addressBook);
		// Shown in a 300 by 400 form so the rows get handles, sizes and Visible true, which Shown
		// filters on.
		form.Show();
		addressBook.contactList.Synch();
		Settle(addressBook);
		return addressBook;
	}

	private static void WaitFor(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// Pumps messages with DoEvents between checks, so Answer's timer and work the book posts
		// run on this thread; after 10 seconds the test fails.
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
			Application.DoEvents();
			System.Threading.Thread.Sleep(5);
		}
	}

	/// <summary>Waits until the synchronization has taken every change and shown the list.</summary>
	private static void Settle(Book addressBook)
	{
		ContactList list = addressBook.contactList;
		WaitFor(() => !list.IsLock() && list.contacts.Cast<Contact>().All(c => c.synchronized) && list.grouplist.groups.Cast<Group>().All(g => g.synchronized));
		Application.DoEvents();
	}

	private static T Field<T>(object target, string name)
	{
		// Matches public and non-public instance fields by name on the runtime type; a wrong name
		// makes GetField give null and so throws a NullReferenceException.
		return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(target);
	}

	private static void Call(object target, string name, params object[] args)
	{
		target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
	}

	/// <summary>Answers the modal forms in turn as each comes on top; a form may come again after another.</summary>
	private static void Answer(params Action<Form>[] steps)
	{
		Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
		Form answered = null;
		Timer timer = new Timer();
		timer.Interval = 20;
		timer.Tick += delegate
		{
			// The last visible modal form in OpenForms is taken as the one on top. A form just
			// answered is skipped until another comes, so in AddGroup the groups dialog is
			// answered again once the name prompt closes.
			Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
			if (top == null || top == answered)
				return;
			answered = top;
			Action<Form> step = queue.Dequeue();
			if (queue.Count == 0)
				timer.Stop();
			// BeginInvoke lets the tick return before the step runs, since a pressed button may
			// open another modal form and block.
			top.BeginInvoke((MethodInvoker)delegate { step(top); });
		};
		timer.Start();
	}

	private static Action<Form> Press(string text)
	{
		// Looks at buttons on the form and one level into its child controls, dropping & so that
		// &OK still matches OK; First throws if none matches.
		return form => form.Controls.OfType<Button>().Concat(form.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()))
			.First(b => b.Text.Replace("&", "") == text).PerformClick();
	}

	private string[] Shown()
	{
		// The list holds its rows in reverse of the order shown, so Reverse reads top to bottom;
		// rows hidden by a search or group, or with no height, are left out.
		return book.contactList.Controls.Cast<ViewInList>().Reverse().Where(v => v.Visible && v.Height > 0).Select(v => v.name.Text).ToArray();
	}

	private ViewInList Row(string name)
	{
		return book.contactList.Controls.Cast<ViewInList>().Single(v => v.GetContact().contactName() == name);
	}

	/// <summary>Adds a contact through the contact dialog, as the Add button does.</summary>
	private void Add(string first, string last, string home = "", string mobile = "", bool mobileSms = false, string def = null)
	{
		// Queued before AddContact, which shows the dialog modally and returns only once it
		// closes.
		Answer(dlg =>
		{
			Field<TextEdit>(dlg, "txtFirstName").Text = first;
			Field<TextEdit>(dlg, "txtLastName").Text = last;
			Field<TextEdit>(dlg, "txtPhoneHome").Text = home;
			Field<TextEdit>(dlg, "txtPhoneMobile").Text = mobile;
			Field<CheckEdit>(dlg, "chkPhoneMobile").Checked = mobileSms;
			ComboBoxEdit defaults = Field<ComboBoxEdit>(dlg, "cbPhoneDefault");
			// Refills the default combo from the numbers just typed, so def can match one; a null
			// or unknown def leaves no default chosen.
			Call(dlg, "ComboDefPhonesUpdate");
			defaults.SelectedItem = defaults.Properties.Items.Cast<object>().FirstOrDefault(i => i.ToString() == def);
			Press("OK")(dlg);
		});
		book.AddContact();
		Settle(book);
	}

	[Fact]
	public void OpensWithTheStoredContactsSortedAndTheGroupCombo()
	{
		Add("Zed", "Alpha");
		ViewInList zed = Row("Zed Alpha");
		Add("anna", "Berg");
		// Adding a contact rebuilds the rows, so the row taken for Zed is disposed.
		Assert.True(zed.IsDisposed);
		Add("Bob", "Stone");
		book = Open("one");
		// The order ignores case: anna comes before Bob, though an ordinal comparison would put
		// Bob first.
		Assert.Equal(new[] { "anna Berg", "Bob Stone", "Zed Alpha" }, Shown());
		Assert.Equal(new[] { "All", "Default" }, book.groupComboBox.Properties.Items.Cast<object>().Select(i => i.ToString()));
		Assert.Equal("All", book.groupComboBox.Text);
	}

	private Contact Stored(string name)
	{
		return book.contactList.contacts.Cast<Contact>().Single(c => c.contactName() == name);
	}

	private ToolStripItem[] Menu(ViewInList row)
	{
		// ViewInList.menu is one shared menu and Strip the strip it last showed; it is closed at
		// once and its items can still be read.
		ContextMenuStrip strip = ViewInList.menu.Strip;
		strip.Close();
		return strip.Items.Cast<ToolStripItem>().ToArray();
	}

	private void RightClick(string name, string item)
	{
		Call(Row(name), "Contact_MouseUp", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
		Menu(Row(name)).First(i => i.Text == item).PerformClick();
	}

	private void ClickIcon(string name, string icon, MouseButtons button = MouseButtons.Left)
	{
		ViewInList row = Row(name);
		// Any icon but smsPic goes to phonePic_MouseDown with that picture box as sender, so
		// videoPic reaches the same handler.
		Call(row, icon == "smsPic" ? "smsPic_MouseDown" : "phonePic_MouseDown", Field<PictureBox>(row, icon), new MouseEventArgs(button, 1, 0, 0, 0));
	}

	private string Output()
	{
		return hostOutput.ToString().Replace("\r", "");
	}

	[Fact]
	public void TheContactDialogSavesEveryFieldAndRefusesAnEmptyName()
	{
		// An empty name brings a message box; after OK the dialog is back, and Cancel leaves
		// nothing stored.
		Answer(dlg => Press("OK")(dlg), box => Press("OK")(box), dlg => Press("Cancel")(dlg));
		book.AddContact();
		Assert.Empty(book.contactList.contacts);

		Answer(dlg =>
		{
			Field<TextEdit>(dlg, "txtLastName").Text = "Berg";
			Field<TextEdit>(dlg, "txtPhoneHome").Text = "+1001";
			Field<TextEdit>(dlg, "txtPhoneWork").Text = "+1002";
			Field<CheckEdit>(dlg, "chkPhoneWork").Checked = true;
			Call(dlg, "ComboDefPhonesUpdate");
			// Index 1 is the second number, the work one, which the stored phones then show as
			// default and the phone icon calls at once.
			Field<ComboBoxEdit>(dlg, "cbPhoneDefault").SelectedIndex = 1;
			Field<TextEdit>(dlg, "txtEMail").Text = "berg@example.com";
			Field<MemoEdit>(dlg, "memStreet").Text = "1 Main St";
			Field<TextEdit>(dlg, "txtCity").Text = "Springfield";
			Field<TextEdit>(dlg, "txtCustom2").Text = "tea";
			Press("OK")(dlg);
		});
		book.AddContact();
		Settle(book);

		book = Open("one");
		Contact berg = Stored("Berg");
		Assert.Equal("berg@example.com|1 Main St|Springfield|CUSTOM#2=tea", berg.email + "|" + berg.street + "|" + berg.city + "|" + string.Join(",", berg.customs.Cast<Custom>().Select(c => c.column1 + "=" + c.column2)));
		Assert.Equal("HOME +1001 False False|WORK +1002 True True", string.Join("|", berg.phones.Cast<Phone>().Select(p => p.name + " " + p.number + " " + p.canSMS + " " + p.def)));
		ClickIcon("Berg", "phonePic");
		Assert.Equal("Call: +1002\n", Output());
	}

	[Fact]
	public void ViewModifyShowsTheFieldsBackSavesAChangeAndCancelKeepsTheContact()
	{
		Add("Anna", "Berg", "+1001", "+1002", true, "Mobile");
		Answer(dlg =>
		{
			Assert.Equal("Anna|Berg|+1001|+1002|True|Mobile", string.Join("|", new object[] { Field<TextEdit>(dlg, "txtFirstName").Text, Field<TextEdit>(dlg, "txtLastName").Text,
				Field<TextEdit>(dlg, "txtPhoneHome").Text, Field<TextEdit>(dlg, "txtPhoneMobile").Text, Field<CheckEdit>(dlg, "chkPhoneMobile").Checked, Field<ComboBoxEdit>(dlg, "cbPhoneDefault").Text }));
			Field<TextEdit>(dlg, "txtLastName").Text = "Lind";
			Press("Cancel")(dlg);
		});
		RightClick("Anna Berg", "View / modify");
		Assert.Equal("Berg", Stored("Anna Berg").lastName);

		Answer(dlg => { Field<TextEdit>(dlg, "txtLastName").Text = "Lind"; Press("OK")(dlg); });
		RightClick("Anna Berg", "View / modify");
		Settle(book);
		Assert.Equal(new[] { "Anna Lind" }, Shown());
		book = Open("one");
		Assert.Equal(new[] { "Anna Lind" }, Shown());
	}

	/// <summary>A key press as the message loop hands it on: first as a dialog key, else to the control (then true).</summary>
	private static bool Key(Control control, Keys key)
	{
		// WM_KEYDOWN goes first to PreProcessMessage, and when that takes it as a dialog key the
		// result is false; otherwise WndProc, which is protected, gets it through reflection.
		Message message = Message.Create(control.Handle, 0x0100/*WM_KEYDOWN*/, (IntPtr)key, IntPtr.Zero);
		if (control.PreProcessMessage(ref message))
			return false;
		typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { message });
		return true;
	}

	[Fact]
	public void DeleteAsksAndNoKeepsYesRemovesForGood()
	{
		Add("Anna", "Berg");
		Add("Bob", "Stone");
		Add("Carl", "Berger");
		Answer(box => Press("No")(box));
		RightClick("Bob Stone", "Delete");
		Assert.Equal(new[] { "Anna Berg", "Bob Stone", "Carl Berger" }, Shown());

		ViewInList deleted = Row("Bob Stone");
		deleted.Select();
		Answer(box => Press("Yes")(box));
		RightClick("Bob Stone", "Delete");
		Settle(book);
		Assert.Equal(new[] { "Anna Berg", "Carl Berger" }, Shown());
		Assert.Null(book.contactList.selectedContact);
		Assert.True(book.contactList.Focused);
		Row("Anna Berg").Select();
		Key(Row("Anna Berg"), Keys.Down);
		Assert.Equal("Carl Berger", book.contactList.selectedContact.contactName());
		book = Open("one");
		Assert.Equal(new[] { "Anna Berg", "Carl Berger" }, Shown());
	}

	[Fact]
	public void SearchNarrowsTheListTintsOnNoMatchAndEscClears()
	{
		Add("Anna", "Berg");
		Add("Bob", "Stone");
		Add("Carl", "Berger");
		TextEdit find = book.findTextEdit;
		// Narrowing in steps: b matches all three names, ber only Berg and Berger, matched without
		// regard to case.
		find.Text = "b";
		find.Text = "ber";
		Assert.Equal(new[] { "Anna Berg", "Carl Berger" }, Shown());
		Assert.Equal(System.Drawing.Color.White, find.BackColor);
		find.Text = "berx";
		Assert.Empty(Shown());
		Assert.Equal(System.Drawing.Color.MistyRose, find.BackColor);

		Call(book, "findTextEdit_KeyDown", find, new KeyEventArgs(Keys.Escape));
		Assert.Equal("", find.Text);
		Assert.Equal(System.Drawing.Color.White, find.BackColor);
		Assert.Equal(new[] { "Anna Berg", "Bob Stone", "Carl Berger" }, Shown());
	}

	private void AddGroup(string name)
	{
		// The groups dialog, then its name prompt with one TextEdit, then the groups dialog again
		// to close it.
		Answer(groups => Press("Add")(groups), ask => { ask.Controls.OfType<TextEdit>().Single().Text = name; Press("OK")(ask); }, groups => Press("Close")(groups));
		book.ManageGroups();
		Settle(book);
	}

	[Fact]
	public void ManageGroupsAddsRenamesRefusesATakenNameAndDeletes()
	{
		AddGroup("Friends");
		AddGroup("Work");
		Func<Form, ListBox> list = f => f.Controls.OfType<ListBox>().Single();
		// Work is chosen and renamed to the taken name Friends, which a message box refuses while
		// the list stays as it was. Work, still chosen, becomes Office, then Friends is deleted.
		// Default is in the book's combo but not in this list.
		Answer(groups => { list(groups).SelectedIndex = 1; Press("Rename")(groups); },
			ask => { ask.Controls.OfType<TextEdit>().Single().Text = "Friends"; Press("OK")(ask); },
			box => Press("OK")(box),
			groups => { Assert.Equal(new[] { "Friends", "Work" }, list(groups).Items.Cast<object>().Select(g => g.ToString())); Press("Rename")(groups); },
			ask => { ask.Controls.OfType<TextEdit>().Single().Text = "Office"; Press("OK")(ask); },
			groups => { list(groups).SelectedIndex = 0; Press("Delete")(groups); },
			box => Press("Yes")(box),
			groups => Press("Close")(groups));
		book.ManageGroups();
		Settle(book);

		book = Open("one");
		Assert.Equal(new[] { "All", "Default", "Office" }, book.groupComboBox.Properties.Items.Cast<object>().Select(i => i.ToString()));
	}

	[Fact]
	public void ChoosingAGroupShowsOnlyItsContacts()
	{
		AddGroup("Office");
		Add("Anna", "Berg");
		Add("Bob", "Stone");
		// In the dialog's group combo index 1 is Office, which the book's combo lists at index 2
		// after All and Default.
		Answer(dlg => { Field<ComboBoxEdit>(dlg, "cbGroup").SelectedIndex = 1; Press("OK")(dlg); });
		RightClick("Bob Stone", "View / modify");
		Settle(book);

		book.groupComboBox.SelectedIndex = 2;
		Assert.Equal(new[] { "Bob Stone" }, Shown());
		book.groupComboBox.SelectedIndex = 1;
		Assert.Equal(new[] { "Anna Berg" }, Shown());
		book.groupComboBox.SelectedIndex = 0;
		Assert.Equal(new[] { "Anna Berg", "Bob Stone" }, Shown());
	}

	[Fact]
	public void PhoneAndVideoIconsCallTheDefaultAtOnceElseFromAMenuAndTheSmsIconTexts()
	{
		// Anna's default is Home, so the phone and video icons use +1001 at once and SMS uses the
		// SMS-marked mobile +1002. Bob has neither, so his SMS icon sends nothing and his phone
		// icon opens a menu of both numbers.
		Add("Anna", "Berg", "+1001", "+1002", true, "Home");
		Add("Bob", "Stone", "+2001", "+2002");
		ClickIcon("Anna Berg", "phonePic");
		ClickIcon("Anna Berg", "videoPic");
		ClickIcon("Anna Berg", "smsPic");
		ClickIcon("Bob Stone", "smsPic");
		ClickIcon("Bob Stone", "phonePic");
		ToolStripItem[] numbers = Menu(Row("Bob Stone"));
		Assert.Equal(new[] { "+2001", "+2002" }, numbers.Select(i => i.Text));
		numbers[1].PerformClick();
		Assert.Equal("Call: +1001\nVideoCall: +1001\nSMS: +1002\nCall: +2002\n", Output());
	}

	[Fact]
	public void TwoAddressBooksOfOneLoginMeetThroughThePortal()
	{
		Add("Anna", "Berg", "+1001");
		// A fresh data folder on the same portal: syncing brings Anna and her number from what
		// book one stored.
		book = Open("two");
		Assert.Equal(new[] { "Anna Berg" }, Shown());
		Assert.Equal("+1001", Stored("Anna Berg").phones.Cast<Phone>().Single().number);

		Add("Bob", "Stone");
		Answer(box => Press("Yes")(box));
		RightClick("Anna Berg", "Delete");
		Settle(book);

		book = Open("one");
		Assert.Equal(new[] { "Bob Stone" }, Shown());
	}

	[Fact]
	public void UpDownHomeAndEndMoveTheSelection()
	{
		Add("Anna", "Berg");
		Add("Bob", "Stone");
		Add("Carl", "Berger");
		Row("Anna Berg").Select();
		Func<Keys, string> press = key =>
		{
			Call(book.contactList.selectedContact.vil, "vil_KeyDown", null, new KeyEventArgs(key));
			return book.contactList.selectedContact.contactName();
		};
		Assert.Equal("Bob Stone", press(Keys.Down));
		Assert.Equal("Anna Berg", press(Keys.Up));
		Assert.Equal("Carl Berger", press(Keys.End));
		Assert.Equal("Carl Berger", press(Keys.Down));
		Assert.Equal("Anna Berg", press(Keys.Home));

		book.contactList.Unselect();
		// With nothing selected, Tab from the group combo selects the first row. Tab on a row is
		// not taken as a dialog key and moves the focus to the search box.
		Key(book.groupComboBox, Keys.Tab);
		Assert.Equal("Anna Berg", book.contactList.selectedContact.contactName());
		Assert.True(Key(Row("Anna Berg"), Keys.Tab));
		Assert.True(book.findTextEdit.Focused);
	}
}
