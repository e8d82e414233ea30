/*
 * Routes row adding and duplicate-row checks for table blocks to either a block-specific handler
 * or a shared default. The singleton's constructor finds every concrete ITableRowAdd and
 * IRowRepeatData type in an assembly, creates one of each and keys it by its BlockId. Requests for
 * a block with no entry go to TableRowAddHandleBase or RowRepeatDataBase. Duplicate checks read
 * the block's custom add rule, if any, from SerializeRowAddHandleConfig to decide which parameters
 * form unique groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using System.Reflection;

namespace WELRITO.TableAddHandle
{
    //使用特定的方法 获得不重复的数据 重点
    //如为了得到RID遍历所有的ProductFile去获得ParamValue 
    //Begin：最大值小于65535 为了非法的值 可能这个文件夹内部没有数据 但是另外的文件内部会有数据
    internal enum SpecialHandleParam
    {
        //常规呼叫ID
        ConventionalCallID = 73,
        //常规无线电IDRID
        ConventionalRadioID = 116,
        //集群无线电ID
        TrunkingRadioID = 847,
        //集群个呼
        TrunkingPrivateCallID = 283,
        //集群PSTN
        TrunkingPrivatePhoneNum = 1644,
        //集群群呼
        TrunkingGroupCallID = 291,
        //MPT个呼
        MPTPrivateCallID = 2971,
        //MPT群呼ID
        MPTGroupCallID = 2974,
    }


    //最大值大于65535 获得不重复的方法 重点
    //此塊中不存在则判断 此塊 获得lis塊（template一个Block内部不存在） 而非遍历所有的ProductFile
    internal enum SpecialHandleBlock
    {
        //数字信道
        DigitalChannel = 1,
        //模拟信道
        AnalogChannel = 4,
        //紧急呼叫契约
        CommonContacts = 3,
        //集群个呼契约
        TrunkingPrivateCallContacts = 546,
        //集群电话契约
        MPTPrivateCallContacts = 723,
        //密钥列表
        EncryptKeyList = 897,
        //集群群呼契约
        MPTGroupCallContacts = 724
    }


    public class TableRowAddHandleServer
    {
        private static TableRowAddHandleServer _instance = null;
        private static object _thisLock = new object();
        /// <summary>
        /// Fallback handlers used when no block-specific one is registered.
        /// </summary>
        private TableRowAddHandleBase _tableBatchAddLinkBase = new TableRowAddHandleBase();
        private RowRepeatDataBase _rowRepeatDataBase = new RowRepeatDataBase();
        /// <summary>
        /// Handlers keyed by BlockId. TableRowAddHandleBase itself implements ITableRowAdd and is
        /// not abstract, so it is also created here under key 0, a key GetNewTableRowData never
        /// looks up because it rejects blockId &lt;= 0.
        /// </summary>
        private Dictionary<int, ITableRowAdd> _tableBatchAddLinks = new Dictionary<int, ITableRowAdd>();
        private Dictionary<int, IRowRepeatData> _rowRepeatDataLinks = new Dictionary<int, IRowRepeatData>();

        private TableRowAddHandleServer()
        {
            //实例化的特殊模块逻辑
            Assembly asm = Assembly.GetCallingAssembly();
            // Types are matched by the interface's full name and created through their public
            // parameterless constructor.
            asm.GetTypes().Where(x => x.GetInterface(typeof(ITableRowAdd).ToString()) != null).ToList().ForEach(x =>
            {
                if (!x.IsAbstract)
                {
                    ITableRowAdd tablebatch = Activator.CreateInstance(x) as ITableRowAdd;
                    if (tablebatch != null)
                        _tableBatchAddLinks.Add(tablebatch.BlockId, tablebatch);
                }
            });
            asm.GetTypes().Where(x => x.GetInterface(typeof(IRowRepeatData).ToString()) != null).ToList().ForEach(x =>
            {
                if (!x.IsAbstract)
                {
                    IRowRepeatData tablebatch = Activator.CreateInstance(x) as IRowRepeatData;
                    if (tablebatch != null)
                        _rowRepeatDataLinks.Add(tablebatch.BlockId, tablebatch);
                }
            });
        }

        /// <summary>
        /// 获得实例
        /// </summary>
        public static TableRowAddHandleServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The second null check inside the lock stops a waiting thread from building
                    // another instance after a different thread already built one.
                    lock (_thisLock)
                    {
                        if (_instance == null)
                            _instance = new TableRowAddHandleServer();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 判断blockId塊是否是批量添加方法中需要处理的塊
        /// </summary>
        public bool IsTableBatchAddLink(TemplateBase template, int blockId)
        {
            if (template == null)
                return false;

            TableParam table = TemplateBaseHelper.GetTable(template, blockId);
            if (table == null)
                return false;

            // Tables whose data template has virtual parameters are never treated as
            // batch-addable, whatever their flags say.
            if (table.DataTemplate.VirtualParams.Any())
                return false;

            // Any one of the three add flags is enough.
            return table.CanBatchAdd || table.CanAdd || table.CanCustomAdd;
        }

        /// <summary>
        /// 获得新增行的集合
        /// </summary>
        public List<RowItemParam> GetNewTableRowData(TemplateBase template, int blockId, int count)
        {
            List<RowItemParam> newRows = new List<RowItemParam>();
            // Invalid input or a block that is not batch-addable yields an empty list.
            if (template == null || blockId <= 0 || count <= 0)
                return newRows;

            //判断 blockid 是否为批量添加的塊
            if (!IsTableBatchAddLink(template, blockId))
                return newRows;

            //单独处理特定的块的添加行的方法
            if (_tableBatchAddLinks.ContainsKey(blockId))
                newRows = _tableBatchAddLinks[blockId].GetNewTableRowData(template, blockId, count);
            else
                newRows = _tableBatchAddLinkBase.GetNewTableRowData(template, blockId, count);


            return newRows;
        }

        /// <summary>
        /// 获得塊中已存在且与row数据重复的行数据
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="mes"></param>
        public List<int> GetRepeatRowDataIds(TableParam table, RowItemParam row, ref string mes, ref bool IsContinue)
        {
            List<int> repeatDatas = new List<int>();
            if (table == null || !table.RowParams.Any())
                return repeatDatas;

            // A row from a different block is never compared, so the result is empty.
            if (table.BlockID != row.BlockID)
                return repeatDatas;

            CustomAddItem customAdd = null;
            if (SerializeRowAddHandleConfig.Instance.ExistBatchAddItem(table.BlockID))
                customAdd = SerializeRowAddHandleConfig.Instance.FirstBatchAddItem(table.BlockID);

            //获得选中的唯一参数组合
            List<List<int>> uniqueItems = TableRowAddHelper.Instance.GetUniqueParamsConstruct(row, customAdd, true);
            // The unique parameter groups come from the row and the block's custom rule; with no
            // group there is nothing to compare, so no ids are returned. Otherwise mes and
            // IsContinue go by reference to the chosen handler so it can set them for the caller.
            if (!uniqueItems.Any())
                return repeatDatas;


            //使用唯一性信息检查重复的行数据

            if (_rowRepeatDataLinks.ContainsKey(table.BlockID))
                repeatDatas = _rowRepeatDataLinks[table.BlockID].GetRepeatRowDataIds(table, row, uniqueItems, ref mes, ref IsContinue);
            else
                repeatDatas = _rowRepeatDataBase.GetRepeatRowDataIds(table, row, uniqueItems, ref mes, ref IsContinue);


            return repeatDatas;
        }

        /// <summary>
        /// 字段value与row中字段value相等的多条记录的IDs
        /// 重复存储了 有点浪费资源
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public List<int> GetExistRowDataIds(TableParam table, RowItemParam row)
        {
            List<int> existRowIds = new List<int>();
            if (table == null || !table.RowParams.Any())
                return existRowIds;

            if (table.BlockID != row.BlockID)
                return existRowIds;

            List<int> paramIds = new List<int>();
            foreach (var param in row.GetParamList())
            {
                // Only visible identity parameters that do not allow duplication are candidates.
                if (!param.IsDuplication && param.IsIdentity && param.Visiable)
                    paramIds.Add(param.Id);
            }
            if (!paramIds.Any())
                return existRowIds;

            CustomAddItem customAdd = null;
            if (SerializeRowAddHandleConfig.Instance.ExistBatchAddItem(table.BlockID))
                customAdd = SerializeRowAddHandleConfig.Instance.FirstBatchAddItem(table.BlockID);


            //过滤掉组合中的参数
            IEnumerable<int> uniqueValue = TableRowAddHelper.Instance
                .GetUniqueParamsConstruct(row, customAdd, true)
                .SelectMany(p => p);
            // Parameters that belong to a unique group are removed from the candidates. For
            // example, candidates 5, 7 and 9 with a group {7, 9} leave only 5.
            if (uniqueValue.Any())
            {
                // The index advances only when nothing was removed, because RemoveAt shifts the
                // next element into position i.
                for (int i = 0; i < paramIds.Count; )
                {
                    if (uniqueValue.Contains(paramIds[i]))
                        paramIds.RemoveAt(i);
                    else
                        i++;
                }
            }


            List<List<int>> tempIDs = new List<List<int>>();
            // Each remaining parameter becomes its own one-element group for the repeat check, so
            // [5, 8] becomes [[5], [8]].
            paramIds.ForEach(p => tempIDs.Add(new List<int>() { p }));

            string mes = string.Empty;
            bool IsContinue = false;

            // This always uses the shared RowRepeatDataBase, not a block-specific checker, and the
            // message and continue flag it sets are discarded.
            existRowIds = _rowRepeatDataBase.GetRepeatRowDataIds(table, row, tempIDs, ref mes, ref IsContinue);
            return existRowIds;
        }
    }
}
