/*
 * Declares a complex linkage rule for the TrunkAir product that answers link type 2074 and hands
 * passive-parameter processing to a shared folder-name duplicate relation rule, passing itself
 * along. Two helpers work on a block's 2D table parameters: one checks for an existing name, the
 * other rolls a renamed parameter back to its previous name.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 关联表名重复名称限制
    /// </summary>
    public class TableNameDuplicationLimit : ComlpexRuleBase
    {
        /// <summary>
        /// Created once per instance and reused on every call.
        /// </summary>
        LinkRule.Common.FolderNameDupicateRelationRule relationrule = new LinkRule.Common.FolderNameDupicateRelationRule();
        #region override method

        /// <summary>
        /// 联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2074;//表名称
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkAir;
        }
        #endregion

        /// <summary>
        /// 判断块的表格参数中是否已存在相同名称
        /// </summary>
        /// <param name="blockdata"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        bool HasExistName(BlockData blockdata, string name)
        {
            // A block without a 2D table holds no names, so any name counts as free.
            if (blockdata.Table2D == null)
                return false;
            foreach (var x in blockdata.Table2D.TableParams)
            {
                // Exact, case-sensitive string comparison; the first match ends the scan.
                if (x.Name == name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 重复名称，取消修改后进行撤消操作
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="aftername"></param>
        void ResetTableName(BlockData bd, string aftername)
        {
            // A null block, a missing table or an empty parameter list leaves everything
            // unchanged.
            if (bd != null && bd.Table2D != null && bd.Table2D.TableParams.Any())
            {
                // Only the first parameter carrying the new name is reverted; others with that
                // name keep it.
                var had = bd.Table2D.TableParams.FirstOrDefault(tb => tb.Name == aftername);
                if (had != null)
                    had.Name = had.PrevName;
            }
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Passes this instance so the shared rule can call back into it.
            return relationrule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template, this);
        }
    }
}
