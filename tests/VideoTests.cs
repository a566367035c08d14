/*
 * xUnit tests that drive a DialogMain form only through its delegate entry points, handing it
 * WinForms panels whose native handles are wrapped as hwndClass, then asserting bounds, visibility
 * and z-order. Each test registers the preview and calls before Show, so the layout is first
 * computed with every window known. Parallel runs are disabled because the last test finds its new
 * dialog by diffing Application.OpenForms.
 */
extern alias Video;

using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Video::VideoNamespace;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class VideoTests
{
	/// <summary>
	/// xUnit builds a new class instance per test, so each test starts with an empty dialog.
	/// </summary>
	private readonly DialogMain dialog = new DialogMain();

	private static unsafe Panel Window(out hwndClass hwnd)
	{
		Panel panel = new Panel();
		// Reading Handle forces the panel's native window to be created before its pointer is
		// wrapped.
		hwnd = new hwndClass((_win32.HWND__*)panel.Handle.ToPointer());
		return panel;
	}

	private Panel Preview()
	{
		hwndClass hwnd;
		Panel panel = Window(out hwnd);
		dialog.addPreviewDelegate(hwnd, new idClass(0));
		return panel;
	}

	private Panel Call(int id, bool conference)
	{
		hwndClass hwnd;
		Panel panel = Window(out hwnd);
		dialog.addVideoDelegate(hwnd, new idClass(id));
		// State 1 joins the call to the conference; the tests use 0 to drop it again.
		if (conference)
			dialog.changeVideoConferenceStateDelegate(new idClass(1), new idClass(id));
		return panel;
	}

	private void Show()
	{
		dialog.showHideDialogDelegate(new idClass(0), new optionClass(1));
	}

	[Fact]
	public void OneCallShowsItsVideoWithThePreviewOverlaidAndTheButtonsHideAndShowIt()
	{
		Panel preview = Preview();
		Panel call = Call(0, false);
		Show();

		Size client = dialog.ClientSize;
		Assert.True(dialog.Visible);
		Assert.Same(dialog, call.Parent);
		Assert.Equal(new Rectangle(0, 0, client.Width, client.Height), call.Bounds);
		Assert.True(preview.Visible);
		// Preview takes the bottom-left 30%: a 400x300 client gives (0, 210, 120, 90).
		Assert.Equal(new Rectangle(0, (int)(0.7 * client.Height), (int)(0.3 * client.Width), (int)(0.3 * client.Height)), preview.Bounds);
		// Child index 0 is the front of the z-order, so the preview is drawn over the call.
		Assert.Equal(0, dialog.Controls.GetChildIndex(preview));

		Button hide = preview.Controls.OfType<Button>().Single();
		hide.PerformClick();
		Assert.False(preview.Visible);
		Button show = call.Controls.OfType<Button>().Single();
		Assert.True(show.Visible);

		show.PerformClick();
		Assert.True(preview.Visible);
		Assert.False(show.Visible);
	}

	[Fact]
	public void ConferenceOfThreeTakesQuartersAndOfFiveTheSixWaySplit()
	{
		Panel preview = Preview();
		// Calls 0 to 2 join the conference and 3 and 4 do not, so three calls plus the preview
		// fill a 2x2 grid.
		Panel[] calls = Enumerable.Range(0, 5).Select(i => Call(i, i < 3)).ToArray();
		Show();
		int w = dialog.ClientSize.Width / 2, h = dialog.ClientSize.Height / 2;

		Assert.Equal(new Rectangle(0, 0, w, h), calls[0].Bounds);
		Assert.Equal(new Rectangle(w, 0, w, h), calls[1].Bounds);
		Assert.Equal(new Rectangle(w, h, w, h), calls[2].Bounds);
		Assert.Equal(new Rectangle(0, h, w, h), preview.Bounds);

		dialog.changeVideoConferenceStateDelegate(new idClass(0), new idClass(2));
		// A removed call shrinks to zero size while the others keep their tiles.
		Assert.Equal(Size.Empty, calls[2].Size);
		Assert.Equal(new Rectangle(w, 0, w, h), calls[1].Bounds);
		dialog.changeVideoConferenceStateDelegate(new idClass(0), new idClass(1));
		dialog.changeVideoConferenceStateDelegate(new idClass(0), new idClass(0));
		Assert.Equal(Size.Empty, calls[1].Size);
		// With one member left, that call fills the whole client area.
		Assert.Equal(new Rectangle(Point.Empty, dialog.ClientSize), calls[0].Bounds);
		Assert.Equal(0, dialog.Controls.GetChildIndex(preview));

		for (int i = 0; i < 5; i++)
			dialog.changeVideoConferenceStateDelegate(new idClass(1), new idClass(i));
		w = dialog.ClientSize.Width / 3;
		h = dialog.ClientSize.Height / 3;
		// In the 3x3 grid the calls run along the top row and down the right column; with a
		// 600x450 client, w=200, h=150 and the preview covers (0, 150, 400, 300).
		Point[] tiles = { new Point(0, 0), new Point(w, 0), new Point(2 * w, 0), new Point(2 * w, h), new Point(2 * w, 2 * h) };
		for (int i = 0; i < 5; i++)
			Assert.Equal(new Rectangle(tiles[i], new Size(w, h)), calls[i].Bounds);
		Assert.Equal(new Rectangle(0, h, 2 * w, 2 * h), preview.Bounds);

		// Selecting call 1 swaps it with the preview, so the call gets the large tile.
		dialog.setPreview(1);
		Assert.Equal(new Rectangle(0, h, 2 * w, 2 * h), calls[1].Bounds);
		Assert.Equal(new Rectangle(tiles[1], new Size(w, h)), preview.Bounds);
	}

	[Fact]
	public void APausedCallLeavesTheLayoutTheCloseBoxHidesAndClosingTheConferenceCloses()
	{
		Panel preview = Preview();
		Panel[] calls = Enumerable.Range(0, 3).Select(i => Call(i, true)).ToArray();
		Show();

		dialog.pauseVideoDelegate(new idClass(2));
		Assert.False(calls[2].Visible);
		// Pausing removes the call's entry from listVideoActive as well as hiding it.
		Assert.DoesNotContain(dialog.hVideoConf[2], dialog.listVideoActive);
		int w = dialog.ClientSize.Width / 2, h = dialog.ClientSize.Height / 2;
		Assert.Equal(new Rectangle(w, 0, w, h), calls[1].Bounds);

		dialog.pauseVideoDelegate(new idClass(1));
		Assert.Equal(new Rectangle(Point.Empty, dialog.ClientSize), calls[0].Bounds);

		// Close only hides the form; videoConferenceClose disposes it.
		dialog.Close();
		Assert.False(dialog.Visible);
		Assert.False(dialog.IsDisposed);

		Show();
		dialog.videoConferenceClose();
		Assert.True(dialog.IsDisposed);
		Assert.Empty(dialog.listVideoActive);

		ExampleHost.VideoEngine engine = new ExampleHost.VideoEngine();
		engine.AddCall();
		engine.Join();
		engine.Close();
		engine.Pause();
		engine.Join();
		engine.Leave();
		// The snapshot lets the assertion pick out the one form the next AddCall opens.
		DialogMain[] before = Application.OpenForms.OfType<DialogMain>().ToArray();
		engine.AddCall();
		Assert.True(Application.OpenForms.OfType<DialogMain>().Except(before).Single().Visible);
	}
}
