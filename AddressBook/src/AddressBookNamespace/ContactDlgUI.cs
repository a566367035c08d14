/*
 * Finishes the contact dialog. It loads the dialog's messages and maps each phone kind to a
 * default-phone combo item, and each item to its number box. ReadUI then copies the dialog back
 * into a contact: it uses the kind names to build the phones and matches the selected combo item
 * to mark the default.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors;
using VippieCommon;

namespace AddressBookNamespace
{
    public partial class ContactDlg
    {
        private void InitializeComponentComplete()
        {
            str_contact_add = DataLibEx.Inst.LoadLibraryString(12200);
            str_contact_edit = DataLibEx.Inst.LoadLibraryString(12201);
            str_contact_name_notfilled = DataLibEx.Inst.LoadLibraryString(12202);
            str_error = DataLibEx.Inst.LoadLibraryString(12203);

            // The five phone kinds, each with its edit box; the descriptions are the phone
            // rows' labels.
            phoneDefToEditBoxDict = new Dictionary<ComboBoxEditItem, TextEdit>();
            stringToPhoneDefDict = new Dictionary<string, ComboBoxEditItem>();
            AddPhoneDef("HOME", 12204, txtPhoneHome);
            AddPhoneDef("MOBILE", 12205, txtPhoneMobile);
            AddPhoneDef("WORK", 12206, txtPhoneWork);
            AddPhoneDef("SIP", 12207, txtPhoneSIP);
            AddPhoneDef("OTHER", 12208, txtPhoneOther);
        }

        private void AddPhoneDef(string name, int descriptionId, TextEdit txt)
        {
            // The kind's name is the item's value and its row label is the description; adding the
            // same kind twice would throw from Dictionary.Add.
            ComboBoxEditItem item = new ComboBoxEditItem(name, DataLibEx.Inst.LoadLibraryString(descriptionId));
            phoneDefToEditBoxDict.Add(item, txt);
            stringToPhoneDefDict.Add(name, item);
        }

        /// <summary>
        /// Reads the dialog into the contact; false, with a message, when no name is filled.
        /// </summary>
        private bool ReadUI(Contact contact)
        {
            ComboBoxEditItem def = cbPhoneDefault.SelectedItem as ComboBoxEditItem;
            string[] names = { "HOME", "MOBILE", "WORK", "SIP", "OTHER" };
            TextEdit[] numbers = { txtPhoneHome, txtPhoneMobile, txtPhoneWork, txtPhoneSIP, txtPhoneOther };
            CheckEdit[] smsChecks = { chkPhoneHome, chkPhoneMobile, chkPhoneWork, chkPhoneSIP, chkPhoneOther };
            TextEdit[] customs = { txtCustom1, txtCustom2, txtCustom3, txtCustom4 };
            int i;

            // The check runs before any field is written, so when it returns false the contact is
            // left unchanged.
            if (txtFirstName.Text.Trim().Length == 0 && txtLastName.Text.Trim().Length == 0)
            {
                XtraMessageBox.Show(str_contact_name_notfilled, str_error);
                return false;
            }

            contact.firstName = txtFirstName.Text.Trim();
            contact.lastName = txtLastName.Text.Trim();

            // The phones are rebuilt from scratch: a cleared box drops its phone, and the order is
            // always HOME, MOBILE, WORK, SIP, OTHER.
            contact.phones.Clear();
            for (i = 0; i < names.Length; i++)
            {
                string number = numbers[i].Text.Trim();
                // A phone is the default when its kind's item is the selected one; with nothing
                // selected def is null and no phone is marked default.
                if (number.Length > 0)
                    contact.phones.Add(new Phone(names[i], number, smsChecks[i].Checked, stringToPhoneDefDict[names[i]].Equals(def)));
            }

            contact.email = txtEMail.Text.Trim();
            contact.homepage = txtHomepage.Text.Trim();
            contact.street = memStreet.Text;
            contact.city = txtCity.Text.Trim();
            contact.postalCode = txtPostalCode.Text.Trim();
            contact.state = txtState.Text.Trim();
            contact.country = txtCountry.Text.Trim();

            contact.customs.Clear();
            // The memo becomes CUSTOM#0 and the four boxes CUSTOM#1 to CUSTOM#4; empty entries are
            // skipped, and the text is kept without trimming.
            if (memCustom.Text.Length > 0)
                contact.customs.Add(new Custom("CUSTOM#0", memCustom.Text));
            for (i = 0; i < customs.Length; i++)
            {
                if (customs[i].Text.Length > 0)
                    contact.customs.Add(new Custom("CUSTOM#" + (i + 1), customs[i].Text));
            }

            Group group = ReadUIGroup();
            // A nonzero local_id takes precedence over id: a group with local_id -3 gives -3, and
            // one with local_id 0 and id 17 gives 17.
            contact.id_group = group.local_id != 0 ? group.local_id : group.id;

            return true;
        }
    }
}
