/*
 * Keeps each digital channel's encrypt key choice in step with the encrypt key alias table. The
 * choice list is rebuilt as None under key 0 plus one key per alias row, in row order. Both
 * applied rules find the alias column and the channel key column from the Index 0 entries of the
 * relation's initiative and passive parameter collections, then pass both row sets to
 * SetDigitalEncryptKey. The parameter rule runs only for row value changes, and the block rule
 * only for row add and delete events or when no event is given. After a delete, the stored indexes
 * are remapped so that channels keep pointing at the same alias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.ComplexRule;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Special;
using DotNet.Log4Net;
using DotNet.Utility;
using NPOI.SS.Formula.Functions;
using NPOI.SS.Formula;

namespace WELRITO.ComplexRule
{
    public class EncryptKeyListDigitalChannelRule : ComlpexRuleBase
    {
        #region IComplexRule 成员

        public override int GetLinkType()
        {
            return 9042;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GT800S;
        }

        #endregion

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Unlike the block rule, this path requires a template, and it returns null even when
            // it has updated the rows.
            if (null == relation || null == initiativeParamBases || null == passivityParamBases || null == template)
            {
                return null;
            }

            {
                // Only row value edits proceed; any other event type leaves the channels
                // unchanged.
                RowValueChangedArgs arg = args as RowValueChangedArgs;

                if (null == arg)
                {
                    return null;
                }
            }

            // The Index 0 entries name the alias column (initiative) and the channel key column
            // (passive), and both block ids come from those same entries.
            int encryptKeyAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int encryptKeyAliasBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            int digitalEncryptKeyId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int digitalEncryptKeyBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData encryptKeyBlock = BlockDataFactory.Instance.FindBlockData(encryptKeyAliasBlockId, template, false);
            BlockData DigitalBlock = BlockDataFactory.Instance.FindBlockData(digitalEncryptKeyBlockId, template, false);

            if (encryptKeyBlock == null || encryptKeyBlock.Table == null || encryptKeyBlock.Table.RowParams == null ||
                DigitalBlock == null || DigitalBlock.Table == null || DigitalBlock.Table.RowParams == null)
            {
                return null;
            }

            List<RowItemParam> encryptKeyRows = new List<RowItemParam>(encryptKeyBlock.Table.RowParams);
            List<RowItemParam> digitalRows = new List<RowItemParam>(DigitalBlock.Table.RowParams);
            // The template row is added last so newly created channel rows also carry the current
            // list.
            digitalRows.Add(DigitalBlock.Table.DataTemplate);
            SetDigitalEncryptKey(encryptKeyRows, digitalRows, encryptKeyAliasId, digitalEncryptKeyId, args);

            return null;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (null == initiativeParamBases || null == passivityBlockDatas || null == relation || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // A null args passes, as do add and delete events in single or batch form; every other
            // event ends the rule.
            if (args != null && !(args is BatchAddRowArgs) && !(args is BatchDeleteRowArgs)
                && !(args is DeleteRowArgs) && !(args is AddRowArgs))
            {
                return null;
            }

            int encryptKeyAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int encryptKeyAliasBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            int digitalEncryptKeyId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int digitalEncryptKeyBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData encryptKeyBlock = BlockDataFactory.Instance.FindBlockData(encryptKeyAliasBlockId, template, false);
            BlockData DigitalBlock = BlockDataFactory.Instance.FindBlockData(digitalEncryptKeyBlockId, template, false);

            if (encryptKeyBlock == null || encryptKeyBlock.Table == null || encryptKeyBlock.Table.RowParams == null ||
                DigitalBlock == null || DigitalBlock.Table == null || DigitalBlock.Table.RowParams == null)
            {
                return null;
            }

            List<RowItemParam> encryptKeyRows = new List<RowItemParam>(encryptKeyBlock.Table.RowParams);

            List<RowItemParam> digitalRows = new List<RowItemParam>(DigitalBlock.Table.RowParams);
            digitalRows.Add(DigitalBlock.Table.DataTemplate);
            SetDigitalEncryptKey(encryptKeyRows, digitalRows, encryptKeyAliasId, digitalEncryptKeyId, args);
            return passivityBlockDatas;
        }

        private void SetDigitalEncryptKey(List<RowItemParam> encryptKeyRows, List<RowItemParam> digitalRows, int encryptKeyAliasId, int digitalEncryptKeyId, BaseSourceArgs args)
        {
            // Keys are positions, not alias values: aliases K1, K2, K3 give {0: None, 1: K1, 2:
            // K2, 3: K3}. The alias parameter's Value, not its display text, becomes the label.
            Dictionary<string, string> ranges = new Dictionary<string, string>();
            ranges.Add("0", LanguagePackage.FindKey("None"));
            for (int i = 0; i < encryptKeyRows.Count; i++)
            {
                ParamBase encryptKeyAliasParam = encryptKeyRows[i].GetParamByParamId(encryptKeyAliasId);
                ranges.Add((i + 1).ToString(), encryptKeyAliasParam.Value);
            }

            foreach (RowItemParam digitalRow in digitalRows)
            {
                ParamBase digitalKeyParam = digitalRow.GetParamByParamId(digitalEncryptKeyId);
                // The display text is read before SetRange because, after a deletion, the old
                // index may point at a different alias.
                string prevValue = digitalKeyParam.UiValue;
                digitalKeyParam.SetRange(ranges, true);
                // Remapping happens only for deletions. Deleting K2 from the example gives {0:
                // None, 1: K1, 2: K3}, so a channel that showed K3 (stored 3) becomes 2, and one
                // that showed K2 falls back to 0. On other events the stored value is kept and
                // only the list changes.
                if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
                {
                    if (!ranges.ContainsValue(prevValue))
                    {
                        digitalKeyParam.Value = "0";
                    }
                    else
                    {
                        digitalKeyParam.Value = ranges.FirstOrDefault(x => x.Value == prevValue).Key;
                    }
                }
            }
        }
    }
}
