/*
 * Marks passive table blocks as movable whenever the triggering event is not one of the listed
 * edit events, such as value changes, row add, delete and move, or 2D moves. Null args (project
 * load) and other event types pass through. For OneTable and OneTableSwitch blocks the whole
 * table's CanMove is set. For OneTable2D blocks CanMove is set on each table in TableParams rather
 * than on the 2D block. The method returns null, because all changes are made on the block data
 * resolved from the template.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.DBService.Common.EnumsDefine;
using ParamBase = WELRITO.Data.BusinessData.ParamBase;

namespace WELRITO.ComplexRule
{
    /// <summary>
    ///表的可移动性联动
    ///如果(B功能块)一_5009 头部/鼓包矫正标阀(DamperBladeFDBainteOffsetAutoL)是可以移动的话
    /// </summary>
    class TableCanMoveRule : ComlpexRuleBase
    {
        private bool isLoaded;

        public override int GetLinkType()
        {
            return 6;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }


        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Empty initiative or passive lists end the rule, as do the listed event types.
            if (initiativeParamBases == null || passivityBlockDatas == null ||
                relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any() ||
                args is ValueChangedArgs || args is RowChangedArgs || args is AddRowArgs ||
                args is DeleteRowArgs || args is TableMoveDownArgs || args is TableMoveUpArgs || args is Table2DMoveArgs)
            {
                return null;
            }

            //2.处理被动功能块
            var passivityBlocks = passivityBlockDatas.ToList();
            for (int i = 0; i < passivityBlocks.Count; i++)
            {
                // Null entries in the passive list are skipped before the ID lookup.
                if (passivityBlocks[i] != null)
                {
                    BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivityBlocks[i].ID, template);

                    switch (blockData.BlockType)
                    {
                        case BlockType.OneInOneOut:
                            break;
                        case BlockType.OneTable:
                        case BlockType.OneTableSwitch:
                            // A table without RowParams is left unchanged.
                            if (blockData.Table != null && blockData.Table.RowParams != null)
                            {
                                blockData.Table.CanMove = true;
                            }
                            break;
                        case BlockType.OneTable2D:
                            if (blockData.Table2D != null && blockData.Table2D.TableParams != null)
                            {
                                foreach (var tp in blockData.Table2D.TableParams)
                                {
                                    // Null entries in TableParams are skipped.
                                    if (tp != null)
                                        tp.CanMove = true;
                                }
                            }
                            break;
                    }
                }

            }

            return null;
        }
    }
}
