/*
 * Raises a MessageTypeEnum.Queste message when a parameter changes to "1". If that message comes
 * back cancelled, the rule writes a value back into the parameter and stops there. Confirmed
 * changes, other values and all table blocks are handed to the base rule.
 */
namespace WELRITO.ComplexRule
{
    #region using

    using System.Collections.Generic;
    using System.Linq;
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;

    #endregion

    public class ClarityTransmissionRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2020;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Pocket_Mode;
        }

        #region override method

        /// <summary>
        /// 应用被动参数关系规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">联动关系</param>
        /// <param name="args">操作参数</param>
        /// <param name="template">模板</param>
        /// <returns>被动参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
           ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //参数不完整
            if (null == initiativeParamBases || null == passivityParamBases || null == relation ||
                    0 == initiativeParamBases.Count || 0 == passivityParamBases.Count)
            {
                // Incomplete input or a null args returns null and runs neither the message nor
                // the base rule.
                return null;
            }
            if (null == args) return null;
            // Only value-change events can raise the message; other args types go straight to the
            // base rule.
            var valueChangedArgs = args as ValueChangedArgs;
            if (null != valueChangedArgs)
            {
                // The message appears only when the changed parameter's value is now "1"; any
                // other value skips it.
                if (valueChangedArgs.CurrentParamBase.Value == "1")
                {
                    var msg = LanguagePackage.FindKey("ClarityTransmissionWarming");
                    MessageEventArgs e = new MessageEventArgs(msg, MessageTypeEnum.Queste);
                    OnMessageHandler(e);
                    // IsCancel is read as soon as OnMessageHandler returns, so the answer must
                    // already be set on e by then.
                    if (e.IsCancel)
                    {
                        // Writes ChangedValue back into the parameter and raises a change notice
                        // for UiValue so bound views refresh.
                        valueChangedArgs.CurrentParamBase.Value = valueChangedArgs.ChangedValue;
                        valueChangedArgs.CurrentParamBase.RaisePropertyChanged("UiValue");
                        // Returning only this parameter skips the base rule, so no dependents are
                        // updated after a cancel.
                        return new List<ParamBase> { valueChangedArgs.CurrentParamBase };
                    }
                }
            }
            // Confirmed changes and every value other than "1" get the base behavior.
            return base.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template);
        }
        /// <summary>
        /// 被动分区规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Table blocks get exactly the base rule, with no step of this class's own.
            return base.AppliedPassivityBlockRule(initiativeParamBases, passivityBlockDatas, relation, args, template);
        }
        #endregion //override method
    }
}
