/*
 * Offers the channel RX groups defined in a 2D table as the choices of one parameter in two
 * passive blocks. First it builds a lookup from each group's key to its name, starting with a
 * "None" entry under DefaultValue. The keys come from the attached parameter of each sub-table,
 * and the names from the sub-table's Name. Then UpdateData applies that same lookup to the passive
 * blocks configured at indices 0 and 1. That replaces each matching parameter's range and moves
 * any value no longer offered back to the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule
{
    public class DigitalChRxGroupListRule : ComlpexRuleBase
    {
        /// <summary>
        /// Key of the "None" entry, and the value a row falls back to when its current value is no
        /// longer offered.
        /// </summary>
        private const int DefaultValue = 0;

        public override int GetLinkType()
        {
            return 9014;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input returns null, and no block is touched.
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            //1. 首先找出主动参数中所有薪选组的原始参数（主动参数中的第0条数据）
            var allChRxGroup = new Dictionary<string, string>();
            // Added before the sub-tables are read, so key "0" always maps to "None". A sub-table
            // whose attached value is also "0" is skipped by the ContainsKey check.
            allChRxGroup.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            var chRxNameConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var chRxNameBlockData = BlockDataFactory.Instance.FindBlockData(chRxNameConfig.BlockId,template);
            if (chRxNameBlockData == null || chRxNameBlockData.Table2D == null || chRxNameBlockData.Table2D.TableParams == null)
            {
                return null;
            }

            // Unnamed sub-tables are left out, and for a repeated key the first name wins. For
            // example, sub-tables A and B both carrying "3" give only "3" → A.
            for (int i = 0; i < chRxNameBlockData.Table2D.TableParams.Count; i++)
            {
                var tableName = chRxNameBlockData.Table2D.TableParams[i].Name;
                var attachedDatas = chRxNameBlockData.Table2D.TableParams[i].AttachedData;
                var param = attachedDatas.FirstOrDefault(x => x.Id == chRxNameConfig.ParamId);
                if (!String.IsNullOrEmpty(tableName) && !allChRxGroup.ContainsKey(param.Value))
                {
                    allChRxGroup.Add(param.Value, tableName);
                }
            }

            //2. 声码器第一至第二薪选组
            UpdateData(passivityBlockDatas, relation, 0, allChRxGroup);
            // Both passive blocks get the same dictionary, so they offer identical choices.
            UpdateData(passivityBlockDatas, relation, 1, allChRxGroup);
            return passivityBlockDatas;
        }

        /// <summary>
        /// 根据index查找对应的受动表数据进行更新
        /// </summary>
        private void UpdateData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, int index, Dictionary<string, string> dic)
        {
            // Returns quietly when no passive block is configured at this index or the block is
            // not among passivityBlockDatas.
            var blockDataConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == index);
            if (blockDataConfig == null)
            {
                return;
            }
            var blockData = passivityBlockDatas.FirstOrDefault(x => x.ID == blockDataConfig.BlockId);
            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null)
            {
                return;
            }

            var allrows = new List<RowItemParam>();
            // The template row is updated along with every existing row, so it carries the same
            // range and the same fallback.
            allrows.Add(blockData.Table.DataTemplate);
            allrows.AddRange(blockData.Table.RowParams);

            foreach (var row in allrows)
            {
                ParamBase param = row.GetParamByParamId(blockDataConfig.ParamId);
                if (param != null)
                {
                    param.SetRange(dic, true);//设置前，先清除已经存在的值
                    // Once the range is replaced, a value that names no group falls back to "0".
                    // An example is the key of a sub-table that no longer exists.
                    if (!dic.ContainsKey(param.Value))
                    {
                        param.SetRamValue(DefaultValue.ToString(), false);
                    }
                }
            }
        }
    }
}
