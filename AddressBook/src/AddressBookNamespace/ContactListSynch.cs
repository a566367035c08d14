using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace AddressBookNamespace
{
	public partial class ContactList
	{
		/// <summary>
		/// Serializes the synchronizations that synchronizeDelegate runs on pool threads.
		/// </summary>
		private readonly object synchLock = new object();

		/// <summary>
		/// Loads the contacts and the groups from the local store, AppData.db in the user's data folder.
		/// </summary>
		public void LoadFromLocalDB()
		{
			AddrBookSQLite.setFile(Path.Combine(VippieCommon.Env.FolderAppDataDataUser, "AppData.db"), columnNames);

			contacts = AddrBookSQLite.getContacts();
			grouplist.groups = AddrBookSQLite.getGroups();
			foreach (Group group in grouplist.groups)
				checkGroupID(group);
		}

		/// <summary>
		/// Sends what is unsynchronized to the portal and merges the portal's changes since the
		/// last synchronization; runs on a pool thread, and gathers and merges on the UI thread.
		/// Without a portal only the list is shown.
		/// </summary>
		private void Synchronize()
		{
			lock (synchLock)
			{
				object result = null;
				try
				{
					if (services != null)
					{
						Invoke(new MethodInvoker(GatherLocalChanges));
						result = servicesType.GetMethod("Synchronize").Invoke(services, new object[] { clientCred, synchData });
					}
				}
				finally
				{
					Invoke(new MethodInvoker(delegate
					{
						if (result != null)
							MergeChanges(result);
						synchCompleteDelegate();
					}));
				}
			}
		}

		private static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name).SetValue(target, value);
		}

		private static object GetField(object target, string name)
		{
			return target.GetType().GetField(name).GetValue(target);
		}

		/// <summary>
		/// Puts the unsynchronized groups and contacts into a new synchData, as rows of text.
		/// </summary>
		private void GatherLocalChanges()
		{
			List<string[]> groupRows = new List<string[]>();
			List<string[]> contactRows = new List<string[]>();

			localChanges = new ArrayList();
			foreach (Group group in grouplist.groups)
			{
				if (!group.synchronized)
				{
					localChanges.Add(group);
					groupRows.Add(new string[] { group.id.ToString(), group.name, group.deleted.ToString() });
				}
			}
			foreach (Contact con in contacts)
			{
				if (!con.synchronized)
				{
					localChanges.Add(con);
					string[] row = new string[columnNames.Length];
					for (int i = 0; i < row.Length; i++)
						row[i] = con[columnNames[i]];
					// A contact names its group by server id where the group has one.
					Group group = grouplist.GetGroup(con.id_group);
					if (group != null)
						row[Array.IndexOf(columnNames, "id_group")] = group.id.ToString();
					contactRows.Add(row);
				}
			}

			synchData = Activator.CreateInstance(synchDataType);
			SetField(synchData, "last_synchro_time", last_synchro_time);
			SetField(synchData, "columns", columnNames);
			SetField(synchData, "groups", groupRows.ToArray());
			SetField(synchData, "contacts", contactRows.ToArray());
		}

		/// <summary>
		/// Gives the sent groups and contacts their server ids, then takes the portal's rows into
		/// the contacts and groups and the local store.
		/// </summary>
		private void MergeChanges(object result)
		{
			int[] group_ids = (int[])GetField(result, "group_ids");
			int[] contact_ids = (int[])GetField(result, "contact_ids");
			int g = 0, c = 0;

			foreach (object change in localChanges)
			{
				Group group = change as Group;
				if (group != null)
				{
					group.id = group_ids[g++];
					group.synchronized = true;
					AddrBookSQLite.saveGroup(group);
					continue;
				}
				Contact con = (Contact)change;
				con.id = contact_ids[c++];
				con.synchronized = true;
				AddrBookSQLite.modifyContact(con);
			}

			foreach (string[] row in (string[][])GetField(result, "groups"))
			{
				int id = int.Parse(row[0]);
				Group group = null;
				foreach (Group known in grouplist.groups)
					if (known.id == id)
						group = known;
				if (group == null)
				{
					group = new Group(row[1]);
					group.local_id = AddressBook.objectAddressBook.local_group_id;
					checkGroupID(group);
					grouplist.groups.Add(group);
				}
				group.id = id;
				group.name = row[1];
				group.deleted = int.Parse(row[2]);
				group.synchronized = true;
				AddrBookSQLite.saveGroup(group);
			}

			serverChanges = new ArrayList((string[][])GetField(result, "contacts"));
			foreach (string[] row in serverChanges)
			{
				Contact con = GetContact(int.Parse(row[Array.IndexOf(columnNames, "id")]));
				bool known = con != null;
				if (!known)
				{
					con = new Contact();
					contacts.Add(con);
				}
				for (int i = 0; i < row.Length; i++)
					con[columnNames[i]] = row[i];
				con.synchronized = true;
				if (known)
					AddrBookSQLite.modifyContact(con);
				else
					AddrBookSQLite.addContact(con);
			}

			last_synchro_time = (int)GetField(result, "synchro_time");
		}
	}
}
