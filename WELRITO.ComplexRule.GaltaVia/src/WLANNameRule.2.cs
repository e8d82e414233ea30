/*
 * Limits a text column of a table block to a naming pattern. The passive relation entry at Index 0
 * locates the block and the column's parameter id. That parameter, in the row template and in
 * every existing row, is switched to a string-only text box and given the pattern. The work is
 * done only when args is null, and the method returns null in every case.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using System;

namespace WELRITO.ComplexRule
{
    public class WLanNameRule : ComlpexRuleBase
    {
        /// <summary>
        /// Accepts one character from letters, digits, hyphen and underscore, optionally followed
        /// by up to 30 more and one final one, so 1 to 32 characters from that set.
        /// </summary>
        private const string _regexString = @"[0-9a-zA-Z\-_]{1}([0-9a-zA-Z\-_]{0,30}[0-9a-zA-Z\-_]{1})?";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        public override int GetLinkType()
        {
            return 1006;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }
            // Only calls with no args do the setup; any change event skips it.
            if(args!=null)
            {
                return null;
            }
            var item = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (item == null)
            {
                return null;
            }
            var tableBlock = BlockDataFactory.Instance.FindBlockData(item.BlockId, template);
            if (tableBlock == null)
            {
                return null;
            }

            var paraId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // The row template is updated as well as existing rows, so rows created from it get
            // the same input limits.
            var paramRow = tableBlock.Table.DataTemplate;
            var paramItem = paramRow.GetParamByParamId(paraId);
            if (paramItem != null)
            {
                paramItem.SetUiType(ParamUiType.TextBoxStrOnly);
                paramItem.RegexString = _regexString;
            }
            // Every row is changed, not only new ones, so existing names are held to the same
            // pattern on later edits.
            if (tableBlock.Table != null && tableBlock.Table.RowParams.Any())
            {
                foreach (var rowItemParam in tableBlock.Table.RowParams)
                {
                    if (rowItemParam != null)
                    {
                        var item2 = rowItemParam.GetParamByParamId(paraId);

                        if (item2 != null)
                        {
                            item2.SetUiType(ParamUiType.TextBoxStrOnly);
                            item2.RegexString = _regexString;
                        }
                    }
                }
            }

            // Null is returned even after the setup has run; the changes are made directly on the
            // block's parameters.
            return null;
        }

    }

}
