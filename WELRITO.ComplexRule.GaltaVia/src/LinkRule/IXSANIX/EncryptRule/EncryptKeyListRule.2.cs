/*
 * Keeps the key value in the row being edited the same length as the key length set in that row,
 * and gives one listed parameter a minimum of 1 across the key table. The parameter rule accepts
 * only RowValueChangedArgs. It reads parameter ids from the relation by Index and hands them to
 * SetKeyValueByRowValueChanged, which changes the row's ParamBase objects in place. The block rule
 * does its work only when args is null. It walks every table row plus the data template row.
 */
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.DataManager;

using System;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.EncryptRule
{
    /// <summary>
    ///加密秘钥
    /// </summary>
    public class EncryptKeyListRule : ComlpexRuleBase
    {
        #region implemented members of ILinkRule

        public override int GetLinkType()
        {
            const int type = 9041;
            return type;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.EncryptKeyList;
        }
        #endregion

        #region override ComplexRuleBase

        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Any null input, including template, returns null before any parameter is read or
            // changed.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }

            // Other kinds of event args return null, so the helper can rely on the cast it repeats
            // inside.
            var rowValueChangedArgs = args as RowValueChangedArgs;
            if (rowValueChangedArgs == null)
            {
                return null;
            }

            // Initiative Index 0 gives the key length id and Index 1 the key value id, and passive
            // Index 0 gives the mark id. If an index is absent, FirstOrDefault gives null and
            // reading ParamId throws.
            int keyLenId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int keyValueId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            
            int keyMarkId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            //获得密钥位数
            SetKeyValueByRowValueChanged(keyLenId, keyMarkId, keyValueId, args);

            // The passive collection comes back as given, because the helper edits parameters on
            // the current row, not in this collection.
            return passivityParamBases;
        }
        /// <summary>
        /// 密钥表各行参数最小值设为1
        /// </summary>
        protected override System.Collections.Generic.ICollection<WELRITO.Data.BlockData> AppliedPassivityBlockRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || initiativeParamBases.Any() == false
                || passivityBlockDatas.Any() == false
                )
            {
                return null;
            }
            // Any non-null args ends here with null, so the minimum is set only on calls without
            // event args.
            if (args!=null)
            {
                return null;
            }
            // The parameter id and the block id both come from the same passive block entry with
            // Index 0.
            int listId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int blockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData listBlockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            // Copying RowParams into a new list lets the data template be added to the loop
            // without adding it to the table's own row collection.
            var rows = new System.Collections.Generic.List<WELRITO.Data.BusinessData.RowItemParam>(listBlockData.Table.RowParams);
            rows.Add(listBlockData.Table.DataTemplate);
            foreach (RowItemParam row in rows)
            {
                ParamBase param = row.GetParamByParamId(listId);
                param.Min = 1;
            }
            // After the update an empty list is returned, not null.
            return new System.Collections.Generic.List<WELRITO.Data.BlockData>();
        }
        #endregion

        private void SetKeyValueByRowValueChanged(int keyLenId, int keyMarkId,int keyValueId, BaseSourceArgs args)
        {
            var rowValueChangedArgs = args as RowValueChangedArgs;
            ParamBase paramBaseLen = rowValueChangedArgs.CurrentRow.GetParamByParamId(keyLenId);
            ParamBase keyValueParam = rowValueChangedArgs.CurrentRow.GetParamByParamId(keyValueId);
            ParamBase paramBaseMark = rowValueChangedArgs.CurrentRow.GetParamByParamId(keyMarkId);

            // Len is taken from the length parameter's UiValue, and a value that is not numeric
            // makes Convert.ToInt32 throw.
            keyValueParam.Len = Convert.ToInt32(paramBaseLen.UiValue);

            // A mark of "1" is used once and reset to "0". If the edited parameter was the length,
            // the key value returns to its default before resizing, and Tag is set to true in both
            // cases.
            if (paramBaseMark.Value == "1")
            {
                paramBaseMark.Value = "0";
                if (rowValueChangedArgs.ParamId == keyLenId)
                {
                    keyValueParam.Value = keyValueParam.DefaultValue;
                }
                keyValueParam.Tag = true;
            }
            // The value is cut or padded with 'F' to exactly Len characters. With Len 8,
            // "ABCDEF1234" becomes "ABCDEF12" and "AB12" becomes "AB12FFFF".
            if (keyValueParam.Value.Length > keyValueParam.Len)
            {
                keyValueParam.Value = keyValueParam.Value.Remove(keyValueParam.Len);
            }
            else if (keyValueParam.Value.Length < keyValueParam.Len)
            {
                keyValueParam.Value = keyValueParam.Value.PadRight(keyValueParam.Len, 'F');
            }
        }

        /// <summary>
        /// RowChanged执行动态长度调整
        /// </summary>
        private void SetKeyValueByRowChanged(int keyValueId, BaseSourceArgs args)
        {
            var rowChnagedArgs = args as RowChangedArgs;
            ParamBase keyValueParam = rowChnagedArgs.CurrentRow.GetParamByParamId(keyValueId);

            if (keyValueParam.Value.Length > keyValueParam.Len)
            {
                keyValueParam.Value = keyValueParam.Value.Remove(keyValueParam.Len);
            }
            else if (keyValueParam.Value.Length < keyValueParam.Len)
            {
                keyValueParam.Value = keyValueParam.Value.PadRight(keyValueParam.Len, 'F');
            }
        }
    }
}
