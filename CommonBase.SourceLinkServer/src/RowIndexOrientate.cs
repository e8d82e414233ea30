/*
 * Finds source rows by treating a parameter's value as a row number, offset by a per-block start
 * index. ParseData records each block's start index and the parameter id, and runs once.
 * GetSourceRows converts parameter values into rows of the source table.
 * GetAllOrientateParamValues does the reverse, turning rows back into numbers as strings. Both
 * throw until ParseData has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 行索引定位(通过固定的变量定位)
    /// </summary>
    public class RowIndexOrientate:RowOrientateBase
    {
        //<BlockId, StartRowIndex>
        private Dictionary<int, int> _blockStartIndexs = new Dictionary<int, int>();

        /// <summary>
        /// Parameter whose value is the row number. It must be non-null by the end of ParseData,
        /// since ParseData and both query methods read ParamId.Value.
        /// </summary>
        public int? ParamId { get; set; }

        /// <summary>
        /// 获取源行集合 根据模板(变量求值)
        /// </summary>
        /// <param name="template"></param>
        /// <param name="sourceRowCollection"></param>
        /// <param name="targetRowCollection"></param>
        /// <returns></returns>
        public override List<RowItemParam> GetSourceRows(TemplateBase template, RowCollection sourceRowCollection,
            RowCollection targetRowCollection = null)
        {
            // Returns one entry per resolved parameter value, using null where the value gives no
            // row.
            if (template == null || sourceRowCollection == null || sourceRowCollection.Table == null)
            {
                throw new ArgumentNullException("GetSourceRow Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667,
                    "GetSourceRow NotParseData!");
            }
            //获取目标参数值
            ParamHelper paramHelper = InstanceBase<ParamHelper>.Instance;
            ParamType? pType = paramHelper.GetParamType(ParamId.Value);
            if (pType == null) ThrowGetSourceRowsError();
            List<ParamBase> sourceParams = new List<ParamBase>();
            // A common param or a table attach param yields one value. A row param yields one
            // value per target row.
            if (ParamType.CommonParam == pType)//通用参数
            {
                ParamBase pBase = template.GetParamBase(ParamId.Value, false);
                if (pBase == null) ThrowGetSourceRowsError();
                sourceParams.Add(pBase);
            }
            else if (ParamType.TableAttachParam == pType && targetRowCollection != null && targetRowCollection.Table != null)//表格附加对象
            {
                ParamBase param = targetRowCollection.Table.AttachedData.FirstOrDefault(p => p.Id == ParamId.Value);
                if (param == null) ThrowGetSourceRowsError();
                sourceParams.Add(param);
            }
            else if (ParamType.RowParam == pType && targetRowCollection != null && targetRowCollection.Rows != null)//行对象参数
            {
                // Every target row must carry the param, or the call throws.
                foreach (var item in targetRowCollection.Rows)
                {
                    ParamBase param = item.GetParamByParamId(ParamId.Value);
                    if (param == null) ThrowGetSourceRowsError();

                    sourceParams.Add(param);
                }
            }
            List<RowItemParam> retList = new List<RowItemParam>();
            // No resolved value (for example, a type with its target missing) gives an empty list
            // rather than an error.
            if (!sourceParams.Any()) return retList;
            int index;
            foreach (var param in sourceParams)
            {
                index = 0;
                // A value that is not an integer becomes a null entry, so positions still line up
                // with sourceParams.
                if (!int.TryParse(param.Value, out index))
                {
                    retList.Add(null);
                    continue;
                }
                // The source table's block must have been registered by ParseData. For example,
                // start index 1 and value "3" give row 2, while value "0" gives -1 and so a null
                // entry.
                index -= _blockStartIndexs[sourceRowCollection.Table.BlockID];
                if (index < 0 || index >= sourceRowCollection.Rows.Count)
                {
                    retList.Add(null);
                    continue;
                }
                retList.Add(sourceRowCollection.Rows[index]);
            }
            return retList;
        }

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
            Dictionary<int, List<string>> retList = new Dictionary<int, List<string>>();
            //根据行集合的第一行关联的表格找到起始索引
            if (rowCollection.Rows == null || !rowCollection.Rows.Any()) return retList;
            // The first row's block supplies the start index used for every row.
            int blockId = rowCollection.Rows.FirstOrDefault().BlockID;
            if (!_blockStartIndexs.ContainsKey(blockId)) ThrowGetAllOrientateParamValuesError();

            //生成参数值
            int index;
            foreach (var rowItem in rowCollection.Rows)
            {
                if (!retList.ContainsKey(ParamId.Value))
                {
                    retList.Add(ParamId.Value, new List<string>());
                }
                // Position in the table's full row list, not in this collection. For example, the
                // first table row with start index 1 gives "1".
                index = rowCollection.Table.RowParams.IndexOf(rowItem);
                retList[ParamId.Value].Add((index + _blockStartIndexs[blockId]).ToString());
            }
            return retList;
        }

        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            if (ParseDataRight) return;
            if (sourceLinkItem == null) ThrowParseDataError();
            LinkItem = sourceLinkItem;
            //linkType
            SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            if (linkType == null) ThrowParseDataError();
            // Only a param link fills ParamId from the link item, and only when it is not already
            // set.
            if (linkType == SourceLinkType.ParamLink)
            {
                // A configured ParamId is kept; only a param link fills it in from the link item.
                if (ParamId == null) ParamId = sourceLinkItem.ParamId;
            }
            if (sourceLinkItem.SourceBlocks == null || !sourceLinkItem.SourceBlocks.Any()) ThrowParseDataError();
            // Every orientate block must be a source block of the link and use index orientation.
            if (OrientateBlockItems.Exists(p => !sourceLinkItem.SourceBlocks.Exists(q => q.BlockId == p.BlockId))) ThrowParseDataError();
            if (OrientateBlockItems.Exists(p => p.OrientateType != OrientateType.Index)) ThrowParseDataError();
            foreach (var orientateItem in OrientateBlockItems)
            {
                // For a repeated block, the first start index wins.
                if (!_blockStartIndexs.ContainsKey(orientateItem.BlockId))
                {
                    _blockStartIndexs.Add(orientateItem.BlockId, orientateItem.StartIndex);
                }
            }
            OrientateParamIds.Add(ParamId.Value);
            ParseDataRight = true;
        }

        private void ThrowParseDataError()
        {
            //发生内部错误，无法解析数据。
            throw new ErrorCodeException(1179649, "RowIndexOrientate ParseData error!");
        }

        private void ThrowGetSourceRowsError()
        {
            //发生内部错误，请求数据失败。
            throw new ErrorCodeException(1179654, "RowIndexOrientate GetSourceRows error!");
        }

        private void ThrowGetAllOrientateParamValuesError()
        {
            //定位数据发生错误，请刷新后重试。
            throw new ErrorCodeException(
                1179666,
                "RowIndexOrientate GetAllOrientateParamValues error!");
        }
    }
}
