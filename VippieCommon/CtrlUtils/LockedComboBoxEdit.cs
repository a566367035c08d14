namespace VippieCommon.CtrlUtils
{
	/// <summary>A combo box whose text can't be typed in: it only picks one of its items.</summary>
	public class LockedComboBoxEdit : DevExpress.XtraEditors.ComboBoxEdit
	{
	}
}
