/*
 * Keeps an encryption key table consistent with three key-length switches (10, 32 or 64) for Air
 * link type 9040. The param rule runs on value edits: it refuses the all-off state with a warning,
 * otherwise it builds a length dictionary from the switches that are "1" and hands it to
 * UpdateKeyList. The block rule runs only when args is null; it forces the 10 switch on if all are
 * off, then does the same table update. UpdateKeyList limits every row's length choices to the
 * dictionary, sizes each key value to the chosen length, and reports through isFresh whether the
 * table changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.EncryptRule
{
    /// <summary>
    /// 加密配置脚本扩展规则
    /// </summary>
    public class EncryptConfigRule : ComlpexRuleBase
    {
        #region override
        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 9040;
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
            // template is required because both block lookups go through BlockDataFactory with it.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }
            // Only ValueChangedArgs carry the CurrentParamBase and ChangedValue used below.
            var changedArgs = args as ValueChangedArgs;
            if (changedArgs == null)
            {
                return null;
            }

            var isFresh = false;
            var list = new List<ParamBase>();
            #region 主动参数
            // Initiative entries are picked by Index: 0, 1 and 2 are the 10, 32 and 64 switches. A
            // missing Index makes FirstOrDefault return null, and the ParamId read then throws.
            var char10Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var char32Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var char64Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var keyConfigId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var keyChar10Value = initiativeParamBases.FirstOrDefault(x => x.Id == char10Id);
            var keyChar32Value = initiativeParamBases.FirstOrDefault(x => x.Id == char32Id);
            var keyChar64Value = initiativeParamBases.FirstOrDefault(x => x.Id == char64Id);
            var keyConfigBlock = BlockDataFactory.Instance.FindBlockData(keyConfigId, template);
            #endregion
            #region 被动参数
            //被动表格参数
            var keyTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // The Index 0, 1 and 2 passivity ids (keyTypeId, keyLenId, keyValueId) are passed by
            // position to UpdateKeyList's keyLenId, keyValueId and keyMarkId parameters.
            var keyLenId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var keyValueId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var keyListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var keyListBlock = BlockDataFactory.Instance.FindBlockData(keyListId, template);
            #endregion

            // At least one length must stay on. When all three are "0", the table is left alone,
            // the warning is shown, and only the edited parameter is returned, set to
            // ChangedValue.
            if (keyChar10Value.Value == "0" && keyChar32Value.Value == "0" && keyChar64Value.Value == "0")
            {
                var warnArgs = new MessageEventArgs(LanguagePackage.FindKey("Atleast1optionTip"), MessageTypeEnum.Warning);
                OnMessageHandler(warnArgs);
                changedArgs.CurrentParamBase.Value = changedArgs.ChangedValue;
                return new List<ParamBase>() { changedArgs.CurrentParamBase };
            }
            // Keys are the length param's stored values and the values are its display text; for
            // example, switches 0,1,1 give {"1":"32","2":"64"}.
            var keyLenDic = new Dictionary<string, string>();
            if (keyChar10Value.Value == "1")
            {
                keyLenDic.Add("0", "10");
            }
            if (keyChar32Value.Value == "1")
            {
                keyLenDic.Add("1", "32");
            }
            if (keyChar64Value.Value == "1")
            {
                keyLenDic.Add("2", "64");
            }

            //更新表格参数
            UpdateKeyList(keyListBlock, keyLenDic, keyTypeId, keyLenId, keyValueId, changedArgs, ref isFresh);
            // The table is returned only when a row was trimmed, padded or removed; otherwise the
            // list stays empty.
            if (isFresh)
            {
                list.Add(keyListBlock.Table);
            }
            return list;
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
                // This path is taken only with null args, so UpdateKeyList below never removes
                // rows and only resizes values.
                return null;
            }

            #region 主动参数
            var char10Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var char32Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var char64Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var keyConfigId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var keyChar10Value = initiativeParamBases.FirstOrDefault(x => x.Id == char10Id);
            var keyChar32Value = initiativeParamBases.FirstOrDefault(x => x.Id == char32Id);
            var keyChar64Value = initiativeParamBases.FirstOrDefault(x => x.Id == char64Id);
            var keyConfigBlock = BlockDataFactory.Instance.FindBlockData(keyConfigId, template);
            #endregion

            #region 被动参数
            //被动表格参数
            var keyTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var keyLenId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var keyValueId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var keyListId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var keyListBlock = BlockDataFactory.Instance.FindBlockData(keyListId, template);
            #endregion
            // Unlike the param rule, no warning is shown here: the 10 switch is turned on so the
            // dictionary has an entry.
            if (keyChar10Value.Value == "0" && keyChar32Value.Value == "0" && keyChar64Value.Value == "0")
            {
                keyChar10Value.Value = "1";
            }
            var keyLenDic = new Dictionary<string, string>();
            if (keyChar10Value.Value == "1")
            {
                keyLenDic.Add("0", "10");
            }
            if (keyChar32Value.Value == "1")
            {
                keyLenDic.Add("1", "32");
            }
            if (keyChar64Value.Value == "1")
            {
                keyLenDic.Add("2", "64");
            }
            var isFresh = false;
            // isFresh is not read afterwards, and the input block collection is returned whatever
            // changed.
            UpdateKeyList(keyListBlock, keyLenDic, keyTypeId, keyLenId, keyValueId, args, ref isFresh);
            return passivityBlockDatas;
        }
        #endregion

        #region Tool
        /// <summary>
        /// 更新表格值
        /// </summary>
        /// <param name="keyListBlock">需要更新的表格块</param>
        /// <param name="keyLenDic">密钥字节的字典一</param>
        /// <param name="keyLenId">密钥字节参数编号</param>
        /// <param name="keyValueId">密钥值参数编号</param>
        /// <param name="keyMarkId">密钥类型参数编号</param>
        /// <param name="args"></param>
        /// <param name="isFresh">是否刷新</param>
        private void UpdateKeyList(BlockData keyListBlock, Dictionary<string, string> keyLenDic, int keyLenId, int keyValueId, int keyMarkId, BaseSourceArgs args, ref bool isFresh)
        {
            // The data template is updated as well as every existing row. Looping over this
            // separate list lets rows be removed from RowParams mid-loop.
            var list = new List<RowItemParam>();
            list.Add(keyListBlock.Table.DataTemplate);
            list.AddRange(keyListBlock.Table.RowParams);
            for (int i = 0; i < list.Count; i++)
            {
                var row = list[i];
                var keyLenParam = row.GetParamByParamId(keyLenId);//密钥字节
                var keyValueParam = row.GetParamByParamId(keyValueId);//密钥值
                var keyMarkParam = row.GetParamByParamId(keyMarkId);//密钥类型
                // Limits the length choices to the enabled lengths. A value outside them falls
                // back to the first key; for example, "0" with {"1":"32","2":"64"} becomes "1".
                keyLenParam.SetRange(keyLenDic, true);
                if (!keyLenDic.ContainsKey(keyLenParam.Value))
                {
                    keyLenParam.Value = keyLenDic.Keys.FirstOrDefault().ToString();
                }
                keyValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo { CharacterCasing = CharacterCasing.Upper };
                // Len comes from the displayed length text; for example, key "1" shown as "32"
                // gives Len 32.
                keyValueParam.Len = Convert.ToInt32(keyLenParam.UiValue);
                // Upper-case hex with at least one non-zero digit. The upper casing set just above
                // makes typed lowercase letters fit the pattern.
                keyValueParam.RegexString = @"0*[1-9A-F][0-9A-F]*";
                keyValueParam.SetUiType(ParamUiType.NormalTextBox);

                // Mark "0" rows are flagged through Tag and then resized like any other row.
                if (keyMarkParam.Value == "0")
                {
                    keyValueParam.Tag = true;
                }
                // On a value edit, a mark "1" row whose key has the wrong length is dropped
                // instead of being resized. With other args it falls through to resizing.
                if (keyMarkParam.Value == "1")
                {
                    if (keyValueParam.Value.Length > keyValueParam.Len || keyValueParam.Value.Length < keyValueParam.Len)
                    {
                        if (args is ValueChangedArgs)
                        {
                            isFresh = true;
                            keyListBlock.Table.RowParams.Remove(row);
                            continue;
                        }
                    }
                }
                // Resizes to Len: for example, Len 10 turns "ABC" into "ABCFFFFFFF" and
                // "0123456789AB" into "0123456789". Either change sets isFresh.
                if (keyValueParam.Value.Length > keyValueParam.Len)
                {
                    isFresh = true;
                    keyValueParam.Value = keyValueParam.Value.Remove(keyValueParam.Len);
                }
                else if (keyValueParam.Value.Length < keyValueParam.Len)
                {
                    isFresh = true;
                    keyValueParam.Value = keyValueParam.Value.PadRight(keyValueParam.Len, 'F');
                }
            }
        }
        #endregion

        
    }
}
