/*
 * Tests the call history part on a seeded SQLite database. The constructor points the data and
 * recordings folders at a temp folder and writes one recording file. It inserts five calls of
 * different types and links the part to the example host with video on, capturing its console
 * output. Open sets up and loads a history in a shown form. RightClick selects entries, runs the
 * private mouse handler and reads the strip the part's popup menu last showed.
 */
extern alias CallHistory;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CallHistory::CallHistoryNamespace;
using DevExpress.XtraBars;
using DevExpress.XtraTab;
using Mono.Data.Sqlite;
using Xunit;

public class CallHistoryTests : IDisposable
{
	private readonly string folder = Path.Combine(Path.GetTempPath(), "ch" + Guid.NewGuid().ToString("N"));
	private readonly StringWriter hostOutput = new StringWriter();
	private readonly TextWriter console = Console.Out;
	private CallHistory::CallHistoryNamespace.CallHistory history;

	public CallHistoryTests()
	{
		VippieCommon.Env.FolderAppDataDataUser = folder;
		VippieCommon.Env.FolderAppRecordingsUser = Path.Combine(folder, "Recordings");
		Directory.CreateDirectory(VippieCommon.Env.FolderAppRecordingsUser);
		// Only Carol's recording is written; dave.wav is named in its row but is not on disk.
		File.WriteAllText(Path.Combine(VippieCommon.Env.FolderAppRecordingsUser, "carol.wav"), "RIFF");
		CallHisSQLite.setFile(Path.Combine(folder, "AppData.db"));
		using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(folder, "AppData.db")))
		{
			db.Open();
			// Types 0, 1 and 3 each get their own tab (1, 2 and 3), while 4 and 5, Carol and Dave,
			// share tab 4, as the tabs test expects.
			new SqliteCommand("INSERT INTO call_history(type, caption, details, my_number, rec_file) VALUES " +
				"(0, 'Alice <+1001>', 'mon', '+9', ''), (1, 'Bob <+1002>', 'tue', '+9', ''), (3, '+1003', 'wed', '+9', ''), " +
				"(4, 'Carol <+1004>', 'thu', '+9', 'carol.wav'), (5, 'Dave <+1005>', 'fri', '+9', 'dave.wav')", db).ExecuteNonQuery();
		}
		// Video is on for the link; the menu test turns it off and reopens to see Video call
		// dropped.
		ExampleHost.Program.bVideo = true;
		CallHistory::Loader.mInitializePluginLink(ExampleHost.Program.NewLink());
		Console.SetOut(hostOutput);
		history = Open();
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(folder, true);
	}

	private static CallHistory::CallHistoryNamespace.CallHistory Open()
	{
		CallHistory::CallHistoryNamespace.CallHistory callHistory = new CallHistory::CallHistoryNamespace.CallHistory();
		callHistory.InitializeComponentComplete();
		callHistory.InitializeDB();
		callHistory.LoadCallHistory();
		Form host = new Form();
		host.Controls.Add(callHistory);
		host.Show();
		return callHistory;
	}

	private ListView View
	{
		get { return history.listViewDevEx.ViewEx; }
	}

	private string[] Shown()
	{
		return View.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
	}

	/// <summary>Right-clicks the entries with these captions and returns the menu's items by text.</summary>
	private ToolStripItem[] RightClick(params string[] captions)
	{
		// Selects exactly the listed captions and clears every other entry, since the menu follows
		// the selection.
		foreach (ListViewItem item in View.Items)
			item.Selected = captions.Contains(item.Text);
		typeof(CallHistory::CallHistoryNamespace.CallHistory).GetMethod("listViewEx_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(history, new object[] { View, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
		// The part's popup menu keeps the strip it last showed; closing it still leaves its items
		// to read.
		ContextMenuStrip strip = history.menu.Strip;
		strip.Close();
		return strip.Items.Cast<ToolStripItem>().ToArray();
	}

	private void Choose(string caption, string item)
	{
		RightClick(caption).First(i => i.Text == item).PerformClick();
	}

	[Fact]
	public void OpensWithTheNewestCallOnTop()
	{
		// Rows come newest first, the reverse of insertion; after the caption come the details,
		// then my number.
		Assert.Equal(new[] { "Dave <+1005>", "Carol <+1004>", "+1003", "Bob <+1002>", "Alice <+1001>" }, Shown());
		Assert.Equal(new[] { "fri", "+9" }, View.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text));
	}

	[Fact]
	public void TabsShowTheirKindAndTheSearchBoxNarrowsTheList()
	{
		XtraTabControl tabs = history.Controls.OfType<XtraTabControl>().Single();
		string[][] expected = { Shown(), new[] { "Alice <+1001>" }, new[] { "Bob <+1002>" }, new[] { "+1003" }, new[] { "Dave <+1005>", "Carol <+1004>" } };
		// Ends on tab 4 again to check that a tab can be revisited; the one list control moves
		// into each chosen page.
		foreach (int tab in new[] { 4, 3, 2, 1, 0, 4 })
		{
			tabs.SelectedIndex = tab;
			Assert.Equal(expected[tab], Shown());
			Assert.Contains(history.listViewDevEx, tabs.TabPages[tab].Controls.Cast<Control>());
		}

		// The search box on tab 4 matches da in Dave only, ignoring case. It still filters after
		// the switch to tab 0, where +100 matches all five captions.
		TextBox search = tabs.SelectedTab.Controls.OfType<TextBox>().Single();
		search.Text = "da";
		Assert.Equal(new[] { "Dave <+1005>" }, Shown());
		search.Text = "";
		tabs.SelectedIndex = 0;
		search.Text = "+100";
		Assert.Equal(5, Shown().Length);
		search.Text = "+1003";
		Assert.Equal(new[] { "+1003" }, Shown());
	}

	[Fact]
	public void MenuCallsVideoCallsTextsAndChatsTheEntrysNumberThroughTheHost()
	{
		Choose("Carol <+1004>", "Call");
		Choose("+1003", "Video call");
		Choose("Bob <+1002>", "Send SMS");
		// Chat is off unless bChat is set, as the disabled Chat item in the menu test shows.
		history.bChat = true;
		Choose("Dave <+1005>", "Chat");
		Assert.Equal("Call: +1004\nVideoCall: +1003\nSMS: +1002\nChat: +1005\n", hostOutput.ToString().Replace("\r", ""));
	}

	[Fact]
	public void MenuItemsFollowTheSelectionAndTheFeatures()
	{
		ToolStripItem[] one = RightClick("Alice <+1001>");
		Assert.Equal(new[] { "Call", "Video call", "Send SMS", "Chat", "Play recording", "Delete recording", "Remove entry" }, one.OfType<ToolStripMenuItem>().Select(i => i.Text));
		// For Alice alone Chat is off, and both recording items are off since her row names no
		// file.
		Assert.Equal(new[] { true, true, true, false, false, false, true }, one.OfType<ToolStripMenuItem>().Select(i => i.Enabled));

		ToolStripItem[] two = RightClick("Alice <+1001>", "Carol <+1004>");
		// With two entries chosen, only the recording delete and the entry removal stay enabled.
		Assert.Equal(new[] { false, false, false, false, false, true, true }, two.OfType<ToolStripMenuItem>().Select(i => i.Enabled));

		ExampleHost.Program.bVideo = false;
		history = Open();
		ToolStripItem[] noVideo = RightClick("Carol <+1004>");
		Assert.Equal(new[] { "Call", "Send SMS", "Chat", "Play recording", "Delete recording", "Remove entry" }, noVideo.OfType<ToolStripMenuItem>().Select(i => i.Text));
		// Carol's carol.wav is on disk, so Play and Delete recording are enabled.
		Assert.Equal(new[] { true, true, false, true, true, true }, noVideo.OfType<ToolStripMenuItem>().Select(i => i.Enabled));
	}

	[Fact]
	public void PlayTurnsTheItemToStopAndStopBack()
	{
		Choose("Carol <+1004>", "Play recording");
		// After Play the same menu item reads Stop recording, and Stop turns it back.
		Assert.Contains(RightClick("Carol <+1004>"), i => i.Text == "Stop recording");
		Choose("Carol <+1004>", "Stop recording");
		Assert.Contains(RightClick("Carol <+1004>"), i => i.Text == "Play recording");
	}

	[Fact]
	public void DeleteRecordingRemovesTheFileAndKeepsTheEntry()
	{
		Choose("Carol <+1004>", "Delete recording");
		Assert.False(File.Exists(Path.Combine(VippieCommon.Env.FolderAppRecordingsUser, "carol.wav")));
		Assert.Contains("Carol <+1004>", Shown());
		// With the file gone, Play recording is disabled for the entry that stays.
		Assert.False(RightClick("Carol <+1004>").First(i => i.Text == "Play recording").Enabled);
	}

	[Fact]
	public void RemoveEntryRemovesTheRowForGood()
	{
		Choose("Bob <+1002>", "Remove entry");
		Assert.DoesNotContain("Bob <+1002>", Shown());
		// A fresh Open reads the database again, so Bob's removal has been stored.
		history = Open();
		Assert.Equal(new[] { "Dave <+1005>", "Carol <+1004>", "+1003", "Alice <+1001>" }, Shown());
	}
}
