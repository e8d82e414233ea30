/*
 * Lazily creates one shared instance whose private constructor reads a WPF resource dictionary,
 * parses each key as hexadecimal into an integer code and stores the key's value under that code.
 * GetErrorCodeMessage then looks a code up and passes the stored string to LanguagePackage.FindKey
 * for its localized text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DotNet.Language;

namespace WELRITO.ErrorService
{
    /// <summary>
    /// 错误代码服务提供对象
    /// </summary>
    public class ErrorCodeServer
    {
        #region 静态成员

        /// <summary>
        /// ErrorCodeServer实例对象
        /// </summary>
        private static ErrorCodeServer _instance = null;
        /// <summary>
        /// 同步锁定对象
        /// </summary>
        private static object _thisLock = new object();
        /// <summary>
        /// 单件模式提供实例对象
        /// </summary>
        public static ErrorCodeServer Instance
        {
            get
            {
                // The outer check skips locking once the instance is built; the inner check stops
                // two threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ErrorCodeServer();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region 构造函数

        private ErrorCodeServer()
        {
            // If this throws, _instance stays null and the next Instance call tries again. For
            // example, keys "1A" and "001A" both parse to 26, so the second Add fails.
            LoadErrorCodeConfig();
        }

        #endregion

        #region 私有成员

        /// <summary>
        /// Filled once during construction, with key "10000" stored under 65536 for example, and
        /// only read afterwards.
        /// </summary>
        private Dictionary<int, string> _errorMessages = new Dictionary<int, string>();

        #endregion

        #region 私有方法

        /// <summary>
        /// 加载配置文件
        /// </summary>
        private void LoadErrorCodeConfig()
        {
            // 加载资源字典
            var resourceDict = new ResourceDictionary() { Source = new Uri("pack://application:,,,/WELRITO.ErrorService;component/resource/ErrorCode.xaml", UriKind.Absolute) };

            // 配置信息解析和保存
            foreach (var key in resourceDict.Keys)
            {
                // 代码遵守16进制数
                var code = Convert.ToInt32(key.ToString(), 16);

                // 保存到内部错误代码字典中
                _errorMessages.Add(code, resourceDict[key].ToString());
            }
        }

        #endregion

        #region 公开方法
        /// <summary>
        /// 根据错误代码获取错误信息
        /// </summary>
        /// <param name="errorCode">错误代码</param>
        /// <returns>错误信息</returns>
        public string GetErrorCodeMessage(int errorCode)
        {
            // 如果字典为空
            if (_errorMessages == null)
            {
                return string.Empty;
            }

            // 如果字典中不包含该错误代码, 返回空
            if (!_errorMessages.ContainsKey(errorCode))
            {
                // An unknown code returns empty rather than throwing, before FindKey is reached.
                return string.Empty;
            }

            // 返回错误代码的多语言
            return LanguagePackage.FindKey(_errorMessages[errorCode]);
        }

        #endregion
    }
}
