using System;
using System.Globalization;
using DBService.Common;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace DBService.DBData.LinkRelationOnly
{
    /// <summary>
    /// Version stamp kept as one text field of the form "version@date".
    /// </summary>
    public class CpsVersionData :XmlStudioPropertyChanged
    {
        private string _cpsVersion = default(string);
        private DateTime _time = default(DateTime);

        public CpsVersionData()
        {
            CpsVersion = string.Empty;
            // A new stamp defaults to an empty version and the current local time.
            Time = DateTime.Now;
        }
        
        public void Copy(CpsVersionData sourceCpsVersionData)
        {
            if (sourceCpsVersionData == null)
            { return; }
            CpsVersion = sourceCpsVersionData.CpsVersion;
            Time = sourceCpsVersionData.Time;
        }

        /// <summary>使用cps版本显示</summary>
        public string CpsVersion
        {
            get { return _cpsVersion; }
            set
            {
                _cpsVersion = value;
                RaisePropertyChanged("CpsVersion");
            }
        }

        /// <summary>使用时间</summary>
        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }

        /// <summary>
        /// 获取保存至sql数据库的字符串
        /// 该函数应当只用于保存至对应字段的时候
        /// </summary>
        /// <returns></returns>
        public string GetStoreString()
        {
            // Only the short date is stored, in the invariant culture's format, so the time of day
            // is lost on a save and read cycle.
            string dataString = Time.ToString("d", CultureInfo.InvariantCulture);
            // A version containing '@' would split wrongly when read back, since SetCpsVersionData
            // takes only the text before the first '@' as the version.
            string result = string.Format("{0}@{1}", CpsVersion, dataString);
            return result;
        }

        /// <summary>
        /// 设置cpsVersion和时间
        /// </summary>
        /// <param name="cpsVersionString">要设置的字符串</param>
        public void SetCpsVersionData(string cpsVersionString)
        {
            try
            {
                // Text with no '@' leaves one part, so indexing the second part throws and is
                // logged and rethrown; a null string throws the same way.
                string[] splitString = cpsVersionString.Split('@');
                // The date is parsed in the culture GetStoreString writes before CpsVersion is set,
                // so a bad date leaves both the version and the time unchanged.
                DateTime time = DateTime.Parse(splitString[1], CultureInfo.InvariantCulture);
                CpsVersion = splitString[0];
                Time = time;
            }
            catch (Exception exception)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", exception));
                // Rethrowing the caught object replaces its original stack trace with this line.
                throw exception;
            }
        }
    }
}
