/*
 * Works out how many more rows the MPT contact table, found through initiative index 9, may still
 * accept, and stores that number with SetCanAddRowsCount; the rule is registered as link type
 * 8023. It runs only for Serialize updates whose event block is that contact table. When the
 * system is "1" (1343) and the flag is "0", capacity is 128 times the count of every scheme row
 * whose type is "1". When the system is "1" and the flag is anything else, the limit is simply
 * MaxRow minus the current rows. When the system is "0", capacity is the sum of virtual parameter
 * -20 over the rows of the blind-area table. The rule always returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    class MPT1343ContactCanAddRowCount : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 8023;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT_Contact;
        }

        public override void SetSerialNumber()
        {
            //先设置号码簿，再设置具地址描述
            SerialNumber = 0;
        }

        /// <summary>
        /// The system parameter is compared with both strings, while the flag is compared only with
        /// "0"; a flag of "0" turns on scheme-based counting.
        /// </summary>
        private const string MPT1343 = "1";
        private const string MPTCPSX = "0";
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty inputs, or a relation without passive mappings, leave the add-count
            // as it is.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            // Only serialization triggers a recalculation; updates from any other source leave the
            // current add-count.
            if (args.Source != UpdateSource.Serialize)
            {
                return null;
            }

            //取得ID
            InitiativeParam MPT1343SchemeIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);
            BlockData MPT1343SchemeIDBlock = BlockDataFactory.Instance.FindBlockData(MPT1343SchemeIDConfig.BlockId, template, false);

            //取得Count
            InitiativeParam MPT1343SchemeCountConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10);


            //取得MPT1343Scheme            
            InitiativeParam MPT1343SchemeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            BlockData MPT1343SchemeBlock = BlockDataFactory.Instance.FindBlockData(MPT1343SchemeTypeConfig.BlockId, template, false);

            //取得MSpaceFlag
            InitiativeParam IsIngoreSchemeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            ParamBase IsIngoreSchemeParam = initiativeParamBases.FirstOrDefault(x => x.Id == IsIngoreSchemeConfig.ParamId);

            //取得System
            InitiativeParam SystemTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            ParamBase SystemTypeParam = initiativeParamBases.FirstOrDefault(x => x.Id == SystemTypeConfig.ParamId);

            //取得盲区
            InitiativeParam BlindConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
            BlockData BlindBlock = BlockDataFactory.Instance.FindBlockData(BlindConfig.BlockId, template, false);
            // The blind-area block is not part of this check; it is used only in the branch for
            // system "0".
            if (MPT1343SchemeIDBlock == null ||  MPT1343SchemeBlock == null || IsIngoreSchemeParam == null || SystemTypeParam == null)
            {
                return null;
            }



            #region 当 被动号码簿 与 主动事件表联动 时，在这里进行处理


            QueryTableDataArgs tableArgs = args as QueryTableDataArgs;
            // Events for other blocks are ignored, so only changes to the contact table itself
            // recalculate its limit.
            if (!tableArgs.GetBlockId().Equals(MPT1343SchemeIDBlock.ID))
            {
                return null;
            }

            //只有1343制式和MPT1343以分隔符选中时才根据mpt1343中的类型计算设置关联的MPT联系人是否可以编辑
            if (SystemTypeParam.Value.Equals(MPT1343))
            {
                if (IsIngoreSchemeParam.Value.Equals(MPTCPSX))
                {
                    //计算MPT1343地址表总条数和
                    int count = 0;
                    // Only scheme rows whose type column is "1" add to the capacity.
                    IEnumerable<RowItemParam> items =
                    MPT1343SchemeBlock.Table.RowParams.Where(x => x.GetParamByParamId(MPT1343SchemeTypeConfig.ParamId).Value.Equals("1"));
                    foreach (RowItemParam item in items)
                    {
                        // Each counted row contributes its count times 128; for example, counts 2
                        // and 3 give (2+3)*128 = 640.
                        int itemCount =
                        int.Parse(item.GetParamByParamId(MPT1343SchemeCountConfig.ParamId).Value) * 128;
                        count += itemCount;
                    }

                    // Example: with a capacity of 640 and 600 rows, a MaxRow of 1000 allows 40, a
                    // MaxRow of 620 caps it at 20, and 640 or more rows give 0.
                    if (MPT1343SchemeIDBlock.Table.RowParams.Count >= count)
                    {
                        MPT1343SchemeIDBlock.Table.SetCanAddRowsCount(0);

                    }
                    else if (count - MPT1343SchemeIDBlock.Table.RowParams.Count > MPT1343SchemeIDBlock.Table.MaxRow - MPT1343SchemeIDBlock.Table.RowParams.Count)
                    {
                        // This branch uses MaxRow minus the current rows, and its test compares
                        // the remaining room with that same value. When current rows exceed MaxRow,
                        // this value can be negative.
                        MPT1343SchemeIDBlock.Table.SetCanAddRowsCount(MPT1343SchemeIDBlock.Table.MaxRow - MPT1343SchemeIDBlock.Table.RowParams.Count);
                    }
                    else
                    {
                        MPT1343SchemeIDBlock.Table.SetCanAddRowsCount(count - MPT1343SchemeIDBlock.Table.RowParams.Count);
                    }

                }
                else
                {
                    //固定为最大个数
                    MPT1343SchemeIDBlock.Table.SetCanAddRowsCount(MPT1343SchemeIDBlock.Table.MaxRow - MPT1343SchemeIDBlock.Table.RowParams.Count);
                }
            }

            //非1343制式时，按各行虚拟参数中的条数累计可添加的联系人个数
            if (SystemTypeParam.Value.Equals(MPTCPSX))
            {
                int blindCount = 0;
                foreach (RowItemParam item in BlindBlock.Table.RowParams)
                {
                    // Each blind-area row adds the integer value of its virtual parameter -20, so
                    // that value must be present and numeric.
                    blindCount += int.Parse(item.VirtualParams.FirstOrDefault(x => x.Id == -20).Value);
                }

                // The same clamping applies here; for example, blind counts 10 and 5 make 15, and
                // with 12 rows and a MaxRow of 100 the result is 3.
                if (MPT1343SchemeIDBlock.Table.RowParams.Count >= blindCount)
                {
                    MPT1343SchemeIDBlock.Table.SetCanAddRowsCount(0);
                }
                else if (blindCount - MPT1343SchemeIDBlock.Table.RowParams.Count > MPT1343SchemeIDBlock.Table.MaxRow - MPT1343SchemeIDBlock.Table.RowParams.Count)
                {
                    MPT1343SchemeIDBlock.Table.SetCanAddRowsCount(MPT1343SchemeIDBlock.Table.MaxRow - MPT1343SchemeIDBlock.Table.RowParams.Count);
                }
                else
                {
                    MPT1343SchemeIDBlock.Table.SetCanAddRowsCount(blindCount - MPT1343SchemeIDBlock.Table.RowParams.Count);
                }
            }

            #endregion
            // The result is always null, because the effect of this rule is the add-count stored
            // on the table.
            return null;
        }
    }
}
