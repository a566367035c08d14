// Stand-in for the DevExpress XtraBars menus: a PopupMenu shown as a plain ContextMenuStrip
// built from its links, whose items report their clicks to the item and to its BarManager.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item)
		{
			Item = item;
		}

		public BarItem Item { get; private set; }
	}

	public class BarItem
	{
		public string Caption;
		public Image Glyph;
		public int Id;
		public bool Enabled = true;

		public event ItemClickEventHandler ItemClick;

		internal void OnClick(BarManager manager)
		{
			ItemClickEventArgs e = new ItemClickEventArgs(this);
			if (ItemClick != null)
				ItemClick(this, e);
			if (manager != null)
				manager.OnItemClick(e);
		}
	}

	public class BarButtonItem : BarItem
	{
	}

	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item) : this(item, false)
		{
		}

		public LinkPersistInfo(BarItem item, bool beginGroup)
		{
			Item = item;
			BeginGroup = beginGroup;
		}

		public BarItem Item { get; private set; }
		public bool BeginGroup { get; private set; }
	}

	public class BarManager : Component, ISupportInitialize
	{
		public Font ItemsFont = SystemFonts.MenuFont;
		public Control Form;
		public readonly List<BarItem> Items = new List<BarItem>();

		public event ItemClickEventHandler ItemClick;

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		internal void OnItemClick(ItemClickEventArgs e)
		{
			if (ItemClick != null)
				ItemClick(this, e);
		}
	}

	public class PopupMenu
	{
		public BarManager Manager;
		public readonly List<LinkPersistInfo> LinksPersistInfo = new List<LinkPersistInfo>();
		/// <summary>Whether the menu is shown: from ShowPopup until it closes.</summary>
		public bool Visible { get; private set; }
		/// <summary>The menu last shown, until the next ShowPopup.</summary>
		public ContextMenuStrip Strip;

		public void ShowPopup(Point screenPoint)
		{
			// Each call builds a new strip from the links as they stand, so a change to an item's
			// Caption or Enabled while the menu is open does not show in this stub, unlike
			// DevExpress, whose links follow their item.
			Strip = new ContextMenuStrip();
			Strip.Closed += delegate { Visible = false; };
			if (Manager != null)
				Strip.Font = Manager.ItemsFont;
			foreach (LinkPersistInfo link in LinksPersistInfo)
			{
				BarItem item = link.Item;
				if (link.BeginGroup && Strip.Items.Count > 0)
					Strip.Items.Add(new ToolStripSeparator());
				ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Caption, item.Glyph, delegate { item.OnClick(Manager); });
				menuItem.Enabled = item.Enabled;
				Strip.Items.Add(menuItem);
			}
			Visible = true;
			Strip.Show(screenPoint);
		}
	}
}
