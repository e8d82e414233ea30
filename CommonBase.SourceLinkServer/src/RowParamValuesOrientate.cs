/*
 * Matches source rows to target rows by building a key string for each row from several parameter
 * values and comparing the keys. ParseData must succeed first. It checks ParamIds and every
 * OrientateBlockItem against the link item, records for each source block the row parameter IDs
 * that make up that block's key, and sets ParseDataRight; a later call returns at once.
 * GetSourceRows builds target keys from ParamIds and source keys from the block's recorded IDs,
 * then returns one source row or null for each target key. GetAllOrientateParamValues lists, under
 * each ParamIds entry, the matching block parameter's value in every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel.Composition;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.ErrorService;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 行参定向类，实现了IRowOrientate接口及通过行参值定位行参的功能
    /// <remarks>行参值定位表格或行参的功能</remarks>
    /// </summary>
    public class RowParamValuesOrientate : RowOrientateBase
    {
        /// <summary>
        /// Maps a source block ID to the row parameter IDs whose values form that block's key,
        /// filled only by ParseData. ParseData requires each item to hold as many IDs as ParamIds,
        /// so list position i pairs with ParamIds[i]. A BlockId repeated across items has its lists
        /// appended.
        /// </summary>
        private Dictionary<int, List<int>> _blockOrientateParamIds = new Dictionary<int, List<int>>();
        /// <summary>
        /// One-character separator, built from character code 12, placed between key parts. Target
        /// and source keys both use it, so values "A" and "B" give the same joined key on both
        /// sides.
        /// </summary>
        private string _splitStr = ((char)12).ToString();

        /// <summary>
        /// 行参ID集合
        /// </summary>
        public List<int> ParamIds { get; set; }

        /// <summary>
        /// 获取源行集合
        /// </summary>
        /// <param name="template">源模板对象</param>
        /// <param name="sourceRowCollection">源行集合</param>
        /// <param name="targetRowCollection">目标行集合</param>
        /// <returns>源行集合</returns>
        /// <exception cref="System.ArgumentNullException">方法参数不能为空</exception>
        /// <exception cref="ErrorCodeException">未调用方法ParseData，解析数据</exception>
        public override List<RowItemParam> GetSourceRows(TemplateBase template, RowCollection sourceRowCollection, RowCollection targetRowCollection = null)
        {
            // A source table is required because its BlockID selects the recorded key IDs; the
            // target collection may be null.
            if (template == null || 
                sourceRowCollection == null ||
                sourceRowCollection.Table == null)
            {
                throw new ArgumentNullException("GetSourceRow Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "GetSourceRow NotParseData!");
            }

            // Only blocks registered by ParseData can be matched; any other block aborts.
            if (!_blockOrientateParamIds.ContainsKey(sourceRowCollection.Table.BlockID))
            {
                ThrowGetSourceRowsError();
            }

            // Holds one key per target row, or a single key when there are no target rows.
            List<string> targetOrientateCodes = GetTargetRowsOrientateCodes(template, targetRowCollection);
            //block内定向参数id
            List<int> blockOrientateParamIds = _blockOrientateParamIds[sourceRowCollection.Table.BlockID];
            // Source keys line up by index with sourceRowCollection.Rows, which lets a key match
            // return its row.
            List<string> sourceOrientateCodes = GetSourceRowsOrientateCodes(sourceRowCollection.Rows, blockOrientateParamIds);

            // Gets exactly one entry per target key, in target order, so result index i belongs to
            // target row i.
            List<RowItemParam> sourceRows = new List<RowItemParam>();
            //定向
            foreach (string targetCode in targetOrientateCodes)
            {
                // The first source row with an equal key wins. For example, target keys [k1, k2]
                // and source keys [k2, k1, k1] give [row 1, row 0].
                bool exist = false;
                for (int i = 0; i < sourceOrientateCodes.Count; i++)
                {
                    // string.Equals also counts two null keys as equal, which happens when neither
                    // side appended any key part.
                    if (string.Equals(sourceOrientateCodes[i], targetCode))
                    {
                        sourceRows.Add(sourceRowCollection.Rows[i]);
                        exist = true;
                        break;
                    }
                }

                if (!exist)
                {
                    // A null placeholder keeps positions aligned instead of shortening the list.
                    sourceRows.Add(null);
                }
            }

            return sourceRows;
        }

        /// <summary>
        /// 获取所有的定向参数值
        /// <remarks>包括参数值可定向行参，实际不一定用于定向的行</remarks>
        /// </summary>
        /// <param name="rowCollection">行集合</param>
        /// <returns>定向参数值集合</returns>
        public override Dictionary<int, List<string>> GetAllOrientateParamValues(RowCollection rowCollection)
        {
            if (rowCollection == null)
            {
                throw new ArgumentNullException("GetAllOrientateParamValues Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "GetAllOrientateParamValues NotParseData!");
            }

            Dictionary<int, List<string>> paramValues = new Dictionary<int, List<string>>();
            // An empty or missing row list returns an empty dictionary rather than an error.
            if (rowCollection.Rows == null || !rowCollection.Rows.Any())
            {
                return paramValues;
            }

            // The first row's block decides which recorded ID list is used for every row.
            int blockID = rowCollection.Rows.FirstOrDefault().BlockID;
            if (!_blockOrientateParamIds.ContainsKey(blockID))
            {
                ThrowGetAllOrientateParamValuesError();
            }

            List<int> sourceBlockParamIds = _blockOrientateParamIds[blockID];
            //参数值
            for (int i = 0; i < ParamIds.Count; i++)
            {
                int paramId = ParamIds[i];
                // A duplicate entry in ParamIds reuses the same list, so its values are appended
                // again.
                if (!paramValues.ContainsKey(paramId))
                {
                    paramValues.Add(paramId, new List<string>());
                }

                foreach (RowItemParam row in rowCollection.Rows)
                {
                    ParamBase param = row.GetParamByParamId(sourceBlockParamIds[i]);
                    if (param == null)
                    {
                        // Every row must carry the block parameter; one missing value aborts the
                        // whole call.
                        ThrowGetAllOrientateParamValuesError();
                    }

                    paramValues[paramId].Add(param.Value);
                }
            }

            return paramValues;
        }

        /// <summary>
        /// 解析数据，生成算法内部使用数据，方法GetSourceRows方法调用之前调用
        /// <remarks>同一个block，定向参数，即可定向，又可参数值定向的参数ID集合（OrientateParamIds）</remarks>
        /// </summary>
        /// <param name="linkItem">链接项</param>
        /// <exception cref="ErrorCodeException">参数错误</exception>
        public override void ParseData(SourceLinkItem linkItem)
        {
            // The early return stops a second call from appending to _blockOrientateParamIds and
            // OrientateParamIds again.
            if (ParseDataRight)
            {
                return;
            }

            if (linkItem == null || ParamIds == null || 
                !ParamIds.Any() || 
                OrientateBlockItems == null || 
                !OrientateBlockItems.Any())
            {
                ThrowParseDataError();
            }

            // LinkItem is stored before validation, so a later failure leaves it set while
            // ParseDataRight stays false.
            LinkItem = linkItem;
            SourceLinkType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!type.HasValue)
            {
                ThrowParseDataError();
            }

            // For a row link, each ParamIds entry must be a row parameter of the link's own block;
            // other link types allow exactly one ID and skip the type check.
            if ((int)SourceLinkType.RowLink == (int)type)
            {
                ///同一个block，定向参数，即可定向，又可参数值定向的参数ID集合（OrientateParamIds）
                foreach (int paramId in ParamIds)
                {
                    //判定参数类型一致
                    ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                    if (!paramType.HasValue || (int)ParamType.RowParam != (int)paramType)
                    {
                        ThrowParseDataError();
                    }

                    //linkItem中是否包含paramId
                    if (InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId) != linkItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }
            }
            else if (1 != ParamIds.Count)//有编辑或复制操作时,sourcelinkitem中的参数Id为1
            {
                ThrowParseDataError();
            }

            // Each orientate item must have as many IDs as ParamIds, name one of the link's source
            // blocks, and list only row parameters of that block.
            foreach (OrientateBlockItem orientateItem in OrientateBlockItems)
            {
                //参数个数匹配
                if (orientateItem.ParamIds.Count != ParamIds.Count)
                {
                    ThrowParseDataError();
                }

                //是否包含了定向block
                if (!linkItem.SourceBlocks.Exists(p => p.BlockId == orientateItem.BlockId))
                {
                    ThrowParseDataError();
                }

                foreach (int paramId in orientateItem.ParamIds)
                {
                    //判定参数类型一致
                    ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                    if (!paramType.HasValue || (int)ParamType.RowParam != (int)paramType)
                    {
                        ThrowParseDataError();
                    }

                    //linkItem中是否包含paramId
                    if (InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId) != orientateItem.BlockId)
                    {
                        ThrowParseDataError();
                    }
                }

                if (!_blockOrientateParamIds.ContainsKey(orientateItem.BlockId))
                {
                    _blockOrientateParamIds.Add(orientateItem.BlockId, new List<int>());
                }
                _blockOrientateParamIds[orientateItem.BlockId].AddRange(orientateItem.ParamIds);
            }

            // The base class's merged list receives ParamIds, and ParseDataRight is set only after
            // every check has passed.
            OrientateParamIds.AddRange(ParamIds);
            ParseDataRight = true;
        }

        /// <summary>
        /// Callers continue past these helpers only because each helper always throws.
        /// </summary>
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "RowParamValuesOrientate ParseData error!");
        }

        private void ThrowGetSourceRowsError()
        {
            throw new ErrorCodeException(1179654, "RowParamValuesOrientate GetSourceRows error!");
        }

        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.GetAllOrientateParamValuesError, "RowParamValuesOrientate GetAllOrientateParamValues error!");
        }

        //获取目标code
        private List<string> GetTargetRowsOrientateCodes(TemplateBase template, RowCollection targetRowCollection)
        {
            // Gets one slot per target row. With no target rows a single slot is used, so common
            // and attached parameters still produce one key.
            List<string> orientateCodes = new List<string>();

            //空行
            if (targetRowCollection == null || targetRowCollection.Rows == null || !targetRowCollection.Rows.Any())
            {
                orientateCodes.Add(null);
            }
            else
            {
                targetRowCollection.Rows.ForEach(p =>
                    {
                        orientateCodes.Add(null);
                    });
            }

            // Key parts are appended in ParamIds order, and this order must match the block's
            // recorded IDs used for source keys.
            foreach (int paramId in ParamIds)
            {
                ParamType? type = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                if (!type.HasValue)
                {
                    ThrowGetSourceRowsError();
                }

                // A common parameter's template value is appended to every slot.
                if ((int)ParamType.CommonParam == (int)type)
                {
                    ParamBase param = template.GetParamBase(paramId);
                    if (param == null)
                    {
                        ThrowGetSourceRowsError();
                    }

                    for (int i = 0; i < orientateCodes.Count; i++)
                    {
                        // The first part is stored without a separator. Example: ParamIds [common
                        // "X", row param] and two rows with "1" and "2" give ["X" + sep + "1", "X"
                        // + sep + "2"].
                        orientateCodes[i] = orientateCodes[i] == null ? param.Value : orientateCodes[i] + _splitStr + param.Value;
                    }
                }
                else if ((int)ParamType.TableAttachParam == (int)type)
                {
                    // Without a target table, an attached parameter adds no part, so the keys have
                    // fewer parts.
                    if (targetRowCollection != null && targetRowCollection.Table != null)
                    {
                        ParamBase param = targetRowCollection.Table.AttachedData.FirstOrDefault(p => p.Id == paramId);
                        if (param == null)
                        {
                            ThrowGetSourceRowsError();
                        }

                        for (int i = 0; i < orientateCodes.Count; i++)
                        {
                            orientateCodes[i] = orientateCodes[i] == null ? param.Value : orientateCodes[i] + _splitStr + param.Value;
                        }
                    }
                }
                else if ((int)ParamType.RowParam == (int)type)
                {
                    // A row parameter takes each target row's own value for that row's slot; with
                    // no target rows the single slot gets nothing.
                    if (targetRowCollection != null && targetRowCollection.Rows != null)
                    {
                        for (int i = 0; i < targetRowCollection.Rows.Count; i++)
                        {
                            ParamBase param = targetRowCollection.Rows[i].GetParamByParamId(paramId);
                            if (param == null)
                            {
                                ThrowGetSourceRowsError();
                            }

                            orientateCodes[i] = orientateCodes[i] == null ? param.Value : orientateCodes[i] + _splitStr + param.Value;
                        }
                    }
                }
            }

            return orientateCodes;
        }

        private List<string> GetSourceRowsOrientateCodes(IList<RowItemParam> sourceRows, List<int> sourceParamIds)
        {
            List<string> sourceOrientateCodes = new List<string>();
            // No source rows yields no keys, so GetSourceRows returns null for every target.
            if (sourceRows == null || !sourceRows.Any())
            {
                return sourceOrientateCodes;
            }

            // Parameter positions are found once in the first row and then reused by index for
            // every row, so all rows must list parameters in the same order.
            List<int> sourceRowIndexs = new List<int>();
            RowItemParam row = sourceRows.FirstOrDefault();
            foreach (int paramId in sourceParamIds)
            {
                ParamBase param = row.GetParamByParamId(paramId);
                if (param == null)
                {
                    ThrowGetAllOrientateParamValuesError();
                }

                int index = row.GetParamList().IndexOf(param);
                sourceRowIndexs.Add(index);
            }

            foreach (RowItemParam sourceRow in sourceRows)
            {
                string str = null;
                List<ParamBase> paramBases = sourceRow.GetParamList();
                foreach (int index in sourceRowIndexs)
                {
                    // A row with fewer parameters than the found position aborts instead of
                    // indexing past the end.
                    if (index >= paramBases.Count)
                    {
                        ThrowGetAllOrientateParamValuesError();
                    }

                    ParamBase tempParam = paramBases[index];

                    // Same join rule as the target keys: no separator before the first part, so
                    // equal values produce equal strings.
                    if (str == null)
                    {
                        str = tempParam.Value;
                    }
                    else
                    {
                        str = str + _splitStr + tempParam.Value;
                    }
                }

                sourceOrientateCodes.Add(str);
            }

            return sourceOrientateCodes;
        }
    }
}
