/*
 * Finds which table of a source block matches a target by comparing several parameter values.
 * ParamIds lists the parameters read on the target side. For each configured orientation block,
 * _blockOrientateParamIds holds that block's table-attached parameters in the same order, so
 * position i of one list pairs with position i of the other. ParseData validates the configuration
 * and builds that map. GetSourceTable collects the target values and returns the first source
 * table whose paired attached parameters all equal them, while GetAllOrientateParamValues lists,
 * per target parameter, the values found across a block's tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    ///单表格多类型参数值定位.
    /// 通过其他区块定位数据(或者从寄存器获取数据)， 再根据每个定位参数值取对应的区块中查找对应值在列表格中的索引
    /// </summary>
    public class TableParamValuesOrientate : TableOrientateBase
    {
        #region 属性

        /// <summary>
        /// 定位参数编号集合
        /// </summary>
        public List<int> ParamIds { get; set; }

        #endregion

        #region 变量

        /// <summary>
        /// 当前表格需要定位的区块编号和定位参数编号
        /// </summary>
        private Dictionary<int, List<int>> _blockOrientateParamIds = new Dictionary<int, List<int>>();

        #endregion

        #region 公共方法

        /// <summary>
        /// 从区块集合中获取定位的那个区块数据
        /// </summary>
        /// <param name="template">作业模板</param>
        /// <param name="sourceTableCollection">表格集合区块编号为定位区块编号</param>
        /// <param name="targetTable">目标表格参数</param>
        /// <param name="targetRow">目标行参数</param>
        /// <returns>定位区块中的数据类型。无返回值，表示未找到</returns>
        public override TableParam GetSourceTable(TemplateBase template,
            TableCollection sourceTableCollection,
            TableParam targetTable = null,
            RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetSourceTable Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "GetSourceTable NotParseData!");
            }

            // Table2d supplies the block id used to pick the paired parameter list, so without it
            // the lookup cannot proceed.
            if (sourceTableCollection == null || sourceTableCollection.Table2d == null)
            {
                ThrowGetSourceTableError();
            }

            // An empty collection returns null before the block id check, so it never throws for
            // an unknown block.
            if (sourceTableCollection.Tables == null || !sourceTableCollection.Tables.Any())
            {
                return null;
            }

            // The block must be one configured through OrientateBlockItems.
            if (!_blockOrientateParamIds.ContainsKey(sourceTableCollection.Table2d.BlockID))
            {
                ThrowGetSourceTableError();
            }

            List<string> orientateValues = new List<string>();
            // Values are collected in ParamIds order, matching the order of the paired source
            // parameter list. Each value comes from the template, the target table or the target
            // row according to its parameter type.
            foreach (var paramId in ParamIds)
            {
                ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                if (paramType == null)
                {
                    ThrowGetSourceTableError();
                }

                ParamBase param = null;
                switch (paramType)
                {
                    case ParamType.CommonParam:
                        param = template.GetParamBase(paramId, false);
                        break;
                    case ParamType.TableAttachParam:
                        if (targetTable != null)
                        {
                            param = targetTable.AttachedData.FirstOrDefault(p => p.Id == paramId);
                        }

                        break;
                    case ParamType.RowParam:
                    // Virtual parameters are read from the target row in the same way as row
                    // parameters.
                    case ParamType.VirtualParam:
                        if (targetRow != null)
                        {
                            param = targetRow.GetParamByParamId(paramId);
                        }
                        break;
                }

                // An unhandled type, or a missing target table or row, leaves param null and is
                // treated as an error.
                if (param == null)
                {
                    ThrowGetSourceTableError();
                }

                orientateValues.Add(param.Value);
            }

            TableParam targetTableParam = null;
            // 当前表格需要定位的参数编号
            List<int> sourceParamIds = _blockOrientateParamIds[sourceTableCollection.Table2d.BlockID];
            // Tables are tried in order and the first full match wins. Only the first
            // ParamIds.Count entries of sourceParamIds are compared. Example: ParamIds [10, 11]
            // with values "A", "B" and block 7 mapped to [70, 71]: a table whose 70 is "A" and 71
            // is "C" fails at index 1, and one with "A" and "B" is returned.
            foreach (TableParam tableParam in sourceTableCollection.Tables)
            {
                bool isFind = true;
                for(int index=0; index < ParamIds.Count; index++)
                {
                    ParamBase param = tableParam.AttachedData.FirstOrDefault(p => p.Id == sourceParamIds[index]);
                    if (param == null)
                    {
                        // A source table lacking a paired attached parameter raises the
                        // GetAllOrientateParamValues error code rather than the GetSourceTable
                        // one.
                        ThrowGetAllOrientateParamValuesError();
                    }

                    // Comparison is exact string equality, and one mismatch ends the check of this
                    // table.
                    if (param.Value != orientateValues[index])
                    {
                        isFind = false;
                        break;
                    }
                }

                if (isFind)
                {
                    targetTableParam = tableParam;
                    break;
                }
            }
            
            // Null when no table matches every value.
            return targetTableParam;
        }

        /// <summary>
        /// 获取定位参数对应的所有区块定位参数值
        /// </summary>
        /// <param name="tableCollection">区块编号为定位区块编号</param>
        /// <returns>定位参数对应的定位区块编号和值集合。如果区块编号没有找到，会抛异常</returns>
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

            Dictionary<int, List<string>> blockOrientateValues = new Dictionary<int, List<string>>();
            // No tables gives an empty map rather than an error.
            if (tableCollection.Tables == null || !tableCollection.Tables.Any())
            {
                return blockOrientateValues;
            }
            
           // The block id is taken from the first table; the BlockIDs of the other tables are not
           // checked.
           int blockId = tableCollection.Tables.FirstOrDefault().BlockID;
            if (!_blockOrientateParamIds.ContainsKey(blockId))
            {
                ThrowGetAllOrientateParamValuesError();
            }

            // 当前表格需要定位的参数编号
            List<int> sourceParamIds = _blockOrientateParamIds[blockId];
            // The result is keyed by target parameter id, and each list holds one value per table
            // in collection order. Example: ParamIds [10], block 7 mapped to [70], and tables
            // whose parameter 70 holds "A" and "B" give {10: ["A", "B"]}. A target parameter
            // listed twice gets the values of both positions appended to one list.
            for (int index = 0; index < ParamIds.Count; index++)
            {
                // 当前表格（模板需要定位那个表格）的参数编号值
                // 备注这里的targetParamId是配置的参数编号。 根据配置，实际targetParamId的类型均为全局模板参数（当前表格定位参数一般都是寄存器参数）
                int targetParamId = ParamIds[index];
                if (!blockOrientateValues.ContainsKey(targetParamId))
                {
                    blockOrientateValues.Add(targetParamId, new List<string>());
                }

                // 根据当前表格的定位参数获取数据中表格集合的参数值
                foreach (TableParam tableParam in tableCollection.Tables)
                {
                    ParamBase param = tableParam.AttachedData.FirstOrDefault(p => p.Id == sourceParamIds[index]);
                    if (param == null)
                    {
                        ThrowGetAllOrientateParamValuesError();
                    }

                    blockOrientateValues[targetParamId].Add(param.Value);
                }
            }

            return blockOrientateValues;
        }

        /// <summary>
        /// 解析配置信息
        /// </summary>
        /// <param name="linkItem">联动信息</param>
        public override void ParseData(SourceLinkItem linkItem)
        {
            if (ParseDataRight)
            {
                return;
            }

            // Both target parameters and orientation items must be configured.
            if (linkItem == null || ParamIds == null || !ParamIds.Any() ||
                OrientateBlockItems == null || !OrientateBlockItems.Any())
            {
                ThrowParseDataError();
            }

            // LinkItem is assigned before validation, so it keeps this value even if a later check
            // throws.
            LinkItem = linkItem;

            // 判断需要定位的区块是否满足需求
            SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (linkType == null)
            {
                ThrowParseDataError();
            }

            // 备注，这里联动区块存在两中情况，1.可能是参数模板（table里面装载一行数据），2.可能是单参数模板(寄存器模板).
            // 但是在配置里面参数模板和单参数模板都统一被视为参数模板
            // 针对这两中情况需要区分, 规则如下：1.如果是联动区块是参数模板， 则参数编号必须全部为寄存器参数；针对情况2.参数个数有且仅有1个，且为寄存器参数
            // 无法区分的原因给定位项的参数类型统一用了TableOrientateParamInfoItem
            if (linkType == SourceLinkType.RowLink)
            {
                // For row links, every target parameter must be a table-attached parameter of the
                // link's own block.
                foreach (var paramId in ParamIds)
                {
                    ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                    if (paramType == null || paramType != ParamType.TableAttachParam)
                    {
                        ThrowParseDataError();
                    }

                    int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                    if (blockId != linkItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }
            }
            else
            {
                // For any other link type, exactly one target parameter is allowed.
                if (ParamIds.Count != 1)
                {
                    ThrowParseDataError();
                }
            }

            // Each orientation item needs as many parameters as ParamIds so that positions line
            // up. It must name a block in the link's SourceBlocks and may only use table-attached
            // parameters of that block.
            foreach (var orientateItem in OrientateBlockItems)
            {
                if (orientateItem.ParamIds.Count != ParamIds.Count)
                {
                    ThrowParseDataError();
                }

                if (!linkItem.SourceBlocks.Exists(p => p.BlockId == orientateItem.BlockId))
                {
                    ThrowParseDataError();
                }

                foreach (var paramId in orientateItem.ParamIds)
                {
                    ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                    if (paramType == null || paramType != ParamType.TableAttachParam)
                    {
                        ThrowParseDataError();
                    }

                    int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                    if (blockId != orientateItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }

                // Items for the same block have their parameter lists appended, while lookups pair
                // only the leading ParamIds.Count entries.
                if (!_blockOrientateParamIds.ContainsKey(orientateItem.BlockId))
                {
                    _blockOrientateParamIds.Add(orientateItem.BlockId, new List<int>());
                }

                _blockOrientateParamIds[orientateItem.BlockId].AddRange(orientateItem.ParamIds);
            }

            // All target parameters become orientation parameters of the base class before parsing
            // is marked as done.
            OrientateParamIds.AddRange(ParamIds);
            ParseDataRight = true;
        }

        #endregion

        #region 私有方法

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError,
                "TableParamValuesOrientate ParseData error!");
        }

        private void ThrowGetSourceTableError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError,
                "TableParamValuesOrientate GetSourceTable error!");
        }

        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.GetAllOrientateParamValuesError,
                "TableParamValuesOrientate GetAllOrientateParamValues error!");
        }
        #endregion
    }
}
