using System;
using System.Collections;
using System.Collections.Generic;

namespace AddressBookNamespace
{
	/// <summary>
	/// One phone of a contact; name is HOME, MOBILE, WORK, SIP or OTHER.
	/// </summary>
	public class Phone
	{
		public string name;
		public string number;
		public bool canSMS;
		public bool def;

		public Phone(string name, string number, bool canSMS, bool def)
		{
			this.name = name;
			this.number = number;
			this.canSMS = canSMS;
			this.def = def;
		}
	}

	/// <summary>
	/// One custom field of a contact: column1 is its key, CUSTOM#0 to CUSTOM#4, column2 its text.
	/// </summary>
	public class Custom
	{
		public string column1;
		public string column2;

		public Custom(string column1, string column2)
		{
			this.column1 = column1;
			this.column2 = column2;
		}
	}

	public class Contact : IComparable
	{
		/// <summary>The portal's id; -1 until the contact is synchronized.</summary>
		public int id = -1;
		/// <summary>The local store's id; -1 until the contact is stored.</summary>
		public int id_db = -1;
		/// <summary>The group's server or local id; -2 is the default group.</summary>
		public int id_group = -2;

		public string firstName = string.Empty;
		public string lastName = string.Empty;
		public string street = string.Empty;
		public string city = string.Empty;
		public string state = string.Empty;
		public string country = string.Empty;
		public string postalCode = string.Empty;
		public string email = string.Empty;
		public string homepage = string.Empty;

		public ArrayList phones = new ArrayList();
		public ArrayList customs = new ArrayList();

		public bool canPhone;
		public bool canSms;
		public bool synchronized;
		public int deleted;
		public long change_time;

		public ViewInList vil;

		public void Copy(Contact contact)
		{
			id = contact.id;
			id_db = contact.id_db;
			id_group = contact.id_group;
			firstName = contact.firstName;
			lastName = contact.lastName;
			street = contact.street;
			city = contact.city;
			state = contact.state;
			country = contact.country;
			postalCode = contact.postalCode;
			email = contact.email;
			homepage = contact.homepage;
			phones = new ArrayList();
			foreach (Phone phone in contact.phones)
				phones.Add(new Phone(phone.name, phone.number, phone.canSMS, phone.def));
			customs = new ArrayList();
			foreach (Custom custom in contact.customs)
				customs.Add(new Custom(custom.column1, custom.column2));
			canPhone = contact.canPhone;
			canSms = contact.canSms;
			synchronized = contact.synchronized;
			deleted = contact.deleted;
			change_time = contact.change_time;
			vil = contact.vil;
		}

		/// <summary>
		/// A contact can be phoned with a number, and sent an SMS with a number that takes SMS.
		/// </summary>
		public void SetPossibilities()
		{
			canPhone = false;
			canSms = false;
			foreach (Phone phone in phones)
			{
				if (string.IsNullOrEmpty(phone.number))
					continue;
				canPhone = true;
				canSms |= phone.canSMS;
			}
		}

		public string contactName()
		{
			return (firstName + " " + lastName).Trim();
		}

		// Phones and customs are stored and sent as text: a record (\u001e between records) a
		// phone or custom, its fields split by \u001f.
		private const char RecordSeparator = '\u001e';
		private const char FieldSeparator = '\u001f';

		private string PhonesText()
		{
			List<string> records = new List<string>();
			foreach (Phone phone in phones)
				records.Add(string.Join(FieldSeparator.ToString(), new string[] { phone.name, phone.number, phone.canSMS ? "1" : "0", phone.def ? "1" : "0" }));
			return string.Join(RecordSeparator.ToString(), records.ToArray());
		}

		private string CustomsText()
		{
			List<string> records = new List<string>();
			foreach (Custom custom in customs)
				records.Add(custom.column1 + FieldSeparator + custom.column2);
			return string.Join(RecordSeparator.ToString(), records.ToArray());
		}

		private void SetPhones(string text)
		{
			phones.Clear();
			foreach (string[] fields in Records(text))
				phones.Add(new Phone(fields[0], fields[1], fields[2] == "1", fields[3] == "1"));
		}

		private void SetCustoms(string text)
		{
			customs.Clear();
			foreach (string[] fields in Records(text))
				customs.Add(new Custom(fields[0], fields[1]));
		}

		private static IEnumerable<string[]> Records(string text)
		{
			foreach (string record in text.Split(new char[] { RecordSeparator }, StringSplitOptions.RemoveEmptyEntries))
				yield return record.Split(FieldSeparator);
		}

		/// <summary>
		/// The contact's value under a column of ContactList.columnNames, as text; the columns it
		/// doesn't hold (timezone, notes, instantmsg) read empty and take nothing.
		/// </summary>
		public string this[string column]
		{
			get
			{
				switch (column)
				{
					case "id": return id.ToString();
					case "firstname": return firstName;
					case "lastname": return lastName;
					case "id_group": return id_group.ToString();
					case "street": return street;
					case "city": return city;
					case "state": return state;
					case "country": return country;
					case "postal": return postalCode;
					case "email": return email;
					case "homepage": return homepage;
					case "phones": return PhonesText();
					case "custom": return CustomsText();
					case "change_time": return change_time.ToString();
					case "deleted": return deleted.ToString();
					default: return string.Empty;
				}
			}
			set
			{
				switch (column)
				{
					case "id": id = int.Parse(value); break;
					case "firstname": firstName = value; break;
					case "lastname": lastName = value; break;
					case "id_group": id_group = int.Parse(value); break;
					case "street": street = value; break;
					case "city": city = value; break;
					case "state": state = value; break;
					case "country": country = value; break;
					case "postal": postalCode = value; break;
					case "email": email = value; break;
					case "homepage": homepage = value; break;
					case "phones": SetPhones(value); break;
					case "custom": SetCustoms(value); break;
					case "change_time": change_time = long.Parse(value); break;
					case "deleted": deleted = int.Parse(value); break;
				}
			}
		}

		/// <summary>
		/// Contacts sort by name, ignoring case.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			return string.Compare(contactName(), ((Contact)obj).contactName(), StringComparison.CurrentCultureIgnoreCase);
		}
	}

	public class ContactRange : List<Contact>
	{
	}

	public class Group : IComparable
	{
		public string name;
		/// <summary>The portal's id; a new group's local id until it is synchronized.</summary>
		public int id;
		public int local_id;
		public int deleted;
		public bool synchronized;

		public Group(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}

		int IComparable.CompareTo(object obj)
		{
			return string.Compare(name, ((Group)obj).name, StringComparison.CurrentCultureIgnoreCase);
		}
	}

	public class GroupList
	{
		public ArrayList groups = new ArrayList();

		public GroupList(ContactList contactList)
		{
		}

		/// <summary>
		/// The undeleted group with this server or local id; null when there is none.
		/// </summary>
		public Group GetGroup(int id)
		{
			foreach (Group group in groups)
			{
				if (group.deleted == 0 && (group.id == id || group.local_id == id))
					return group;
			}
			return null;
		}
	}
}
