/*
 * Registered as link type 10, the rule locks rows of passive 2D tables during the initialization
 * pass only. When args is null and the relation's Mode is 0, DealWithModel_0 walks every passive
 * block's Table2D. It hands the table's data template and each row of each table parameter to
 * SetSpecialRow_Model_0. That method clears CanEdit and CanRemove on any row whose configured
 * parameter holds 65535. The same block collection is returned in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using G2CPS.DBService.Common.EnumsDefine;
using G2CPS.SetUpProcedure;
using WELRITO.ComplexRule.Helpers.UIRule;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Common
{
    public class SpecialRowRule : ComlpexRuleBase
    {
        /// <summary>
        /// This is compared as the text "65535" against the parameter value.
        /// </summary>
        private const int _defaultValue_Model_0 = 65535;

        /// <summary>
        /// eCO没用详细阐述规则【复杂规则ID：X1系列】
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {

            return 10;
        }

        /// <summary>
        /// 获取适用产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2All;
        }

        /// <summary>
        /// 被动方数据块规则
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数</param>
        /// <param name="passivityBlockDatas">被动方数据块</param>
        /// <param name="relation">规则配置</param>
        /// <param name="args">主动方事件触发参数</param>
        /// <param name="template">数据模板对象</param>
        /// <returns>数据发生发生更改的被动方数据块集合</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Events leave the blocks untouched, because row locking happens only on the
            // initialization pass.
            if (args != null)
                return passivityBlockDatas;
            // Only Mode 0 has handling; every other mode returns the blocks unchanged.
            if (relation.Mode == 0)
            {
                DealWithModel_0(passivityBlockDatas, relation);
            }

            return passivityBlockDatas;
        }

        private void DealWithModel_0(ICollection<BlockData> blockDatas, ComplexLink relation)
        {
            if (blockDatas == null)
                return;
            // The passive block entry with Index 0 supplies the parameter id that is checked in
            // every row; without that entry nothing is locked.
            var indexPb_config = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            if (indexPb_config == null)
            {
                return;
            }

            foreach (var blockdata in blockDatas)
            {
                if (blockdata != null)
                {
                    var table2d = blockdata.Table2D;
                    if (table2d!=null)
                    {
                        // The table's data template goes through the same check as the stored
                        // rows.
                        var template = table2d.DataTemplate;
                        SetSpecialRow_Model_0(template, indexPb_config);
                        var tableparams = table2d.TableParams;
                        if (tableparams!=null&&tableparams.Any())
                        {
                            foreach (var tableparam in tableparams)
                            {
                                if (tableparam != null && tableparam.RowParams != null && tableparam.RowParams.Any())
                                {
                                    foreach (var rowparam in tableparam.RowParams)
                                    {
                                        SetSpecialRow_Model_0(rowparam, indexPb_config);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
        }

        private void SetSpecialRow_Model_0(RowItemParam row,PassivityBlock indexPbConfig)
        {
            if (row != null)
            {
                var pb = (ParamBase)row.GetParamByParamId(indexPbConfig.ParamId);
                if (pb != null)
                {
                    // For example, a value of "65535" makes the row read-only and non-removable,
                    // while "65534" or a missing parameter leaves both flags as they were; the
                    // flags are never set back to true here.
                    if (pb.Value == _defaultValue_Model_0.ToString())
                    {
                        row.CanEdit = false;
                        row.CanRemove = false;
                    }
                }
            }
        }
    }
}
