// Stand-in for the portal's contact-sync service: keeps each login's contacts and groups in a
// file in a folder the host names, gives server ids and change times, and returns what changed
// since the client's last sync.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Portal
{
	public class ClientCred
	{
		public string login { get; set; }
		public string password { get; set; }
	}

	/// <summary>
	/// What a client sends: its changed contacts as rows of values in the order of columns
	/// (server id first, 0 or less for a new one), its changed groups as rows of id (a new
	/// group's local id, which the contacts sent with it may name as their group), name and
	/// deleted, and the change time of its last sync.
	/// </summary>
	public class SynchData
	{
		public int last_synchro_time;
		public string[] columns;
		public string[][] contacts;
		public string[][] groups;
	}

	/// <summary>
	/// The server ids of the sent contacts and groups, in the order sent, and the rows changed
	/// since the client's last sync, with the time to give next.
	/// </summary>
	public class SynchDataResult
	{
		public int synchro_time;
		public int[] contact_ids;
		public int[] group_ids;
		public string[][] contacts;
		public string[][] groups;
	}

	public class Store
	{
		public int time;
		public int next_id;
		public List<string[]> contacts = new List<string[]>();
		public List<string[]> groups = new List<string[]>();
	}

	public class Services
	{
		private readonly string folder;

		public Services(string folder)
		{
			this.folder = folder;
			Directory.CreateDirectory(folder);
		}

		public SynchDataResult Synchronize(ClientCred cred, SynchData data)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Store));
			string file = Path.Combine(folder, cred.login + ".xml");
			lock (typeof(Services))
			{
				// The rows' text may hold control characters, which plain XML refuses.
				Store store = new Store();
				if (File.Exists(file))
					using (XmlReader reader = XmlReader.Create(file, new XmlReaderSettings { CheckCharacters = false }))
						store = (Store)serializer.Deserialize(reader);

				int time = ++store.time;
				int[] group_ids = Merge(store, store.groups, data.groups, time);
				int id_group = System.Array.IndexOf(data.columns, "id_group");
				foreach (string[] contact in data.contacts)
				{
					int at = System.Array.FindIndex(data.groups, g => g[0] == contact[id_group]);
					if (at >= 0)
						contact[id_group] = group_ids[at].ToString();
				}
				int[] contact_ids = Merge(store, store.contacts, data.contacts, time);

				using (XmlWriter writer = XmlWriter.Create(file, new XmlWriterSettings { CheckCharacters = false }))
					serializer.Serialize(writer, store);

				SynchDataResult result = new SynchDataResult();
				result.synchro_time = time;
				result.group_ids = group_ids;
				result.contact_ids = contact_ids;
				result.groups = Since(store.groups, data.last_synchro_time);
				result.contacts = Since(store.contacts, data.last_synchro_time);
				return result;
			}
		}

		/// <summary>Stores the sent rows, each with its change time after its values.</summary>
		private static int[] Merge(Store store, List<string[]> rows, string[][] sent, int time)
		{
			int[] ids = new int[sent.Length];
			for (int i = 0; i < sent.Length; i++)
			{
				List<string> row = new List<string>(sent[i]);
				int at = rows.FindIndex(r => r[0] == row[0]);
				ids[i] = at >= 0 ? int.Parse(row[0]) : ++store.next_id;
				row[0] = ids[i].ToString();
				row.Add(time.ToString());
				if (at >= 0)
					rows[at] = row.ToArray();
				else
					rows.Add(row.ToArray());
			}
			return ids;
		}

		private static string[][] Since(List<string[]> rows, int time)
		{
			return rows.Where(r => int.Parse(r[r.Length - 1]) > time).Select(r => r.Take(r.Length - 1).ToArray()).ToArray();
		}
	}
}
