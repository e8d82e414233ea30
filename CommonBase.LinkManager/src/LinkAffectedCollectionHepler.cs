/*
 * Turns change-source arguments into entries of a LinkAffectedCollection. Parameter-value and
 * query sources add their current parameter, and row or table sources add the block data found for
 * their block id. Each kind is kept unique, by Id for parameters and by BlockId for blocks. The
 * collection overload runs the single-argument version for each source in order.
 */
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace CommonBase.LinkManager
{
    public static class LinkAffectedCollectionHepler
    {
        /// <summary>
        /// 指定来源对应请求集合
        /// </summary>
        public static void SourceToLinkAffected(this BaseSourceArgs args,
            LinkAffectedCollection affected, TemplateBase template)
        {
            switch (args.Source)
            {
                case UpdateSource.ValueChanged:
                case UpdateSource.QueryParamData:
                    // The cast assumes that args of these two sources implement
                    // IAffectedParamBase, and the Id check keeps one entry per parameter even when
                    // several args name it.
                    var affectedParam = (args as IAffectedParamBase).CurrentParamBase;
                    if (!affected.AffectedParamBases.Any(x => x.Id == affectedParam.Id))
                    {
                        affected.AffectedParamBases.Add(affectedParam);
                    }
                    break;
                case UpdateSource.RowValueChanged:
                case UpdateSource.AddRow:
                case UpdateSource.BatchAddRow:
                case UpdateSource.DeleteRow:
                case UpdateSource.BatchDeleteRow:
                case UpdateSource.AddTable:
                case UpdateSource.DeleteTable:
                case UpdateSource.BatchDeleteTable:
                case UpdateSource.TableMoveUp:
                case UpdateSource.TableMoveDown:
                case UpdateSource.Table2DMove:
                case UpdateSource.RowChanged:
                    // The cast assumes that every row or table source implements IAffectedBlockId.
                    // The block is looked up before the duplicate check, so FindBlockData runs for
                    // every such source, even one whose block is already listed.
                    int blockId = (args as IAffectedBlockId).GetBlockId();
                    var affectedBlockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                    if (!affected.AffectedBlockDatas.Any(x => x.BlockId == blockId))
                    {
                        affected.AffectedBlockDatas.Add(affectedBlockData);
                    }
                    break;
                // Any other source leaves the collection unchanged.
                default:
                    break;
            }
        }

        public static void SourceToLinkAffected(this ICollection<BaseSourceArgs> args, 
            LinkAffectedCollection affected, TemplateBase template)
        {
            // Sources are handled in collection order, so the first arg naming a parameter or
            // block decides which object stays in the collection.
            args.ToList().ForEach(source =>
                {
                    SourceToLinkAffected(source, affected, template);
                });
        }
    }
}
