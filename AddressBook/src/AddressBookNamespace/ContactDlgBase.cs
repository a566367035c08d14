/*
 * Builds a fixed-size tabbed contact form in code, with general, phones, details and custom pages,
 * an IM panel, and a bottom bar holding OK and Cancel. Label texts come from the string library by
 * id. Text changes and the default-phone drop-down call virtual hooks that do nothing here, so a
 * subclass supplies that behaviour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using VippieCommon;

namespace AddressBookNamespace
{
	/// <summary>
	/// The contact dialog's form: its controls, and the hooks that ContactDlg fills in. OK closes
	/// the dialog only when SaveData accepts the contact.
	/// </summary>
	public class ContactDlgBase : XtraForm
	{
		protected TextEdit txtFirstName, txtLastName;
		protected TextEdit txtPhoneHome, txtPhoneMobile, txtPhoneWork, txtPhoneSIP, txtPhoneOther;
		protected CheckEdit chkPhoneHome, chkPhoneMobile, chkPhoneWork, chkPhoneSIP, chkPhoneOther;
		protected LabelControl labPhoneSMS;
		protected ComboBoxEdit cbPhoneDefault;
		protected ComboBoxEdit cbGroup;
		protected PanelControl panelIM;
		protected TextEdit txtIMId;
		protected PanelControl panelBottom;
		protected CheckEdit chkCall2PbxIdSubscribe;
		protected TextEdit txtEMail, txtHomepage, txtCity, txtPostalCode, txtState, txtCountry;
		protected MemoEdit memStreet, memCustom;
		protected TextEdit txtCustom1, txtCustom2, txtCustom3, txtCustom4;
		protected SimpleButton btnOK, btnCancel;

		public ContactDlgBase()
		{
			InitializeComponent();
		}

		#region Hooks
		protected virtual void IMChanged() { }

		/// <summary>
		/// The base accepts any data, so without an override OK always closes the dialog.
		/// </summary>
		protected virtual bool SaveData() { return true; }

		/// <summary>Fills the default phone combo; runs when it drops down.</summary>
		protected virtual void ComboDefPhonesUpdate() { }

		/// <summary>Runs when a phone's text changes.</summary>
		protected virtual void ComboDefPhonesUpdateText() { }
		#endregion

		/// <summary>
		/// Places a label at x 8 and the editor at x 112 on row y, then moves y below the editor
		/// with a 6-pixel gap; for example, y 10 with height 20 gives 36 for the next row.
		/// </summary>
		private static T Row<T>(Control page, int labelId, T editor, ref int y, int height) where T : Control
		{
			LabelControl label = new LabelControl();
			label.Text = DataLibEx.Inst.LoadLibraryString(labelId);
			label.Bounds = new Rectangle(8, y + 3, 100, 18);
			editor.Bounds = new Rectangle(112, y, 220, height);
			page.Controls.Add(label);
			page.Controls.Add(editor);
			y += height + 6;
			return editor;
		}

		private TextEdit PhoneRow(Control page, int labelId, out CheckEdit chk, ref int y)
		{
			// The check box is placed before Row advances y, so it sits on the same row as the
			// number it belongs to.
			chk = new CheckEdit();
			chk.Bounds = new Rectangle(344, y, 20, 20);
			page.Controls.Add(chk);
			TextEdit txt = Row(page, labelId, new TextEdit(), ref y, 20);
			txt.TextChanged += delegate { ComboDefPhonesUpdateText(); };
			return txt;
		}

		private XtraTabPage Page(XtraTabControl tabs, int textId)
		{
			XtraTabPage page = new XtraTabPage();
			page.Text = DataLibEx.Inst.LoadLibraryString(textId);
			tabs.TabPages.Add(page);
			return page;
		}

		private void InitializeComponent()
		{
			int y;

			this.SuspendLayout();
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ClientSize = new Size(392, 370);

			XtraTabControl tabs = new XtraTabControl();
			tabs.Bounds = new Rectangle(6, 6, 380, 260);

			XtraTabPage general = Page(tabs, 12227);
			y = 10;
			txtFirstName = Row(general, 12209, new TextEdit(), ref y, 20);
			txtLastName = Row(general, 12210, new TextEdit(), ref y, 20);
			cbGroup = Row(general, 12211, new ComboBoxEdit(), ref y, 20);

			XtraTabPage phones = Page(tabs, 12228);
			labPhoneSMS = new LabelControl();
			labPhoneSMS.Text = DataLibEx.Inst.LoadLibraryString(12213);
			labPhoneSMS.Bounds = new Rectangle(336, 6, 40, 16);
			phones.Controls.Add(labPhoneSMS);
			y = 26;
			txtPhoneHome = PhoneRow(phones, 12204, out chkPhoneHome, ref y);
			txtPhoneMobile = PhoneRow(phones, 12205, out chkPhoneMobile, ref y);
			txtPhoneWork = PhoneRow(phones, 12206, out chkPhoneWork, ref y);
			txtPhoneSIP = PhoneRow(phones, 12207, out chkPhoneSIP, ref y);
			txtPhoneOther = PhoneRow(phones, 12208, out chkPhoneOther, ref y);
			cbPhoneDefault = Row(phones, 12214, new ComboBoxEdit(), ref y, 20);
			cbPhoneDefault.DropDown += delegate { ComboDefPhonesUpdate(); };

			XtraTabPage details = Page(tabs, 12229);
			y = 6;
			txtEMail = Row(details, 12215, new TextEdit(), ref y, 20);
			txtHomepage = Row(details, 12216, new TextEdit(), ref y, 20);
			memStreet = Row(details, 12217, new MemoEdit(), ref y, 36);
			txtCity = Row(details, 12218, new TextEdit(), ref y, 20);
			txtPostalCode = Row(details, 12219, new TextEdit(), ref y, 20);
			txtState = Row(details, 12220, new TextEdit(), ref y, 20);
			txtCountry = Row(details, 12221, new TextEdit(), ref y, 20);

			XtraTabPage custom = Page(tabs, 12231);
			y = 6;
			memCustom = Row(custom, 12222, new MemoEdit(), ref y, 60);
			txtCustom1 = Row(custom, 12223, new TextEdit(), ref y, 20);
			txtCustom2 = Row(custom, 12224, new TextEdit(), ref y, 20);
			txtCustom3 = Row(custom, 12225, new TextEdit(), ref y, 20);
			txtCustom4 = Row(custom, 12226, new TextEdit(), ref y, 20);

			panelIM = new PanelControl();
			panelIM.Bounds = new Rectangle(6, 272, 380, 40);
			y = 8;
			txtIMId = Row(panelIM, 12212, new TextEdit(), ref y, 20);
			txtIMId.TextChanged += delegate { IMChanged(); };

			panelBottom = new PanelControl();
			panelBottom.BorderStyle = BorderStyle.None;
			panelBottom.Bounds = new Rectangle(6, 318, 380, 46);
			chkCall2PbxIdSubscribe = new CheckEdit();
			chkCall2PbxIdSubscribe.Text = DataLibEx.Inst.LoadLibraryString(12230);
			chkCall2PbxIdSubscribe.Bounds = new Rectangle(0, 0, 200, 20);
			btnOK = new SimpleButton();
			btnOK.Text = DataLibEx.Inst.LoadLibraryString(12020);
			btnOK.Bounds = new Rectangle(214, 14, 78, 26);
			btnOK.Click += delegate
			{
				if (SaveData())
					this.DialogResult = DialogResult.OK;
			};
			btnCancel = new SimpleButton();
			btnCancel.Text = DataLibEx.Inst.LoadLibraryString(12000);
			btnCancel.Bounds = new Rectangle(300, 14, 78, 26);
			btnCancel.DialogResult = DialogResult.Cancel;
			panelBottom.Controls.Add(chkCall2PbxIdSubscribe);
			panelBottom.Controls.Add(btnOK);
			panelBottom.Controls.Add(btnCancel);

			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.Controls.Add(tabs);
			this.Controls.Add(panelIM);
			this.Controls.Add(panelBottom);
			this.ResumeLayout(false);
		}
	}
}
