/*
 * Copies an edited value within a CP200D channel row into a linked parameter, but only when the
 * edited parameter is tagged for copying. AppliedPassivityParamRule pairs initiative index 0 with
 * passive index 0, and initiative index 1 with passive index 1. It writes the edited value into
 * the matching target of the same row and clears the tag, so each tagged edit is copied once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    [Export(typeof(IComlpexRuleBase))]
    public class RxCopyToTxFrequencyRule : ComlpexRuleBase
    {
        /// <summary>
        ///  Tx频道与Rx右键菜单,实现从本机复制到频道选择,Tx频道选择或Rx频道选择互相联动功能
        /// </summary>
        #region Constructors

        #endregion

        #region Properties

        #endregion

        #region Public Method

        #endregion

        #region Override Method

        public override int GetLinkType()
        {
            return 20122;//Tx Rx频点联动
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.CP200D;
        }
        #endregion

        #region Eventy

        #endregion

        #region Private Method

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty input, a null argument, or any argument type other than
            // RowValueChangedArgs gives null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            if (!(args is RowValueChangedArgs))

            {
                return null;
            }
            var valueArgs = args as RowValueChangedArgs;

            // The edited parameter's Tag must be the text ValueChanged. Convert.ToString turns a
            // null Tag into an empty string, so untagged edits are ignored.
            if (Convert.ToString(valueArgs.CurrentParamBase.Tag) != "ValueChanged")
            {
                return null;
            }
            // Ids are taken by relation index: initiatives 0 and 1 are the sources, and passives 0
            // and 1 are their targets in the same row.
            var txParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            var rxParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;

            var txParamId1 = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            var rxParamId1 = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;

            var paramList = new List<ParamBase>();

            // The first source is checked before the second, so if both ids were equal only the
            // first pair would be copied.
            if (valueArgs.ParamId == txParamId)
            {
                var txValueChanged = valueArgs.CurrentRow.GetParamByParamId(txParamId1);
                // A disabled target stops the copy and returns null, leaving the Tag in place.
                if (!txValueChanged.Enable)
                {
                    return null;
                }
                txValueChanged.Value = valueArgs.CurrentParamBase.Value;
                // Clearing the Tag makes a later call for the same parameter fail the ValueChanged
                // check, so nothing is copied twice.
                valueArgs.CurrentParamBase.Tag = null;
                paramList.Add(txValueChanged);
                return paramList;
            }

            if (valueArgs.ParamId == rxParamId)
            {
                var rxValueChanged = valueArgs.CurrentRow.GetParamByParamId(rxParamId1);
                if (!rxValueChanged.Enable)
                {
                    return null;
                }
                rxValueChanged.Value = valueArgs.CurrentParamBase.Value;
                valueArgs.CurrentParamBase.Tag = null;
                paramList.Add(rxValueChanged);
                return paramList;
            }
            // An edit of neither source parameter returns an empty list rather than null.
            return paramList;
        }

        #endregion
    }
}
