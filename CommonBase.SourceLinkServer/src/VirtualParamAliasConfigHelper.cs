/*
 * Loads the mapping between register parameters and virtual parameters from an XML file in the
 * application's base directory when the helper is constructed, and exposes it through Config. Load
 * problems are only logged, so Config then holds the newly constructed default object rather than
 * null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using DotNet.Log4Net.LogBuilder;
using CommonBase.CommonLib;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 辅助类
    /// </summary>
    internal class VirtualParamAliasConfigHelper : InstanceBase<VirtualParamAliasConfigHelper>
    {
        #region 变量

        /// <summary>
        /// 配置文件目录
        /// </summary>
        private const string xmlFilePath = @"VirtualParamAliasConfig.config";

        /// <summary>
        /// 寄存器参数-虚拟参数映射关系
        /// </summary>
        private VirtualParamAliasConfig _config = new VirtualParamAliasConfig();

        #endregion

        #region 公共属性

        /// <summary>
        /// 寄存器参数-虚拟参数映射关系
        /// </summary>
        public VirtualParamAliasConfig Config
        {
            get
            {
                return _config;
            } 
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 辅助类构造函数
        /// </summary>
        public VirtualParamAliasConfigHelper()
        {
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
            // A missing file is logged but loading still runs; the reader then throws inside the
            // try, and that failure is logged as well.
            if (!File.Exists(filePath))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", filePath));
            }

            try
            {
                using (StreamReader streamReader = new StreamReader(filePath))
                {
                    // Nested types of VirtualParamAliasConfig are passed as extra types so the
                    // serializer can read them. If Deserialize throws, the assignment is skipped
                    // and _config keeps its default.
                    XmlSerializer xmlDes = new XmlSerializer(typeof(VirtualParamAliasConfig),
                        typeof(VirtualParamAliasConfig).GetNestedTypes());
                    _config = (VirtualParamAliasConfig)xmlDes.Deserialize(streamReader);
                }
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error("VirtualParamAliasConfigHelper error : " + e.Message);
            }
        }

        #endregion
    }
}
