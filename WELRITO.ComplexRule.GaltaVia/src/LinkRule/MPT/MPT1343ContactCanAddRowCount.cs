/*
 * Works out how many more rows the table of the block found through initiative entry index 9 may
 * take, and sets that count on the table. It runs only during initialization, and only when the
 * block being queried is that same table. Initiative entries are looked up by fixed index to find
 * block ids and parameter ids. The system-type value then decides where the target row total comes
 * from. The count is set through SetCanAddRowsCount, and the method returns null on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// 【MPT1343】主导参数“忽略计费方式”参数或“制式类型1”参数变化时，引起被动块“可以增行行数”属性变化（根据忽略计费方式和XN制式类型1，取值发生变化）共享（三参数和全参数）
    /// 复合条件：被动参数忽略计费方式对应的“值”等于“1”且被动参数制式类型1对应的“值”等于“0”或“2”
    /// 判断增行行数依据：    （1）“主设备-MPT制式类型”为“1”，且When复合条件：“MPT1343/MPT1344_LTE小区属性表“忽略计费方式”对应的“值”等于“1”且“XN制式类型1”对应的“值”等于“0”或“2”；则 then  属性“可以增行数”值=主导绑定参数“MPTCPSX_XN局向标识表_系统内目的局向数V5”对应的“值” 的积=128的整数倍
    /// （2）“主设备-MPT制式类型”为“1”，且当复合条件不成立时；则 属性“可以增行数”值=属性最大行数值（如1000行）- 已有实例行数
    /// （3）“主设备-MPT制式类型”为“0”，则 属性“可以增行数”值=属性最大行数值（如2048行）- 已有实例行数
    /// (4)系统初始化和调试分析和导入属性值不变
    /// </summary>
    class MPT1343ContactCanAddRowCount : ComlpexRuleBase
    {
        #region 1、初始化

        public override int GetLinkType()
        {
            return 8023;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override void SetSerialNumber()
        {
            this.SerialNumber = 0;
        }
        #endregion

        /// <summary>
        /// MPT1343 is compared with the system-type value. MPTCPSX is compared with the
        /// ignore-scheme value, and with the system-type value in the second branch.
        /// </summary>
        private const string MPT1343 = "1";
        private const string MPTCPSX = "0";

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            // Only the Init source is handled, so any other update source leaves the count
            // unchanged.
            if (args.Source != UpdateSource.Init)
            {
                return null;
            }

            // Expects initiative entries with indexes 9, 10, 5, 1, 0 and 11. If one is missing,
            // FirstOrDefault gives null and the following BlockId or ParamId access throws.
            InitiativeParam wholeNetConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);
            BlockData wholeNetData = BlockDataFactory.Instance.FindBlockData(wholeNetConfig.BlockId, template);

            InitiativeParam XnNetFilterConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10);

            InitiativeParam MPT1343SchemeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            BlockData MPT1343SchemeTypeData = BlockDataFactory.Instance.FindBlockData(MPT1343SchemeTypeConfig.BlockId, template);

            InitiativeParam IsIngoreSchemeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            ParamBase IsIngoreSchemeData = initiativeParamBases.FirstOrDefault(x => x.Id == IsIngoreSchemeConfig.ParamId);

            InitiativeParam systemTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            ParamBase systemTypeData = initiativeParamBases.FirstOrDefault(x => x.Id == systemTypeConfig.ParamId);

            InitiativeParam destNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
            BlockData destNumData = BlockDataFactory.Instance.FindBlockData(destNumConfig.BlockId, template);

            if (wholeNetData == null || MPT1343SchemeTypeData == null || IsIngoreSchemeData == null || systemTypeData == null)
            {
                return null;
            }

            // Expects args to be a QueryTableDataArgs, since the result of the as cast is used
            // without a check.
            int updateBlockId = (args as QueryTableDataArgs).GetBlockId();

            if (updateBlockId != wholeNetData.ID) //业务规则
            {
                return null;
            }

            // With system type "1" and ignore-scheme "0", the target total comes from the
            // scheme-type rows; with any other ignore-scheme value, the table may grow up to
            // MaxRow.
            if (systemTypeData.Value.Equals(MPT1343))
            {
                if (IsIngoreSchemeData.Value.Equals(MPTCPSX))
                {
                    int totalNum = 0;
                    // Only rows whose scheme-type parameter equals "1" are counted, and each adds
                    // its index-10 parameter value times 128; for example, values 2 and 3 give
                    // 640. int.Parse throws on a value that is not numeric.
                    foreach (var newXnItem in MPT1343SchemeTypeData.Table.RowParams.Where(x => x.GetParamByParamId(MPT1343SchemeTypeConfig.ParamId).Value.Equals("1")))
                    {
                        int num = int.Parse(newXnItem.GetParamByParamId(XnNetFilterConfig.ParamId).Value)*128;
                        totalNum += num;
                    }

                    // Clamps the count: zero when the existing rows already reach the total,
                    // MaxRow minus existing rows when the total is above MaxRow, and otherwise the
                    // gap. For example, 100 rows and a total of 640 give 540 with MaxRow 1000, or
                    // 400 with MaxRow 500.
                    if (wholeNetData.Table.RowParams.Count >= totalNum)
                    {
                        wholeNetData.Table.SetCanAddRowsCount(0);
                    }
                    else if (totalNum - wholeNetData.Table.RowParams.Count > wholeNetData.Table.MaxRow - wholeNetData.Table.RowParams.Count)
                    {
                        wholeNetData.Table.SetCanAddRowsCount(wholeNetData.Table.MaxRow - wholeNetData.Table.RowParams.Count);
                    }
                    else
                    {
                        wholeNetData.Table.SetCanAddRowsCount(totalNum - wholeNetData.Table.RowParams.Count);
                    }

                }
                else
                {
                    // Without the ignore-scheme condition, only the table's own MaxRow limits
                    // growth, e.g. MaxRow 1000 with 100 rows gives 900.
                    wholeNetData.Table.SetCanAddRowsCount(wholeNetData.Table.MaxRow - wholeNetData.Table.RowParams.Count);
                }
            }

            // This check is separate from the one above, but a value cannot equal both "1" and
            // "0", so at most one branch runs. Any other value leaves the count as it was.
            if (systemTypeData.Value.Equals(MPTCPSX))
            {
                int totalNum = 0;
                // Sums the virtual parameter with id -20 over every row of the index-11 block,
                // then applies the same three-way clamping.
                foreach (var newXnItem in destNumData.Table.RowParams)
                {
                    totalNum += int.Parse((newXnItem.VirtualParams.FirstOrDefault(x => x.Id == -20))
                        .Value);
                }

                if (wholeNetData.Table.RowParams.Count >= totalNum)
                {
                    wholeNetData.Table.SetCanAddRowsCount(0);
                }
                else if (totalNum - wholeNetData.Table.RowParams.Count > wholeNetData.Table.MaxRow - wholeNetData.Table.RowParams.Count)
                {
                    wholeNetData.Table.SetCanAddRowsCount(wholeNetData.Table.MaxRow - wholeNetData.Table.RowParams.Count);
                }
                else
                {
                    wholeNetData.Table.SetCanAddRowsCount(totalNum - wholeNetData.Table.RowParams.Count);
                }

            }

            return null;
        }
    }
}
