/*
 * Removes a row from a key reuse block when a subgroup alias names one of the key tables. The
 * alias is the value of the initiative parameter at relation index 0. The key tables are in
 * passivity block index 1, and the reuse block is passivity block index 0. Missing input, an empty
 * table or an unmatched name returns null. Otherwise the reuse block is changed in place and the
 * same passivity collection is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// popup_l16_1
    /// （8把，16把机型）分组别名联动。
    ///     根据分组别名找到对应按键复用块中对应的编号，删除。
    /// </summary>
    class SubgroupAliasRule : ComlpexRuleBase
    {
        public override bool IsNeedAppliedRule()
        {
            return false;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        public override int GetLinkType()
        {
            return 3012;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            ParamBase pb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            if (pb == null)
            {
                return null;
            }
            //按键表2D
            BlockData block1 = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).BlockId);
            if (block1 == null || block1.Table2D == null || block1.Table2D.TableParams == null || block1.Table2D.TableParams.Count <= 0)
            {
                return null;
            }
            // If no key table name matches the alias, no reuse row is removed.
            int deleteRowIndex = -1;
            for (int i = 0; i < block1.Table2D.TableParams.Count; i++)
            {
                // The position of the matching key table stands for the subgroup index stored in
                // the reuse rows.
                if (block1.Table2D.TableParams[i].Name == pb.Value)
                {
                    // Example: if the alias equals the name of the third key table, deleteRowIndex
                    // becomes 2, and the reuse row whose index parameter reads "2" is removed.
                    deleteRowIndex = i;
                    break;
                }
            }
            if (deleteRowIndex < 0)
            {
                return null;
            }
            //按键复用块1D
            BlockData block2 = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (block2 == null || block2.Table == null || block2.Table.RowParams.Count<=0)
            {
                return null;
            }
            // The parameter id read from each reuse row comes from the same index-0 passivity
            // entry that selected block2.
            for (int i = 0; i < block2.Table.RowParams.Count; i++)
            {
                // Only the first reuse row holding that index is removed. Indices in later rows
                // are left as they are.
                if (block2.Table.RowParams[i].GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).ParamId).Value == deleteRowIndex.ToString())
                {
                    // RemoveAt changes block2 inside passivityBlockDatas itself, which is why the
                    // unchanged collection reference is returned below.
                    block2.Table.RowParams.RemoveAt(i);
                    break;
                }
            }
            return passivityBlockDatas;
        }
    }
}
