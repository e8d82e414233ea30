/*
 * Handles a row change on the block of initiative slot 0 for link 2042 on IXSANIX. When that
 * slot's param holds "1", it removes matching rows from every table of the passivity block. The
 * changed row's position in its table becomes the index that DeleteChannelFromRoamList matches
 * against each table's rows. Both IsNeedDelete overloads decide whether a row matches.
 * GetRowIndexValue gives a replacement value for a table's first virtual index param when that
 * table is already at its minimum row count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Data;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

using System.ComponentModel.Composition;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Exported through MEF as an IRule for link type 2042 and the IXSANIX product type; it reacts only
    /// to row changes on the block configured at initiative index 0.
    /// </summary>
    [Export(typeof(IRule))]
    public class QuickGPSCaseZoneAndScanListDeleteRule : ComlpexRuleBase
    {

        public override int GetLinkType()
        {
            return 2042;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }
        // 找到是否选择者为QuickGPS，是否为删除操作，如果是，找到删除的index，和QuickGPS的block，倒序查找block，如果机身类型是自身选择和index一样的，删除
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases == null ||
                 passivityParamBases == null ||
                 relation == null ||
                 !initiativeParamBases.Any() ||
                 !passivityParamBases.Any() ||
                 args == null)
            {
                return null;
            }
            // args 是RowChange类型进行后续操作，不是则继续运行下一个规则
            RowChangedArgs rowArgs = args as RowChangedArgs;
            if (rowArgs == null) { return null; }
            // 是QuickGps 哪一行，如果不为1则不需要进行后续规则
            InitiativeParam QucikGPSConfig=relation.InitiativeParamCollection.FirstOrDefault(y=>y.Index==0);
            // Row changes in any other block are ignored. Returning null lets the next rule run.
            if (rowArgs.GetBlockId() != QucikGPSConfig.BlockId) { return null; }
            ParamBase QucikGPSPb=initiativeParamBases.FirstOrDefault(x=>x.Id==QucikGPSConfig.ParamId);
            // For any value other than "1", nothing is deleted, but the passivity collection is
            // still returned.
            if(QucikGPSPb.Value.Equals("1"))
            {
                // 当前删除的是第几个GPS
                int index=rowArgs.CurrentTable.GetIndex(rowArgs.CurrentRow);
                PassivityBlock DelBlock=relation.PassivityBlockCollection.Where(x=>x.Index==0).FirstOrDefault();
                DeleteChannelFromRoamList(index, template, DelBlock, relation);
            }
            return passivityParamBases;
        }
        
        // 倒序遍历roamlist，更改不符合规则的，Delete操作的排序和index
        private void DeleteChannelFromRoamList(int index, TemplateBase template, PassivityBlock block,ComplexLink relation)
        {
            // The ParamId of initiative slot 1 is used as the column id of the monitoring param in
            // every passivity row.
            int indexControl = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            BlockData _blockData = BlockDataFactory.Instance.FindBlockData(block.BlockId, template);
            if (_blockData == null || _blockData.Table2D == null || _blockData.Table2D.TableParams == null)
            {
                return;
            }
            for (int i = 0; i < _blockData.Table2D.TableParams.Count; i++) 
            {
                TableParam tableParam = _blockData.Table2D.TableParams[i];
                if (tableParam != null)
                {
                    // If a table already at its minimum row count holds a matching row, its first
                    // row's first virtual param gets a new IndexPb value before the row loop runs.
                    if (IsNeedDelete(tableParam, index, indexControl, block.ParamId)&&tableParam.Count==tableParam.GetMinRowCount())
                    {
                        if (tableParam.RowParams[0].VirtualParams == null || !tableParam.RowParams[0].VirtualParams.Any())
                        {
                            continue;
                        }
                        var vParam=tableParam.RowParams[0].VirtualParams.FirstOrDefault();
                        if (vParam == null)
                        {
                            continue;

                        }
                        string indexValue = GetRowIndexValue(template,relation,1,tableParam);
                        vParam.IndexPb.Value = indexValue;                          
                    }
                    // j advances only when no row is removed, and a removal breaks out of the
                    // loop, so each table loses at most one row per call.
                    for (int j = 0; j < tableParam.RowParams.Count;  )
                    {
                        RowItemParam rowParam = tableParam.RowParams[j];
                        ParamBase selfParamBase = rowParam.GetParamByParamId(block.ParamId);
                        ParamBase monitoringParamBase = rowParam.GetParamByParamId(indexControl);
                        bool isSameParamId = false;
                        // When both column ids are equal, the type check and the single-row stop
                        // below are skipped.
                        if (indexControl == block.ParamId)
                        {
                            isSameParamId = true;
                        }
                        // With distinct ids, a table holding a single row stops here, so its last
                        // row is never removed.
                        if (tableParam.Count == 1&&!isSameParamId)
                        {
                            break;
                        }
                        if (selfParamBase != null&&monitoringParamBase!=null)
                        {
                            // 判断是否是自定义的GPS，如果是和和delete的index一样，并用，则删除该行
                            if (monitoringParamBase.Value.Equals("0")||isSameParamId)
                            {
                                if (IsNeedDelete(selfParamBase, index)) 
                                {
                                    tableParam.RowParams.RemoveAt(j);
                                    break;
                                }
                            }
                        }
                        j++;
                    }
                }
            
            }
        }

        #region DigitalRule

        /// <summary>
        /// Returns minIndex as a string, except for tables whose BlockID is 7. For those it adds
        /// the position of the first row, in the initiative slot 0 block, whose slot 0 param Value
        /// is "0". Example: with minIndex 1 and that row at position 2, the result is "3".
        /// </summary>
        string GetRowIndexValue(TemplateBase template, ComplexLink relation, int minIndex, TableParam table)
        {
            string indexValue = minIndex.ToString();
            if (table.BlockID == 7)
            {
                InitiativeParam DigitalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                List<RowItemParam> allRows = new List<RowItemParam>();

                BlockData ChannelTypeData = BlockDataFactory.Instance.FindBlockData(DigitalConfig.BlockId, template);

                allRows = ChannelTypeData.Table.RowParams.ToList();
                var temp = allRows.FirstOrDefault(x => x.GetParamByParamId(DigitalConfig.ParamId).Value == "0");//找到必须的index
                int index = allRows.IndexOf(temp);
                indexValue = (minIndex + index).ToString();
            }
            return indexValue;
        }
        /// <summary>
        /// 判断是否是自定义的GPS，如果是和和delete的index一样，并用，则删除该行
        /// </summary>
        private bool IsNeedDelete(TableParam table, int index, int ChannelTypeId, int ChannelIndexId)
        {
            // Returns true on the first row whose type value is "0" and whose index value matches.
            // When both ids are equal, the result is always false.
            foreach (var row in table.RowParams)
            {
                ParamBase ChannelList = row.GetParamByParamId(ChannelIndexId);
                ParamBase ChannelType = row.GetParamByParamId(ChannelTypeId);
                bool isSameParamId = false;
                if (ChannelIndexId == ChannelTypeId)
                {
                    isSameParamId = true;
                }
                if (ChannelType.Value.Equals("0")&&IsNeedDelete(ChannelList, index)&&!isSameParamId)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 判断是否是自定义的GPS，如果是和和delete的index一样，并用，则删除该行
        /// </summary>
        private bool IsNeedDelete(ParamBase ChannelList, int DigitalIndex)
        {
            bool result = false;
            // When the param's Min is 1, the zero-based index is shifted by one before the
            // comparison. Example: index 2 then matches Value "3", while with any other Min it
            // matches "2".
            if (ChannelList.Min.ToString()=="1")
            {
                DigitalIndex= DigitalIndex+1;
            }
            if (ChannelList.Value == DigitalIndex.ToString())
            {
                result = true;
            }
            return result;
        }
        #endregion
    }
}
