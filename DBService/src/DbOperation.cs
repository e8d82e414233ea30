/*
 * Holds one SQL CE connection object and its query object behind a lazily created shared instance.
 * Its constructor connects with the static ConnectionPath, so that path must be set before the
 * first GetInstance call.
 */
using XMLStudio.DBService.DAL.Interface.SqlCe;

namespace DBService
{
    /// <summary>
    /// 数据库操作类（单例模式）
    /// </summary>
    public class DbOperation : System.IDisposable
    {
        SqlCeOpBase CeDb;
        public static string ConnectionPath;
        public SqlCeQueryOp Query { get; private set; }
        static DbOperation _dbOperation = null;


        public static DbOperation GetInstance()
        {
            if (_dbOperation == null)
            {
                _dbOperation = new DbOperation();
            }
            return _dbOperation;
        }

        /// <summary>
        /// Public, so callers can also make separate instances, each with its own SqlCeOpBase.
        /// </summary>
        public DbOperation()
        {
            CeDb = new SqlCeOpBase();
            CeDb.Connect(ConnectionPath);
            Query = new SqlCeQueryOp(CeDb);
        }

        /// <summary>
        /// Connects this instance to the file at path, closing the one connected before.
        /// </summary>
        public void Connect(string path)
        {
            CeDb.Connect(path);
        }

        public void Dispose()
        {
            if (CeDb != null)
            {
                CeDb.Dispose();
            }
        }
    }
}
