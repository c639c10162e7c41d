/*
 * Declares an OLE DB database reader. It connects with or without an explicit connection string
 * and fills named DataSet tables from query text, using parameters and a command timeout kept
 * between calls.
 */
using System;

namespace PimsReporting
{
    public interface IDataReader
    {
        bool Connect(String connectString);
        bool Connect();
        void Disconnect();
        bool IsConnected { get; }

        String ConnectString { get; set; }

        System.Data.OleDb.OleDbConnection DatabaseConnection { get; set; }

        String LastErrorString { get; }

        bool FillDataSet(string queryString, string tableName, ref System.Data.DataSet allData);
        void AddParameter(System.Data.IDataParameter parameter);
        void ClearParameters();

        int SelectCommandTimeout { get; set; }
    }
}
