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

	public class LabelControl : Label
	{
	}

	/// <summary>A one-line text box whose value is its text.</summary>
	public class TextEdit : TextBox
	{
		private string oldText = string.Empty;

		public event ChangingEventHandler EditValueChanging;
		public event EventHandler EditValueChanged;

		public object EditValue
		{
			get { return Text; }
			set { Text = value == null ? string.Empty : value.ToString(); }
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (EditValueChanging != null)
				EditValueChanging(this, new ChangingEventArgs(oldText, Text));
			oldText = Text;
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
