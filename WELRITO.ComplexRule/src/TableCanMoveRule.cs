/*
 * A complex rule of link type TableCanMove for LTE products that marks passive blocks' tables as
 * movable. AppliedPassivityBlockRule does nothing when inputs are null or empty, or when args is a
 * value-changed, row-changed, add-row, delete-row or table-move event. Otherwise it sets CanMove
 * in place on one-dimensional tables and on each inner table of two-dimensional blocks, and
 * returns null on every path.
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
    internal class TableCanMoveRule : ComlpexRuleBase
    {
        private bool isLoaded = false;

        public override int GetLinkType()
        {
            return (int)LinkType.TableCanMove;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LTE;
        }


        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args,TemplateBase template = null)
        {
            // Null args pass this check, so the rule still runs when no event arguments are given.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any() || args is ValueChangedArgs || args is RowChangedArgs || args is AddRowArgs||args is DeleteRowArgs||args is TableMoveDownArgs||args is TableMoveUpArgs ||args is Table2DMoveArgs)
            {
                return null;
            }

            List<BlockData> currentBlockDatas = passivityBlockDatas.ToList();
            for (int i = 0; i < currentBlockDatas.Count; i++)
            {
                if (currentBlockDatas[i] == null)
                {
                    continue;
                }

                // Null entries are skipped before the lookup. The block found by ID is then used
                // without a null check.
                BlockData currentBlockData = BlockDataFactory.Instance.FindBlockData(currentBlockDatas[i].ID, template, false);
                switch (currentBlockData.BlockType)
                {
                    case DBService.Common.EnumsDefine.BlockType.Basic:
                        break;
                    case DBService.Common.EnumsDefine.BlockType.OneDimen:
                    // A fixed-length 1D block is treated like a table; only its Table member is marked.
                    case DBService.Common.EnumsDefine.BlockType.FixedOneDimen:
                        {
                                  // Only tables whose RowParams list exists are marked.
                                  if (currentBlockData.Table != null && currentBlockData.Table.RowParams != null)
                            {
                                currentBlockData.Table.CanMove = true;
                            }
                        }
                        break;
                    case DBService.Common.EnumsDefine.BlockType.TwoDimen:
                        {
                            // Each non-null inner table is marked separately. The Table2D object's
                            // own CanMove flag is not touched here.
                            if (currentBlockData.Table2D != null && currentBlockData.Table2D.TableParams != null)
                            {
                                foreach (var t in currentBlockData.Table2D.TableParams)
                                {
                                    if (t != null)
                                    {
                                        // Block ID 7 keeps its inner tables unmovable when the
                                        // fourth character of ModelNumber is "6". template must be
                                        // non-null and ModelNumber at least four characters long,
                                        // or this line throws.
                                        if (template.ModelNumber.Substring(3,1)=="6"&&currentBlockData.ID == 7)                         
                                        {
                                            //do nothing 特殊处理8-大缺陷
                                        } 
                                        else
                                        {
                                            t.CanMove = true;
                                        }

                                    }
                                }
                            }
                        }
                        break;
                }
            }

            return null;
        }
    }
}
