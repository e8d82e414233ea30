/*
 * Locates a source block by matching several parameter values at once. ParseData turns the
 * configured ValueOrientateItems into a table of block id to (param id, value) and runs only once.
 * GetSourceBlockId then resolves each parameter's current value and keeps the blocks whose stored
 * values all match. GetAllOrientateParamValues reads the stored values back for given blocks. Both
 * query methods throw until ParseData has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System.Xml.Serialization;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 多参数值定位(由多个参数共同定位到某个块)
    /// </summary>
    public class MultiParamSingleValueBlockOrientate:BlockOrientateBase
    {
        /// <summary>
        /// Serialized as repeated ValueOrientateItem elements.
        /// </summary>
        [XmlArrayItem(ElementName = "ValueOrientateItem", Type = typeof(ParamValueOrientateBlockItem))]
        public List<ParamValueOrientateBlockItem> ValueOrientateItems { get; set; }

        /// <summary>
        /// Ordered list in which position i is paired with Values[i] of every orientate item.
        /// </summary>
        public List<int> ParamIds { get; set; }

        /// <summary>
        /// <BlockId, <ParamId, ParamValue>>
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> _blockOrientateValues =
            new Dictionary<int, Dictionary<int, string>>();

        public override int? GetSourceBlockId(TemplateBase template, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetSourceBlockId Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetSourceBlockId NotParseData!");
            }
            //<BlockId, <ParamId, ParamValue>>
            Dictionary<int, Dictionary<int, string>> retList = new Dictionary<int, Dictionary<int, string>>(_blockOrientateValues);
            // Filtering works on a copy of the outer dictionary, so _blockOrientateValues keeps
            // every block. Each param then narrows the candidate blocks in turn.
            foreach (var paramId in ParamIds)
            {
                //获取 值
                ParamType? pType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
                if (pType == null) ThrowGetSourceBlockIdError();
                ParamBase param = null;
                // A common param comes from the template, a table attach param from targetTable,
                // and a row param from targetRow.
                if (ParamType.CommonParam == pType)//通用参数
                {
                    param = template.GetParamBase(paramId, false);
                }
                else if (ParamType.TableAttachParam == pType && targetTable != null)//表格附加对象
                {
                    param = targetTable.AttachedData.FirstOrDefault(p => p.Id == paramId);
                }
                else if (ParamType.RowParam == pType && targetRow != null)//行对象参数
                {
                    param = targetRow.GetParamByParamId(paramId);
                }
                // A type without its source, such as a row param with targetRow null, leaves param
                // null and throws.
                if (param == null) ThrowGetSourceBlockIdError();
                // Values are compared as strings. For example, blocks 10 {1:"A",2:"X"} and 20
                // {1:"A",2:"Y"} with param 1 = "A" and param 2 = "Y" leave only block 20.
                retList =
                    retList.Where(p => p.Value[paramId] == param.Value).ToDictionary(m => m.Key, n => n.Value);
            }
            // No matching block gives null. Otherwise the first remaining key in enumeration order
            // is returned.
            if (!retList.Any()) return null;
            return retList.FirstOrDefault().Key;
        }

        public override Dictionary<int, List<string>> GetAllOrientateParamValues(List<int> blockIds)
        {
            if (blockIds == null)
            {
                throw new ArgumentNullException("GetAllOrientateParamValues Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetAllOrientateParamValues NotParseData!");
            }
            // Unknown block ids are dropped, and the call throws if none remain.
            blockIds = blockIds.Where(p => _blockOrientateValues.ContainsKey(p)).ToList();
            if (blockIds == null || !blockIds.Any()) ThrowGetAllOrientateParamValuesError();

            Dictionary<int, List<string>> retList = new Dictionary<int, List<string>>();
            // Lists stay index-aligned across params. For example, blocks [10, 20] give
            // {1:["A","A"], 2:["X","Y"]}.
            foreach (var blockId in blockIds)
            {
                foreach (var paramId in ParamIds)
                {
                    if (!retList.ContainsKey(paramId))
                    {
                        retList.Add(paramId, new List<string>());
                    }
                    retList[paramId].Add(_blockOrientateValues[blockId][paramId]);
                }
            }
            return retList;
        }

        public override void ParseData(SourceLinkItem linkItem)
        {
            if (ParseDataRight) return;
            // Requires a link item plus non-empty ParamIds and ValueOrientateItems.
            if (linkItem == null || ParamIds == null || !ParamIds.Any() || ValueOrientateItems == null || !ValueOrientateItems.Any()) ThrowParseDataError();
            // Every item's block must be a source block of the link, and its Values count must
            // equal the ParamIds count.
            if (ValueOrientateItems.Exists(p => !linkItem.SourceBlocks.Exists(q => q.BlockId == p.BlockId))) ThrowParseDataError();
            if (ValueOrientateItems.Exists(p => p.Values.Count != ParamIds.Count)) ThrowParseDataError();

            Dictionary<int, string> singleBlockOrientates;
            int index;
            string value;
            foreach (var orientateItem in ValueOrientateItems)
            {
                if (!_blockOrientateValues.ContainsKey(orientateItem.BlockId)) _blockOrientateValues.Add(orientateItem.BlockId, new Dictionary<int, string>());
                singleBlockOrientates = _blockOrientateValues[orientateItem.BlockId];
                for (index = 0; index < ParamIds.Count; index++)
                {
                    value = orientateItem.Values[index];
                    // For a repeated block or param id, the first value is kept.
                    if (!singleBlockOrientates.ContainsKey(ParamIds[index]))
                    {
                        singleBlockOrientates.Add(ParamIds[index], value);
                    }
                }
            }
            // Publishes the params to the base class's OrientateParamIds before marking parsing
            // done.
            OrientateParamIds.AddRange(ParamIds);
            ParseDataRight = true;
        }

        private void ThrowParseDataError()
        {
            //发生内部错误，无法解析数据。
            throw new ErrorCodeException(1179649, "ParamValuesBlockOrientate ParseData error!");
        }

        private void ThrowGetSourceBlockIdError()
        {
            //发生内部错误，请求数据失败。
            throw new ErrorCodeException(
                1179652,
                "ParamValuesBlockOrientate GetSourceBlockId error!");
        }

        private void ThrowGetAllOrientateParamValuesError()
        {
            //定位数据发生错误，请刷新后重试。
            throw new ErrorCodeException(
                 1179666,
                "ParamValuesBlockOrientate GetAllOrientateParamValues error!");
        }
    }

    public class ParamValueOrientateBlockItem
    {
        public int BlockId { get; set; }

        public List<string> Values { get; set; }
    }
}
