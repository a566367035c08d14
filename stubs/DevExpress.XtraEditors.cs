// Stand-in for the DevExpress XtraEditors controls: thin subclasses of the plain Windows Forms controls.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
	public class XtraForm : Form
	{
	}

	public class SimpleButton : Button
	{
	}

	public enum LabelAutoSizeMode
	{
		Default,
		None,
		Horizontal,
		Vertical,
	}

	public class LabelControl : Label
	{
		private readonly ToolTip toolTip = new ToolTip();
		private LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;

		/// <summary>Horizontal sizes the label to its text; the others keep its size.</summary>
		public LabelAutoSizeMode AutoSizeMode
		{
			get { return autoSizeMode; }
			set { autoSizeMode = value; AutoSize = value == LabelAutoSizeMode.Horizontal; }
		}

		public string ToolTip
		{
			get { return toolTip.GetToolTip(this); }
			set { toolTip.SetToolTip(this, value); }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				toolTip.Dispose();
			base.Dispose(disposing);
		}
	}

	public class PanelControl : Panel
	{
		public PanelControl()
		{
			BorderStyle = BorderStyle.FixedSingle;
		}
	}

	public class AppearanceObject
	{
		public System.Drawing.Color BorderColor;
	}

	public class XtraScrollableControl : Panel
	{
		public readonly AppearanceObject Appearance = new AppearanceObject();

		public XtraScrollableControl()
		{
			AutoScroll = true;
		}
	}

	public class CheckEdit : CheckBox
	{
	}

	public class MemoEdit : TextBox
	{
		public MemoEdit()
		{
			Multiline = true;
			ScrollBars = ScrollBars.Vertical;
		}
	}

	public class RepositoryItemComboBox
	{
		public RepositoryItemComboBox(ComboBox owner)
		{
			Items = owner.Items;
		}

		public ComboBox.ObjectCollection Items { get; private set; }
	}

	/// <summary>A combo box that picks one of its items.</summary>
	public class ComboBoxEdit : ComboBox
	{
		public ComboBoxEdit()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Properties = new RepositoryItemComboBox(this);
		}

		public RepositoryItemComboBox Properties { get; private set; }

		protected override bool ProcessDialogKey(Keys keyData)
		{
			return TabKey.MovedFocus(this, keyData, OnKeyDown) || base.ProcessDialogKey(keyData);
		}
	}

	/// <summary>The editors raise KeyDown for Tab and Shift+Tab, which move on as usual unless its handler moved the focus.</summary>
	internal static class TabKey
	{
		public static bool MovedFocus(Control editor, Keys keyData, Action<KeyEventArgs> keyDown)
		{
			if ((keyData & ~Keys.Shift) != Keys.Tab)
				return false;
			keyDown(new KeyEventArgs(keyData));
			return !editor.Focused;
		}
	}

	public static class XtraMessageBox
	{
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
		{
			return MessageBox.Show(text, caption, buttons);
		}

		public static DialogResult Show(string text, string caption)
		{
			return MessageBox.Show(text, caption);
		}
	}

	/// <summary>A one-line text box whose value is its text; while EditValueChanging runs, Text still gives the old value.</summary>
	public class TextEdit : TextBox
	{
		private string oldText = string.Empty;
		private bool changing;

		public event ChangingEventHandler EditValueChanging;
		public event EventHandler EditValueChanged;

		/// <summary>
		/// EditValue is only the text here, so a number set reads back as a string and null as an
		/// empty string, unlike DevExpress, where EditValue keeps the object set, null included.
		/// </summary>
		public object EditValue
		{
			get { return Text; }
			set { Text = value == null ? string.Empty : value.ToString(); }
		}

		public override string Text
		{
			get { return changing ? oldText : base.Text; }
			set { base.Text = value; }
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			return TabKey.MovedFocus(this, keyData, OnKeyDown) || base.ProcessDialogKey(keyData);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			changing = true;
			// A handler's Cancel or changed NewValue is ignored here and the text stays changed,
			// unlike DevExpress, where setting Cancel in EditValueChanging keeps the old value.
			if (EditValueChanging != null)
				EditValueChanging(this, new ChangingEventArgs(oldText, base.Text));
			changing = false;
			oldText = base.Text;
			if (EditValueChanged != null)
				EditValueChanged(this, EventArgs.Empty);
		}
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	public class ChangingEventArgs : System.ComponentModel.CancelEventArgs
	{
		public ChangingEventArgs(object oldValue, object newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public object OldValue { get; private set; }
		public object NewValue { get; set; }
	}
}
