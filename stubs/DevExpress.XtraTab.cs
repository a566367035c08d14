// Stand-in for the DevExpress XtraTab control: the plain TabControl, reporting each page change
// with the page left and the page chosen.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
	public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

	public class TabPageChangedEventArgs : EventArgs
	{
		public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page)
		{
			PrevPage = prevPage;
			Page = page;
		}

		public XtraTabPage PrevPage { get; private set; }
		public XtraTabPage Page { get; private set; }
	}

	public class XtraTabPage : TabPage
	{
	}

	public class XtraTabControl : TabControl
	{
		private XtraTabPage shownPage;

		public event TabPageChangedEventHandler SelectedPageChanged;

		public XtraTabPage SelectedTabPage
		{
			get { return (XtraTabPage)SelectedTab; }
			set { SelectedTab = value; }
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			// Until a page is chosen, the first page is the one shown.
			XtraTabPage prevPage = shownPage ?? (XtraTabPage)TabPages[0];
			shownPage = SelectedTabPage;
			if (SelectedPageChanged != null)
				SelectedPageChanged(this, new TabPageChangedEventArgs(prevPage, shownPage));
		}
	}
}
