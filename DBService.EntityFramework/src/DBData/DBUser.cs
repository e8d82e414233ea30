/*
 * A plain holder for a user's id, name, IP address and creation time, with no change notification.
 * The parameterless constructor fills in fixed defaults; the other constructor takes the name,
 * address and time.
 */
using System;

namespace DBService.DBData
{
    public class DBUser
    {
        #region fields

        private int _userId;
        private string _name;
        private string _ipAddress;
        private DateTime _createTime;
        #endregion

        #region properties
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId
        { 
            get => _userId; 
            set => _userId = value; 
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string Name 
        {
            get => _name; 
            set => _name = value; 
        }

        /// <summary>
        /// IP地址
        /// </summary>
        public string IpAddress 
        { 
            get => _ipAddress; 
            set => _ipAddress = value; 
        }

        /// <summary>
        /// 操作时建
        /// </summary>
        public DateTime CreateTime 
        {
            get => _createTime; 
            set => _createTime = value; 
        }
        #endregion

        #region constructor
        public DBUser() 
        {
            // Defaults: int.MaxValue as the id, an empty name, the loopback address, and the local
            // clock time at construction.
            UserId = int.MaxValue;
            Name = string.Empty;
            IpAddress = "127.0.0.1";
            CreateTime = DateTime.Now;
        }

        /// <summary>
        /// 不提供id以及主键连接(数据库表为DbUser)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ipAdress"></param>
        /// <param name="time"></param>
        public DBUser(string name, string ipAdress, DateTime time)
        {
            // UserId is not set here, so it keeps the int default of 0 rather than the
            // int.MaxValue set by the parameterless constructor.
            Name = name;
            IpAddress = ipAdress;
            CreateTime = time;
        }
        #endregion
    }
}
