/*
 * Maps a single target parameter to values read from source blocks. ParseData must run first. It
 * stores the link item and picks ParamId by link type: for a param link it comes from the link,
 * and for a row link it must already be set and is checked against the link's block. When
 * NeedAsynData is set, ParseData also records which single parameter to read in each mapped block.
 * GetAllMapParamValues then reads that parameter from every table or row of a source collection
 * and lists the values under ParamId. LinkItem, MapParamIds, MapBlockItems, NeedAsynData and
 * ParseDataRight are inherited from DataSourceMapBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using DBService.DBData;
using WELRITO.DataBaseService;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 一个参数 Or 参数值 对应一个来源块
    /// </summary>
    public class CommonSourceMap : DataSourceMapBase
    {
        #region 属性

        /// <summary>
        /// 参数ID
        /// </summary>
        public int? ParamId { get; set; }

        /// <summary>
        /// 块ID、块参数ID键值对合集
        /// </summary>
        private Dictionary<int, int> _blockParamIds = new Dictionary<int, int>();

        #endregion

        #region 函数

        /// <summary>
        /// Throws ErrorCodeException 1179667 until ParseData has succeeded.
        /// </summary>
        public override Dictionary<int, List<string>> GetAllMapParamValues(CollectionDataBase sourceData)
        {
            if (sourceData == null)
            {
                throw new ArgumentNullException("GetAllMapParamValues Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetAllMapParamValues NotParseData!");
            }

            Dictionary<int, List<string>> result = new Dictionary<int, List<string>>();
            #region 校验
            if (CollectionDataType.Table == sourceData.DataType)
            {
                TableCollection table = (TableCollection)sourceData;
                if (table.Tables == null || !table.Tables.Any())
                {
                    return result;
                }

                // The first table's block ID alone drives the orientation check and the parameter
                // lookup for every table in the collection.
                int sourceTableId = table.Tables.FirstOrDefault().BlockID;
                SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(LinkItem, sourceTableId);
                //来源只能列，类型为表
                if (orientateType == null || orientateType != SourceOrientateDataType.Table)
                {
                    ThrowParseDataError();
                }
                // The block needs a mapping built by ParseData. Without NeedAsynData no mapping
                // exists, so any non-empty collection throws here.
                if (!_blockParamIds.ContainsKey(sourceTableId))
                {
                    ThrowParseDataError();
                }
                int paramId = _blockParamIds[sourceTableId];

                foreach (var item in table.Tables)
                {
                    // Every table must carry the mapped parameter. Values are added in table
                    // order. Example: ParamId 3, mapped parameter 7, two tables holding "a" and
                    // "b" give {3:["a","b"]}.
                    var param = item.AttachedData.FirstOrDefault(p => p.Id == paramId);
                    if (param == null)
                    {
                        ThrowParseDataError();
                    }
                    if (!result.ContainsKey(ParamId.Value))
                    {
                        result.Add(ParamId.Value, new List<string>());
                    }

                    result[ParamId.Value].Add(param.Value);
                }
            }
            else if (CollectionDataType.Row == sourceData.DataType)
            {
                RowCollection row = (RowCollection)sourceData;
                if (row.Rows == null || !row.Rows.Any())
                {
                    return result;
                }

                // The first row's block ID drives the checks for every row in the collection, in
                // the same way as the table branch.
                int sourceRowBlockId = row.Rows.FirstOrDefault().BlockID;
                SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(LinkItem, sourceRowBlockId);
                //来源只能列，类型为行
                if (orientateType == null || orientateType != SourceOrientateDataType.Row)
                {
                    ThrowParseDataError();
                }
                if (!_blockParamIds.ContainsKey(sourceRowBlockId))
                {
                    ThrowParseDataError();
                }
                int paramId = _blockParamIds[sourceRowBlockId];

                foreach (var item in row.Rows)
                {
                    // Every row must carry the mapped parameter, or the whole call throws.
                    var param = item.GetParamByParamId(paramId);
                    if (param == null)
                    {
                        ThrowParseDataError();
                    }
                    if (!result.ContainsKey(ParamId.Value))
                    {
                        result.Add(ParamId.Value, new List<string>());
                    }

                    result[ParamId.Value].Add(param.Value);
                }
            }
            #endregion
            // Empty collections and data types other than Table or Row give an empty result.
            return result;
        }

        public override void ParseData(SourceLinkItem linkItem)
        {
            // Parsing runs once, and later calls are ignored.
            if (ParseDataRight)
            {
                return;
            }

            if (linkItem == null)
            {
                ThrowParseDataError();
            }

            // The link item is stored before validation, so a later failure leaves it set while
            // the flag stays false.
            LinkItem = linkItem;

            SourceLinkType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (type == null)
            {
                ThrowParseDataError();
            }

            // For a param link, ParamId is always replaced by the link's own ParamId.
            if (type == SourceLinkType.ParamLink)
            {
                ParamId = linkItem.ParamId;
                MapParamIds.Add(ParamId.Value);
            }
            else if (type == SourceLinkType.RowLink)
            {
                //如果是参数值来源则校验块ID
                if (ParamId > 0)
                {
                    // A positive, preset ParamId must belong to the same block as the link,
                    // according to the database lookup.
                    DBBlock block = DataBaseAdapter.Instance.FindBlockByParamId(ParamId.Value);
                    if (block == null || block.Id != linkItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }
                // For a row link ParamId must already have a value here. Other link types add
                // nothing to MapParamIds.
                MapParamIds.Add(ParamId.Value);
            }

            // Without async data no block mapping is built, but parsing still counts as
            // successful.
            if (!NeedAsynData)
            {
                ParseDataRight = true;
                return;
            }

            //解析映射块数据
            foreach (var mapItem in MapBlockItems)
            {
                // A block listed more than once keeps its first mapping.
                if (_blockParamIds.ContainsKey(mapItem.BlockId))
                {
                    continue;
                }

                //映射块必须存在
                if (!linkItem.SourceBlocks.Exists(p => p.BlockId == mapItem.BlockId))
                {
                    ThrowParseDataError();
                }

                //映射块只能单参
                if (mapItem.ParamIds == null || 1 != mapItem.ParamIds.Count)
                {
                    ThrowParseDataError();
                }

                int paramId = mapItem.ParamIds.FirstOrDefault();
                // A parameter ID of zero or less skips the ownership check but is still recorded.
                if (paramId > 0)
                {
                    int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                    if (blockId == null || blockId != mapItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }

                //块ID、块参数ID键值对合集
                _blockParamIds.Add(mapItem.BlockId, paramId);
            }

            ParseDataRight = true;
        }
        #endregion

        #region 私有

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "CommonSourceMap ParseData error!");
        }

        private void ThrowGetAllMapParamValuesError()
        {
            throw new ErrorCodeException(1179655, "CommonSourceMap GetAllMapParamValuesError error!");
        }

        #endregion
    }
}
