// Stand-in for System.Data.OleDb and the Jet provider, which Mono does not have: only the members
// that the program calls, handed on to SQLite through Mono.Data.Sqlite.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal SqliteConnection Connection;

		/// <summary>
		/// Opens the Data Source file of the connection string, which must exist, as a Jet database
		/// must.
		/// </summary>
		public OleDbConnection(string connectionString)
		{
			string source=connectionString.Substring(connectionString.IndexOf("Data Source=")+"Data Source=".Length);
			Connection=new SqliteConnection("Data Source="+source.Replace('\\',Path.DirectorySeparatorChar)+";FailIfMissing=True");
		}
		public void Open()
		{
			Connection.Open();
		}
		public void Close()
		{
			Connection.Close();
		}
	}

	public class OleDbCommand
	{
		private SqliteCommand command;
		public OleDbParameterCollection Parameters;

		public OleDbCommand(string sql,OleDbConnection connection)
		{
			command=new SqliteCommand(sql,connection.Connection);
			Parameters=new OleDbParameterCollection(command);
		}
		public int ExecuteNonQuery()
		{
			return command.ExecuteNonQuery();
		}
		public OleDbDataReader ExecuteReader()
		{
			return new OleDbDataReader(command.ExecuteReader());
		}
	}

	/// <summary>
	/// Values go to the ? marks in the order they are added; their names are not read, as with OleDb.
	/// </summary>
	public class OleDbParameterCollection
	{
		private SqliteCommand command;

		internal OleDbParameterCollection(SqliteCommand owner)
		{
			command=owner;
		}
		public void AddWithValue(string name,object value)
		{
			SqliteParameter parameter=new SqliteParameter();
			parameter.Value=value;
			command.Parameters.Add(parameter);
		}
	}

	public class OleDbDataReader
	{
		private SqliteDataReader reader;

		internal OleDbDataReader(SqliteDataReader sqliteReader)
		{
			reader=sqliteReader;
		}
		public int FieldCount
		{
			get { return reader.FieldCount; }
		}
		public bool Read()
		{
			return reader.Read();
		}
		public int GetValues(object[] values)
		{
			return reader.GetValues(values);
		}
		public void Close()
		{
			reader.Close();
		}
	}
}
