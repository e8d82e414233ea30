/*
 * Links a contact table to a call table. GetDic reads each contact row's type, number and alias
 * into one dictionary per type. Those dictionaries then set the selectable items, default value
 * and UI type of the call-number parameter in rows of the call table. AppliedPassivityParamRule is
 * the entry point: it rebuilds the dictionaries on every accepted call, then either adjusts the
 * one changed row or walks every row plus the data template through SetParamRange, which passes
 * the matching dictionary to SetPBRange. The only state kept between calls is the increase range
 * built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;

using CommonBase.BaseDefine;
using static DBService.Common.EnumsDefine;
using DotNet.Language;
using WELRITO.ComplexRule.LinkRule;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 对应的数据适用于LineProtocol的联动规则，通过DATx的Contact类型和useId字段来筛选对应的useName，适用于MProtocol传递的接触号及联动规则的数据。
    /// </summary>
     [Serializable]
    public class DATxContactRule: ComlpexRuleBase
    {
        /// <summary>
        /// Filled once in the constructor and then assigned by SetPBRange to every call-number
        /// parameter whose call type is 0 or 1.
        /// </summary>
        private IncreaseRangeDatas PbIncreaseRange = new IncreaseRangeDatas();

        public DATxContactRule()
        {
            // A single range with hex-typed minimum, maximum and a step of 1, added as both key
            // and value of the collection.
            IncreaseRangeBase range = new IncreaseRangeBase();
            range.Min = CommonObject.CreateIntObejct(DataUnitType.HEX, "1");
            range.Max = CommonObject.CreateIntObejct(DataUnitType.HEX, "16776415");
            range.Increase = CommonObject.CreateIntObejct(DataUnitType.HEX, "1");
            this.PbIncreaseRange.Add(range, range);
        }

        public override int GetLinkType()
        {
            return 9015;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ProductLineTelall;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Without a relation, both parameter collections and a template there are no blocks to
            // look up, so the rule does nothing.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }

            // A null args is accepted and handled below as a full load; any event other than these
            // row events is ignored.
            if (args != null &&
                !(args is RowChangedArgs) &&
                !(args is RowValueChangedArgs) &&
                !(args is AddRowArgs) &&
                !(args is BatchAddRowArgs) &&
                !(args is DeleteRowArgs) &&
                !(args is BatchDeleteRowArgs))
            {
                return null;
            }

            //联系Type被选择为None则联系号Id为None
            InitiativeParam chType = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // When the Index 0 type column is changed to the localized None text, that parameter
            // is flagged with a selection error and returned alone, skipping the rest of the rule.
            if (args is RowValueChangedArgs && (args as RowValueChangedArgs).GetParamId() == chType.ParamId)
            {
                RowValueChangedArgs rowChangedArgs = args as RowValueChangedArgs;
                if (rowChangedArgs.CurrentParamBase.Value == LanguagePackage.FindKey("None"))
                {
                    rowChangedArgs.CurrentParamBase.ValidationResult.ErrorType = ErrorTypeEnum.ValueSelectError;
                    passivityParamBases.Clear();
                    passivityParamBases.Add(rowChangedArgs.CurrentParamBase);
                    return passivityParamBases;
                }
            }

        
            // On the initiative side Index 1 and 2 are the number and alias columns; on the
            // passive side Index 0 is the call type and Index 1 the call number.
            InitiativeParam param = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam paramAlias = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            PassivityParam passParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam callId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            // All five mapped parameters must be configured, otherwise null is returned.
            if (chType == null || param == null || paramAlias == null || passParam == null || callId == null)
            {
                return null;
            }
            // The contact block is found through the type parameter's block id and the call block
            // through the call-type parameter's block id; both need a table with rows.
            BlockData contactBlock = BlockDataFactory.Instance.FindBlockData(chType.BlockId, template, false);
            BlockData chCallBlock = BlockDataFactory.Instance.FindBlockData(passParam.BlockId, template, false);

            if (contactBlock == null || contactBlock.Table == null || contactBlock.Table.RowParams == null || chCallBlock == null || chCallBlock.Table == null || chCallBlock.Table.RowParams == null)
            {
                return null;
            }


            // One dictionary each for contact types 0, 1 and 2, mapping a number to the alias
            // shown for it.
            Dictionary<string, string> collectionOfLine = new Dictionary<string, string>();
            Dictionary<string, string> collectionOfTelAll = new Dictionary<string, string>();
            Dictionary<string, string> collectionOfLineProtocol = new Dictionary<string, string>();

            // GetDic takes the type, number and alias parameters in that order; the dictionary
            // keys come from the Index 1 column.
            GetDic(contactBlock, chType, param, paramAlias, ref collectionOfLine, ref collectionOfTelAll, ref collectionOfLineProtocol);

            if (args == null)
            {
                // The data template is processed with the existing rows so that rows added later
                // carry the same end-input regex string.
                List<RowItemParam> tableRows = new List<RowItemParam>(chCallBlock.Table.RowParams);
                tableRows.Add(chCallBlock.Table.DataTemplate);
                foreach (RowItemParam row in tableRows)
                {
                    ParamBase paramCallType = row.GetParamByParamId(callId.ParamId);
                
                    paramCallType.EndInputRegexString = LanguagePackage.FindKey("None");
                }
            }
            // A call-type change touches only its own row. Example: changing to 1 loads the type 1
            // dictionary, then resets the number to 0 with next-number UI; changing to 2 sets the
            // number to 16777215.
            if (args is RowValueChangedArgs && (args as RowValueChangedArgs).GetParamId() == passParam.ParamId)
            {
                RowValueChangedArgs rowChangedArgs = args as RowValueChangedArgs;
                SetParamRange(rowChangedArgs.CurrentRow, passParam, callId, collectionOfLine, collectionOfTelAll, collectionOfLineProtocol, true);
                ParamBase pbCallType = rowChangedArgs.CurrentRow.GetParamByParamId(callId.ParamId);
                // Values are compared as strings, so only the exact text "2" takes the type 2
                // branch.
                if (rowChangedArgs.CurrentParamBase.Value != "2")
                {
                    pbCallType.Value = "0";
                    pbCallType.SetUiType(ParamUiType.IncreaseRangeId_NextNumRng);
                }
                else
                {
                    pbCallType.Value = "16777215";
                }
                return passivityParamBases;
            }
            else if (args is RowValueChangedArgs && (args as RowValueChangedArgs).GetParamId() == callId.ParamId)
            {
                RowValueChangedArgs rowChangedArgs = args as RowValueChangedArgs;
                if (rowChangedArgs.CurrentParamBase.Value != "0" && rowChangedArgs.CurrentParamBase.UiType != ParamUiType.IncreaseRange)
                {
                    rowChangedArgs.CurrentParamBase.SetUiType(ParamUiType.IncreaseRange);
                }
                else if (rowChangedArgs.CurrentParamBase.Value == "0")
                {
                    rowChangedArgs.CurrentParamBase.SetUiType(ParamUiType.IncreaseRangeId_NextNumRng);
                }
                passivityParamBases.Clear();
                passivityParamBases.Add(rowChangedArgs.CurrentParamBase);
                return passivityParamBases;
            }
            else 
            {
                // Every other accepted event, including the null-args load after its regex step,
                // reapplies ranges to all rows and the template.
                List<RowItemParam> tableRows = new List<RowItemParam>(chCallBlock.Table.RowParams);
                tableRows.Add(chCallBlock.Table.DataTemplate);
                foreach (RowItemParam row in tableRows)
                {
                    SetParamRange(row, passParam, callId, collectionOfLine, collectionOfTelAll, collectionOfLineProtocol, false);
                }
            }

            // Reached after the full refresh; the callers get null here instead of a list of
            // changed parameters.
            return null;
        }

        /// <summary>
        /// 设置被动参数的范围，value中要存储的是可以选择的项
        /// </summary>
        /// <param name="chCallTypeConfig">配置文件中的被动参数接触类型</param>
        /// <param name="chCallIdConfig">配置文件中的被动号码ID</param>
        /// <param name="dic0">个别接触的dic</param>
        /// <param name="dic1">团体接触的dic</param>
        /// <param name="dic">传输接触的dic</param>
        /// <param name="IsCallTypeChange">true:参数值变化 false:切换表中数据</param>
        private void SetParamRange(RowItemParam row, PassivityParam chCallTypeConfig, PassivityParam chCallIdConfig, Dictionary<string, string> dic0, Dictionary<string, string> dic1, Dictionary<string, string> dic, bool IsCallTypeChange)
        {
            // Type "2" gets its dictionary and returns early, so its UI type is left as it was.
            // Types "0" and "1" get their dictionaries, then the UI type follows the current
            // number. Any other type value sets no range but still sets the UI type.
            ParamBase chCallTypeparam = row.GetParamByParamId(chCallTypeConfig.ParamId);
            ParamBase chCallIdparam = row.GetParamByParamId(chCallIdConfig.ParamId);
            if (chCallTypeparam.Value == "2")
            {
                this.SetPBRange("2", dic, chCallIdparam);
                return;
            }
            else if (chCallTypeparam.Value == "0")
            {
                this.SetPBRange("0", dic0, chCallIdparam);
            }
            else if (chCallTypeparam.Value == "1")
            {
                this.SetPBRange("1", dic1, chCallIdparam);
            }
            // Example: type 1 with number 0 ends with next-number UI, while type 1 with number 5
            // ends with increase-range UI.
            if (chCallIdparam.Value == "0")
            {
                chCallIdparam.SetUiType(ParamUiType.IncreaseRangeId_NextNumRng);
                return;
            }
            else
            {
                chCallIdparam.SetUiType(ParamUiType.IncreaseRange);
            }
        }

        /// <summary>
        /// 据联系块中的联系类型、联系号和别名获得相应的字典（用于设置联系号的范围）
        /// </summary>
        /// <param name="contactBlock">联系块</param>
        /// <param name="conTypeConfig">联系类型参数</param>
        /// <param name="conIdConfig">联系号参数</param>
        /// <param name="conAliasConfig">联系别名参数</param>
        /// <param name="dic0">类型0的字典</param>
        /// <param name="dic1">类型1的字典</param>
        /// <param name="dic">类型2的字典</param>
        private void GetDic(BlockData contactBlock, InitiativeParam conTypeConfig, InitiativeParam conIdConfig, InitiativeParam conAliasConfig, ref Dictionary<string, string> dic0, ref Dictionary<string, string> dic1, ref Dictionary<string, string> dic)
        {
            // Clearing first makes each call rebuild the dictionaries from the current contact
            // rows instead of adding to earlier results.
            dic0.Clear();
            dic1.Clear();
            dic.Clear();
            // Only types 0 and 1 offer key "0" as the localized None; type 2 has no None entry.
            dic0.Add("0", LanguagePackage.FindKey("None"));
            dic1.Add("0", LanguagePackage.FindKey("None"));
            foreach (RowItemParam row in contactBlock.Table.RowParams)
            {
                ParamBase type = row.GetParamByParamId(conTypeConfig.ParamId);
                ParamBase conId = row.GetParamByParamId(conIdConfig.ParamId);
                ParamBase alias = row.GetParamByParamId(conAliasConfig.ParamId);
                if (type.Value == "0")
                {
                    // A number already present, including "0" for the None entry added above,
                    // keeps its first entry.
                    if (!dic0.ContainsKey(conId.Value))
                    {
                        dic0.Add(conId.Value, alias.Value);
                    }
                }
                if (type.Value == "1")
                {
                    if (!dic1.ContainsKey(conId.Value))
                    {
                        dic1.Add(conId.Value, alias.Value);
                    }
                }
                // Type 2 rows contribute neither number nor alias; they only make sure the one
                // fixed entry exists.
                if (type.Value == "2" && !dic.ContainsKey("16777215"))
                {
                    dic.Add("16777215", "16777215");
                }
            }
            // Either way the type 2 dictionary ends with exactly one entry, 16777215, whether or
            // not any type 2 contact row exists.
            if (dic.Count == 0)
            {
                dic.Add("16777215", "16777215");
            }
        }

        #region
        /// <summary>
        /// 设置传输接触中的提示串、递增范围、缺省值
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dic"></param>
        /// <param name="chCallIdparam"></param>
        private void SetPBRange(string type, Dictionary<string, string> dic, ParamBase chCallIdparam)
        {
            // The dictionary's entries become the items the call-number parameter can be set to.
            chCallIdparam.CollectionRange.SetRange(dic);
            if (type == "2")
            {
                // Type 2 gets a new empty increase range and a fixed default of 16777215; types 0
                // and 1 default to 1 and use the shared range built in the constructor.
                chCallIdparam.IncreaseRangeDatas = new IncreaseRangeDatas();
                chCallIdparam.DefaultValueCn = "16777215";
                chCallIdparam.DefaultValueEn = "16777215";
            }
            else
            {
                chCallIdparam.DefaultValueCn = "1";
                chCallIdparam.DefaultValueEn = "1";
                chCallIdparam.IncreaseRangeDatas = PbIncreaseRange;
            }
        }
        #endregion
    }
}
