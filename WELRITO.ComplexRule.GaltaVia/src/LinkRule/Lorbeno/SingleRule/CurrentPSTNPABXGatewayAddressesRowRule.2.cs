/*
 * Fills the choice lists of two passive parameters, the local PSTN signalling route and the local
 * Piggyback Gateway signalling route, from the rows of two blocks, and it does this only when a
 * row changes in one of those blocks. The relation's initiative entries at index 0 and 1 name each
 * block and the column read from its rows. The passive entries at index 0 and 1 name the two
 * target parameters. Each list maps "-1" to the localized "None" text and each zero-based row
 * position to that row's value. A null return means nothing was set; otherwise the passed passive
 * collection comes back with one target's range set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using WELRITO.Data;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 被动。本局PSTN信令局向和本局Piggyback Gateway信令局向关系规则
    /// </summary>
    class CurrentPSTNPABXGatewayAddressesRowRule : ComlpexRuleBase
    {
        /// <summary>
        /// 产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4029;
        }

        /// <summary>
        /// 业务规则：
        /// 被动：
        /// 本局PSTN信令局向为列表选择
        /// 本局PSTN信令局向
        /// 本局Piggyback Gateway信令局向
        /// 主动：
        /// 本局PSTN信令局向
        /// 本局Piggyback Gateway信令局向
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing input, including the template that defaults to null, ends the rule with
            // null before any lookup is made.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            //仅需要响应
            if (args.Source != UpdateSource.RowChanged)
            {
                // Parameter changes and other sources stop here; only a row change rebuilds the
                // lists.
                return null;
            }
            // Index 0 describes the PSTN block and index 1 the Piggyback Gateway block; each entry
            // gives the BlockId to load and the ParamId whose value is read from every row.
            InitiativeParam firstNo = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam secondNo = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            //本局PSTN信令局向
            PassivityParam currentPSTNConfig =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            //本局Piggyback Gateway信令局向
            PassivityParam currentPABXConfig =
                 relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            // Targets are matched by id in the passed collection, and the rule goes on only if
            // both are present.
            ParamBase currentPSTNParamBase = passivityParamBases.FirstOrDefault(x => x.Id == currentPSTNConfig.ParamId);
            ParamBase currentPABXParamBase = passivityParamBases.FirstOrDefault(x => x.Id == currentPABXConfig.ParamId);

            if (currentPSTNParamBase == null || currentPABXParamBase == null)
            {
                return null;
            }

            // Both blocks are looked up in the given template, so the lists reflect that
            // template's current rows.
            BlockData fistBlock = BlockDataFactory.Instance.FindBlockData(firstNo.BlockId, template, false); //PSTN信令局向
            BlockData secondBlock = BlockDataFactory.Instance.FindBlockData(secondNo.BlockId, template, false);  //Piggyback Gateway信令局向
            
            //重复行
            IEnumerable<RowItemParam> firstReq = fistBlock.Table.RowParams.ToList();
            IEnumerable<RowItemParam> secondReq = secondBlock.Table.RowParams.ToList();
            if (firstReq == null || secondReq == null)
            {
                return null;
            }

            Dictionary<string, string> enumDataSourcefirst = new Dictionary<string, string>();
            Dictionary<string, string> enumDataSourcesecond = new Dictionary<string, string>();

            string none = LanguagePackage.FindKey("None");
            // The "-1" entry is added first so each list offers a None choice besides the rows.
            enumDataSourcefirst.Add("-1", none);
            // Keys are row positions, not values, so two rows holding the same number still get
            // distinct keys and Add does not meet a duplicate. Example: rows with numbers "5" and
            // "9" give {"-1": None, "0": "5", "1": "9"}.
            int indexi = 0;
            foreach (var rowItemParam in firstReq)
            {   //index 0 为PSTN局向编号
                ParamBase ParamIncludedRow = rowItemParam.GetParamByParamId(firstNo.ParamId);
                enumDataSourcefirst.Add(indexi.ToString(), ParamIncludedRow.Value);
                indexi ++;
            }

            // The second list is built the same way, from the Piggyback Gateway rows and the
            // ParamId of initiative index 1.
            enumDataSourcesecond.Add("-1", none);
            int indexj = 0;
            foreach (var rowItemParam in secondReq)
            {   //index 0为Pig局向编号
                ParamBase ParamIncludedRow = rowItemParam.GetParamByParamId(secondNo.ParamId);
                enumDataSourcesecond.Add(indexj.ToString(), ParamIncludedRow.Value);
                indexj ++;
            }

            if (args.Source == UpdateSource.RowChanged)//响应
            {
                RowChangedArgs rowArgs = args as RowChangedArgs;
                // A row change in any other block leaves both ranges as they are.
                if (args.GetBlockId() != firstNo.BlockId && args.GetBlockId() != secondNo.BlockId)
                {//不会触发
                    return null;
                }
                // Only the list for the block whose row changed is pushed to its own target, so a
                // PSTN row edit sets the PSTN choices and a Piggyback Gateway row edit sets the
                // gateway choices.
                if (rowArgs.GetBlockId() == firstNo.BlockId)
                {
                    string NowValue = rowArgs.CurrentRow.GetParamByParamId(firstNo.ParamId).Value;
                    ParamBase queryVal = rowArgs.CurrentRow.GetParamByParamId(firstNo.ParamId);
                    string index = enumDataSourcefirst.FirstOrDefault(x => x.Value == NowValue).Key;
                    // The target gets the whole list rebuilt above, covering every row and not
                    // just the changed one.
                    currentPSTNParamBase.SetRange(enumDataSourcefirst, true);
                }
                else if (args.GetBlockId() == secondNo.BlockId)
                {
                    string NowValuePABX = rowArgs.CurrentRow.GetParamByParamId(secondNo.ParamId).Value;
                    ParamBase queryValPABX = rowArgs.CurrentRow.GetParamByParamId(secondNo.ParamId);
                    string index = enumDataSourcesecond.FirstOrDefault(x => x.Value == NowValuePABX).Key;
                    currentPABXParamBase.SetRange(enumDataSourcesecond, true);
                }
                else
                {
                    return null;
                }
            }
            // Reached after a matching row change; the returned collection holds the target whose
            // range was just set.
            return passivityParamBases;
        }
    }
}
