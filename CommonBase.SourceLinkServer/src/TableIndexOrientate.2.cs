/*
 * Picks one source table from a two-dimensional table block using a numeric index read from a
 * parameter. ParseData must run first. It takes ParamId from a param link when ParamId is unset,
 * and checks that each orientation block is a table-header block among the link's source blocks
 * with Index orientation. It then records each block's StartIndex in _blockStartIndexs and sets
 * ParseDataRight. GetSourceTable subtracts the block's start index from the parameter's value and
 * returns the table at that position. GetAllOrientateParamValues turns each table's position back
 * into an index string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 表格序号方向索引实现
    /// </summary>
    public class TableIndexOrientate : TableOrientateBase
    {
        /// <summary>
        /// 方向索引参数信息
        /// </summary>
        public int? ParamId { get; set; }

        /// <summary>
        /// 表格所在的输出块信息和该表格的开始序号的关系
        /// </summary>
        private Dictionary<int, int> _blockStartIndexs = new Dictionary<int, int>();

        /// <summary>
        /// 获取数据源表格
        /// </summary>
        /// <param name="targetTable">目标表</param>
        /// <param name="template">模版</param>
        /// <param name="sourceTableCollection">数据源表格集合</param>
        /// <param name="targetRow">目标行</param>
        /// <returns>数据源表格</returns>
        public override TableParam GetSourceTable(TemplateBase template, TableCollection sourceTableCollection, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetTable Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetTable NotParseData!");
            }

            // Table2d is needed because its BlockID selects the start index and its TableParams
            // list is what the index addresses.
            if (sourceTableCollection==null||sourceTableCollection.Table2d == null)
            {
                ThrowGetSourceTableError();
            }

            //如果源数据没有表格，则直接返回空
            if (sourceTableCollection.Tables == null || !sourceTableCollection.Tables.Any())
            {
                return null;
            }

            if (!_blockStartIndexs.ContainsKey(sourceTableCollection.Table2d.BlockID))
            {
                ThrowGetSourceTableError();
            }

            // ParamId.Value relies on ParseData having set ParamId.
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId.Value);
            if (!paramType.HasValue)
            {
                ThrowGetSourceTableError();
            }
            ParamBase param = null;
            // Where the value comes from depends on the parameter type: the template for table
            // parameters, the target table's attached data, or the target row. A missing target or
            // any other type leaves param null and raises the error.
            if (paramType.Value == ParamType.TableParam)
            {
                param = template.GetParamBase(ParamId.Value, false);
            }
            else if (paramType.Value == ParamType.TableAttachParam && targetTable != null)
            {
                param = targetTable.AttachedData.FirstOrDefault(p => p.Id == ParamId.Value);
            }
            else if (paramType.Value == ParamType.RowParam && targetRow != null)
            {
                param = targetRow.GetParamByParamId(ParamId.Value);
            }

            if (param == null)
            {
                ThrowGetSourceTableError();
            }

            int tableIndex = 0;
            // A value that does not parse as an integer is rejected rather than used as position
            // 0.
            if (!int.TryParse(param.Value, out tableIndex))
            {
                ThrowGetSourceTableError();
            }

            // Example: start index 1 and value "3" give position 2. With three TableParams that
            // returns TableParams[2]; with two it returns null.
            tableIndex = tableIndex - _blockStartIndexs[sourceTableCollection.Table2d.BlockID];

            //可能超过数据源表格个数
            if (tableIndex < 0 || tableIndex >= sourceTableCollection.Table2d.TableParams.Count)
            {
                return null;
            }

            var result = sourceTableCollection.Table2d.TableParams[tableIndex];

            //如果序号对应的表格不在数据源中，则返回空
            if (!sourceTableCollection.Tables.Contains(result))
            {
                // The position is taken in Table2d.TableParams, but the result must also be in
                // Tables. A table missing from the collection therefore yields null rather than a
                // neighbour.
                return null;
            }

            return result;
        }

        /// <summary>
        /// 获得所有对应的方向索引参数值
        /// </summary>
        /// <param name="sourceTableCollection">表格集合</param>
        /// <returns>键值对形式，键ParamId为方向索引的参数Id，list为对应参数值，这个参数值对应的是行顺序</returns>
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

            Dictionary<int, List<string>> result = new Dictionary<int, List<string>>();

            //如果没有父表，则返回空
            if (tableCollection.Tables == null || !tableCollection.Tables.Any())
            {
                return result;
            }

            // The block of the first table is taken for the whole collection.
            var BlockId = tableCollection.Tables.FirstOrDefault().BlockID;

            if (!_blockStartIndexs.ContainsKey(BlockId))
            {
                ThrowGetAllOrientateParamValuesError();
            }

            foreach (var table in tableCollection.Tables)
            {
                if (!result.ContainsKey(ParamId.Value))
                {
                    result.Add(ParamId.Value, new List<string>());
                }

                // Each value is the table's position in Tables plus the start index, so start 1
                // and three tables give "1","2","3". IndexOf returns the first occurrence, so a
                // table listed twice gets the same value twice.
                var index =tableCollection.Tables.IndexOf(table);
                 result[ParamId.Value].Add((index+ _blockStartIndexs[BlockId]).ToString());
            }

            return result;
        }

        #region

        /// <summary>
        /// 解析数据源关联和方向信息
        /// </summary>
        /// <param name="linkItem">数据源关联信息</param>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Once a parse has succeeded, further calls return at once.
            if (ParseDataRight)
            {
                return;
            }

            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }
          
            // LinkItem is kept even when a later check throws.
            LinkItem = sourceLinkItem;

            //表明它是行级别还是表格级别,只需要处理代筛的
            //如果表格级别关联信息里面没有方向索引参数Id的默认值，则设置为关联信息中的参数Id
            var linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            if (!linkType.HasValue)
            {
                ThrowParseDataError();
            }
            // For a param link with no explicit ParamId the link's own parameter is used; for
            // other link types ParamId must already be set or line 625 fails.
            if (linkType.Value == SourceLinkType.ParamLink && ParamId == null)
            {
                ParamId = sourceLinkItem.ParamId;
            }

       
            //检查关联中块和方向索引信息中的块是否符合预期
           
            //1、检查输出块信息，关联信息的输出块一定包含参数所在的块
            if (sourceLinkItem.SourceBlocks==null || !sourceLinkItem.SourceBlocks.Any())
            {
                ThrowParseDataError();
            }

            //2、对于处理的每个输出块，检查方向索引块是否都在此块中
            if (OrientateBlockItems.Exists(p => !sourceLinkItem.SourceBlocks.Exists(q => q.BlockId == p.BlockId)))
            {
                // Each orientation block must be one of the link's source blocks.
                ThrowParseDataError();
            }

            //3、暂时只处理方向索引在表格序号方向上的情况
            if (OrientateBlockItems.Exists(p => p.OrientateType != OrientateType.Index))
            {
                ThrowParseDataError();
            }
        
            foreach (var block in OrientateBlockItems)
            {
                //默认数据源不跨模版，源块的类型其实已经确认了
                var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(block.BlockId);
                // Only table-header blocks are accepted, since the index addresses tables of a
                // table block.
                if (!blockType.HasValue || blockType.Value != BlockType.TableHeader)
                {
                    ThrowParseDataError();
                }

                // Dictionary.Add throws on a repeated block id, so each block may appear only once
                // among OrientateBlockItems.
                _blockStartIndexs.Add(block.BlockId, block.StartIndex);
            }

            OrientateParamIds.Add(ParamId.Value);
            // The flag is set last, so any failed check leaves both public lookups refusing the
            // object.
            ParseDataRight = true;
        }

        #region 方法

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, 
                       "TableIndexOrientate ParseData error!");
        }

        /// <summary>
        /// 获取数据源表格发生异常
        /// </summary>
        private void ThrowGetSourceTableError()
        {
            // This shares its error code with ParseData; only the message tells the two apart.
            throw new ErrorCodeException(1179649,
                "TableIndexOrientate GetSourceTable error!");
        }

        /// <summary>
        /// 获得所有对应的方向索引参数值发生异常
        /// </summary>
        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException(1179666, "TableIndexOrientate GetAllOrientateParamValues error!");
        }


        #endregion

        #endregion
    }
}
