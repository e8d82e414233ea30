/*
 * Marks passive 2D-table blocks as movable on project load. The rule acts only when args is null.
 * For each passive block it resolves the block data by ID within the template and sets
 * Table2D.CanMove on OneTable2D blocks, passing over the other block types. Changes are made
 * directly on the resolved block data, and the method returns null.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.DBService.Common.EnumsDefine;
using WELRITO.DBServices;
using ParamBase = WELRITO.Data.BusinessData.ParamBase;

namespace WELRITO.ComplexRule
{
    /// <summary>
    ///表格表可移动性联动
    ///如果(B功能块)一_5011 头部/鼓包矫正标阀(DamperBladeFDBainteOffsetAutoL)是可以移动的话
    /// </summary>
    class Table2DCanMoveRule : ComlpexRuleBase
    {
        private bool isLoaded;

        public override int GetLinkType()
        {
            return 7;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        /// <summary>
        /// 被动功能块的执行联动逻辑（单值联动）
        /// </summary>
        /// <param name="initiativeParamBases">主动参数列表</param>
        /// <param name="passivityBlockDatas">被动功能块列表</param>
        /// <param name="relation">联动关系</param>
        /// <param name="args">联动具体参数（1、表的value变更情况）</param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Any non-null args means a live edit rather than a load, so the rule does nothing
            // then; empty initiative or passive lists also end it.
            if (initiativeParamBases == null || passivityBlockDatas == null ||
                relation == null || !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any() || args != null)
            {
                return null;
            }

            //2.处理被动功能块
            var passivityBlocks = passivityBlockDatas.ToList();
            for (int i = 0; i < passivityBlocks.Count; i++)
            {
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivityBlocks[i].ID, template);
                // Only OneTable2D is handled. Break and continue both move on to the next block
                // here, because the switch is the last statement in the loop.
                switch (blockData.BlockType)
                {
                    case BlockType.OneInOneOut:
                        continue;
                    case BlockType.OneTable:
                        continue;
                    case BlockType.OneTable2D:
                        if (blockData.Table2D != null)
                        {
                            blockData.Table2D.CanMove = true;
                        }
                        break;
                    case BlockType.OneTableSwitch:
                        continue;
                }
            }

            // Returns null even after blocks were changed, since the changes live on the resolved
            // block data.
            return null;
        }
    }
}
