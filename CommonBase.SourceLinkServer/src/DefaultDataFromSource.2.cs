/*
 * Builds a link's default data from a source block addressed by BlockId, TableIndex and RowIndex.
 * ParseData finds how the block is oriented and checks that the needed indexes are present, then
 * stores the link item. GetDefaultData turns the indexes into a source data code and fills either
 * a copy of the block's template row or a single parameter value. Unlike the extend variant, the
 * result is rebuilt on each call.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.ErrorService;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CommonBase.SourceLinkServer
{
    public class DefaultDataFromSource : DefaultDataBase
    {
        public int BlockId { get; private set; }
        public int? TableIndex { get; private set; }
        public int? RowIndex { get; private set; }

        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            if (ParseDataRight)
            { return; }

            if (sourceLinkItem == null)
            { ThrowParseDataError(); }
            LinkItem = sourceLinkItem;
            SourceOrientateDataType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(sourceLinkItem, BlockId);
            if (type == null)
            { ThrowParseDataError(); }
            // A Row block without RowIndex throws code 1179664, not the parse error code 1179649
            // used by the other checks.
            if (type == SourceOrientateDataType.Row && RowIndex == null)
            { ThrowDefaultDataFromSourceError(); }
            if (type == SourceOrientateDataType.Table && TableIndex == null)
            { ThrowParseDataError(); }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(BlockId);
            // A Row-oriented OneRow block also needs TableIndex, e.g. RowIndex 0 with TableIndex
            // null fails here.
            if (type == SourceOrientateDataType.Row)
            {
                if (blockType == BlockType.OneRow)
                {
                    if (TableIndex == null)
                    { ThrowParseDataError(); }
                }
            }

            _linkItem = sourceLinkItem;
            ParseDataRight = true;
        }
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "DefaultDataFromSource ParseData error!");
        }
        private void ThrowDefaultDataFromSourceError()
        {
            throw new ErrorCodeException(1179664, "DefaultDataFromSource GetDefaultDataError error!");
        }
        private SourceLinkItem _linkItem;
        public override CollectionDataBase GetDefaultData(WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetDefaultData Argument null!");
            }
            if (!ParseDataRight)
            { throw new ErrorCodeException(1179667, "GetDefaultData NotParseData!"); }
            SourceLinkType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(_linkItem);
            if (type == null)
            {
                // ThrowLinkConfigError always throws, so an unknown link type stops here.
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(_linkItem, "GetDefaultData");
            }
            // The key combines the block and optional indexes; null means no source data code
            // matches them.
            long? key = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(BlockId, TableIndex, RowIndex, true);
            if (key == null)
            { ThrowDefaultDataFromSourceError(); }
            if (type == SourceLinkType.RowLink)
            {
                // The template row is looked up by the link item's own BlockId, not by this
                // class's BlockId.
                RowItemParam param = InstanceBase<TemplateHelper>.Instance.GetTableDataTemplate(template, _linkItem.BlockId.Value);
                if (param == null)
                { ThrowDefaultDataFromSourceError(); }
                // The source data is written into this new row object, which becomes the only row
                // of the result.
                SourceRowItemParam rowItemParam = new SourceRowItemParam(param as SourceRowItemParam);
                InstanceBase<RowLinkItemHelper>.Instance.SetSourceDataToTargetRow(template, _linkItem, key.Value, rowItemParam);
                RowCollection data = new RowCollection()
                {
                    Rows = { rowItemParam }
                };
                return data;
            }
            else
            {
                // Only the first entry of the source dictionary goes into the result; the
                // dictionary is not changed between the two FirstOrDefault calls, so they give the
                // same entry.
                Dictionary<string, string> sourceDataDic = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceData(template, _linkItem, key.Value);
                RamUiValueCollection data = new RamUiValueCollection()
                {
                    Values = { { sourceDataDic.FirstOrDefault().Key, sourceDataDic.FirstOrDefault().Value } }
                };
                return data;
            }
        }
    }
}
