using System.Collections.Generic;
using System.Windows.Forms;

namespace VippieCommon.CtrlUtils.DxWrappers
{
	/// <summary>A bordered panel holding one list view.</summary>
	public class ListViewDevEx : Panel
	{
		public readonly ListView ViewEx = new ListView();

		public ListViewDevEx()
		{
			ViewEx.Dock = DockStyle.Fill;
			Controls.Add(ViewEx);
		}

		/// <summary>The scrolling panel, where the panel itself scrolls; the list view scrolls its own rows.</summary>
		public ScrollableControl Scrollable
		{
			get { return AutoScroll ? this : null; }
		}
	}

	/// <summary>
	/// Keeps every row and shows in its View those of the chosen call kinds (the rows' image
	/// index) whose texts hold the search text.
	/// </summary>
	public class ListViewFiltered
	{
		private readonly List<ListViewItem> rows = new List<ListViewItem>();
		private int[] kinds;
		private string text = string.Empty;
		private int updating;

		public ListViewFiltered(ListViewDevEx view)
		{
			View = view;
		}

		public ListViewDevEx View { get; private set; }

		public void Clear()
		{
			rows.Clear();
			Refresh();
		}

		public void BeginUpdate()
		{
			updating++;
		}

		public void EndUpdate()
		{
			updating--;
			Refresh();
		}

		public void Insert(int index, ListViewItem item)
		{
			rows.Insert(index, item);
			Refresh();
		}

		public int IndexOf(ListViewItem item)
		{
			return rows.IndexOf(item);
		}

		/// <summary>Kind -1 shows every kind.</summary>
		public void SetFilter(int kind, string searchText)
		{
			SetFilter(kind == -1 ? null : new int[] { kind }, searchText);
		}

		public void SetFilter(int[] kinds, string searchText)
		{
			this.kinds = kinds;
			text = searchText == null ? string.Empty : searchText.ToUpperInvariant();
			Refresh();
		}

		private bool Shows(ListViewItem item)
		{
			if (kinds != null && System.Array.IndexOf(kinds, item.ImageIndex) < 0)
				return false;
			foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
				if (sub.Text.ToUpperInvariant().Contains(text))
					return true;
			return false;
		}

		private void Refresh()
		{
			if (updating > 0)
				return;
			ListView view = View.ViewEx;
			view.BeginUpdate();
			view.Items.Clear();
			foreach (ListViewItem item in rows)
				if (Shows(item))
					view.Items.Add(item);
			view.EndUpdate();
		}
	}
}
