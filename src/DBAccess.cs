/*
 * Wraps one SQLite connection behind a lazily created single instance. connect must run before any
 * query, and close allows a later reconnect. ExecuteCommandRaw streams rows as RawEntry views, and
 * ExecuteCommand turns each into a name-to-value dictionary. readTable, readTableWithGroup and
 * readGameSetting build lookups from whole tables on top of these.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Mono.Data.Sqlite;
using System;

public class DBAccess
{	//Singleton

	SqliteConnection con = null;

    # region Singleton

    private DBAccess()
	{
	}



	private static DBAccess _instance = null;

	/// <summary>
	/// Created on first access; the private constructor keeps other code from making more.
	/// </summary>
	public static DBAccess Instance
	{

		get
		{
			if (_instance == null)
			{
				_instance = new DBAccess();
			}
			return _instance;
		}
	}

	# endregion

	/// <summary>
	/// When nothing is open this only logs; nulling the field lets connect run again.
	/// </summary>
	public void close()
	{

		if (con != null)
		{
			con.Close();
			con.Dispose();
			con = null;
		}

		Debug.Log("SQLite DB Closed");
	}

	public void connect(string filename)
	{

		if (con != null)
		{
			Debug.LogError("SQLite already opened!");
			return;
		}

		// No separator is inserted, so connect("/db") opens path + "/db.sqlite", the file
		// updateLocalDB writes.
		con = new SqliteConnection("URI=file:" + FileUtils.Instance.getInternalPath() + filename+".sqlite");

        Debug.Log(con.ConnectionString);
		con.Open();

		Debug.Log("SQLite DB Opened");
	}

    /// <summary>
    /// Copies each row into its own dictionary, so rows outlive the shared buffer.
    /// </summary>
    public IEnumerable<Dictionary<string, object>> ExecuteCommand(string query)
    {
        foreach (var raw in ExecuteCommandRaw(query)) 
            yield return raw.ToDictionary();
    }

	/// <summary>
	/// An iterator: the query runs only when enumeration starts, and the command and reader stay
	/// open until it finishes or is disposed.
	/// </summary>
	public IEnumerable<RawEntry> ExecuteCommandRaw(string query)
	{
		using (SqliteCommand command = con.CreateCommand())
		{
			command.CommandText = query;

			using (SqliteDataReader reader = command.ExecuteReader())
			{
				int fieldCount = reader.FieldCount;
				string[] header = new string[fieldCount];
				if (fieldCount < 1)
				{
					Debug.LogWarning("No fields selected!");
					yield break;
				}
				for (int i = 0; i < fieldCount; i++)
				{
					header[i] = reader.GetName(i);
				}

				// One buffer is reused for every row, so each yielded RawEntry shows the current
				// row only until the next one is read.
				object[] values = new object[fieldCount];
				while (reader.Read())
				{
					reader.GetValues(values);
					yield return new RawEntry(fieldCount, header, values);
				}

				reader.Close();
			}
		}
	}
	

    /// <summary>
    /// Column 0 is the key and column 1 a float; NULL reads as 0 and a repeated name keeps its last
    /// row.
    /// </summary>
    public Dictionary<string, object> readGameSetting()
    {
        var ret = new Dictionary<string, object>();
        foreach (var entry in ExecuteCommandRaw("SELECT name, value FROM game_setting"))
        {
            ret[entry.GetString(0)] = entry.GetFloat(1);
        }
        return ret;
    }

    /// <summary>
    /// Doubles embedded double quotes so the name stays one quoted identifier: a"b becomes a""b,
    /// and null becomes empty.
    /// </summary>
    static string EscapeIdentifier(string name)
    {
        return (name ?? string.Empty).Replace("\"", "\"\"");
    }

    public List<Dictionary<string, object>> readTable(string tableName)
    {
        return new List<Dictionary<string, object>>(ExecuteCommand(string.Format("SELECT * FROM \"{0}\"", EscapeIdentifier(tableName))));
    }

    /// <summary>
    /// Keys rows by the keyName column; rows sharing a key overwrite, so the last one read wins.
    /// </summary>
    public Dictionary<int, Dictionary<string, object>> readTable(string tableName, string keyName)
    {
        Dictionary<int, Dictionary<string, object>> ret
            = new Dictionary<int, Dictionary<string, object>>();

        foreach (var entry in ExecuteCommand(string.Format("SELECT * FROM \"{0}\"", EscapeIdentifier(tableName))))
        {
            ret[entry.Get<int>(keyName)] = entry;
        }

        return ret;
    }

    public Dictionary<int, List<Dictionary<string, object>>> readTableWithGroup(string tableName, string groupName)
    {
        bool flag = false;
        Dictionary<int, List<Dictionary<string, object>>> ret
            = new Dictionary<int, List<Dictionary<string, object>>>();

        foreach (var entry in ExecuteCommand(string.Format("SELECT * FROM \"{0}\"", EscapeIdentifier(tableName))))
        {
            // Rows share one header, so only the first row is checked; a missing column returns
            // null, an empty table an empty dictionary.
            if (!flag)
            {
                if (!entry.ContainsKey(groupName))
                {
                    Debug.LogErrorFormat("[MathTable] {0} : groupName {1} not found!",  tableName, groupName);
                    return null;
                }
                flag = true;
            }
            // NULL cells are already null here, and Convert.ToInt32(null) gives 0, so such rows
            // fall into group 0.
            ret.GetOrConstruct(Convert.ToInt32(entry[groupName]), true).Add(entry);
        }
        return ret;
    }

    public void updateLocalDB()
    {
        string dbData = FileUtils.Instance.getInternalPath() + "/db.sqlite";

        TextAsset dbTable = Resources.Load<TextAsset>("db/db");

        File.WriteAllBytes(dbData, dbTable.bytes);
    }

	/// <summary>
	/// A view of one row: the header and values arrays are shared with the reader loop, not copied.
	/// </summary>
	public struct RawEntry
	{
		public readonly int fieldCount;
		string[] header;
		object[] values;
		internal RawEntry(int fieldCount, string[] header, object[] values)
		{
			this.fieldCount = fieldCount;
			this.header = header;
			this.values = values;
		}

		public object this[string fieldName]
		{
			get
			{
				int index = IndexOf(fieldName);
				return (index < 0 || index > fieldCount) ? null : values[index];
			}
		}

		public object this[int index]
		{
			get { return values[index]; }
		}

		public string GetFieldName(int index)
		{
			return header[index];
		}
		public float GetFloat(string fieldName, float defaultValue = 0)
		{
			return GetFloat(IndexOf(fieldName), defaultValue);
		}
		/// <summary>
		/// An out-of-range index (including -1 from a missing name), null or DBNull gives the
		/// default instead of throwing.
		/// </summary>
		public float GetFloat(int index, float defaultValue = 0)
		{
			object obj;
			if (index < 0 || index >= fieldCount || (obj = values[index]) == null || obj is DBNull)
				return defaultValue;
			return Convert.ToSingle(obj);
		}

		public int GetInteger(string fieldName, int defaultValue = 0)
		{
			return GetInteger(IndexOf(fieldName), defaultValue);
		}

		public int GetInteger(int index, int defaultValue = 0)
		{
			object obj;
			if (index < 0 || index >= fieldCount || (obj = values[index]) == null || obj is DBNull)
				return defaultValue;
			return Convert.ToInt32(obj);
		}

		public string GetString(string fieldName, string defaultValue = "")
		{
			return GetString(IndexOf(fieldName), defaultValue);
		}

		public string GetString(int index, string defaultValue = "")
		{
			object obj;
			if (index < 0 || index >= fieldCount || (obj = values[index]) == null || obj is DBNull)
				return defaultValue;
			return Convert.ToString(obj);
		}

		public int IndexOf(string fieldName)
		{
			return Array.IndexOf(header, fieldName);
		}


		internal Dictionary<string, object> ToDictionary()
		{
			var ret = new Dictionary<string, object>();
			for (int i = 0; i < fieldCount; ++i)
			{
                ret[header[i]] = ConvertEntry(values[i]);
			}
			return ret;
		}

        object ConvertEntry(object value)
        {
            if (value is DBNull)
                return null;
            return value;
        }

    }
}
