/*
 * When a table is added to the base group block, looks for a group call ID that no Bck group row
 * uses and, if one exists, gives it to the first added row. The relation's initiative entries are
 * looked up by Index: 0 is the base group ID, 1 the Bck group ID, 2 the group call ID and 3 the
 * index number. The rule changes the added row in place and returns null in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.ComplexRule;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Special;
using DotNet.Log4Net;
using DotNet.Utility;
using NPOI.SS.Formula.Functions;
using NPOI.SS.Formula;

namespace WELRITO.ComplexRule
{
    public class SubGroupAddTableRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GT800S;
        }

        public override int GetLinkType()
        {
            return 2081;
        }
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region 验证

            if (null == initiativeParamBases
                || null == passivityBlockDatas
                || null == relation
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }
            #endregion

            if (null == template)
            {
                return null;
            }

            #region 验证
            // Only AddTable events go on, and only when their block is the base group block and
            // the added table has rows.
            if (null == args || args.Source != UpdateSource.AddTable)
            {
                return null;
            }

            AddTableArgs arg = args as AddTableArgs;

            InitiativeParam BaseGroupIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            InitiativeParam IndexNumIConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            BlockData initiativeBlockData  = BlockDataFactory.Instance.FindBlockData(BaseGroupIDConfig.BlockId, template, false);

            if (args.GetBlockId() != BaseGroupIDConfig.BlockId 
                || !arg.AddTable.RowParams.Any())
            {
                return null;
            }
            #endregion

            InitiativeParam GroupCallIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            BlockData initiativeGroupCallIDBlockData = BlockDataFactory.Instance.FindBlockData(GroupCallIDConfig.BlockId, template, false);

            InitiativeParam BckGroupIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            BlockData initiativeBckGroupIDBlockData = BlockDataFactory.Instance.FindBlockData(BckGroupIDConfig.BlockId, template, false);

            //AddTable不可能会复制重叠的GroupCallID
            //所有的base ID不可能会重叠
            IEnumerable<string> BckIds =
                from item in initiativeBckGroupIDBlockData.Table.RowParams
                select item.GetParamByParamId(BckGroupIDConfig.ParamId).Value;
            //所以正常流程中，GroupCall不会有重叠，也不会有重叠的可能
            IEnumerable<RowItemParam> modifyGroupCallID =
                from item in initiativeGroupCallIDBlockData.Table.RowParams
                where !BckIds.Contains(item.GetParamByParamId(GroupCallIDConfig.ParamId).Value)
                select item;

            // Only the first added row is read or changed, even when the added table holds several
            // rows.
            ParamBase BaseGroupID = arg.AddTable.RowParams.FirstOrDefault().GetParamByParamId(BaseGroupIDConfig.ParamId);
            ParamBase IndexNum = arg.AddTable.RowParams.FirstOrDefault().GetParamByParamId(IndexNumIConfig.ParamId);

            // With group call IDs 100, 101, 102 and Bck IDs 100, 102, the candidate list holds
            // only 101. The index number then becomes 1, and the base group ID takes 101 together
            // with its dial ID type.
            if (!(modifyGroupCallID == null || !modifyGroupCallID.Any()))
            {
                //重叠的ID自动转成其它ID
                IndexNum.SetRamValue("1", false);
                // Type and value are both copied from the same first candidate row.
                BaseGroupID.DialIdType = modifyGroupCallID.FirstOrDefault().GetParamByParamId(GroupCallIDConfig.ParamId).DialIdType;
                BaseGroupID.Value = modifyGroupCallID.FirstOrDefault().GetParamByParamId(GroupCallIDConfig.ParamId).Value;
            }
            return null;
        }
    }
}
