/*
 * Enables or disables phone-number parameters in table rows according to the paired phone-type
 * parameters in the same row. AppliedPassivityParamRule finds the table block of the initiative
 * Index 0 entry. Depending on the update source, it passes the template row and all rows, one
 * added row, all loaded rows, or the edited row to InitApPhoneType. That helper pairs initiative
 * and passivity entries by position and sets each passivity parameter's Enable, IsAllowValueEmpty
 * and error state from its partner's value.
 */
using DotNet.Language;
using Sharp.Common.TypeDefines;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// AP手机号码类型规则
    /// </summary>
    internal class APPhoneNumberTypeRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIXType;
        }
        /// <summary>
        /// 类型ID
        /// </summary>
        public override int GetLinkType()
        {
            return 1012;
        }

        /// <summary>
        /// AP手机号码类型
        /// </summary>
        /// <param name="initiativeParamBases">rule relation link initiative params</param>
        /// <param name="passivityParamBases">rule relation link passivity params</param>
        /// <param name="relation">rule relation link</param>
        /// <param name="args">base source args</param>
        /// <param name="template">templeate</param>
        /// <returns>rule rsult</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs return null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // A missing template also returns null, since the block lookup needs it.
            if (template == null)
            {
                return null;
            }

            // 主动链接参数
            //AP电话类型(0:AP电话号码 1:AP GSM手机号码)
            var initiativeLinkParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var blockDataS = BlockDataFactory.Instance.FindBlockData(initiativeLinkParam.BlockId, template);
            // With no args every row, including DataTemplate, is initialized, and null is returned
            // instead of the passivity collection.
            if (args == null)
            {
                var rowitemParam = blockDataS.Table.DataTemplate;
                var rowitemParams = new List<RowItemParam>();
                rowitemParams.Add(rowitemParam);
                rowitemParams.AddRange(blockDataS.Table.RowParams);
                foreach (var itemRow in rowitemParams)
                {
                    InitApPhoneType(itemRow, relation);
                }
                return null;
            }
            else if (args.Source == UpdateSource.AddRow)
            {
                // An added row is initialized on its own; AddRow sources are expected to carry
                // AddRowArgs.
                var rowArgs = args as AddRowArgs;
                InitApPhoneType(rowArgs.CurrentRow, relation);
            }
            else if (args.Source == UpdateSource.DataLoad)
            {
                // DataLoad covers the data rows but not DataTemplate.
                foreach (var itemRows in blockDataS.Table.RowParams)
                {
                    InitApPhoneType(itemRows, relation);
                }
            }
            else if (args.Source == UpdateSource.RowUiEdit)
            {
                var rowargs = args as RowValueChangedArgs;
                // A row edit returns only the parameters of the edited row, not
                // passivityParamBases; any other source changes nothing.
                return InitApPhoneType(rowargs.CurrentRow, relation);
            }
            return passivityParamBases;

        }

        /// <summary>
        /// Initialize the phone numbers with display and enable disable
        /// </summary>
        /// <param name="row"></param>
        /// <param name="relation"></param>
        private List<ParamBase> InitApPhoneType(RowItemParam row, ComplexLink relation)
        {
            var paramBases = new List<ParamBase>();
            // Entry i of InitiativeParamCollection controls entry i of PassivityParamCollection,
            // so the passivity list must be at least as long, and both ids are looked up in the
            // same row.
            for (int i = 0; i < relation.InitiativeParamCollection.Count; i++)
            {
                var activeId = relation.InitiativeParamCollection[i].ParamId;
                var passivityId = relation.PassivityParamCollection[i].ParamId;
                var passivity = row.GetParamByParamId(passivityId);
                // Type "0" makes the number editable and required; any other value disables it,
                // allows it to be empty and clears its error type, so the disabled field keeps no
                // earlier validation error.
                if (row.GetParamByParamId(activeId).Value.Equals("0"))
                {
                    passivity.Enable = true;
                    passivity.IsAllowValueEmpty = false;
                }
                else
                {
                    passivity.ValidationResult.ErrorType = ErrorTypeEnum.NoError;
                    passivity.Enable = false;
                    passivity.IsAllowValueEmpty = true;
                }
                // The returned list holds one passivity parameter per pair, in collection order.
                paramBases.Add(passivity);
            }
            return paramBases;
        }
    }
}
