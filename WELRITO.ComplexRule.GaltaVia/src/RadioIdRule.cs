/*
 * Keeps a radio alias field in step with the radio ID on S35-family templates whose model number
 * has "B" as its sixth character. Both overrides read the relation's initiative entries by Index:
 * 0 is the radio ID, 1 gives the block and the param that supply an alias value, and 2 is the
 * call-ID column searched in that block's table. When a table row has a call ID equal to the radio
 * ID and param 74 equal to "0", the alias is copied from that row and locked; otherwise it is
 * unlocked. The param rule handles value and row changes, and the block rule handles row additions
 * and deletions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using WELRITO.Controls;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 根据本机ID给（本机别名）自动赋值
    /// </summary>
    public class RadioIdRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20135;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.S35Plus;
        }

        /// <summary>
        /// Returns null on any rejected input; otherwise it returns the same passive collection
        /// after setting the alias param in place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            // Only value-change and row-change events are handled, and any other args type ends
            // the rule with null.
            var valueArgs = args as ValueChangedArgs;
            var rowArgs = args as RowChangedArgs;
            if (valueArgs == null && rowArgs == null)
            {
                return null;
            }
            // The template's ModelNumber decides whether the rule applies at all, so a template
            // has to be supplied even though the parameter defaults to null.
            if(!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }
            // Index 5 is the sixth character of the model number, and only variants with "B" there
            // continue.
            if(template.ModelNumber.Substring(5,1)!="B")
            {
                return null;
            }
            // Entry 1 gives the alias source column and, through its BlockId, the table block
            // searched below; entry 2 gives that table's call-ID column.
            int radioIdChangeModelParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int contactCallIDId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int radioIdChangeModelBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            // The table is looked up from the block factory for this template rather than taken
            // from the passed collections.
            var sourceRadioTable = BlockDataFactory.Instance.FindBlockData(radioIdChangeModelBlockId, template, false).Table;
            var radioID = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            var radioAlias = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            if (valueArgs != null || rowArgs != null)
            {
                //找到联系人里是选择通话，且本机ID的值与联系人里通话ID对应的行，该行的本机ID
                var row = sourceRadioTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(contactCallIDId).Value == radioID.Value && x.GetParamByParamId(74).Value == "0");
                // The first matching row wins, and the match uses exact string equality, so "12"
                // and "012" are different IDs.
                if (row != null)
                {
                    radioAlias.Value = row.GetParamByParamId(radioIdChangeModelParamId).Value;
                    // The alias is disabled so it keeps the value the row supplied until the match
                    // goes away.
                    radioAlias.Enable = false;
                }
                else
                {
                    // With no matching row the alias becomes editable again, and it is rewritten
                    // only if it still looks like the default generated name.
                    radioAlias.Enable = true;
                    // Formatting the localized pattern with an empty argument gives its fixed
                    // text; for a pattern such as "Radio{0}" that is "Radio".
                    string sameParamName = string.Format(LanguagePackage.FindKey("InitRadioAlias"), "");
                    if (radioAlias.Value.Contains(sameParamName))
                    {
                        string value = radioAlias.Value.Replace(sameParamName, "");
                        int tempIntDec = -1;
                        // With that pattern, the alias "Radio 15" leaves " 15", which parses as a
                        // number, so for radio ID 20 the alias becomes "Radio20". The alias "Radio
                        // Base" leaves " Base" and is kept as typed.
                        if (string.IsNullOrWhiteSpace(value) || int.TryParse(value.Trim(), out tempIntDec))
                        {
                            radioAlias.Value = string.Format(LanguagePackage.FindKey("InitRadioAlias"), radioID.Value);
                        }
                    }
                }
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Returns null when rejected and an empty list otherwise, because the alias param is
        /// changed in place.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // Null args pass, as do single or batch row additions and deletions; any other event
            // type stops here.
            if (args != null && (!(args is BatchAddRowArgs) && !(args is AddRowArgs) && !(args is BatchDeleteRowArgs) && !(args is DeleteRowArgs)))
            {
                return null;
            }
            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }
            if (template.ModelNumber.Substring(5, 1) != "B")
            {
                return null;
            }
            int radioIdChangeModelParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int contactCallIDId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int radioIdChangeModelBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            var sourceRadioTable = BlockDataFactory.Instance.FindBlockData(radioIdChangeModelBlockId, template, false).Table;
            var radioID = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            // The alias param sits inside a block: entry 0 of the passive block collection gives
            // both the block ID to pick and the param ID within that block.
            var radioAlias = passivityBlockDatas.FirstOrDefault(x => x.ID == (relation.PassivityBlockCollection.FirstOrDefault(m => m.Index == 0)).BlockId).Params.FirstOrDefault(x => x.Id == relation.PassivityBlockCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            //找到联系人里是选择通话，且本机ID的值与联系人里通话ID对应的行，该行的本机ID
            var row = sourceRadioTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(contactCallIDId).Value == radioID.Value && x.GetParamByParamId(74).Value == "0");
            if (row != null)
            {
                radioAlias.Value = row.GetParamByParamId(radioIdChangeModelParamId).Value;
                radioAlias.Enable = false;
            }
            else
            {
                // Unlike the param rule, this path does not regenerate a default name, and the
                // alias keeps its current value.
                radioAlias.Enable = true;
            }
            return new List<BlockData>();
        }
    }
}
