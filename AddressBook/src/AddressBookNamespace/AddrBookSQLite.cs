/*
 * Keeps contacts and groups in a SQLite file through the static helpers of VippieCommon.SQLbase.
 * setFile must run first: it points the base at the file, records the contact column names and
 * creates both tables. Contacts are written through values and parameters, which line up the
 * synchronized flag and each column's text with the numbered parameters @p0, @p1 and so on.
 */
using System;
using System.Collections;
using System.Data;

namespace AddressBookNamespace
{
	/// <summary>
	/// The address book's local store in AppData.db: the contacts table, whose columns are
	/// ContactList.columnNames with the local id_db and the synchronized flag, and the groups.
	/// </summary>
	public class AddrBookSQLite : VippieCommon.SQLbase
	{
		/// <summary>
		/// The contact column names that every contact statement uses; they stay null until setFile
		/// runs, so the other contact methods depend on it.
		/// </summary>
		private static string[] columns;

		public static void setFile(string DBFileName, string[] columnNames)
		{
			VippieCommon.SQLbase.setFile(DBFileName);
			// Set before initialize, because its CREATE TABLE lists these names.
			columns = columnNames;
			initialize();
		}

		public static void initialize()
		{
			// IF NOT EXISTS leaves an existing table as it is, so a later change in the column
			// names does not reach a file that already has the table.
			execute("CREATE TABLE IF NOT EXISTS contacts (id_db INTEGER PRIMARY KEY AUTOINCREMENT, synchronized INTEGER NOT NULL, " + string.Join(", ", columns) + ")");
			execute("CREATE TABLE IF NOT EXISTS groups (local_id INTEGER PRIMARY KEY, id INTEGER NOT NULL, name TEXT NOT NULL, deleted INTEGER NOT NULL, synchronized INTEGER NOT NULL)");
		}

		private static object[] values(Contact con)
		{
			// Slot 0 holds the synchronized flag, followed by one text per column in the order of
			// columns; with columns {firstname, lastname}, an unsynchronized Ann Lee gives {0,
			// "Ann", "Lee"}.
			object[] values = new object[columns.Length + 1];
			values[0] = con.synchronized ? 1 : 0;
			for (int i = 0; i < columns.Length; i++)
				values[i + 1] = con[columns[i]];
			return values;
		}

		private static string parameters(int first, int count)
		{
			// parameters(0, 3) gives "@p0, @p1, @p2", matching the slots that values fills.
			string[] names = new string[count];
			for (int i = 0; i < count; i++)
				names[i] = "@p" + (first + i);
			return string.Join(", ", names);
		}

		public static void addContact(Contact con)
		{
			object[] row = values(con);
			// The INSERT and the SELECT run as one query, so last_insert_rowid is the new row's
			// id, and it becomes con.id_db.
			con.id_db = Convert.ToInt32(query("INSERT INTO contacts (synchronized, " + string.Join(", ", columns) + ") VALUES (" +
				parameters(0, row.Length) + "); SELECT last_insert_rowid()", row).Rows[0][0]);
		}

		public static void modifyContact(Contact con)
		{
			object[] row = values(con);
			// The id goes after the values as the last parameter; with three values it is @p3 in
			// the WHERE clause.
			object[] withId = new object[row.Length + 1];
			row.CopyTo(withId, 0);
			withId[row.Length] = con.id_db;
			execute("UPDATE contacts SET (synchronized, " + string.Join(", ", columns) + ") = (" + parameters(0, row.Length) +
				") WHERE id_db = @p" + row.Length, withId);
		}

		/// <summary>
		/// Keeps the row, marked deleted and unsynchronized, so that the deletion can be synchronized.
		/// </summary>
		public static void deleteContact(Contact con)
		{
			execute("UPDATE contacts SET deleted = 1, synchronized = 0 WHERE id_db = @p0", con.id_db);
		}

		public static ArrayList getContacts()
		{
			ArrayList contacts = new ArrayList();
			// Every column is read as text and set through the contact's indexer, which parses the
			// numeric ones.
			foreach (DataRow row in query("SELECT * FROM contacts ORDER BY id_db").Rows)
			{
				Contact con = new Contact();
				con.id_db = Convert.ToInt32(row["id_db"]);
				con.synchronized = Convert.ToInt32(row["synchronized"]) != 0;
				foreach (string column in columns)
					con[column] = row[column].ToString();
				contacts.Add(con);
			}
			return contacts;
		}

		public static void saveGroup(Group group)
		{
			// local_id is the primary key, so saving a group whose local_id is already stored
			// replaces that row, and a new local_id adds a row.
			execute("INSERT OR REPLACE INTO groups (local_id, id, name, deleted, synchronized) VALUES (@p0, @p1, @p2, @p3, @p4)",
				group.local_id, group.id, group.name, group.deleted, group.synchronized ? 1 : 0);
		}

		public static ArrayList getGroups()
		{
			ArrayList groups = new ArrayList();
			foreach (DataRow row in query("SELECT * FROM groups ORDER BY local_id DESC").Rows)
			{
				Group group = new Group(row["name"].ToString());
				group.local_id = Convert.ToInt32(row["local_id"]);
				group.id = Convert.ToInt32(row["id"]);
				group.deleted = Convert.ToInt32(row["deleted"]);
				group.synchronized = Convert.ToInt32(row["synchronized"]) != 0;
				groups.Add(group);
			}
			return groups;
		}
	}
}
