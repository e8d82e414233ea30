/*
 * Maps a source link to the values of one parameter. ParseData runs once and checks the link item
 * against the helpers and the database. When NeedAsynData is set, it also records which parameter
 * to read from each mapped block. GetAllMapParamValues then reads that parameter from every table
 * or row in a collection and returns the values. GetAllMapParamValues throws if ParseData has not
 * succeeded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase.SourceLinkData;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DBService.DBData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    public class CommonSourceMap:DataSourceMapBase
    {
        /// <summary>
        /// Key under which GetAllMapParamValues files every value it collects. ParseData fills it
        /// from the link item for a param link, but for a row link it has to be set beforehand.
        /// </summary>
        public int? ParamId { get; set; }

        /// <summary>
        /// Block id mapped to the single param id read from that block's data. ParseData fills it
        /// only when NeedAsynData is true, and a block that appears twice keeps its first mapping.
        /// </summary>
        private Dictionary<int, int> _blockParamIds = new Dictionary<int, int>();

        /// <summary>
        /// Dispatches on the collection's data type. Any type other than Table or Row falls through
        /// and returns an empty dictionary.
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
            Dictionary<int, List<string>> retList = new Dictionary<int, List<string>>();

            if (CollectionDataType.Table == sourceData.DataType)
            {
                #region
                TableCollection table = sourceData as TableCollection;
                // A missing or empty table list yields an empty dictionary, not an error.
                if (table.Tables == null||!table.Tables.Any()) return retList;

                // Only the first table's block is checked and looked up. Every table in the
                // collection is then read with that block's param id.
                int blockId = table.Tables.FirstOrDefault().BlockID;
                SourceOrientateDataType? blockOrientate = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(LinkItem, blockId);
                // The block must be table-oriented here (row-oriented in the row branch) and
                // registered in _blockParamIds. Otherwise the ParseData error code is thrown, not
                // a separate request error.
                if (blockOrientate == null || blockOrientate != SourceOrientateDataType.Table) ThrowParseDataError();
                if (!_blockParamIds.ContainsKey(blockId)) ThrowParseDataError();
                int paramId = _blockParamIds[blockId];
                foreach (var tableItem in table.Tables)
                {
                    var blockDatas = tableItem.AttachedData;
                    var param = blockDatas.FirstOrDefault(p=>p.Id == paramId);
                    if (param == null) ThrowParseDataError();

                    // Values are grouped under ParamId, not under the per-block param id. For
                    // example, ParamId 7 with block param 12 holding "A" and "B" in two tables
                    // gives {7: ["A", "B"]}.
                    if (!retList.ContainsKey(ParamId.Value))
                    {
                        retList.Add(ParamId.Value, new List<string>());
                    }
                    retList[ParamId.Value].Add(param.Value);
                }
                #endregion
            }
            else if (CollectionDataType.Row == sourceData.DataType)
            {
                #region
                RowCollection rowCollection = sourceData as RowCollection;
                if (rowCollection.Rows == null || !rowCollection.Rows.Any()) return retList;

                // As in the table branch, the first row's block decides the orientation check and
                // the param id used for every row.
                int blockId = rowCollection.Rows.FirstOrDefault().BlockID;
                SourceOrientateDataType? blockOrientate = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(LinkItem, blockId);
                if (blockOrientate == null || blockOrientate != SourceOrientateDataType.Row) ThrowParseDataError();
                if (!_blockParamIds.ContainsKey(blockId)) ThrowParseDataError();
                int paramId = _blockParamIds[blockId];

                foreach (var rowItem in rowCollection.Rows)
                {
                    var param = rowItem.GetParamByParamId(paramId);
                    // Every row must carry the block's param, or the whole call fails.
                    if (param == null) ThrowParseDataError();

                    if (!retList.ContainsKey(ParamId.Value))
                    {
                        retList.Add(ParamId.Value, new List<string>());
                    }
                    retList[ParamId.Value].Add(param.Value);
                }
                #endregion
            }
            return retList;
        }

        public override void ParseData(SourceLinkItem linkItem)
        {
            // Once parsing has succeeded, later calls return at once, so the first link item is
            // the one kept.
            if (ParseDataRight) return;
            if (linkItem == null) ThrowParseDataError();
            LinkItem = linkItem;
            //link type
            SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (linkType == null) ThrowParseDataError();
            switch (linkType)
            {
                case SourceLinkType.ParamLink:
                    // A param link takes its parameter from the link item and registers it in
                    // MapParamIds.
                    ParamId = linkItem.ParamId;
                    MapParamIds.Add(ParamId.Value);
                    break;
                case SourceLinkType.RowLink:
                    // A configured positive ParamId must belong to the link item's block. With no
                    // ParamId or a non-positive one, the check is skipped.
                    if (ParamId != null && ParamId > 0)
                    {
                        DBBlock block = DataBaseAdapter.Instance.FindBlockByParamId(ParamId.Value);
                        if (block == null || block.Id != linkItem.BlockId.Value) ThrowParseDataError();
                    }
                    MapParamIds.Add(ParamId.Value);
                    break;
            }
            //attach data
            if (!NeedAsynData) { ParseDataRight = true; return; }
            // Each mapped block must be one of the link's source blocks and name exactly one param
            // id.
            foreach (var mapItem in MapBlockItems)
            {
                if (!_blockParamIds.ContainsKey(mapItem.BlockId))
                {
                    if (!linkItem.SourceBlocks.Exists(p => (p.BlockId == mapItem.BlockId))) ThrowParseDataError();

                    if (mapItem.ParamIds == null || mapItem.ParamIds.Count != 1) ThrowParseDataError();
                    int paramId = mapItem.ParamIds.FirstOrDefault();
                    // A param id of 0 or below skips the ownership check but is still stored for
                    // the block.
                    if (paramId > 0)
                    {
                        int? mId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                        if (mId == null || mId != mapItem.BlockId) ThrowParseDataError();
                    }
                    _blockParamIds.Add(mapItem.BlockId, paramId);
                }
            }
            // Also set before the early return when NeedAsynData is false.
            ParseDataRight = true;
        }

        /// <summary>
        /// Shared by ParseData and GetAllMapParamValues, so both report the same error code.
        /// </summary>
        private void ThrowParseDataError()
        {
            //发生内部错误，无法解析数据。
            throw new ErrorCodeException(1179649, "CommonSourceMap ParseData error!");
        }

        private void ThrowGetAllMapParamValuesError()
        {
            //发生内部错误，请求数据失败。
            throw new ErrorCodeException(1179655, "CommonSourceMap GetAllMapParamValuesError error!");
        }

    }
}
