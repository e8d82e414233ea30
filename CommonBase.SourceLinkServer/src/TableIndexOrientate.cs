/*
 * Finds one table inside a two-dimensional block by index: a single parameter's value is parsed as
 * an integer and shifted by the block's configured start index. ParseData must succeed first. It
 * fills ParamId from the link item for parameter links when none is set, requires every orientate
 * block to be a source block of the link with Index orientation and two-dimensional type, and
 * records each block's StartIndex. GetSourceTable reads the parameter from the template, the
 * target table or the target row, depending on its type. GetAllOrientateParamValues gives the
 * index value each table would need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Xml.Serialization;
using WELRITO.Data.BusinessData;
using CommonBase.LinkBase;
using CommonBase.CommonLib;
using WELRITO.ErrorService;
using WELRITO.Data;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 表索引定向类，实现了ITableOrientate接口，及blockId和startIndex定位表格的功能
    /// <remarks>startIndex定位表格的功能</remarks>
    /// </summary>
    public class TableIndexOrientate : TableOrientateBase
    {
        /// <summary>
        /// Maps a block ID to its StartIndex. Dictionary.Add in ParseData throws if a BlockId
        /// appears twice.
        /// </summary>
        private Dictionary<int, int> _blockStartIndexs = new Dictionary<int, int>();

        /// <summary>
        /// 定向参数Id
        /// </summary>
        public int? ParamId { get; set; }

        /// <summary>
        /// 根据模板对象，源表格集合，定向参数的Value值定位表格
        /// </summary>
        /// <param name="template">模板对象</param>
        /// <param name="sourceTableCollection">源表集合</param>
        /// <param name="targetTable">目标表</param>
        /// <param name="targetRow">目标行</param>
        /// <returns>定向得到的表格，没有找到返回空(null)</returns>
        /// <exception cref="System.ArgumentNullException">方法参数不能为空</exception>
        /// <exception cref="ErrorCodeException">未调用方法ParseData，解析数据</exception>
        public override TableParam GetSourceTable(TemplateBase template, TableCollection sourceTableCollection, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetTable Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "GetTable NotParseData!");
            }

            if (sourceTableCollection == null || sourceTableCollection.Table2d == null)
            {
                ThrowGetSourceTableError();
            }

            // An empty table list returns null rather than an error.
            if (sourceTableCollection.Tables == null || !sourceTableCollection.Tables.Any())
            {
                return null;
            }

            if (!_blockStartIndexs.ContainsKey(sourceTableCollection.Table2d.BlockID))
            {
                ThrowGetSourceTableError();
            }

            ParamType? type = InstanceBase<ParamHelper>.Instance.GetParamType((int)ParamId);
            if (!type.HasValue)
            {
                ThrowGetSourceTableError();
            }

            // The value source depends on the parameter type: an attached parameter needs
            // targetTable and a row parameter needs targetRow, otherwise param stays null and the
            // call aborts.
            ParamBase param = null;
            if ((int)ParamType.CommonParam == (int)type)
            {
                param = template.GetParamBase((int)ParamId);
            }
            else if ((int)ParamType.TableAttachParam == (int)type)
            {
                if (targetTable != null)
                {
                    param = targetTable.AttachedData.FirstOrDefault(p => p.Id == (int)ParamId);
                }
            }
            else if ((int)ParamType.RowParam == (int)type)
            {
                if (targetRow != null)
                {
                    param = targetRow.GetParamByParamId((int)ParamId);
                }
            }

            if (param == null)
            {
                ThrowGetSourceTableError();
            }

            // The value must be an integer. For example, value "7" with StartIndex 5 selects
            // TableParams[2].
            int startIndex = 0;
            if (!int.TryParse(param.Value, out startIndex))
            {
                ThrowGetSourceTableError();
            }

            startIndex -= _blockStartIndexs[sourceTableCollection.Table2d.BlockID];
            // Indexes below the start or past the block's table count mean no table, not an error.
            if (startIndex < 0 || startIndex >= sourceTableCollection.Table2d.TableParams.Count)
            {
                return null;
            }

            TableParam table = sourceTableCollection.Table2d.TableParams[startIndex];
            // The chosen table must also be among sourceTableCollection.Tables, which can be a
            // subset of the block's tables.
            if (!sourceTableCollection.Tables.Contains(table))
            {
                return null;
            }

            return table;
        }

        /// <summary>
        /// 获取所有的定向参数值
        /// <remarks>包括参数值可定向表格，实际不一定用于定向的表</remarks>
        /// </summary>
        /// <param name="tableCollection">表格集合</param>
        /// <returns>定向参数值集合</returns>
        /// <exception cref="ErrorCodeException">参数错误</exception>
        public override Dictionary<int, List<string>> GetAllOrientateParamValues(TableCollection tableCollection)
        {
            if (tableCollection == null)
            {
                throw new ArgumentNullException("GetAllOrientateParamValues Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "GetAllOrientateParamValues NotParseData!");
            }

            Dictionary<int, List<string>> paramValues = new Dictionary<int, List<string>>();
            if (tableCollection.Tables == null || !tableCollection.Tables.Any())
            {
                return paramValues;
            }

            // The first table's block decides which start index applies to all tables.
            int blockID = tableCollection.Tables.FirstOrDefault().BlockID;
            if (!_blockStartIndexs.ContainsKey(blockID))
            {
                ThrowGetAllOrientateParamValuesError();
            }

            foreach (TableParam table in tableCollection.Tables)
            {
                // The result only ever holds the single ParamId key.
                if (!paramValues.ContainsKey((int)ParamId))
                {
                    paramValues.Add((int)ParamId, new List<string>());
                }

                // The value is the table's position in Tables plus the start index. Tables [t0,
                // t1] with start 5 give ["5", "6"], the inverse of GetSourceTable's subtraction
                // when Tables equals the block's TableParams.
                int index = tableCollection.Tables.IndexOf(table);
                paramValues[(int)ParamId].Add((index + _blockStartIndexs[blockID]).ToString());
            }

            return paramValues;
        }

        /// <summary>
        /// 解析数据，生成算法内部使用数据，方法GetSourceTable和方法GetAllOrientateParamValues调用之前调用
        /// </summary>
        /// <param name="sourceLinkItem">链接项</param>
        /// <exception cref="ErrorCodeException">参数错误</exception>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            if (ParseDataRight)
            {
                return;
            }

            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }

            LinkItem = sourceLinkItem;
            SourceLinkType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            if (!type.HasValue)
            {
                ThrowParseDataError();
            }

            // A ParamId that is already set wins; the link's own ParamId is used only for
            // parameter links.
            if ((int)SourceLinkType.ParamLink == (int)type &&
                !ParamId.HasValue)
            {
                ParamId = sourceLinkItem.ParamId;
            }

            //linkItem中是否包含了定向block
            if (sourceLinkItem.SourceBlocks == null ||
                !sourceLinkItem.SourceBlocks.Any() ||
                OrientateBlockItems.Exists(p => !sourceLinkItem.SourceBlocks.Exists(q => q.BlockId == p.BlockId)))
            {
                ThrowParseDataError();
            }

            //定向类型检查
            if (OrientateBlockItems.Exists(p => (int)p.OrientateType != (int)OrientateType.Index))
            {
                ThrowParseDataError();
            }

            foreach (OrientateBlockItem item in OrientateBlockItems)
            {
                //blockid有效且block是二维表
                CommonBase.LinkBase.BlockType? blockType = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetBlockType(item.BlockId);
                if (!blockType.HasValue || (int)CommonBase.LinkBase.BlockType.TwoDimen != (int)blockType)
                {
                    ThrowParseDataError();
                }

                _blockStartIndexs.Add(item.BlockId, item.StartIndex);
            }

            // ParamId is added to the merged list, and ParseDataRight is set only after every
            // block has been recorded.
            OrientateParamIds.Add((int)ParamId);
            ParseDataRight = true;
        }

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "TableIndexOrientate ParseData error!");
        }

        private void ThrowGetSourceTableError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "TableIndexOrientate GetSourceTable error!");
        }

        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.GetAllOrientateParamValuesError, "TableIndexOrientate GetAllOrientateParamValues error!");
        }
    }
}
