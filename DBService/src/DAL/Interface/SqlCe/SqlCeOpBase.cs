using System;
using System.Data.SqlServerCe;

namespace XMLStudio.DBService.DAL.Interface.SqlCe
{
    /// <summary>
    /// The connection to the model database file (SQL Server Compact). Connect only names the
    /// file; SqlCeQueryOp opens it on the first query, so a missing file is reported there.
    /// </summary>
    public class SqlCeOpBase : IDisposable
    {
        internal SqlCeConnection Connection { get; private set; }

        /// <summary>
        /// Closes the file connected before, if any, and connects to the file at path.
        /// </summary>
        public void Connect(string path)
        {
            Dispose();
            Connection = new SqlCeConnection("Data Source=" + path);
        }

        public void Dispose()
        {
            if (Connection != null)
            {
                Connection.Dispose();
                Connection = null;
            }
        }
    }
}
