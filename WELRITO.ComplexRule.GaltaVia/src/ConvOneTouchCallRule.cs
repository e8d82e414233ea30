/*
 * Decides which of four initiative params, looked up by relation index, to hand back for a G2048
 * one-touch call link. Indexes 0, 1 and 2 count as set when they differ from their sentinel
 * values, and index 3 counts as set when it is not blank. The first matching branch returns a list
 * holding one of those params, or an empty list. A null argument gives null.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Helpers;
using System;
using System.Collections.Generic;

namespace WELRITO.ComplexRule
{
    public class ConvOneTouchCallRule : ComlpexRuleBase
    {
        /// <summary>
        /// Sentinels meaning "not set": "255" for indexes 1 and 0, and "0" for index 2. "1" is the
        /// call type that also requires index 3.
        /// </summary>
        private const string _callTypeDefaultValue = "255";
        private const string _contactTypeDefaultValue = "255";
        private const string _contactIdDefaultValue = "0";
        private const string _messageCallTypeValue = "1";
        #region ComlpexRuleBase Members

        public override int GetLinkType()
        {
            return (int)DataFactory.LinkCollection.TypeEnum.ConOneTouchCallRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2048;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null
                || relation == null) return null;
            List<ParamBase> result = new List<ParamBase>();
            var initiativePb_0 = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var initiativePb_1 = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);
            var initiativePb_2 = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 2);
            var initiativePb_3 = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 3);

            bool checked_1 = initiativePb_1.Value != _callTypeDefaultValue;
            bool checked_0 = initiativePb_0.Value != _contactTypeDefaultValue;
            bool checked_2 = initiativePb_2.Value != _contactIdDefaultValue;

            // When index 0 is set but index 2 is still at its sentinel, index 2 is returned before
            // any other check.
            if (checked_0 && !checked_2)
            {
                result.Add(initiativePb_2);
                return result;
            }

            // This is reached only when index 2 is set or index 0 is not. For example, 0="255",
            // 1="255", 2="7" returns index 1.
            if (checked_2 && !checked_1)
            {
                result.Add(initiativePb_1);
                return result;
            }

            // With both at "255", the call type cannot equal "1", so this gives an empty list.
            // Index 3 is returned only when both are set, index 1 is "1" and index 3 is blank.
            if (checked_1 == checked_0)
            {
                bool checked_3 = !string.IsNullOrWhiteSpace(initiativePb_3.Value);
                if (initiativePb_1.Value.Equals(_messageCallTypeValue))
                {
                    if (!checked_3)
                    {
                        result.Add(initiativePb_3);
                        return result;
                    }
                    else
                    {
                        return result;
                    }
                }
                else
                {
                    return result;
                }
            }

            // This is reached only when index 0 is "255" while index 1 is set. For example,
            // 0="255", 1="1", 2="5" returns index 0.
            result.Add(initiativePb_0);
            return result;
        }

        #endregion
    }
}
