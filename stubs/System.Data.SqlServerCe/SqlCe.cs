// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe), which does not run here: only the
// members that the DAL (DBService/src/DAL) uses, handing on to SQLite through Mono.Data.Sqlite
// (Debian's libsqlite3). The database file is an SQLite file made from DBService.Schema.sql.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message) : base(message)
        {
        }
    }

    public class SqlCeConnection : IDisposable
    {
        private readonly SqliteConnection _connection;

        public SqlCeConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object dataSource;
            // Only Data Source is read, and every other keyword of the connection string, such as
            // Password, is dropped, where SQL Server Compact honours them. A missing Data Source
            // gives an empty path, which Open then refuses.
            DataSource = builder.TryGetValue("Data Source", out dataSource) ? (string)dataSource : string.Empty;
            var sqlite = new DbConnectionStringBuilder();
            sqlite["Data Source"] = DataSource;
            sqlite["Version"] = 3;
            _connection = new SqliteConnection(sqlite.ConnectionString);
        }

        public string DataSource { get; private set; }

        public ConnectionState State
        {
            get { return _connection.State; }
        }

        internal SqliteConnection Inner
        {
            get { return _connection; }
        }

        /// <summary>
        /// Like SQL Server Compact, a missing file is an error (SQLite would make a new empty one).
        /// </summary>
        public void Open()
        {
            if (!File.Exists(DataSource))
            {
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + DataSource + " ]");
            }
            _connection.Open();
        }

        public void Close()
        {
            _connection.Close();
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }

    public class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    public class SqlCeParameterCollection : List<SqlCeParameter>
    {
        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlCeParameter(parameterName, value);
            Add(parameter);
            return parameter;
        }
    }

    public class SqlCeCommand
    {
        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            Parameters = new SqlCeParameterCollection();
        }

        public string CommandText { get; set; }

        public SqlCeConnection Connection { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public SqlCeDataReader ExecuteReader()
        {
            // CommandText goes to SQLite unchanged, so SQL Server Compact syntax that SQLite
            // lacks, such as SELECT TOP, fails here where the real provider would run it.
            var command = new SqliteCommand(CommandText, Connection.Inner);
            foreach (var parameter in Parameters)
            {
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
            }
            return new SqlCeDataReader(command);
        }
    }

    public class SqlCeDataReader : IDisposable
    {
        private readonly SqliteCommand _command;
        private readonly SqliteDataReader _reader;

        internal SqlCeDataReader(SqliteCommand command)
        {
            _command = command;
            _reader = command.ExecuteReader();
        }

        public int FieldCount
        {
            get { return _reader.FieldCount; }
        }

        public bool Read()
        {
            return _reader.Read();
        }

        public string GetName(int ordinal)
        {
            return _reader.GetName(ordinal);
        }

        public object GetValue(int ordinal)
        {
            return _reader.GetValue(ordinal);
        }

        public bool IsDBNull(int ordinal)
        {
            return _reader.IsDBNull(ordinal);
        }

        public void Dispose()
        {
            _reader.Dispose();
            _command.Dispose();
        }
    }
}
