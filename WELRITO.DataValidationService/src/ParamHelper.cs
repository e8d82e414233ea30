/*
 * Classifies a parameter id into a parameter kind and caches the answer per id in one shared,
 * lazily created instance. Negative ids are row parameters and need no database lookup. Other ids
 * are classified by the block type of the block that owns them, looked up through the database
 * adapter. A one-dimension block named on the one-dimension side of a 2-D link makes a table
 * attach parameter. An id whose block is not found, or whose block type is outside 0 to 3, yields
 * null, and that null is cached too.
 */
using System.Collections.Generic;
using DBService.DBData;
using WELRITO.DataBaseService;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 参数帮助类
    /// </summary>
    internal class ParamHelper
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static ParamHelper _instance = null;

        /// <summary>
        /// 线程锁
        /// </summary>
        private static object _thisLock = new object();

        /// <summary>
        /// 参数类型字典
        /// </summary>
        private readonly Dictionary<int, ParamType?> _paramTypes = new Dictionary<int, ParamType?>();

        /// <summary>
        /// 初始化一个<see cref="ParamHelper" />类型的实例
        /// </summary>
        private ParamHelper()
        {
            
        }

        /// <summary>
        /// 获取ParamHelper的单体对象
        /// </summary>
        public static ParamHelper Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while the instance is still
                // missing, and the inner test stops a second creation by a thread that waited on
                // the lock.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ParamHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 根据参数Id获取参数的类型
        /// </summary>
        public ParamType? GetParamType(int paramId)
        {
            // A cached null counts as found, so an id that could not be resolved is not looked up
            // again.
            if (_paramTypes.ContainsKey(paramId))
            {
                return _paramTypes[paramId];
            }
            ParamType? paramType = null;
            // Example: id -15 returns RowParam without touching the database.
            if (paramId < 0)
            {
                paramType = ParamType.RowParam;
            }
            else
            {
                DBBlock dBBlock = DataBaseAdapter.Instance.FindBlockByParamId(paramId);
                if (dBBlock != null)
                {
                    int blockType = dBBlock.BlockType;
                    // Block type 0 gives a common parameter; types 1 and 3 give a table attach
                    // parameter when linked and a row parameter otherwise; type 2 gives a row
                    // parameter.
                    switch (blockType)
                    {
                        case 0:
                            paramType = ParamType.CommonParam;
                            break;
                        case 1:
                        case 3:
                            // Example: a type 1 block with id 7 becomes TableAttachParam only if
                            // some 2-D link names 7 as its OneDimenBlockId.
                            if (DataBaseAdapter.Instance.Table2DLinkDatas.Exists(p => p.OneDimenBlockId == dBBlock.Id))
                            {
                                paramType = ParamType.TableAttachParam;
                            }
                            else
                            {
                                paramType = ParamType.RowParam;
                            }
                            break;
                        case 2:
                            paramType = ParamType.RowParam;
                            break;
                    }
                }
            }
            // Add is reached only after the ContainsKey miss, so each id is stored once.
            _paramTypes.Add(paramId, paramType);
            return paramType;
        }
    }
}
