/*
 * Keeps two passive parameters of each row in step with seven initiative parameters for the
 * PDC_SLC product. AppliedPassivityParamRule chooses the rows to update. With no arguments it
 * takes every row of the first initiative parameter's block plus the block's data template; with a
 * row change it takes only the changed row. UpdateData then compares three value pairs and a flag
 * in that row and writes the scan-use and data parameters in place. The caller gets back the
 * passive collection it passed in.
 */
namespace WELRITO.ComplexRule.LinkRule
{
    using System.Collections.Generic;
    using System.Linq;
    using CommonBase.BaseDefine;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;

    /// <summary>
    /// 直通选择联动TalkAroundRxFrqVccAndTxFrqVcc
    /// </summary>
    public class TalkAroundRule : ComlpexRuleBase
    {
        /// <summary>
        /// 联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 9024;
        }

        /// <summary>
        /// 产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC_SLC;
        }

        /// <summary>
        /// Returns null when it does nothing and the unchanged passive collection when it has run,
        /// since the new values are written into the row parameters themselves.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The template is an optional argument, but a call without one still returns null,
            // because the block lookup needs it.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }

            // Only row value changes, or a call with no arguments, are handled.
            if (args != null && !(args is RowValueChangedArgs))
            {
                return null;
            }

            if (args == null)
            {
                // The block is found through the first initiative configuration, so all seven
                // initiative parameters are taken to live in that same block's rows.
                BlockData block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault().BlockId, template);
                if (block == null || block.Table == null || block.Table.DataTemplate == null)
                {
                    return null;
                }

                // The data template is added to the row list so that new rows begin with the same
                // linked state.
                List<RowItemParam> list = new List<RowItemParam>(block.Table.RowParams) { block.Table.DataTemplate };
                list.ForEach(row => this.UpdateData(row, relation));
            }
            else
            {
                // A row change recomputes only the edited row; the other rows keep whatever they
                // last held.
                this.UpdateData((args as RowValueChangedArgs).CurrentRow, relation);
            }

            return passivityParamBases;
        }

        /// <summary>
        /// Looks up the configurations by their Index field rather than their position, so the
        /// collections may come in any order. It then reads each value from the row by ParamId.
        /// </summary>
        private void UpdateData(RowItemParam row, ComplexLink relation)
        {
            InitiativeParam item203 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam item218 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam item204Param = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            InitiativeParam item219 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            InitiativeParam item205 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            InitiativeParam item220 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            InitiativeParam item279 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
            PassivityParam scanUseParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam dataParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            // If any of the seven initiative or two passive configs is missing, the row is left
            // unchanged.
            if (item203 == null || item218 == null || item204Param == null || item219 == null || item205 == null || item220 == null || item279 == null
                || scanUseParam == null || dataParam == null)
            {
                return;
            }

            ParamBase item203ACH = row.GetParamByParamId(item203.ParamId);
            ParamBase item218Value = row.GetParamByParamId(item218.ParamId);
            ParamBase item204Acps = row.GetParamByParamId(item204Param.ParamId);
            ParamBase item219Value = row.GetParamByParamId(item219.ParamId);
            ParamBase item205Value = row.GetParamByParamId(item205.ParamId);
            ParamBase item220Value = row.GetParamByParamId(item220.ParamId);
            ParamBase item279Value = row.GetParamByParamId(item279.ParamId);
            ParamBase scanValue = row.GetParamByParamId(scanUseParam.ParamId);
            ParamBase dataParamValue = row.GetParamByParamId(dataParam.ParamId);

            // When the flag at index 6 is "1", or the three pairs of linked values all match, scan
            // use is forced to "0" and locked.
            if (item279Value.Value == "1" || (item203ACH.Value == item218Value.Value && item204Acps.Value == item219Value.Value && item205Value.Value == item220Value.Value))
            {
                scanValue.Value = "0";
                scanValue.Enable = false;
            }
            else
            {
                // The value is left as it is, so a "0" forced earlier stays until the user changes
                // it.
                scanValue.Enable = true;
            }

            // Matching pairs set the data parameter to "0", otherwise to "1", whatever the flag at
            // index 6 holds.
            if (item203ACH.Value == item218Value.Value && item204Acps.Value == item219Value.Value && item205Value.Value == item220Value.Value)
            {
                // With the example pairs 5/5, 3/3 and 1/1 this gives "0", and with 1/2 as the last
                // pair it gives "1".
                dataParamValue.Value = "0";
            }
            else
            {
                dataParamValue.Value = "1";
            }
        }
    }
}
