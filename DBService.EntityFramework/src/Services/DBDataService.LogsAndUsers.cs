/*
 * Keeps an in-memory list of users and writes users and operation logs through one entity context
 * held in a static field, converting with DbDataConvert. Log count and page queries are built as
 * raw SQL: an integer filter equal to int.MinValue is left out, the search text is passed as query
 * parameters, and a page is taken by excluding the ids of the rows before it. LoadResult carries a
 * success flag and the exceptions gathered during a load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using DBService.DBData;
using DBService.Entities;
using DBService.DBData.LinkRelationOnly;
using DBService.DBData.LinkRelationFullInfo;
using DBService.Common;
using System.Data.Entity;
using DBService.DBData.ModelNumber;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace DBService.Services
{
    public partial class DBDataService : DBData.DBCoreData
    {
    }


    public class ModelNumberRuleTypeInfo
    {
        #region ProductTypeList
        private ObservableCollection<string> _producttypelist = new ObservableCollection<string>();

        public ObservableCollection<string> ProductTypeList
        {
            get { return _producttypelist; }
            set { _producttypelist = value; }
        }
        #endregion


        #region ModelTypeList
        private ObservableCollection<string> _modeltypelist = new ObservableCollection<string>();

        public ObservableCollection<string> ModelTypeList
        {
            get { return _modeltypelist; }
            set { _modeltypelist = value; }
        }
        #endregion
    }
    public class DBLogService
    {
        private static readonly XMLStudioDataEntities Entities = XMLStudioDataEntities.GetInstance();
        private static DBLogService _dbLogService;
        private List<DBUser> _dbUsers;

        public List<DBUser> DBUsers
        {
            get { return _dbUsers; }
            set { _dbUsers = value; }
        }
        public static DBLogService GetDataService()
        {
            if (_dbLogService == null)
                _dbLogService = new DBLogService();

            return _dbLogService;
        }

        private DBLogService()
        {
            DBUsers = new List<DBUser>();
        }

        /// <summary>
        /// Returns DB_NoData when the User table has no rows, and in that case DBUsers keeps its
        /// old contents because the clear comes after the check. Otherwise the list is rebuilt from
        /// every row read by raw SQL, and null rows are skipped.
        /// </summary>
        public int LoadUsers()
        {
            if (!Entities.UserEntities.Any())
                return DBErrorCode.DB_NoData;

            DBUsers.Clear();
            List<UserEntity> userEntities = Entities.Database.SqlQuery<UserEntity>("select *from [User]").ToList();
            foreach (UserEntity userEntity in userEntities)
            {
                if (userEntity == null)
                    continue;

                DBUser dbUser = DbDataConvert.Convert(userEntity);
                DBUsers.Add(dbUser);
            }

            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// Returns DB_OBJECT_INVALID without touching the database when conversion gives null. On
        /// success the generated user_id is written back into the caller's object and the user is
        /// appended to DBUsers. Any failure is logged and rethrown as an ArgumentException carrying
        /// the original message.
        /// </summary>
        public int AddUser(ref DBUser user)
        {
            try
            {
                UserEntity entity = DbDataConvert.Convert(user);
                if (entity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                Entities.UserEntities.Add(entity);
                try
                {
                    Entities.SaveChanges();
                }
                catch
                {
                    // Detaches the unsaved entity so a later SaveChanges on the static context
                    // does not try to insert it again.
                    Entities.UserEntities.Remove(entity);
                    throw;
                }

                user.UserId = entity.user_id;
                DBUsers.Add(user);

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                throw new ArgumentException("[Error]AddUser exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike AddUser, failures here are logged and reported as DB_UNKNON_EXCEPTION rather than
        /// thrown. On success the generated operate_log_id is copied into the log.
        /// </summary>
        public int AddOperateLog(DBOperateLog log)
        {
            try
            {
                OperateLogEntity entity = DbDataConvert.Convert(log);
                if (entity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                Entities.OperateLogEntities.Add(entity);
                Entities.SaveChanges();

                log.OperateLogId = entity.operate_log_id;

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        /// Counts logs matching the same filters LoadLogs uses, and returns 0 when the table is
        /// empty. Pass int.MinValue for bussinessType, user or version to skip that filter, and
        /// pass issearchalltime as true to ignore the times.
        /// </summary>
        public int LoadLogsCount(int bussinessType, int user, string strSearch, DateTime starTime, DateTime endTime, int version, bool issearchalltime)
        {
            if (!Entities.OperateLogEntities.Any())
                return 0;
            string queryCountStrig = string.Format("select count(*) from operateLog where 1=1 ");
            if (FormatIntConditon(bussinessType) != string.Empty)
                queryCountStrig += string.Format("and business_type = '{0}' ", FormatIntConditon(bussinessType));
            if (FormatIntConditon(user) != string.Empty)
                queryCountStrig += string.Format("and user_id = '{0}' ", FormatIntConditon(user));
            if (FormatIntConditon(version) != string.Empty)
                queryCountStrig += string.Format("and dbversion_id = '{0}' ", FormatIntConditon(version));
            if (!issearchalltime)
            {
                // The format keeps the date, hour and minute and fixes the seconds, so the range
                // covers whole minutes: a start of 10:05:30 becomes 10:05:00 and an end of
                // 10:07:10 becomes 10:07:59.
                queryCountStrig += string.Format("and operate_time between '{0}' and '{1}' ", starTime.ToString("yyy-MM-dd HH:mm:00"), endTime.ToString("yyy-MM-dd HH:mm:59"));
            }
            // {0} and {1} stay as placeholders that SqlQuery binds to the arguments below. {0} is
            // the search text wrapped in % for LIKE, and {1} is the raw text compared with data_id
            // only when it is an integer. A null search becomes "%%", which matches every non-null
            // value.
            if (RegexHelper.IsInt(strSearch))
            {
                queryCountStrig += "and (data_id = {1} or data_name like {0} or operate_detail like {0}) ";
            }
            else
            {
                queryCountStrig += "and  (data_name like {0} or operate_detail like {0}) ";
            }
            List<int> count = Entities.Database.SqlQuery<int>(queryCountStrig, "%" + strSearch + "%", strSearch ?? string.Empty).ToList();
            if (!count.Any())
                return 0;
            return count.FirstOrDefault();
        }

        /// <summary>
        /// Returns page currentPage, counted from 1, of the matching logs, or null instead of an
        /// empty list when the table has no rows at all.
        /// </summary>
        public List<DBOperateLog> LoadLogs(int currentPage, int PageSize, int bussinessType, int user, string strSearch, DateTime starTime, DateTime endTime, int version, bool issearchalltime)
        {
            if (!Entities.OperateLogEntities.Any())
                return null;
            // Example: page 3 with PageSize 20 skips 40 rows, and page 1 skips 0.
            int skipCount = PageSize * (currentPage - 1);
            string queryTakeString = string.Empty;
            if (FormatIntConditon(bussinessType) != string.Empty)
                queryTakeString += string.Format("and business_type = '{0}' ", FormatIntConditon(bussinessType));
            if (FormatIntConditon(user) != string.Empty)
                queryTakeString += string.Format("and user_id = '{0}' ", FormatIntConditon(user));
            if (FormatIntConditon(version) != string.Empty)
                queryTakeString += string.Format("and dbversion_id = '{0}' ", FormatIntConditon(version));
           
            if (RegexHelper.IsInt(strSearch))
            {
                queryTakeString += "and (data_id = {1} or data_name like {0} or operate_detail like {0}) ";
            }
            else
            {
                queryTakeString += "and (data_name like {0} or operate_detail like {0}) ";
            }
            if (!issearchalltime)
            {
                // The ordering clause rides on the time range, so when issearchalltime is true no
                // order by is added.
                queryTakeString += string.Format("and operate_time between '{0}' and '{1}' order by operate_time ", starTime.ToString("yyy-MM-dd HH:mm:00"), endTime.ToString("yyy-MM-dd HH:mm:59"));
            }

            // queryTakeString is inserted as a format argument, so its {0} and {1} pass through
            // unchanged to SqlQuery. The same filters apply to the inner query that picks the
            // skipped ids and to the outer query that takes the next PageSize rows.
            string queryString = string.Format("select top {0} * from operateLog where operate_log_id not in (select top {1} operate_log_id from operateLog where 1 = 1  {2} ) {2}", PageSize, skipCount, queryTakeString);

            List<OperateLogEntity> logEntitys = Entities.Database.SqlQuery<OperateLogEntity>(queryString, "%" + strSearch + "%", strSearch ?? string.Empty).ToList();
             
            List<DBOperateLog> logs = new List<DBOperateLog>();
 
            foreach (OperateLogEntity logEntity in logEntitys)
            {
                if (logEntity == null)
                    continue;

                DBOperateLog dbLog = DbDataConvert.Convert(logEntity);
                logs.Add(dbLog);
            }
            
            return logs;
        }

        /// <summary>
        /// Every element is a key whose value is type; a repeated element keeps one entry.
        /// </summary>
        private Dictionary<int, int> ListToDictionary(int type,List<int> listParam)
        {
            Dictionary<int, int> dicData = new Dictionary<int, int>();
            if (listParam == null)
                return dicData;
            foreach (int key in listParam)
            {
                dicData[key] = type;
            }
            return dicData;
        }
        /// <summary>
        /// Wraps each element's ToString in single quotes and joins them with commas, e.g. [1, 2,
        /// 3] gives '1','2','3'; a null list gives an empty string. The comma is left off for an
        /// element whose IndexOf is the last position.
        /// </summary>
        private string FormatListToSelectIn<T>(List<T> paramList)
        {
            string sret = string.Empty;
            if (paramList == null)
                return sret;
            int totalCount=paramList.Count;
            foreach (T param in paramList)
            {
                sret += "'"+param.ToString() + "'";
                if (paramList.IndexOf(param) == totalCount - 1)
                    continue;
                sret += ",";
            }
            return sret;
        }
        /// <summary>
        /// int.MinValue yields an empty string, which callers test to drop the clause. Any other
        /// value yields its decimal text, e.g. 5 gives "5".
        /// </summary>
        private string FormatIntConditon(int param)
        {
            string sret = string.Empty;
            if(param == int.MinValue)
                return sret;
            return  sret = param.ToString();
        }
    
  

    }
    public class LoadResult
    {
        public bool IsLoadSuccess
        {
            get; 
            set;
        }

        public System.Collections.Concurrent.ConcurrentBag<Exception> ExceptionDetails
        {
            get;
            set;
        }
        /// <summary>
        /// A load starts as successful with an empty ConcurrentBag, which accepts adds from several
        /// threads at once.
        /// </summary>
        public LoadResult()
        {
            IsLoadSuccess = true;
            ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception>();
        }
    }
}
