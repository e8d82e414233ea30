/*
 * Rule 2030 for KFB products locks the scan-group channel table against row edits and shows the
 * linked column as an unsorted combo box in every row, including the table's template row for new
 * rows. AppliedRule acts only when args is null, the case the existing comment ties to loading
 * data during flow setup. It uses the passive parameter with Index 0 to find both the block and
 * the column, and it returns an empty collection rather than listing affected items.
 */
using System;
using System.Linq;
using CommonBase.BaseDefine;

using WELRITO.Data;
using WELRITO.Config;
using WELRITO.Data.DialService;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using static DBService.Common.EnumsDefine;
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.ComplexRule.LinkRule.QEU
{
    /// <summary>
    /// Tt-2030 扫描群组设置 （一体机）
    /// </summary>
    public class ScanGroupListRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2030;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.KFB;
        }

        public override LinkAffectedCollection AppliedRule(TemplateBase template, ComplexLink relation, BaseSourceArgs args)
        {
            // A missing template or relation gives null, while every other path returns the empty
            // collection.
            if (template == null || relation == null)
            {
                return null;
            }

            var affected = new LinkAffectedCollection();

            /*
             * 流程设置--加载人工台数据 情况
             */
            if (args == null)
            {
                // The Index 0 passive parameter supplies both the BlockId used to find the table
                // and the ParamId of the column to restyle. Without it, nothing changes.
                var passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
                if (passivityParam == null)
                {
                    return affected;
                }
                InitScanGroupList(template, passivityParam);
            }

            return affected;
        }

        /// <summary>
        /// 主副台的扫描组讯道表UI设置
        /// </summary>
        private void InitScanGroupList(TemplateBase template, PassivityParam passivityParam)
        {
            var block = BlockDataFactory.Instance.FindBlockData(passivityParam.BlockId, template, false);
            if (block == null)
            {
                return;
            }

            // 扫描组讯道表
            if (block.BlockType == BlockType.DynamicParametric2D && block.Table2D != null)
            {
                // Row updates are switched off both on the 2D table as a whole and on each of its
                // sub-tables.
                block.Table2D.CanUpdateRow = false;
                block.Table2D.TableParams.ToList().ForEach(x => x.CanUpdateRow = false);

                // 组讯道表所有行
                var rows = block.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();

                // 组讯道表所有行的默认行
                rows.Add(block.Table2D.DataTemplate);

                // Ui设置
                rows.ForEach((row) =>
                {
                    // Null entries, such as an absent DataTemplate, are skipped.
                    if (row != null)
                    {
                        var scanGroupParam = row.GetParamByParamId(passivityParam.ParamId);
                        scanGroupParam.DialIdType = DialIdType.NotSort;
                        scanGroupParam.SetUiType(ParamUiType.CompoBox);
                    }
                });
            }
        }
    }
}
