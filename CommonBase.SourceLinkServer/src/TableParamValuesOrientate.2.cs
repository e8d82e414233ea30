/*
 * Picks one table from a source 2D table block by matching several table-attached parameter values
 * against values taken from the target side. ParseData validates the configuration against the
 * link item and builds a map from each source block ID to its list of source parameter IDs, lined
 * up by position with ParamIds. GetSourceTable resolves each target parameter's current value,
 * then walks the source tables and returns the first one whose mapped parameters hold the same
 * values in the same order. GetAllOrientateParamValues lists, for each target parameter, the
 * values found across all tables of a collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System.Xml.Serialization;

namespace CommonBase.SourceLinkServer
{
    public class TableParamValuesOrientate : TableOrientateBase
    {
        public List<int> ParamIds { get; set; }

        /// <summary>
        /// Position i of each list is the source parameter compared with ParamIds[i]; only the
        /// first ParamIds.Count entries are ever read.
        /// </summary>
        private Dictionary<int, List<int>> _blockOrientateParamIds = new Dictionary<int, List<int>>();

        public override TableParam GetSourceTable(TemplateBase template, TableCollection sourceTableCollection, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetSourceTable Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetSourceTable NotParseData!");
            }
            if (sourceTableCollection == null || sourceTableCollection.Table2d == null)
            {
                ThrowGetSourceTableError();
            }
            //源二位表格表格集为空时， 返回空
            if (sourceTableCollection.Tables == null || !sourceTableCollection.Tables.Any())
            {
                return null;
            }
            // Tables from a block that ParseData never saw throw code 1179649, the same code as a
            // parse failure.
            if (!_blockOrientateParamIds.ContainsKey(sourceTableCollection.Table2d.BlockID))
            {
                ThrowGetSourceTableError();
            }
            //取所有参数
            List<string> paramValues = new List<string>();
            // Values are collected in ParamIds order so that paramValues[i] lines up with the
            // source parameter at position i.
            foreach (int paramId in ParamIds)
            {
                ParamType? type = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                if (type == null)
                {
                    ThrowGetSourceTableError();
                }
                // Virtual parameters are read from the target row as row parameters are; a
                // table-attached or row parameter without the matching target object stays null
                // and throws.
                ParamBase param = null;
                //优先级，实际上CommonParam应当不存在类型冲突的情况
                if (type == ParamType.CommonParam)
                {
                    param = template.GetParamBase(paramId);
                }
                else if (type == ParamType.TableAttachParam && targetTable != null)
                {
                    param = targetTable.AttachedData.FirstOrDefault(p => p.Id == paramId);
                }
                else if ((type == ParamType.RowParam || type == ParamType.VirtualParam) && targetRow != null)
                {
                    param = targetRow.GetParamByParamId(paramId);
                }
                if (param == null)
                {
                    ThrowGetSourceTableError();
                }
                paramValues.Add(param.Value);
            }
            //获取匹配表格
            TableParam tableParam = null;
            // Example: ParamIds [10, 11] with block 3 mapped to [20, 21]; target values "A" and
            // "B" select the first table whose attached 20 is "A" and 21 is "B". Strings are
            // compared with !=, so case matters, and null is returned when no table matches.
            List<int> sourceParamIds = this._blockOrientateParamIds[sourceTableCollection.Table2d.BlockID];
            foreach (TableParam table in sourceTableCollection.Tables)
            {
                bool isEqual = true;
                for (int i = 0; i < this.ParamIds.Count; ++i)
                {
                    var param = table.AttachedData.FirstOrDefault(p => p.Id == sourceParamIds[i]);
                    if (param == null)
                    {
                        // A source table lacking a mapped parameter throws code 1179666, even
                        // though this is GetSourceTable.
                        ThrowGetAllOrientateParamValuesError();
                    }
                    if (param.Value != paramValues[i])
                    {
                        isEqual = false;
                        break;
                    }
                }
                if (isEqual)
                {
                    tableParam = table;
                    break;
                }
            }
            return tableParam;
        }

        public override Dictionary<int, List<string>> GetAllOrientateParamValues(TableCollection tableCollection)
        {
            if (tableCollection == null)
            {
                throw new ArgumentNullException("GetAllOrientateParamValues Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetAllOrientateParamValues NotParseData!");
            }
            var allOrientateParamValues = new Dictionary<int, List<string>>();
            if (tableCollection.Tables == null || !tableCollection.Tables.Any())
            {
                return allOrientateParamValues;
            }
            // Only the first table's BlockID is checked and used to pick the source parameter list
            // for all tables.
            int blockId = tableCollection.Tables.FirstOrDefault().BlockID;
            if (!this._blockOrientateParamIds.ContainsKey(blockId))
            {
                ThrowGetAllOrientateParamValuesError();
            }
            List<int> sourceParamIds = this._blockOrientateParamIds[blockId];
            for(int i = 0; i < this.ParamIds.Count; ++i)
            {
                int paramId = this.ParamIds[i];
                // The ContainsKey guard lets a repeated ID in ParamIds append to the same list.
                // Example: tables whose parameter 20 holds "A" and "B" give {10: ["A", "B"]}, in
                // table order with duplicates kept.
                if (!allOrientateParamValues.ContainsKey(paramId))
                {
                    allOrientateParamValues.Add(paramId, new List<string>());
                }
                foreach(TableParam table in tableCollection.Tables)
                {
                    var param = table.AttachedData.FirstOrDefault(p => p.Id == sourceParamIds[i]);
                    if (param == null)
                    {
                        ThrowGetAllOrientateParamValuesError();
                    }
                    allOrientateParamValues[paramId].Add(param.Value);
                }
            }
            return allOrientateParamValues;
        }

        public override void ParseData(SourceLinkItem linkItem)
        {
            // A second call returns at once, so the maps are not appended to twice.
            if (ParseDataRight)
            {
                return;
            }
            if (linkItem == null || ParamIds == null || !ParamIds.Any() || OrientateBlockItems == null || !OrientateBlockItems.Any())
            {
                ThrowParseDataError();
            }
            this.LinkItem = linkItem;
            //LinkBlock中存在对应ParamId， 且对象是Block
            SourceLinkType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (type == null)
            {
                ThrowParseDataError();
            }
            // For a row link every target parameter must be table-attached and live in the link
            // item's own block; for any other link type exactly one target parameter is allowed
            // and its type is not checked here.
            if (type == SourceLinkType.RowLink)
            {
                foreach (int paramId in this.ParamIds)
                {
                    ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                    //参数类型
                    if (paramType == null || paramType != ParamType.TableAttachParam)
                    {
                        ThrowParseDataError();
                    }
                    //参数Block区域
                    int? paramBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                    if (paramBlockId != linkItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }
            }
            //注意存在自身SourceLinkBlock， SourceLinkItem无效设置blockId字段而直接使用OrientateBlockItems可以更加方便的统一验证                     
            else if(this.ParamIds.Count != 1)
            {
                //一个参数
                ThrowParseDataError();
            }

            //LinkBlock包括所有OrientateBlockItems
            
            
            foreach(OrientateBlockItem orientateItem in this.OrientateBlockItems)
            {
                //SourceLinkBlocks包括全部目标OrientateBlockItem
                if (orientateItem.ParamIds.Count != ParamIds.Count)
                {
                    // Equal counts keep the positional lookups in GetSourceTable and
                    // GetAllOrientateParamValues within range.
                    ThrowParseDataError();
                }
                // The item's block must be one of the link item's source blocks, and each of its
                // parameters must be table-attached within that block.
                if (!linkItem.SourceBlocks.Exists((p) => p.BlockId == orientateItem.BlockId))
                {
                    ThrowParseDataError();
                }
                foreach (int paramId in orientateItem.ParamIds)
                {
                    ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                    if (paramType == null || paramType != ParamType.TableAttachParam)
                    {
                        ThrowParseDataError();
                    }
                    int? paramBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                    if (paramBlockId != orientateItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }
                if (!this._blockOrientateParamIds.ContainsKey(orientateItem.BlockId))
                {
                    this._blockOrientateParamIds.Add(orientateItem.BlockId, new List<int>());
                }
                // A block named by two items gets both ID lists appended; since lookups read only
                // the first ParamIds.Count positions, the earlier item's IDs win.
                _blockOrientateParamIds[orientateItem.BlockId].AddRange(orientateItem.ParamIds);
            }
            // Set only after every check has passed; a failure throws before the flag or this list
            // change, though the block map may already be partly filled.
            this.OrientateParamIds.AddRange(ParamIds);
            ParseDataRight = true;
        }
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "TableParamValuesOrientate ParseData error!");
        }
        private void ThrowGetSourceTableError()
        {
            throw new ErrorCodeException(1179649, "TableParamValuesOrientate GetSourceTable error!");
        }
        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException(1179666, "TableParamValuesOrientate GetAllOrientateParamValues error!");
        }
    }
}
