/*
 * A complex rule of link type Table2DCanMove for LTE products that marks two-dimensional passive
 * blocks as movable. AppliedPassivityBlockRule acts only when args is null and both the initiating
 * parameters and the passive blocks are non-empty. It sets CanMove on each 2D block's Table2D in
 * place and returns null on every path.
 */
using System.Linq;
using System.Collections.Generic;

using static DBService.Common.EnumsDefine;

using CommonBase.BaseDefine;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    internal class Table2DCanMoveRule : ComlpexRuleBase
    {
        private bool isLoaded = false;

        public override int GetLinkType()
        {
            return (int)LinkType.Table2DCanMove;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LTE;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any() || args != null)
            {
                return null;
            }

            List<BlockData> currentBlockDatas = passivityBlockDatas.ToList();
            for (int i = 0; i < currentBlockDatas.Count; i++)
            {
                // Each passive block is resolved again by ID in the template and used without a
                // null check.
                BlockData currentBlockData = BlockDataFactory.Instance.FindBlockData(currentBlockDatas[i].ID, template, false);
                // Basic, one-dimensional and fixed one-dimensional blocks are left unchanged. Only
                // the Table2D object itself is flagged, not its inner tables.
                switch (currentBlockData.BlockType)
                {
                    case DBService.Common.EnumsDefine.BlockType.Basic:
                        break;
                    case DBService.Common.EnumsDefine.BlockType.OneDimen:
                        break;
                    case DBService.Common.EnumsDefine.BlockType.TwoDimen:
                        {
                            if (currentBlockData.Table2D != null)
                            {
                                currentBlockData.Table2D.CanMove = true;
                            }
                        }
                        break;
                    case DBService.Common.EnumsDefine.BlockType.FixedOneDimen:
                        break;
                }
            }
            return null;
        }
    }
}
