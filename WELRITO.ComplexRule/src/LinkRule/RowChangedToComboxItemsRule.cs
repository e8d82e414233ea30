/*
 * Fills the choice list of a table column from the row values of another table, and keeps the
 * chosen values in step when source rows are deleted. The relation's mode sets the key of the
 * first source row and whether a None entry comes first, and under which key. Modes 0 and 1 start
 * at 0 and 1 with no None entry; mode 2 starts at 0 with None at 255; mode 3 starts at 1 with None
 * at 0; mode 4 starts at 1 with None at 255. GetRangeData builds the key-to-text map once, and
 * AppliedPassivityParamRule then writes it into each target row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule
{
    public class RowChangedToComboxItemsRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.None;
        }
        /// <summary>
        /// Names the relation.Mode values; the mode is passed around as an int and compared with
        /// these members.
        /// </summary>
        private enum ModelType
        {
            StartBy0 = 0,
            StartBy1 = 1,
            StartBy0Add255 = 2,
            StartBy1Add0 = 3,
            StartBy1Add255 = 4

        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || relation == null || relation.InitiativeParamCollection == null || !initiativeParamBases.Any() || relation.PassivityBlockCollection == null)
            {
                return null;
            }
            // Only row-level events get through; null args stand for a full refresh and are
            // accepted as well.
            if (args != null &&
                !(args is RowChangedArgs) && !(args is AddRowArgs) && !(args is BatchAddRowArgs) && !(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return null;
            }
            //多对一 不用判断block是否为0，一定是0才能确定一个参数
            BlockData sourceBlock = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0,template);
            ParamBase sourceParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);




            // Only the relation's first passivity block and parameter are used.
            BlockData targetBlock = GetPassivityBlockDataByRelationIndex(relation, passivityParamBases, 0, template);
            ParamBase targetParam = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            if (sourceBlock == null || sourceParam == null || targetBlock == null || targetParam == null)
            {
                return null;
            }
            Dictionary<string, string> dicSource = new Dictionary<string, string>();
            // For example, mode 3 with source rows "A" and "B" gives {"0": None, "1": "A", "2":
            // "B"}.
            GetRangeData(dicSource, sourceBlock, sourceParam.Id, relation.Mode);

            for (int i = 0; i < targetBlock.Table.RowParams.Count; i++)
            {
                RowItemParam rowParam = targetBlock.Table.RowParams[i];
                if (rowParam == null)
                {
                    continue;
                }
                ParamBase paramBase = rowParam.GetParamByParamId(targetParam.Id);
                if (paramBase == null)
                {
                    // A row without the target column ends the loop, so the rows after it are left
                    // as they are.
                    break;
                }
                string preValue = paramBase.Value;
                if (args == null)
                {
                    // With no args, only the choice list is refreshed and stored values stay
                    // unchanged.
                    paramBase.SetRange(dicSource);
                }
                else
                {
                    // An event from another block returns before any row is updated, since this
                    // check comes before the first SetRange.
                    if (args.GetBlockId() != sourceBlock.ID)
                    {
                        return null;
                    }
                    paramBase.SetRange(dicSource);
                    if (args is DeleteRowArgs)
                    {
                        // The deleted index plus the mode's start value is compared as text with
                        // the trimmed stored value.
                        if ((((DeleteRowArgs)args).DeletedIndex + GetStartRamValue(relation.Mode)).ToString() == preValue.Trim())
                        {
                            paramBase.SetRamValue(GetModelNoneRamValue(relation.Mode).ToString());
                        }
                    }
                    else if (args is BatchDeleteRowArgs)
                    {
                        // Batch deletes reverse the mapping: in mode 4 (start 1) a stored "5" is
                        // index 4, and if 4 is among the deleted indexes the row is reset to 255.
                        // Convert.ToInt32 throws on a stored value that is not a number.
                        if (((BatchDeleteRowArgs)args).DeletedIndexs.Contains(Convert.ToInt32(preValue) - GetStartRamValue(relation.Mode)))
                        {
                            paramBase.SetRamValue(GetModelNoneRamValue(relation.Mode).ToString());
                        }
                    }
                }
            }
            // Every path returns null; the changes are made directly on the target rows'
            // parameters.
            return null;
        }
        /// <summary>
        /// Add None
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="modelType"></param>
        private void AddNone(Dictionary<string, string> dic,int modelType)
        {
            if (dic == null)
            {
                dic = new Dictionary<string, string>();
            }
            int noneRamValue = GetModelNoneRamValue(modelType);
            // Modes 0 and 1 get no None entry; every other mode, including unknown ones, adds one
            // under its None key.
            if (modelType == (int)ModelType.StartBy0 || modelType == (int)ModelType.StartBy1)
            {
                return;
            }
            dic.Add(noneRamValue.ToString(), LanguagePackage.FindKey("None"));
        }
        /// <summary>
        /// The value a row is reset to when its source row is deleted. In modes 0 and 1, which have
        /// no None entry, this is simply the mode's first key.
        /// </summary>
        private int GetModelNoneRamValue(int modelType)
        {
            switch (modelType)
            {
                case 0 :
                case 3 :
                    return 0;
                case 1 :
                    return 1;
                case 2:
                case 4:
                    return 255;
                default :
                    return 0;
            
            }
        }
        /// <summary>
        /// Key offset of the first source row: row i gets the key i plus this value.
        /// </summary>
        private int GetStartRamValue(int modelType)
        {
            switch (modelType)
            {
                case 0:
                case 2:
                    return 0;
                case 1:
                case 3:
                case 4:
                    return 1;
                default:
                    return 0;
            
            }
        }
        private void GetRangeData(Dictionary<string, string> dic, BlockData sourceBlock, int paramId, int modelType)
        {
            dic.Clear();
            AddNone(dic, modelType);
            if (sourceBlock == null)
            {
                return;
            }
            int assignValue = GetStartRamValue(modelType);
            // Rows with no parameter or empty text get no key but keep their position, so keys
            // follow row indexes and can have gaps. In mode 1, rows "A", "" and "C" give keys "1"
            // and "3".
            List<RowItemParam> row = sourceBlock.Table.RowParams.ToList();
            for (int i = 0; i < row.Count; i++)
            {
                if (row[i] == null)
                {
                    continue;
                }
                ParamBase pb = row[i].GetParamByParamId(paramId);
                if (pb == null)
                {
                    continue;
                }
                if (String.IsNullOrEmpty(pb.UiValue))
                {
                    continue;
                }
                // A key that is already present is not overwritten; in mode 2, row 255 shares the
                // None key 255 and is skipped.
                if (!dic.ContainsKey((i + assignValue).ToString()))
                {
                    dic.Add((i + assignValue).ToString(), pb.UiValue);
                }
            }
        }
    }
}
