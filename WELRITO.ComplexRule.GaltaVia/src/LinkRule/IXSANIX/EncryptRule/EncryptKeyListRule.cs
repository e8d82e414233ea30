/*
 * Sizes an encryption key value to its chosen key length when a row of the key list changes, for
 * Air link type 9041. The param rule reacts to RowValueChangedArgs and passes ids, read by Index
 * from the relation, to SetKeyValueByRowValueChanged. That helper edits the current row in place,
 * and the passivity collection is returned unchanged. The block rule runs only with null args and
 * sets a minimum of 1 on the key value in every row and in the data template. Values are sized by
 * trimming or right-padding with 'F', as EncryptConfigRule does for the whole table.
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

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.EncryptRule
{
    /// <summary>
    /// 加密配置脚本扩展规则
    /// </summary>
    public class EncryptKeyListRule : ComlpexRuleBase
    {
        #region override

        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 9041;
        }
        /// <summary>
        /// 获取通道产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Air;
        }
        /// <summary>
        /// Called when [filter complex link relation].
        /// </summary>
        /// <param name="initiativeParamBases">The initiative param bases.</param>
        /// <param name="passivityParamBases">The passivity param bases.</param>
        /// <param name="relation">The relation.</param>
        /// <param name="args">The args.</param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                       ICollection<ParamBase> passivityParamBases,
                                                                       ComplexLink relation,
                                                                       BaseSourceArgs args, TemplateBase template = null)
        {

            //判断前置条件
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }

            //校验数据
            if (!(args is RowValueChangedArgs))
            {
                // Only RowValueChangedArgs carry the CurrentRow and the changed ParamId that the
                // helper reads.
                return null;
            }


            #region 参数
            //配置区的参数
            var keyLenId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // Passed by position to the helper: initiative Index 0 becomes keyLenId, initiative
            // Index 1 becomes keyValueId, and passivity Index 0 becomes keyMarkId.
            var conkeyValueId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            //密钥列表区的参数
            var pkLenId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            #endregion


            //根据密钥字节数据变更处理密钥值
            SetKeyValueByRowValueChanged(keyLenId, pkLenId, conkeyValueId, args);
            // The parameters are changed in place on the row, so the passivity collection is
            // returned as is.
            return passivityParamBases;
        }

        /// <summary>
        /// Called when [filter complex link relation].
        /// </summary>
        /// <param name="initiativeParamBases">The initial parameter bases.</param>
        /// <param name="passivityBlockDatas">The passive block datas.</param>
        /// <param name="relation">The relation.</param>
        /// <param name="args">The args.</param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //判断前置条件
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any() || args != null)
            {
                return null;
            }

            #region 参数

            //密钥值Id
            var keyValueId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // The key value id and its table both come from the passivity Index 0 entry.
            var pkBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var pkBlockData = BlockDataFactory.Instance.FindBlockData(pkBlockId, template);

            #endregion


            //数据重置 密钥值不允许为空

            #region 密钥列表
            //构建子项
            var rows = new List<RowItemParam>(pkBlockData.Table.RowParams);
            // The data template gets the same minimum as the existing rows.
            rows.Add(pkBlockData.Table.DataTemplate);
            foreach (var row in rows)
            {
                row.GetParamByParamId(keyValueId).Min = 1;
            }
            #endregion
            // An empty list is returned although rows were changed in place.
            return new List<BlockData>();
        }
        #endregion

        #region Tool

        /// <summary>
        /// 根据密密钥长度数据变更热更新密钥值
        /// </summary>
        /// <param name="keyLenId">密钥长度参数</param>
        /// <param name="keyMarkId">密钥类型参数</param>
        /// <param name="keyValueId">密钥值参数</param>
        /// <param name="args"></param>
        private void SetKeyValueByRowValueChanged(int keyLenId, int keyMarkId, int keyValueId, BaseSourceArgs args)
        {
            var rowChangeArg = args as RowValueChangedArgs;
            var keyLenParam = rowChangeArg.CurrentRow.GetParamByParamId(keyLenId);//密钥字节
            var keyValueParam = rowChangeArg.CurrentRow.GetParamByParamId(keyValueId);//密钥值
            var keyMarkParam = rowChangeArg.CurrentRow.GetParamByParamId(keyMarkId);//密钥类型
            // Len follows the displayed length, for example "64" gives 64, and is set before the
            // value is resized.
            keyValueParam.Len = Convert.ToInt32(keyLenParam.UiValue);
            //更新标识
            if (keyMarkParam.Value == "1")
            {
                // A mark "1" row is switched to "0" on any edit to the row, so EncryptConfigRule's
                // removal of wrong-length mark "1" rows no longer applies to it. If the length
                // itself changed, the value restarts from its DefaultValue, and Tag is set.
                keyMarkParam.Value = "0";
                //如果是密钥字节变更的时候，处理密钥列表的值
                if (rowChangeArg.ParamId == keyLenId)
                {
                    keyValueParam.Value = keyValueParam.DefaultValue;
                }
                keyValueParam.Tag = true;
            }
            //密钥值处理
            if (keyValueParam.Value.Length > keyValueParam.Len)
            {
                // Keeps the first Len characters; for example, Len 10 cuts a 12-character value to
                // 10.
                keyValueParam.Value = keyValueParam.Value.Remove(keyValueParam.Len);
            }
            else if (keyValueParam.Value.Length < keyValueParam.Len)
            {
                // Pads on the right with 'F'; for example, "AB" with Len 4 becomes "ABFF". After a
                // length change this pads the DefaultValue.
                keyValueParam.Value = keyValueParam.Value.PadRight(keyValueParam.Len, 'F');
            }


        }
        /// <summary>
        /// 根据密密钥长度数据变化，进行数据加FF
        /// </summary>
        /// <param name="keyValueId">密钥值参数</param>
        /// <param name="args"></param>
        private void SetKeyValueByRowChanged(int keyValueId, BaseSourceArgs args)
        {
            // Does the same trimming and 'F' padding for RowChangedArgs, using the Len already set
            // on the key value without reading a length parameter.
            var rowChangeArg = args as RowChangedArgs;

            var keyValueParam = rowChangeArg.CurrentRow.GetParamByParamId(keyValueId);//密钥值
            //密钥值处理
            if (keyValueParam.Value.Length > keyValueParam.Len)
            {
                keyValueParam.Value = keyValueParam.Value.Remove(keyValueParam.Len);
            }
            else if (keyValueParam.Value.Length < keyValueParam.Len)
            {
                keyValueParam.Value = keyValueParam.Value.PadRight(keyValueParam.Len, 'F');
            }
        }
        #endregion

        
    }
}
