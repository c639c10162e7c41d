// Stand-in for the OLE DB classes of System.Data.OleDb, which Mono does not implement. Compiled
// into the library on non-Windows builds only (src/PimsReporting.csproj), where these classes win
// over the framework's of the same name. Only the members that the library calls are here. They
// hand on to SQLite through Mono.Data.Sqlite: the file that the connection string's Data Source
// names is the results database. The library's SQL is Jet SQL; where SQLite reads it differently
// the command translates it: isnull(x), text joined with +, and integers that SQLite gives as
// Int64 (count()) where Jet gives Int32.
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType { BigInt, Integer, VarChar }

    public class OleDbParameter : IDataParameter
    {
        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }

        public OleDbType OleDbType { get; set; }
        public int Size { get; set; }
        public DbType DbType { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public bool IsNullable { get { return true; } }
        public string ParameterName { get; set; }
        public string SourceColumn { get; set; }
        public DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public object Value { get; set; }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<IDataParameter> Items = new List<IDataParameter>();

        public int Add(object value)
        {
            Items.Add((IDataParameter)value);
            return Items.Count - 1;
        }

        public OleDbParameter Add(string name, OleDbType dataType)
        {
            OleDbParameter parameter = new OleDbParameter(name, dataType);
            Items.Add(parameter);
            return parameter;
        }

        public OleDbParameter Add(string name, OleDbType dataType, int size)
        {
            OleDbParameter parameter = Add(name, dataType);
            parameter.Size = size;
            return parameter;
        }

        public void Clear()
        {
            Items.Clear();
        }
    }

    public class OleDbConnection : IDisposable
    {
        internal SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return Sqlite == null ? ConnectionState.Closed : Sqlite.State; }
        }

        /// <summary>
        /// Opens the SQLite file that Data Source names; a missing file fails, as it does for Jet.
        /// </summary>
        public void Open()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            Sqlite = new SqliteConnection("Data Source=" + builder["Data Source"] + ";FailIfMissing=True");
            Sqlite.Open();
        }

        public void Close()
        {
            if (Sqlite != null)
            {
                Sqlite.Dispose();
                Sqlite = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class OleDbCommand : IDisposable
    {
        private readonly string commandText;
        private readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            commandText = cmdText;
            this.connection = connection;
        }

        public int CommandTimeout { get; set; } = 30;

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(CreateSqliteCommand().ExecuteReader());
        }

        /// <summary>
        /// The Jet SQL in SQLite's form, with the positional parameters it has places for. Jet
        /// ignores parameters beyond the last ?, and the library's queries rely on that.
        /// </summary>
        internal SqliteCommand CreateSqliteCommand()
        {
            string sql = Regex.Replace(commandText, @"\bisnull\(([^()]*)\)", "($1 IS NULL)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?<='\s*)\+|\+(?=\s*')", "||");
            SqliteCommand command = new SqliteCommand(sql, connection.Sqlite) { CommandTimeout = CommandTimeout };
            int places = sql.Split('?').Length - 1;
            for (int i = 0; i < places && i < Parameters.Items.Count; i++)
            {
                command.Parameters.Add(new SqliteParameter { Value = Parameters.Items[i].Value });
            }
            return command;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Jet has no 64-bit integer; SQLite gives count() and other integer expressions as Int64.
        /// </summary>
        internal static object JetValue(object value)
        {
            return value is long ? (object)Convert.ToInt32(value) : value;
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public object this[int ordinal]
        {
            get { return OleDbCommand.JetValue(reader[ordinal]); }
        }

        public bool HasRows
        {
            get { return reader.HasRows; }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Close();
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        private readonly OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Adds the query's rows to the named table of the data set, creating it when missing.
        /// </summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable rows = new DataTable();
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(selectCommand.CreateSqliteCommand()))
            {
                adapter.Fill(rows);
            }
            DataTable table = dataSet.Tables[srcTable];
            if (table == null)
            {
                table = rows.Clone();
                table.TableName = srcTable;
                foreach (DataColumn column in table.Columns)
                {
                    if (column.DataType == typeof(long))
                        column.DataType = typeof(int);
                }
                dataSet.Tables.Add(table);
            }
            foreach (DataRow row in rows.Rows)
            {
                table.Rows.Add(Array.ConvertAll(row.ItemArray, OleDbCommand.JetValue));
            }
            return rows.Rows.Count;
        }

        public void Dispose()
        {
        }
    }
}
