using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace PimsReporting
{
    /// <summary>
    /// Reads the results database through OLE DB. The queries take the parameters added since
    /// the last ClearParameters, by position.
    /// </summary>
    public class OleDataReader : IDataReader
    {
        private OleDbConnection connection;
        private string lastErrorString = "";
        private readonly List<IDataParameter> parameters = new List<IDataParameter>();

        public String ConnectString { get; set; }

        public OleDbConnection DatabaseConnection
        {
            get { return connection; }
            set { connection = value; }
        }

        public String LastErrorString
        {
            get { return lastErrorString; }
        }

        /// <summary>
        /// Seconds a query may run; 30 is the OLE DB default.
        /// </summary>
        public int SelectCommandTimeout { get; set; } = 30;

        public bool IsConnected
        {
            get { return connection != null && connection.State == ConnectionState.Open; }
        }

        public bool Connect(String connectString)
        {
            ConnectString = connectString;
            return Connect();
        }

        /// <summary>
        /// Opens the database that ConnectString names; a connection already open on it is kept.
        /// </summary>
        public bool Connect()
        {
            try
            {
                if (connection != null && connection.ConnectionString != ConnectString)
                    Disconnect();
                if (connection == null)
                    connection = new OleDbConnection(ConnectString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                return true;
            }
            catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;
            }
        }

        public void Disconnect()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        public void AddParameter(IDataParameter parameter)
        {
            parameters.Add(parameter);
        }

        public void ClearParameters()
        {
            parameters.Clear();
        }

        /// <summary>
        /// Runs the query and adds its rows to the named table of the data set.
        /// </summary>
        public bool FillDataSet(string queryString, string tableName, ref DataSet allData)
        {
            try
            {
                using (OleDbCommand command = new OleDbCommand(queryString, connection))
                {
                    command.CommandTimeout = SelectCommandTimeout;
                    foreach (IDataParameter parameter in parameters)
                        command.Parameters.Add(parameter);
                    using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
                    {
                        adapter.Fill(allData, tableName);
                    }
                    // The parameters leave the command, so that a caller can add them again.
                    command.Parameters.Clear();
                }
                return true;
            }
            catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;
            }
        }
    }
}
