/*
 * Keeps a drop-down range in a passive block in step with an initiative list block. When a row's
 * number value changes, rows in the passive block whose value matches the changed row's name get
 * their range rebuilt. AppliedPassivityParamRule resolves the params and blocks from the relation
 * indices and checks the event. GetOneTouchRows finds the affected rows, ValueIsChanged decides
 * whether to act, and GetRangeData builds the new name-to-number range. A value that drops out of
 * the range is reset to key "1", the localized None entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using DotNet.Language;
using WELRITO.Data;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>  
    /// FOUR-RULE-LORBENO-Scan,CTCSS/CDCSS No,分组联动
    /// 站点添加或者删除时候，检查OneTouchStatus的数据，并且联动修改DTMFParamScan的数据
    /// </summary> 
    public class OneTouchCallStatusContentChangedRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)GroupRelationalType.OneTouchCallStatusContentChanged;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TFT_SB;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
             ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing template also stops the rule, because the blocks below are looked up
            // through it.
            if (relation == null || initiativeParamBases == null ||passivityParamBases==null|| template==null 
                || args == null)
                return null;

            // Passive index 1 supplies the param id that is read from the changed row as its name.
            // Initiative index 0 supplies both the number param and the block it lives in.
            ParamBase DTMFParamNamePb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 1);
            ParamBase DTMFParamNumberPb = GetInitiativePbByRelationIndex(relation, initiativeParamBases,0);
            BlockData DTMFParamNamesBlock = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases,0,template,false);

            if (DTMFParamNamePb == null || DTMFParamNumberPb == null || DTMFParamNamesBlock == null)
            {
                return null;
            }

            // The range block and its param are not null-checked here. GetOneTouchRows tolerates a
            // null block, but paramNumberPb.Id is dereferenced directly.
            BlockData rangeBlock = GetPassivityBlockDataByRelationIndex(relation, passivityParamBases, 0, template,false);
            ParamBase paramNumberPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);

            // Only events raised on the initiative block matter. Edits elsewhere return null and
            // leave the passive rows untouched.
            if (args.GetBlockId() != DTMFParamNamesBlock.ID)
            {
                return null;
            }

            if (args is RowChangedArgs) 
            {
                // Both the name and the matching rows are taken from SourceRow, the state before
                // the edit. The rows are collected even when the number value turns out to be
                // unchanged.
                string paramNameValue = ((RowChangedArgs)args).SourceRow.GetParamByParamId(DTMFParamNamePb.Id).Value;
                List<RowItemParam> rowparams = GetOneTouchRows(rangeBlock, paramNumberPb.Id, paramNameValue);
                if (ValueIsChanged((RowChangedArgs)args, DTMFParamNumberPb.Id))
                {
                    // For example, initiative rows (name "2", number "101") and (name "5", number
                    // "") give the range {"1": None, "2": "101"}.
                    Dictionary<string, string> rangeData = GetRangeData(DTMFParamNamesBlock, DTMFParamNamePb.Id, DTMFParamNumberPb.Id);

                    foreach (RowItemParam rowItemParam in rowparams)
                    {
                        ParamBase parampb = rowItemParam.GetParamByParamId(paramNumberPb.Id);
                        // The second argument of SetRange is passed as true for every matching
                        // row. After that, the row keeps its current key only if the new range
                        // still contains it.
                        parampb.SetRange(rangeData, true);
                        String key = parampb.Value;
                        if (!rangeData.ContainsKey(key))
                        {
                            // "1" is the key GetRangeData always inserts first, so the reset value
                            // is always a valid choice.
                            parampb.Value = "1";
                        }
                    }
                }
            }

            // The whole passive collection is returned whenever the guards pass, even if no row
            // was modified.
            return passivityParamBases;
        }

        /// <summary>
        /// Compares one param's value between the row before and after the change. A param missing
        /// from either row counts as unchanged.
        /// </summary>
        private bool ValueIsChanged(RowChangedArgs args, int paramId)
        {
            if (args == null) return false;
            ParamBase sourceParam = args.SourceRow.GetParamByParamId(paramId);
            ParamBase currentParam = args.CurrentRow.GetParamByParamId(paramId);

            if (sourceParam == null || currentParam == null) return false;
            return !sourceParam.Value.Equals(currentParam.Value);
        }

        /// <summary>
        /// 获取指定参数值等于给定值的行
        /// </summary>
        private List<RowItemParam> GetOneTouchRows(BlockData block,int paramId,string value)
        {
            // Blocks that are not Multi or List give an empty list, as do a block without a table
            // and a table template that lacks the param.
            List<RowItemParam> rows = new List<RowItemParam>();
            if (block == null||(block.BlockType!=DBService.Common.EnumsDefine.BlockType.Multi&&block.BlockType!=DBService.Common.EnumsDefine.BlockType.List))
                return rows;

            if (block.Table == null) return rows;

            ParamBase param = block.Table.DataTemplate.GetParamByParamId(paramId);
            if (param == null) return rows;

            // The match is exact string equality on the param's Value. Each row is expected to
            // contain the param, because its result is dereferenced without a null check.
            rows = block.Table.RowParams.Where(x => x.GetParamByParamId(paramId).Value==value).ToList(); 
           
            return rows;
        }

        /// <summary>
        /// 根据修改值，获取最新的range值
        /// </summary>
        private Dictionary<string, string> GetRangeData(BlockData sourceBlock,int paramId,int paramvalue)
        {
            // Keys come from the param given by paramId and values from the param given by
            // paramvalue. The first key wins for duplicates, so a row whose key is "1" never
            // overrides the None entry. Rows with an empty key or an empty value are skipped.
            Dictionary<string, string> dictRangeData = new Dictionary<string, string>();
            if (sourceBlock == null) return dictRangeData;
            dictRangeData.Add("1", LanguagePackage.FindKey("None"));
            var paramRows = sourceBlock.Table.RowParams.ToList();

            for (int i = 0; i < paramRows.Count; i++)
            {
                if (paramRows[i] != null) 
                {
                    ParamBase paramNamePb = paramRows[i].GetParamByParamId(paramId);
                    ParamBase paramValuePb = paramRows[i].GetParamByParamId(paramvalue);
                    if (paramNamePb != null && paramValuePb != null)
                        if (!string.IsNullOrEmpty(paramNamePb.Value) && 
                            !string.IsNullOrEmpty(paramValuePb.Value) && 
                             !dictRangeData.ContainsKey(paramNamePb.Value))
                        {
                            dictRangeData.Add(paramNamePb.Value, paramValuePb.Value);
                        }
                }
            }

            return dictRangeData;
        }
    }
}
