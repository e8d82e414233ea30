/*
 * Watches grid edits of one quick GPS column in a CP200D channel table and reacts when that column
 * is set to the off value. AppliedPassivityParamRule finds the column through the relation's
 * initiative index 0 and counts the table rows that hold the off value. When none does, it raises
 * a localized system message and writes the off value into the edited row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Special.Common;
using CommonBase.BaseDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    [Export(typeof(IComlpexRuleBase))]
    public class DigitalChannelQucikGPSRule : ComlpexRuleBase
    {
        #region Constructors

        #endregion

        #region Properties

        #endregion

        #region Public Method

        #endregion

        #region Override Method

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.CP200D;
        }

        public override int GetLinkType()
        {
            return 2043;
        }

        //CP200D快速GPS的规则
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing template, argument or relation, or any source other than a grid edit, ends
            // the rule with null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }
            if (UpdateSource.GridView != args.Source)
            {
                return null;
            }
            // Initiative index 0 names both the block whose table is checked and the parameter
            // being watched.
            var bcList = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var dataTabel = BlockDataFactory.Instance.FindBlockData(bcList.BlockId, template).Table;
            // An empty table ends the rule with null before the edit is examined.
            if (!dataTabel.RowParams.Any())
            {
                return null;
            }

            var valueArgs = args as RowValueChangedArgs;

            //判断是否设置为GPS关闭
            if (valueArgs.GetBlockId() != bcList.BlockId || valueArgs.ParamId != bcList.ParamId ||
                valueArgs.ChangedValue != _gpsOffValue.ToString())
            {
                return null;
            }

            var _gpsOffValueStr = _gpsOffValue.ToString();
            #region
            // Counts the rows whose current value for the edited parameter already equals the off
            // value, compared as strings.
            var count = dataTabel.RowParams.Count(x => x.GetParamByParamId(valueArgs.ParamId).Value.Equals(_gpsOffValueStr));
            #endregion
            if (count == 0)
            {
                // When no row matches, the message goes out through OnMessageHandler and the
                // edited row's value is assigned the off value directly.
                var eventArgs = new MessageEventArgs(LanguagePackage.FindKey("QuickGPSMsg"), MessageTypeEnum.System);
                OnMessageHandler(eventArgs);

                valueArgs.CurrentRow.GetParamByParamId(valueArgs.ParamId).Value = _gpsOffValue.ToString();

            }
            // The passive collection is returned unchanged.
            return passivityParamBases;
        }
        #endregion

        #region Eventy

        #endregion

        #region Private Method

        #endregion

        #region Variables and members
        /// <summary>
        /// These values are compared against parameter text after ToString, so 0 matches the string
        /// "0".
        /// </summary>
        private readonly int _gpsOffValue = 0;
        private readonly int _gpsOnValue = 1;
        #endregion
    }
}
