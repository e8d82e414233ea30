/*
 * Checks, when a cell of a table row is edited, that the row's value at initiative index 0 is not
 * greater than its value at index 1. Both parameters come from the edited row, and their displayed
 * values are read as integers. If the order is broken, an error naming both parameters is raised
 * through OnMessageHandler, and the edited side is written back from the change argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net;
using DotNet.Serialize.BinarySerialize;
using G2CPS.Common.ClusterDataSet.Select;
using G2CPS.Common.ClusterDataSet.Update;
using G2CPS.Common.Command;
using G2CPS.Common.DataCache;
using G2CPS.Common.OperationData;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using Sharp.Common;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 范围校验 两个多字段，一个的限制小于另一个
    /// </summary>
    public class IXSANIXPhoneSystemTimeRule : ComlpexRuleBase
    {
        #region Properties...
        public override int GetLinkType()
        {
            return (int)LinkEnum.IXSANIXPhoneSystemTimeRule;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.E600;
        }
        #endregion
        /// <summary>
        /// Returns null when any input is missing or empty. Otherwise it returns the passive
        /// collection, which this method does not change.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                    ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // Every other argument kind, null included, falls through to the last return and runs
            // no check.
            if (args is RowValueChangedArgs)
            {
                var arg = args as RowValueChangedArgs;
                var paramId = arg.ParamId;
                var currRow = arg.CurrentRow;
                //minor
                var refParamId = currRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(
                          x => 0 == x.Index).ParamId);
                //major
                var localParamId = currRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(
                   x => 1 == x.Index).ParamId);
                // The Chinese alias is used only when the current language is exactly "zh-CN".
                // Every other language gets the English alias in the message.
                var refParamName = LanguagePackage.CurrentLanguageType == "zh-CN" ? refParamId.AliasCn : refParamId.AliasEn;
                var localParamName = LanguagePackage.CurrentLanguageType == "zh-CN" ? localParamId.AliasCn : localParamId.AliasEn;
                // UiValue must parse as an integer; an empty or non-numeric value skips the check.
                // Values are compared as shown, so equal values pass, e.g. 5 and 5 gives no
                // error.
                int refParamValue;
                int refLocalValue;
                if (!int.TryParse(refParamId.UiValue, out refParamValue) || !int.TryParse(localParamId.UiValue, out refLocalValue))
                {
                    return passivityParamBases;
                }
                // The same comparison runs whichever of the two parameters was edited. Editing any
                // other column of the row triggers nothing.
                if (paramId == refParamId.Id)
                {
                    // Example: index 0 holds 8 and index 1 holds 5. Since 8 > 5, the error message
                    // is raised.
                    if (refParamValue > refLocalValue)
                    {
                        string message = string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), refParamName, localParamName);
                        var messageEvent = new MessageEventArgs(message, MessageTypeEnum.Error);
                        this.OnMessageHandler(messageEvent);
                        // Only the edited parameter is written here; the other parameter of the
                        // pair stays as it is.
                        refParamId.Value = arg.ChangedValue;
                    }
                }
                else if (paramId == localParamId.Id)
                {
                    if (refParamValue > refLocalValue)
                    {
                        string message = string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), refParamName, localParamName);
                        var messageEvent = new MessageEventArgs(message, MessageTypeEnum.Error);
                        this.OnMessageHandler(messageEvent);

                        localParamId.Value = arg.ChangedValue;
                    }
                }
                // The passive collection comes back unchanged whether or not the check failed.
                return passivityParamBases;
            }
            return passivityParamBases;
        }
    }
}
