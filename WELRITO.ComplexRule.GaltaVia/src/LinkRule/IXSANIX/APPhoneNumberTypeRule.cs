/*
 * Ties each passive phone-type parameter in a table row to the initiative parameter paired with it
 * by position. When the initiative value is "0", the passive parameter is enabled and required;
 * otherwise it is disabled, its error is cleared and it may be empty. AppliedPassivityParamRule
 * finds the table and chooses the rows from the kind of update args, and InitApPhoneType does the
 * per-row work and reports the parameters it touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    class APPhoneNumberTypeRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GV4;
        }

        public override int GetLinkType()
        {
            return 1012;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty inputs, or no template below, leave every row untouched and report
            // null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }
            // The table to update is the block holding the initiative entry with Index 0, found by
            // that entry's BlockId within this template.
            var isCombineRow = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var blockdata =BlockDataFactory.Instance.FindBlockData(isCombineRow.BlockId, template);
            if (args == null) //初始化一行
            {
                // With no args, the row template is set first and then every existing row, yet
                // this path still reports null.
                var row = blockdata.Table.DataTemplate;
                var rows = new List<RowItemParam> { row };
                rows.AddRange(blockdata.Table.RowParams);
                foreach (var rowItemParam in rows)
                {
                    InitApPhoneType(rowItemParam, relation);
                }
                return null;
            }
            // AddRow and LoadProject fall through to return the whole passive collection,
            // RowValueChanged returns only the parameters of the changed row, and any other source
            // changes nothing but still returns the passive collection.
            if (args.Source == CommonBase.BaseDefine.UpdateSource.AddRow)
            {
                var arg = args as CommonBase.BaseDefine.AddRowArgs; 
                InitApPhoneType(arg.CurrentRow, relation);
            }
            else if (args.Source == CommonBase.BaseDefine.UpdateSource.LoadProject)
            {
                foreach (var blockDataRow in blockdata.Table.RowParams)
                {
                    InitApPhoneType(blockDataRow, relation);
                }
            }
            else if (args.Source == CommonBase.BaseDefine.UpdateSource.RowValueChanged)
            {
                var arg = args as CommonBase.BaseDefine.RowValueChangedArgs;
                return InitApPhoneType(arg.CurrentRow, relation);
                
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Pairs InitiativeParamCollection[i] with PassivityParamCollection[i], so the passive list
        /// needs at least as many entries as the initiative list. Example: an initiative value of
        /// "0" leaves the partner enabled and required, while "1" disables it, sets its error type
        /// to None and lets it be empty.
        /// </summary>
        private List<ParamBase> InitApPhoneType(RowItemParam row, ComplexLink relation)
        {
            var affects = new List<ParamBase>();
            for (var i = 0; i < relation.InitiativeParamCollection.Count; i++)
            {
                var ipid = relation.InitiativeParamCollection[i].ParamId;
                var ppid = relation.PassivityParamCollection[i].ParamId;
                var apPhoneTypePb = row.GetParamByParamId(ppid);
                var isCombineRow = row.GetParamByParamId(ipid);
                if (isCombineRow.Value.Equals("0"))
                {
                    apPhoneTypePb.Enable = true;
                    apPhoneTypePb.IsAllowValueEmpty = false;
                }
                else
                {
                    apPhoneTypePb.ValidationResult.ErrorType = ErrorTypeEnum.None;
                    apPhoneTypePb.Enable = false;
                    apPhoneTypePb.IsAllowValueEmpty = true;
                }
                affects.Add(apPhoneTypePb);
            }
            return affects;
        }
    }
}
