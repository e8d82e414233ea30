/*
 * Matches rows of a data-source block to target rows by joining the values of several row
 * parameters into one orientation code per row. ParseData must run first: it checks the link and
 * the orientation block items, fills _blockOrientateParamIds with each source block's parameter
 * ids, and sets ParseDataRight. Those ids pair by position with ParamIds. GetSourceRows builds one
 * code per target row and one code per source row, then picks for each target code the first
 * source row with an equal code. GetAllOrientateParamValues reads the paired source values of
 * every row, keyed by ParamIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    public class RowParamValuesOrientate : RowOrientateBase
    {

        /// <summary>
        /// Orientation parameter ids on the target side. ParseData rejects a null or empty list,
        /// and the i-th id here pairs with the i-th id stored for each source block.
        /// </summary>
        public List<int> ParamIds { get; set; }

        /// <summary>
        /// 当前行方向索引所在的输出块，方向索引对应的参数id集合
        /// </summary>
        private Dictionary<int, List<int>> _blockOrientateParamIds = new Dictionary<int, List<int>>();

        /// <summary>
        /// 方向索引值的分隔符
        /// </summary>
        private string _splitStr = ((char)12).ToString();

        /// <summary>
        /// 获取数据源行集合
        /// </summary>
        /// <param name="sourceRowCollection">数据源行集合</param>
        /// <param name="targetRowCollection">目标表中的行集合，当此行集合为空时，返回数据源中与目标表的方向索引对应的所以公式的数据源行</param>
        /// <returns>数据源行集合</returns>
        public override List<RowItemParam> GetSourceRows(TemplateBase template, RowCollection sourceRowCollection, RowCollection targetRowCollection = null)
        {
            // Only the source side is required. A null targetRowCollection is allowed and yields a
            // single code built from table-level parameters.
            if (template == null || sourceRowCollection == null || sourceRowCollection.Table == null)
            {
                throw new ArgumentNullException("GetSourceRow Argument null!");
            }
            
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetSourceRow NotParseData!");
            }

            // The source block must have been registered by ParseData, otherwise there are no
            // parameter ids to build source codes from.
            if (!_blockOrientateParamIds.ContainsKey(sourceRowCollection.Table.BlockID))
            {
                ThrowGetSourceRowsError();
            }

            //获得目标行集合的方向索引值集合（空的实际上也是一种方向索引值)
            List<string> targetRowsOrientateCodes = GetTargetRowsOrientateCodes(template, targetRowCollection);

            //获得当前数据源行所属表格的输出块和方向索引参数的关系
            var sourceParamIds = _blockOrientateParamIds[sourceRowCollection.Table.BlockID];


            //获得数据源行集合的方向索引值集合
            List<string> sourceRowsOrientateCodes = GetSourceRowsOrientateCodes(sourceRowCollection.Rows, sourceParamIds);

            // The result has one entry per target code, in target order, so its positions line up
            // with the target rows. For example, target codes "A"+sep+"1" and "A"+sep+"2" against
            // source codes "A"+sep+"2" and null give [null, source row 0].
            var result = new List<RowItemParam>();
            bool find;
            int j;
            foreach (var code in targetRowsOrientateCodes)
            {
                find = false;
                // The scan stops at the first equal code, so when several source rows share a code
                // only the earliest is returned. A null source code never matches.
                for (j = 0; j < sourceRowsOrientateCodes.Count; j++)
                {
                    if (sourceRowsOrientateCodes[j] != null && sourceRowsOrientateCodes[j].Equals(code))
                    {
                        result.Add(sourceRowCollection.Rows[j]);
                        find = true;
                        break;
                    }
                }

                //如果没有找到对应的方向索引，则填入null表示没有
                if (!find)
                {
                    result.Add(null);
                }
            }

            return result;
        }

        /// <summary>
        /// 获得所有对应的方向索引参数值
        /// </summary>
        /// <param name="sourceRowCollection">表格</param>
        /// <returns>键值对形式，键ParamId为方向索引在输出块关系中的paramId，list为对应参数值，这儿的参数值为源块输出块中的行顺序</returns>
        public override Dictionary<int, List<string>> GetAllOrientateParamValues(RowCollection rowCollection)
        {
            if (rowCollection == null)
            {
                throw new ArgumentNullException("GetAllOrientateParamValues Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetAllOrientateParamValues NotParseData!");
            }
            Dictionary<int, List<string>> result = new Dictionary<int, List<string>>();

            //如果没有父表，则返回空
            if (rowCollection.Rows == null || !rowCollection.Rows.Any())
            {
                return result ;
            }
            // The block of the first row is taken for the whole collection.
            var BlockId = rowCollection.Rows.FirstOrDefault().BlockID;

            if (!_blockOrientateParamIds.ContainsKey(BlockId))
            {
                ThrowGetAllOrientateParamValuesError();
            }

            var paramIds = _blockOrientateParamIds[BlockId];
            // The loop runs over ParamIds but reads paramIds[i], the block's id at the same
            // position, so each target-side key gets the values of its paired source parameter.
            // For example, ParamIds [10,11] with block ids [20,21] and rows r1,r2 give {10:[r1's
            // 20, r2's 20], 11:[r1's 21, r2's 21]}.
            for (int i = 0; i < ParamIds.Count; i++)
            {
                var orientateParamId = ParamIds[i];
                // The check keeps a repeated id in ParamIds from throwing. The repeated key then
                // gets the rows' values appended a second time.
                if (!result.ContainsKey(orientateParamId))
                {
                    result.Add(orientateParamId, new List<string>());
                }

                ParamBase param;
                foreach (var row in rowCollection.Rows)
                {
                    param = row.GetParamByParamId(paramIds[i]);
                    if (param == null)
                    {
                        // A row that lacks the paired parameter aborts the whole call, so no
                        // partial dictionary is returned.
                        ThrowGetAllOrientateParamValuesError();
                    }
                    result[orientateParamId].Add(param.Value);
                }
            }

            return result;
        }

        #region 

        /// <summary>
        /// 解析数据源关联和方向信息
        /// </summary>
        /// <param name="linkItem">数据源关联信息</param>
        public override void ParseData(SourceLinkItem linkItem)
        {
            // Once a parse has succeeded, further calls return without reading linkItem again.
            if (ParseDataRight)
            {
                return;
            }

            if (linkItem == null || ParamIds == null || !ParamIds.Any() || 
                OrientateBlockItems == null || !OrientateBlockItems.Any())
            {
                ThrowParseDataError();
            }

            // LinkItem is assigned before the remaining checks, so it stays set even when a later
            // check throws.
            LinkItem = linkItem;

            //示它是行级别还是表格级别,只需要处理行级别的和列级别的
            var linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!linkType.HasValue)
            {
                ThrowParseDataError();
            }

            //检查关联中块和方向索引信息中的块是否符合预期
            if (linkType.Value == SourceLinkType.RowLink)
            {
                //1、ParamIds一定只有一个，而且是行参，并且放在此唯一的块中；
                foreach (var v in ParamIds)
                {
                    // For a row link, every ParamId must be a row parameter in the link's own
                    // block. This loop accepts any number of ids.
                    var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(v);
                    if (!paramType.HasValue || paramType.Value != ParamType.RowParam)
                    {
                        ThrowParseDataError();
                    }

                    var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(v);
                    if (blockId != linkItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }

            }
            else if (ParamIds.Count != 1)
            {
                // Any other link type requires exactly one ParamId, with no check here on its type
                // or block.
                ThrowParseDataError();
            }

            //2、对于处理的每个输出块，检查方向索引块是否都在此块中
            foreach (var orientateItem in OrientateBlockItems)
            {
                //输出块的数目和方向索引的参数Id的数目一定要相同
                if (orientateItem.ParamIds.Count != ParamIds.Count)
                {
                    // Equal counts are what make the positional pairing between ParamIds and each
                    // block's ids hold.
                    ThrowParseDataError();
                }

                //输出块包容相应的参数索引块
                if (!linkItem.SourceBlocks.Exists(p => p.BlockId == orientateItem.BlockId))
                {
                    // Each orientation block must be one of the link's source blocks.
                    ThrowParseDataError();
                }

                //里面的参数为行参，并且放在这个输出块中
                foreach (var paramId in orientateItem.ParamIds)
                {
                    var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                    if (!paramType.HasValue || paramType.Value != ParamType.RowParam)
                    {
                        ThrowParseDataError();
                    }

                    var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                    if (blockId != orientateItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }

                if (!_blockOrientateParamIds.ContainsKey(orientateItem.BlockId))
                {
                    // Creating the list on first sight and then appending lets several orientation
                    // items name the same block; their ids are concatenated.
                    _blockOrientateParamIds.Add(orientateItem.BlockId, new List<int>());
                }
                _blockOrientateParamIds[orientateItem.BlockId].AddRange(orientateItem.ParamIds);
               
            }

            OrientateParamIds.AddRange(ParamIds);
            // The flag is set only after every check has passed. A throw anywhere above leaves it
            // false, so GetSourceRows and GetAllOrientateParamValues keep rejecting the object.
            ParseDataRight = true;
        }
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649,
    "RowParamValuesOrientate ParseData error!");
        }

        private void ThrowGetSourceRowsError()
        {
            throw new ErrorCodeException(1179654, 
                "RowParamValuesOrientate GetSourceRows error!");
        }

        /// <summary>
        /// 获得所有对应的方向索引参数值发生异常
        /// </summary>
        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException(1179666, "RowParamValuesOrientate GetAllOrientateParamValues error!");
        }

        /// <summary>
        /// 获得目标行集合的方向索引值集合
        /// </summary>
        /// <param name="targetRowCollection">目标行集合</param>
        /// <returns>方向索引值集合</returns>
        private List<string> GetTargetRowsOrientateCodes(TemplateBase template, RowCollection targetRowCollection)
        {
            // Produces one code per target row, or a single code when there are no target rows.
            // Each code is built by appending the value of every ParamId in order.
            List<string> orientateCodes = new List<string>();

            //目标表的paramId，对应到数据源的方向索引参数值，就是一个目标码，如果目标表的此参数Id的参数类型不是表参、行参、行附属参则当前情况无法处理
            if (targetRowCollection == null || targetRowCollection.Rows == null || !targetRowCollection.Rows.Any())
            {
                // The single slot lets table and table-attached parameters still produce one code
                // when no target rows are given.
                orientateCodes.Add(null);
            }
            else
            {
                targetRowCollection.Rows.ForEach(p => { orientateCodes.Add(null); });
            }

            ParamType? paramType;
            foreach (var paramId in ParamIds)
            {
                // A type other than the three handled below, or a handled type whose target data
                // is absent, adds no part to any code.
                paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                if (!paramType.HasValue)
                {
                    ThrowGetSourceRowsError();
                }

                if (paramType.Value == ParamType.TableParam)
                {
                    //一次性地设置整行集合的方向索引值
                    var param = template.GetParamBase(paramId, false);
                    if (param == null)
                    {
                        ThrowGetSourceRowsError();
                    }
                    for (var i = 0; i < orientateCodes.Count; i++)
                    {
                        // A template table parameter is the same for every row, so it is appended
                        // to every slot. Example: ParamIds [t (table, value "A"), r (row)] with
                        // row values "1" and "2" give "A","A", then "A"+sep+"1","A"+sep+"2".
                        orientateCodes[i] = orientateCodes[i] == null ? param.Value : orientateCodes[i] + _splitStr + param.Value;
                    }

                }
                else if (paramType.Value == ParamType.TableAttachParam && targetRowCollection != null && targetRowCollection.Table != null)
                {
                    //一次性地设置整行集合的方向索引值
                    var param = targetRowCollection.Table.AttachedData.FirstOrDefault(p => p.Id == paramId);
                    // Table-attached values are looked up by id in the target table's attached
                    // data, and the value is appended to every slot.
                    if (param == null)
                    {
                        ThrowGetSourceRowsError();
                    }
                    for (var i = 0; i < orientateCodes.Count; i++)
                    {
                        orientateCodes[i] = orientateCodes[i] == null ? param.Value : orientateCodes[i] + _splitStr + param.Value;
                    }
                }
                else if (paramType.Value == ParamType.RowParam && targetRowCollection != null && targetRowCollection.Rows != null)
                {
                    //依次设置对应行的方向索引值
                    for (var i = 0; i < targetRowCollection.Rows.Count; i++)
                    {
                        var row= targetRowCollection.Rows[i];
                        // Row parameters add a different part to each row's slot. With no target
                        // rows the loop does not run, and the single slot gets no part from this
                        // id.
                        var param = row.GetParamByParamId(paramId);
                        if (param == null)
                        {
                            ThrowGetSourceRowsError();
                        }
                        orientateCodes[i] = orientateCodes[i] == null ? param.Value : orientateCodes[i] + _splitStr + param.Value;
                    }
                }

            }
            return orientateCodes;
        }

        /// <summary>
        /// 获得数据源行集合的方向索引值集合
        /// </summary>
        /// <param name="sourceRows">数据源</param>
        /// <param name="sourceParamIds">数据源块到方向索引参数的关系集合</param>
        /// <returns>方向索引值集合</returns>
        private List<string> GetSourceRowsOrientateCodes(IList<RowItemParam> sourceRows, List<int> sourceParamIds)
        {
            var result = new List<string>();
            // A null or empty source gives an empty list, so GetSourceRows then puts null for
            // every target code.
            if (sourceRows == null || !sourceRows.Any())
            {
                return result;
            }

            //获得方向索引参数在行参列表中的索引
            var OrientateIndexs = new List<int>();
            // Positions of the orientation parameters are found once, in the first row. They are
            // reused by index for every row, so all rows are expected to share the first row's
            // parameter order.
            var tempRowItem = sourceRows.FirstOrDefault();
            ParamBase tempParam;
            int tempIndex;
            foreach (var paramId in sourceParamIds)
            {
                tempParam = tempRowItem.GetParamByParamId(paramId);
                if (tempParam == null)
                {
                    ThrowGetAllOrientateParamValuesError();
                }

                tempIndex = tempRowItem.GetParamList().IndexOf(tempParam);
                OrientateIndexs.Add(tempIndex);
            }

            //计算方向索引值集合
            string orientateCode;
            List<ParamBase> rowParams;
            ParamBase rowParam;
            foreach (var row in sourceRows)
            {
                orientateCode = null;
                rowParams = row.GetParamList();
                foreach (var index in OrientateIndexs)
                {
                    // A row with fewer parameters than a recorded position raises the
                    // GetAllOrientateParamValues error code.
                    if (index >= rowParams.Count)
                    {
                        ThrowGetAllOrientateParamValuesError();
                    }

                    rowParam = rowParams[index];
                    // Parts are joined in sourceParamIds order, matching the ParamIds order used
                    // for target codes, so equal values give equal strings.
                    if (orientateCode == null)
                    {
                        orientateCode = rowParam.Value;
                    }
                    else
                    {
                        orientateCode = orientateCode + _splitStr + rowParam.Value;
                    }
                }

                // With no source ids the code stays null, and the row can never be matched.
                result.Add(orientateCode);
            }

            return result;
        }


        #endregion

       
    }
}
