/*
 * Plain user record with no change notification; the parameterless constructor fills placeholder
 * values: UserId at int.MaxValue, an empty name, the loopback address and the current local time.
 */
using System;

namespace DBService.DBData
{
    /// <summary>
    /// 用户表(buser)实体类
    /// </summary>
    public class DBUser
    {
        #region 属性

        #region Property

        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 用户ip地址
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// 用户创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        #endregion

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public DBUser()
        {
            UserId = int.MaxValue;
            Name = string.Empty;
            IpAddress = "127.0.0.1";
            CreateTime = DateTime.Now;
        }

        /// <summary>
        /// UserId is not assigned here, so it keeps the int default of 0 rather than the
        /// int.MaxValue the other constructor sets.
        /// </summary>
        public DBUser(string name, string ipAdress, DateTime time)
        {
            this.Name = name;
            this.IpAddress = ipAdress;
            this.CreateTime = time;
        }

        #endregion

    }
}
