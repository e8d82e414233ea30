/*
 * Rebuilds the dropdown choices of one parameter in every row of a passive block from the rows of
 * an initiative block, and resets passive selections that point at deleted source rows.
 * AppliedPassivityParamRule filters the event, resolves the first block and parameter on each
 * side, fills a key-to-text map through GetRangeData, then applies it to each passive row with
 * SetRange. Each key is a source row index plus a start offset chosen by relation.Mode. Modes
 * other than StartBy0 and StartBy1 also add a "None" entry under the key from
 * GetModelNoneRamValue.
 */
namespace WELRITO.ComplexRule.LinkRule
{
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WELRITO.DataManager;
    using CommonBase.BaseDefine;
    using WELRITO.Config;
    using DotNet.Language;

    public class RowChangedToComboxItemsRule : ComlpexRuleBase
    {
        /// <summary>
        /// Matched as ints against relation.Mode; for example StartBy1Add255 numbers rows from 1
        /// and keys the None entry as 255.
        /// </summary>
        private enum ModelType
        {
            StartBy0,
            StartBy1,
            StartBy0Add255,
            StartBy1Add0,
            StartBy1Add255
        }

        public override int GetLinkType()
        {
            return 9;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.UintOrFloat;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || relation == null || (relation.InitiativeParamCollection == null || initiativeParamBases.Any<ParamBase>() == false) || relation.PassivityBlockCollection == null)
            {
                return null;
            }
            // Null args means a full refresh; otherwise only single or batch row add, change and
            // delete events go further.
            if (args != null && (!(args is RowChangedArgs) && !(args is AddRowArgs) && (!(args is BatchAddRowArgs) && !(args is DeleteRowArgs)) && !(args is BatchDeleteRowArgs)))
            {
                return null;
            }
            // Only relation index 0 is used on each side, so further initiative or passive entries
            // in the relation are ignored here.
            BlockData initiativeBlockDataByIndex = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);
            ParamBase initiativePbByIndex = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            BlockData passivityBlockDataByIndex = GetPassivityBlockDataByRelationIndex(relation, passivityParamBases, 0, template, false);
            ParamBase pbParamBase = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            if (initiativeBlockDataByIndex == null || initiativePbByIndex == null || passivityBlockDataByIndex == null || pbParamBase == null)
            {
                return null;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            GetRangeData(dic, initiativeBlockDataByIndex, initiativePbByIndex.Id, relation.Mode);
            for (int index = 0; index < passivityBlockDataByIndex.Table.RowParams.Count; ++index)
            {
                RowItemParam rowItemParam = passivityBlockDataByIndex.Table.RowParams[index];
                if (rowItemParam != null)
                {
                    ParamBase paramByParamId = rowItemParam.GetParamByParamId(pbParamBase.Id);
                    if (paramByParamId == null)
                    {
                        // The loop stops at the first row lacking the parameter, so later rows
                        // keep their old range and value.
                        break;
                    }
                    // The value is read before SetRange runs, and the delete checks below compare
                    // against this value.
                    string str = paramByParamId.Value;
                    if (args == null)
                    {
                        paramByParamId.SetRange(dic, true);
                    }
                    else
                    {
                        // The check runs on the first non-null row, so an event from another block
                        // returns before any row is changed.
                        if (args.GetBlockId() != initiativeBlockDataByIndex.ID)
                        {
                            return null;
                        }
                        paramByParamId.SetRange(dic, true);
                        if (args is DeleteRowArgs)
                        {
                            int i = ((DeleteRowArgs)args).DeletedIndex + this.GetStartRamValue(relation.Mode);
                            // The stored value is compared as text against the deleted row's key
                            // (index plus the mode's start value), so "03" does not match 3.
                            if (i.ToString() == str.Trim())
                                paramByParamId.SetRamValue(this.GetModelNoneRamValue(relation.Mode).ToString(), false);
                        }
                        else if (args is BatchDeleteRowArgs && ((BatchDeleteRowArgs)args).DeletedIndexs.Contains(Convert.ToInt32(str) - this.GetStartRamValue(relation.Mode)))
                            paramByParamId.SetRamValue(this.GetModelNoneRamValue(relation.Mode).ToString(), false);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Adds nothing for StartBy0 and StartBy1; under StartBy1Add0 it adds key "0" with the
        /// localized "None" text. It relies on GetRangeData clearing the map first, since
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        void AddNone(Dictionary<string, string> dic, int modelType)
        {
            if (dic == null)
                dic = new Dictionary<string, string>();
            int noneValue = GetModelNoneRamValue(modelType);
            if (modelType == (int)ModelType.StartBy0 || modelType == (int)ModelType.StartBy1)
                return;
            dic.Add(noneValue.ToString(), LanguagePackage.FindKey("None"));
        }
        /// <summary>
        /// Any mode value outside the enum falls to 0.
        /// </summary>
        int GetModelNoneRamValue(int modelType)
        {
            switch (modelType)
            {
                case (int)ModelType.StartBy0:
                    return 0;
                case (int)ModelType.StartBy0Add255:
                    return 255;
                case (int)ModelType.StartBy1Add0:
                    return 0;
                case (int)ModelType.StartBy1Add255:
                    return 255;
                case (int)ModelType.StartBy1:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gives 1 for the three StartBy1 modes and 0 for the rest, including unknown modes.
        /// </summary>
        int GetStartRamValue(int modelType)
        {
            switch (modelType)
            {
                case (int)ModelType.StartBy0:
                    return 0;
                case (int)ModelType.StartBy1Add0:
                    return 1;
                case (int)ModelType.StartBy0Add255:
                    return 0;
                case (int)ModelType.StartBy1:
                    return 1;
                case (int)ModelType.StartBy1Add255:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Keys keep the source row index even when rows are skipped. Under StartBy0Add255, rows
        /// with UiValue "A", "" and "C" give {"255": None, "0": "A", "2": "C"}.
        /// </summary>
        void GetRangeData(Dictionary<string, string> dic, BlockData sourceBlock, int paramId, int modelType)
        {
            dic.Clear();

            AddNone(dic, modelType);
            if (sourceBlock == null)
                return;

            int start = GetStartRamValue(modelType);

            var paramList = sourceBlock.Table.RowParams.ToList();
            for (int i = 0; i < paramList.Count; i++)
            {
                if (paramList[i] != null)
                {
                    ParamBase sourceParam = paramList[i].GetParamByParamId(paramId);

                    if (sourceParam != null && string.IsNullOrEmpty(sourceParam.UiValue) == false)
                    {
                        // With 256 or more rows under an Add255 mode, a row key can equal 255; the
                        // None entry already holds that key, so the row is skipped.
                        if (!dic.ContainsKey((i + start).ToString()))
                            dic.Add((i + start).ToString(), sourceParam.UiValue);
                    }
                }
            }
        }
    }
}
