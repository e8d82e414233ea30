/*
 * Loads the batch-add settings from an XML file once and answers which block ids have a custom add
 * rule. The singleton's constructor reads TableRowAddHandleConfig.config from
 * SerializeConfigDirectory, or from the application base directory when that is null, and keeps
 * the result for the life of the process. A failure is logged and leaves an empty configuration
 * with IsSuccessLoaded set to false.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.TableAddHandle
{
    public class SerializeRowAddHandleConfig
    {
        private static SerializeRowAddHandleConfig _instance = null;
        private static object _thisLock = new object();
        private const string xmlFilePath = "TableRowAddHandleConfig.config";


        /// <summary>
        /// 配置文件路运行路径下查找
        /// </summary>
        public static string SerializeConfigDirectory;


        /// <summary>
        /// 获得实例
        /// </summary>
        public static SerializeRowAddHandleConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                            _instance = new SerializeRowAddHandleConfig();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Starts as an empty configuration whose CustomAddItems is null, so if loading fails every
        /// block lookup reports no custom item.
        /// </summary>
        private TableRowAddHandleConfig _config = new TableRowAddHandleConfig();
        /// <summary>
        /// 反序列化配置文件
        /// </summary>
        private SerializeRowAddHandleConfig()
        {
            try
            {
                // SerializeConfigDirectory is read only here, so it must be set before the first
                // access to Instance; later changes have no effect.
                string path = Path.Combine(SerializeConfigDirectory ?? AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
                // A missing file is raised as an exception so it reaches the same logging path as
                // a parse error.
                if (!File.Exists(path))
                    throw new Exception(string.Format("Can not find the '{0}' file!", xmlFilePath));

                using (StreamReader sr = new StreamReader(path))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(TableRowAddHandleConfig), typeof(TableRowAddHandleConfig).GetNestedTypes());
                    _config = xs.Deserialize(sr) as TableRowAddHandleConfig;
                }
                IsSuccessLoaded = true;
            }
            catch (Exception err)
            {
                LogBuilder.Logger.Error("SerializeRowAddHandleConfig error : " + err.Message);
                IsSuccessLoaded = false;
            }
        }

        /// <summary>
        /// 获得配置
        /// </summary>
        public TableRowAddHandleConfig Config
        {
            get { return _config; }
        }

        /// <summary>
        /// 配置文件加载成功
        /// </summary>
        public bool IsSuccessLoaded { get; set; }


        /// <summary>
        /// 判断先加载的批量添加设置中是否存在此塊号
        /// </summary>
        /// <param name="blockId"></param>
        public bool ExistBatchAddItem(int blockId)
        {
            // Returns false when the configuration or its item list is null or empty, which also
            // covers a failed load.
            if (Config == null || Config.CustomAddItems == null || !Config.CustomAddItems.Any())
                return false;
            if (Config.CustomAddItems.Exists(i => i.BlockId == blockId))
                return true;
            return false;
        }


        /// <summary>
        /// 获得先加载的批量添加设置中的信息
        /// </summary>
        /// <param name="blockId">塊号</param>
        /// <returns></returns>
        public CustomAddItem FirstBatchAddItem(int blockId)
        {
            if (!ExistBatchAddItem(blockId))
                return null;
            // When several items share a block id, the first one in file order is returned.
            return Config.CustomAddItems.FirstOrDefault(i => i.BlockId == blockId);
        }
    }
}
