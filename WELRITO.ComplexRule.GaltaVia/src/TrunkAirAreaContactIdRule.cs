/*
 * When a user edits a value, this rule overwrites the linked passive parameter with one of two
 * fixed identifier strings for the 800M product. The base class supplies the linked parameters
 * through relation index 0 and calls AppliedPassivityParamRule. Only an edit that is not a file
 * import gets past the guards.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 800M模拟无线电台自动踢线配置,联系人标识参数做出改变后，决定模拟无线电台固定选呼的联系人(0专用,1集体)
    /// </summary>
    public class TrunkAirAreaContactIdRule : ComlpexRuleBase
    {
        /// <summary>
        /// 专用呼叫默认选呼10
        /// </summary>
        private const string PrivateCallIdentifier = @"0000010";
        /// <summary>
        /// Group identifier: it is both the value compared against and the value written. Any other
        /// contact value falls back to PrivateCallIdentifier.
        /// </summary>
        private const string GroupCallIdentifier = @"0000028";

        public override int GetLinkType()
        {
            return ComplexLinkTypeEnum.StimulateRadioSelectCalledId;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType._800M;
        }

        /// <summary>
        /// A null return means the rule does nothing. Only a value-proxy edit with every argument
        /// present, including template, continues.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || template  == null
                || args == null || relation == null )
            {
                return null;
            }

            if (args.Source != UpdateSource.ValueProxyUpdate)
            {
                return null;
            }
            //排除掉重复的导入
            var argsValueChanged = args as ValueChangedArgs;
            if (argsValueChanged == null)
            {
                return null;
            }
            // File imports are skipped, so imported values are not overwritten by the defaults.
            if (argsValueChanged.CurrentParamBase == null || argsValueChanged.CurrentParamBase.IsImportFileFlag == true)
            {
                return null;
            }
            // 联系人
            var initiativeParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            // 800M模拟无线电台自动踢线配置   
            var passivityParam = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);

            // This needs an exact string match. For example "0000028" stays "0000028", while "1"
            // or "0000010" writes "0000010".
            if (initiativeParam.Value == GroupCallIdentifier )
            {
                // 集群呼叫 无线电台 固定选呼联系人 复位为0000028
                passivityParam.Value = GroupCallIdentifier;
            }
            else 
            {
                // 专用呼叫 无线电台 固定选呼联系人 复位为0000010
                passivityParam.Value = PrivateCallIdentifier;
            }
            return passivityParamBases;
        }
    }
}
