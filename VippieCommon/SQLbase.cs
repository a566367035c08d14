using System.Data;
using Mono.Data.Sqlite;

namespace VippieCommon
{
	/// <summary>
	/// The one SQLite file that the address book and the call history share.
	/// </summary>
	public class SQLbase
	{
		private static string fileName;

		public static void setFile(string DBFileName)
		{
			fileName = DBFileName;
		}

		protected static SqliteConnection open()
		{
			SqliteConnection connection = new SqliteConnection("Data Source=" + fileName);
			connection.Open();
			return connection;
		}

		private static SqliteCommand command(SqliteConnection connection, string sql, object[] values)
		{
			SqliteCommand cmd = new SqliteCommand(sql, connection);
			for (int i = 0; i < values.Length; i++)
				cmd.Parameters.AddWithValue("@p" + i, values[i]);
			return cmd;
		}

		/// <summary>Runs one statement whose values are the parameters @p0, @p1, ...</summary>
		protected static int execute(string sql, params object[] values)
		{
			using (SqliteConnection connection = open())
			using (SqliteCommand cmd = command(connection, sql, values))
				return cmd.ExecuteNonQuery();
		}

		protected static DataTable query(string sql, params object[] values)
		{
			DataTable table = new DataTable();
			using (SqliteConnection connection = open())
			using (SqliteCommand cmd = command(connection, sql, values))
			using (SqliteDataReader reader = cmd.ExecuteReader())
				table.Load(reader);
			return table;
		}
	}
}
