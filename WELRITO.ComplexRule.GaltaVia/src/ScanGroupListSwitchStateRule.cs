/*
 * For link type 2028 on XPT products, this rule sets the value and enabled state of parameter
 * _scanGroupSwitchListParamId from two initiative parameters. When the version parameter holds
 * "0", the target is enabled exactly when the switch parameter holds "1", and its value is left as
 * it is. Any other version value forces the target to "1" and disables it. Both initiative
 * parameters and the target must be present; otherwise it returns null, and otherwise it returns a
 * list holding the target.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 应用于联系人管理-动态扫描名单的复杂规则。
    /// </summary>
    class ScanGroupListSwitchStateRule : ComlpexRuleBase
    {
        /// <summary>
        /// 组附着开关参数。
        /// </summary>
        readonly int _groupAttachmentSwitchParamId = 2833;
        /// <summary>
        /// Hytera模式模块设置版本参数。
        /// </summary>
        readonly int _groupAttachmentVersionParamId = 442;
        /// <summary>
        /// 动态扫描开关参数。
        /// </summary>
        readonly int _scanGroupSwitchListParamId = 2835;
        /// <summary>
        /// Hytera模式模块设置版本索引。
        /// </summary>
        readonly int _calviriaModeValueIndex = 0;
        /// <summary>
        /// 动态扫描开关开启索引。
        /// </summary>
        readonly int _switchOpenValueIndex = 1;

        /// <summary>
        /// 规则类型。
        /// </summary>
        /// <returns>规则类型。</returns>
        public override int GetLinkType()
        {
            return 2028;
        }

        /// <summary>
        /// 产品类型。
        /// </summary>
        /// <returns>产品类型。</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT;
        }

        /// <summary>
        /// 应用于被改变参数的复杂规则。
        /// </summary>
        /// <param name="initiativeParamBases">改变源参数集合。</param>
        /// <param name="passivityParamBases">被改变目标参数集合。</param>
        /// <param name="relation">复杂关系。</param>
        /// <param name="args">源参数列表。</param>
        /// <param name="template">模板。</param>
        /// <returns>目标参数改变之后的集合。</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // The switch and version parameters must both be in the same initiative set, since the
            // result depends on the two together.
            if (!initiativeParamBases.Any(p => p.Id.Equals(_groupAttachmentSwitchParamId)))
            {
                return null;
            }

            if (!initiativeParamBases.Any(p => p.Id.Equals(_groupAttachmentVersionParamId)))
            {
                return null;
            }

            // The target must be among the passivity parameters; otherwise nothing is changed.
            if (!passivityParamBases.Any(p => p.Id.Equals(_scanGroupSwitchListParamId)))
            {
                return null;
            }

            ParamBase groupAttachmentSwitchInitiativeParamBase = initiativeParamBases.FirstOrDefault(p => p.Id.Equals(_groupAttachmentSwitchParamId));
            ParamBase groupAttachmentVersionInitiativeParamBase = initiativeParamBases.FirstOrDefault(p => p.Id.Equals(_groupAttachmentVersionParamId));
            ParamBase passivityParamBase = passivityParamBases.FirstOrDefault(p => p.Id.Equals(_scanGroupSwitchListParamId));
            // Values are compared as strings, so only the exact text "0" selects this branch; for
            // example, "00" does not.
            if (groupAttachmentVersionInitiativeParamBase.Value.Equals(_calviriaModeValueIndex.ToString()))
            {
                // Any switch value other than exactly "1" disables the target, such as "0" or an
                // empty value.
                if (groupAttachmentSwitchInitiativeParamBase.Value.Equals(_switchOpenValueIndex.ToString()))
                {
                    passivityParamBase.Enable = true;
                }
                else
                {
                    passivityParamBase.Enable = false;
                }
            }
            else
            {
                // Outside version "0" the target is set to "1" before it is disabled, so it keeps
                // that value while the user cannot edit it.
                passivityParamBase.SetRamValue(_switchOpenValueIndex.ToString(), false);
                passivityParamBase.Enable = false;
            }
           
            // The target is reported as changed even when only its Enable flag was touched.
            return new List<ParamBase> { passivityParamBase };
        }
    }
}
