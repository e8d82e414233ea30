/*
 * Produces default data for a linked block by reading it from a source record. ParseData must
 * succeed first: it checks that the link item's orientation for BlockId has the table or row index
 * it needs, then stores the item and sets ParseDataRight, and GetDefaultData refuses to run until
 * then. GetDefaultData looks up a source data code from BlockId, TableIndex and RowIndex. For row
 * links it fills a copy of the block's row template; for other links it takes parameter values.
 * Either way the result is wrapped in a one-entry collection, and failures surface as
 * ErrorCodeException with a source-link error code.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 通过联动数据获取默认数据
    /// </summary>
    public class DefaultDataFromSource : DefaultDataBase
    {
        #region 属性

        /// <summary>
        /// 联动区块编号
        /// </summary>
        public int BlockId { get; private set; }

        /// <summary>
        /// 表格编号（仅此表格编号有效，在单联动值中的表格编号有效）
        /// </summary>
        public int? TableIndex { get; private set; }

        /// <summary>
        /// 行编号（仅此行编号有效，在单联动值中的行编号有效）
        /// </summary>
        public int? RowIndex { get; private set; }

        #endregion

        #region 变量

        /// <summary>
        /// 联动项
        /// </summary>
        private SourceLinkItem _linkItem;

        #endregion

        #region 公共方法

        /// <summary>
        /// 获取默认数据集合
        /// </summary>
        /// <param name="template">作业模板</param>
        /// <returns>默认数据集</returns>
        public override CollectionDataBase GetDefaultData(TemplateBase template)
        {
            if (template == null)
            {
                throw new System.ArgumentNullException("GetDefaultData Argument null!");
            }

            // ParseData stores _linkItem only when it succeeds, so passing this check also means
            // _linkItem has been set for the calls below.
            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "GetDefaultData NotParseData!");
            }

            // A null link type means the link item's configuration could not be classified, and
            // ThrowLinkConfigError handles that case.
            SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(_linkItem);
            if (linkType == null)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(_linkItem, "GetDefaultData");
            }

            // The code identifies the source record to copy from; a null result means no record
            // matches the block, table and row indexes, and the default-data error is raised.
            long? sourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(BlockId, TableIndex, RowIndex, true);
            if (sourceDataCode == null)
            {
                ThrowDefaultDataFromSourceError();
            }

            // Row links return a single row; every other link type falls through to the parameter
            // path below.
            if (linkType == SourceLinkType.RowLink)
            {
                RowItemParam sourceRowItemParam = InstanceBase<TemplateHelper>.Instance.GetTableDataTemplate(template, _linkItem.BlockId.Value);
                if (sourceRowItemParam == null)
                {
                    ThrowDefaultDataFromSourceError();
                }

                // A new SourceRowItemParam is built from the template's row, so the source values
                // are written into that new object rather than into the template's own row
                // instance.
                SourceRowItemParam targetRow = new SourceRowItemParam(sourceRowItemParam as SourceRowItemParam);
                InstanceBase<RowLinkItemHelper>.Instance.SetSourceDataToTargetRow(template,
                    _linkItem,
                    sourceDataCode.Value,
                    targetRow);

                // The returned collection holds exactly this one row.
                RowCollection collectionData = new RowCollection(null, null);
                collectionData.Rows.Add(targetRow);
                return collectionData;
            }

            // Only the first key/value pair of the returned source values is put into the result
            // collection.
            Dictionary<string, string> sourceParamValues = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceData(
                 template, _linkItem, sourceDataCode.Value);
            RamUiValueCollection ramParamCollection = new RamUiValueCollection(null);
            ramParamCollection.Values.Add(sourceParamValues.FirstOrDefault().Key,
              sourceParamValues.FirstOrDefault().Value);

            return ramParamCollection;
        }

        /// <summary>
        /// 解析配置信息
        /// </summary>
        /// <param name="sourceLinkItem">联动信息</param>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Once parsing has succeeded, later calls return at once, even when given a different
            // link item.
            if (ParseDataRight)
            {
                return;
            }

            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }

            LinkItem = sourceLinkItem;
            // The orientation type says whether the block is located by row or by table, and it
            // decides which index must be configured below.
            SourceOrientateDataType? orientateDataType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(sourceLinkItem, BlockId);
            if (orientateDataType == null)
            {
                ThrowParseDataError();
            }

            if (orientateDataType == SourceOrientateDataType.Row)
            {
                if (RowIndex == null)
                {
                    ThrowDefaultDataFromSourceError();
                }
            }

            if (orientateDataType == SourceOrientateDataType.Table)
            {
                if (TableIndex == null)
                {
                    ThrowParseDataError();
                }
            }

            // For a row-oriented two-dimensional block, the row index alone is not enough and
            // TableIndex must also be set.
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(BlockId);
            if (orientateDataType == SourceOrientateDataType.Row)
            {
                if (blockType == BlockType.TwoDimen)
                {
                    if (TableIndex == null)
                    {
                        ThrowParseDataError();
                    }
                }
            }

            _linkItem = sourceLinkItem;
            ParseDataRight = true;
        }

        #endregion

        #region 私有方法

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError,
                "DefaultDataFromSource ParseData error!");
        }

        private void ThrowDefaultDataFromSourceError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.GetDefaultDataError,
                "DefaultDataFromSource GetDefaultDataError error!");
        }

        #endregion
    }
}
