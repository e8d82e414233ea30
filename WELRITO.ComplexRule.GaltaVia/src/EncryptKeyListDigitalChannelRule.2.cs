/*
 * Keeps a digital table's key-selection column in step with the alias column of a key table. Both
 * entry points find the two blocks through the relation's index-0 entries. They copy the rows,
 * adding the digital table's data template, and pass them to SetDigitalEncryptKey. That method
 * builds a choice list with "0" for None and "1".."n" for each key row's alias by position, and
 * sets it as the range of every digital row. On delete events it also moves each row's selection
 * to the key whose alias matches the text shown before, or to "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 密钥表加密数字通道关联
    /// </summary>
    public class EncryptKeyListDigitalChannelRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9042;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
                return null;

            // Only row-change events continue; any other argument type returns null without
            // touching either table.
            var rowArgs = args as RowValueChangedArgs;
            if (rowArgs == null)
                return null;

            // Index 0 of the initiative collection gives the key table's alias column and block,
            // and index 0 of the passivity collection gives the digital table's key column and
            // block.
            int encryptKeyAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int encryptKeyAliasBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            int digitalEncryptKeyId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int digitalEncryptKeyBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            BlockData encryptKeyAliasBlockData = BlockDataFactory.Instance.FindBlockData(encryptKeyAliasBlockId, template, false);
            BlockData digitalEncryptKeyBlockData = BlockDataFactory.Instance.FindBlockData(digitalEncryptKeyBlockId, template, false);

            if (encryptKeyAliasBlockData == null || encryptKeyAliasBlockData.Table == null || encryptKeyAliasBlockData.Table.RowParams == null
               || digitalEncryptKeyBlockData == null || digitalEncryptKeyBlockData.Table == null || digitalEncryptKeyBlockData.Table.RowParams == null)
                return null;

            // The rows are copied into new lists, so adding the data template below changes only
            // the local list and not the table's own RowParams.
            List<RowItemParam> encryptKeyRows = new List<RowItemParam>(encryptKeyAliasBlockData.Table.RowParams);
            List<RowItemParam> digitalRows = new List<RowItemParam>(digitalEncryptKeyBlockData.Table.RowParams);
            // The data template gets the same range, so rows created from it start with the
            // current alias choices.
            digitalRows.Add(digitalEncryptKeyBlockData.Table.DataTemplate);

            SetDigitalEncryptKey(encryptKeyRows, digitalRows, encryptKeyAliasId, digitalEncryptKeyId, args);

            // The row params are updated in place, and this path always returns null.
            return  null;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // Only null args or single and batch add and delete row events continue; a value
            // change, for example, returns null here.
            if (args != null 
                && !(args is BatchAddRowArgs) 
                && !(args is BatchDeleteRowArgs) 
                && !(args is DeleteRowArgs)
                && !(args is AddRowArgs))
            {
                return null;
            }

            int encryptKeyAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int encryptKeyAliasBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            int digitalEncryptKeyId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int digitalEncryptKeyBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            BlockData encryptKeyAliasBlockData = BlockDataFactory.Instance.FindBlockData(encryptKeyAliasBlockId, template, false);
            BlockData digitalEncryptKeyBlockData = BlockDataFactory.Instance.FindBlockData(digitalEncryptKeyBlockId, template, false);

            if (encryptKeyAliasBlockData == null || encryptKeyAliasBlockData.Table == null || encryptKeyAliasBlockData.Table.RowParams == null
                ||digitalEncryptKeyBlockData == null || digitalEncryptKeyBlockData.Table == null || digitalEncryptKeyBlockData.Table.RowParams == null)
                return null;

            List<RowItemParam> encryptKeyRows = new List<RowItemParam>(encryptKeyAliasBlockData.Table.RowParams);
            List<RowItemParam> digitalRows = new List<RowItemParam>(digitalEncryptKeyBlockData.Table.RowParams);
            digitalRows.Add(digitalEncryptKeyBlockData.Table.DataTemplate);

            SetDigitalEncryptKey(encryptKeyRows, digitalRows, encryptKeyAliasId, digitalEncryptKeyId, args);

            // The rows are changed in place and the passivity blocks come back as they were passed
            // in.
            return passivityBlockDatas;
        }

        /// <summary>
        /// 设置数字表中参数
        /// </summary>
        /// <param name="encryptKeyRows">密钥表行</param>
        /// <param name="digitalRows">数字表行</param>
        /// <param name="encryptKeyAliasId">密钥表参数Id</param>
        /// <param name="digitalEncryptKeyId">数字表参数Id</param>
        /// <param name="args">事件参数</param>
        private void SetDigitalEncryptKey(List<RowItemParam> encryptKeyRows, List<RowItemParam> digitalRows, int encryptKeyAliasId, int digitalEncryptKeyId, BaseSourceArgs args)
        {
            // Keys are row positions, not aliases. For example, aliases "A" and "B" give {"0":
            // None, "1": "A", "2": "B"}. Duplicate aliases get distinct keys, but the lookup below
            // then returns the first matching key.
            Dictionary<string, string> encryptKeyAliasDic = new Dictionary<string, string>();
            encryptKeyAliasDic.Add("0", LanguagePackage.FindKey("None"));
            for (int i = 0; i < encryptKeyRows.Count; i++)
            {
                var keyValueParam = encryptKeyRows[i].GetParamByParamId(encryptKeyAliasId);
                encryptKeyAliasDic.Add((i + 1).ToString(), keyValueParam.Value);
            }

            foreach (var row in digitalRows)
            {
                var digitalKeyValueParam = row.GetParamByParamId(digitalEncryptKeyId);
                // The shown text is read before SetRange, so after a deletion the selection can be
                // found by its alias rather than by its old position.
                var value = digitalKeyValueParam.UiValue;
                digitalKeyValueParam.SetRange(encryptKeyAliasDic, true);
                // On add events only the range is refreshed and the stored key is left as it is.
                // On delete events the key is looked up again. Example: aliases A, B, C, with a
                // row on "3" (C). Deleting B gives {"0": None, "1": A, "2": C}, so "C" maps to
                // "2". A row that was on B finds no match and gets "0".
                if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
                {
                    if (!encryptKeyAliasDic.ContainsValue(value))
                    {
                        digitalKeyValueParam.Value = "0";
                    }
                    else
                    {
                        digitalKeyValueParam.Value = encryptKeyAliasDic.FirstOrDefault(x => x.Value == value).Key;
                    }
                }
            }
        }
    }
}
