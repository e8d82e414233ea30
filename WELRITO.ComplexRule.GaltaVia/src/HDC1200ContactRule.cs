/*
 * Keeps a call-id parameter in a block table in step with the call-type parameter of its row. The
 * call id is shown as an uppercase four-character hex text box, and its pattern, default and
 * editability depend on the call type. When no event arguments are passed, the block rule walks
 * every row plus the data template, turns each stored decimal call id into four-digit hex and
 * applies its row's call-type rules. During editing, the param rule re-applies those rules to a
 * row's call id when that row's call type changes. Both paths go through SetCallIdProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using System.Collections;

namespace WELRITO.ComplexRule
{
    public class HDC1200ContactRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 0x4E90; // 联络呼叫联动01
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Gtrunk2;
        }

        /// <summary>
        /// Work is done only for RowValueChangedArgs; null or empty inputs and any other argument
        /// type give null. The index-0 entry of the relation names the call-type parameter on the
        /// initiative side and the call-id parameter on the passive side.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            var initiativeCallIdParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var passivityCallIdParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var passivityBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            //被动Block
            var passivityBlockData = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template, false);

            //当值画面发生更改
            if (args is RowValueChangedArgs)
            {
                var baseArgs = (RowValueChangedArgs)args;
                if (baseArgs.CurrentParamBase.Id == initiativeCallIdParamId)
                {
                    // The call id is taken from the row that changed, so each row's call id
                    // follows its own call type.
                    var passivityCallType = baseArgs.CurrentRow.GetParamByParamId(passivityCallIdParamId);
                    // isInit is false here because an edited value is already in hex form and must
                    // not be converted again from decimal.
                    SetCallIdProperty(baseArgs.CurrentParamBase.Value, passivityCallType, false);
                    return passivityParamBases;
                }
                else if (baseArgs.CurrentParamBase.Id == passivityCallIdParamId)
                {                   
                    baseArgs.CurrentParamBase.Value.PadLeft(4, '0');
                    return passivityParamBases;
                }
                // A change to any other parameter gives an empty list rather than null.
                return  new List<ParamBase>();
            }
            return null;
        }
        /// <summary>
        /// Formats every call id of the passive block from the call types stored in the same rows,
        /// using the index-0 parameters named by the relation.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // This rule does its work only when no event arguments are passed; any event gives
            // null.
            if (args != null)
            {
                return null;
            }

            var initiativeCallIdParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var passivityCallIdParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var passivityBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            //被动Block
            var passivityBlockData = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template, false);
            var passivityBlockListData = new List<RowItemParam>(passivityBlockData.Table.RowParams);
            // The data template is processed with the existing rows, so its call id gets the same
            // hex form and rules.
            passivityBlockListData.Add(passivityBlockData.Table.DataTemplate);
            foreach (var pPassivityBlockList in passivityBlockListData)
            {
                var initiativeCallId = pPassivityBlockList.GetParamByParamId(initiativeCallIdParamId);
                var passivityCallId = pPassivityBlockList.GetParamByParamId(passivityCallIdParamId);
                // isInit is true, so each stored decimal value is turned into hex before the
                // pattern is checked.
                SetCallIdProperty(initiativeCallId.Value, passivityCallId,true);
            }
            return new List<BlockData>();
        }
        /// <summary>
        /// Sets the text-box UI, a length of 4 and uppercase entry for every call type. Unless the
        /// call type is "2", it then checks the current value against the call type's pattern and
        /// falls back to the default on a mismatch. A call-type value other than "0", "1" or "2"
        /// gets only the common settings.
        /// </summary>
        private void SetCallIdProperty(string callTypeValue, ParamBase callId,bool isInit)
        {
            callId.SetUiType(ParamUiType.TextBox);
            if (isInit)
            {
                // Turns the stored decimal value into at least two hex digits, then pads it to
                // four characters. For example, "255" gives "FF", then "00FF"; "4096" gives
                // "1000".
                callId.Value = Convert.ToInt32(callId.Value).ToString("X2").PadLeft(4, '0');
            }
            callId.Len = 4;
            callId.UiValueFormatInfo = new ParamUiValueFormatInfo
            {
                CharacterCasing = CharacterCasing.Upper
            };
            switch (callTypeValue)
            {
                case "0":
                    {
                        // Accepts non-zero hex of up to four digits whose four-digit form stays
                        // below E000. For example, "0001", "1A2B" and "DFFF" match; "0000" and
                        // "E123" do not.
                        callId.RegexString = @"^0[1-9A-F][0-9A-F]{0,2}$|^00[1-9A-F][0-9A-F]{0,1}$|^000[1-9A-F]$|" + "^[1-9A-F][0-9A-F]{0,2}$|^[1-9A-D][0-9A-F]{0,3}$";
                        callId.DefaultValue = "0001";
                        callId.Enable = true;
                        callId.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.Hex, 4)
                        {
                            CharacterCasing = CharacterCasing.Upper
                        };
                        if (!Regex.IsMatch(callId.Value, callId.RegexString))
                        {
                            callId.Value = callId.DefaultValue;
                        }
                    }
                    break;
                // Call type "1" restricts the id to E followed by three hex digits, so "E0A1"
                // matches and "0001" is reset to "E000".
                case "1":
                    {
                        callId.RegexString = @"^E[0-9A-F]{3}$";
                        callId.DefaultValue = "E000";
                        callId.Enable = true;
                        if (!Regex.IsMatch(callId.Value, callId.RegexString))
                        {
                            callId.Value = callId.DefaultValue;
                        }
                    }
                    break;
                case "2":
                    {
                        // Call type "2" fixes the id at FFFF and locks it, so no pattern check is
                        // needed.
                        callId.Value = "FFFF";
                        callId.Enable = false;
                    }
                    break;
            }
        }
    }
}
