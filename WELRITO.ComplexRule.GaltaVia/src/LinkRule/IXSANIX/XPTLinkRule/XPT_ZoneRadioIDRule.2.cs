/*
 * Keeps a dial-rule parameter's enabled state tied to the contents of a 2D table block, and raises
 * an error message when an oversized radio ID is entered while that table condition holds.
 * Initiative parameters are found by their Index: 0 is the dial-rule parameter, 1 is the radio ID
 * and 2 is the table column that IsZoneContainsXPT scans. With no args, only the enabled flag is
 * refreshed and null is returned. Otherwise the radio ID must parse as an int; a value change on
 * it may prompt, then the flag is refreshed and both parameters are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTLinkRule
{
    public class XPT_ZoneRadioIDRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2070;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override void SetSerialNumber()
        {
            this.SerialNumber = 1;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null when any input is null or empty, or when the relation has no passivity
            // entries; InitiativeParamCollection is not checked here.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any()) return null;

            // The InitiativeParam entries only carry ParamIds; the live ParamBase objects are then
            // looked up by those ids in initiativeParamBases.
            InitiativeParam DialRulesConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam RadioIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            ParamBase DialRulesPb = initiativeParamBases.FirstOrDefault(x => x.Id == DialRulesConfig.ParamId);
            ParamBase RadioIDPb = initiativeParamBases.FirstOrDefault(x => x.Id == RadioIDConfig.ParamId);
            // A call without args only refreshes DialRulesPb.Enable and reports nothing back.
            if (args == null)
            {
                if (IsZoneContainsXPT(relation, template))
                {
                    DialRulesPb.Enable = false;
                }
                else
                {
                    DialRulesPb.Enable = true;
                }
                return null;
            }
            List<ParamBase> reInitiativeParamBases = new List<ParamBase>() { DialRulesPb, RadioIDPb };
            int RadioIDPbUIValue = 0;
            // A radio ID whose UI text is not an int ends the call with null before the enabled
            // state is touched.
            if (!int.TryParse(RadioIDPb.UiValue, out RadioIDPbUIValue)) return null;
            bool isZoneContainsXPT = IsZoneContainsXPT(relation, template);
            if (args.Source == UpdateSource.ValueChanged)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                // The message fires only when the edited parameter is the radio ID itself and its
                // parsed value is above 65023, so 65024 prompts while 65023 does not.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(RadioIDConfig.ParamId) && RadioIDPbUIValue > 65023)
                {
                    if (isZoneContainsXPT)
                    {
                        promptMessage();
                        // After the message, the edited parameter's UI value is set to the
                        // ChangedValue carried by the args.
                        valueChangedArgs.CurrentParamBase.SetUIValue(valueChangedArgs.ChangedValue);
                    }
                }
            }
            // The enabled state is recomputed for every non-null update source, not just value
            // changes.
            if (isZoneContainsXPT)
            {
                DialRulesPb.Enable = false;
            }
            else
            {
                DialRulesPb.Enable = true;
            }
            return reInitiativeParamBases;
        }

        private void promptMessage()
        {
            String promptMsg = LanguagePackage.FindKey("RadioIDErrorMessage");
            MessageEventArgs messageEventArgs = new MessageEventArgs(promptMsg, MessageTypeEnum.Error);
            OnMessageHandler(messageEventArgs);
        }

        /// <summary>
        /// Looks up the block named by the Index 2 initiative parameter and walks every row of
        /// every TableParam in its Table2D. It returns true at the first row whose configured
        /// parameter Value equals "2", and false if the block or Table2D is missing or no row
        /// matches.
        /// </summary>
        private bool IsZoneContainsXPT(ComplexLink relation, TemplateBase template = null)
        {
            InitiativeParam TableConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            BlockData DataList2DBlockData = BlockDataFactory.Instance.FindBlockData(TableConfig.BlockId, template);
            if (DataList2DBlockData == null || DataList2DBlockData.Table2D == null) return false;
            foreach (TableParam datalist in DataList2DBlockData.Table2D.TableParams)
            {
                foreach (RowItemParam RowItem in datalist.RowParams)
                {
                    if (RowItem.GetParamByParamId(TableConfig.ParamId).Value.Equals("2"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
