/*
 * Picks a source block by the current value of one parameter, and ParseData must run before any
 * lookup. ParseData checks that every configured item names a source block of the link item and
 * has at least one value. It then merges the items into a block-to-values map and records ParamId
 * as the orientating parameter. GetSourceBlockId reads the parameter from the template, target
 * table or target row, depending on its type, and returns the first block whose values contain it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    public class SingleParamMultiValueBlockOrientate : BlockOrientateBase
    {
      
        public int ParamId { get; set; }

        [XmlArrayItem(ElementName = "ValueOrientateItem", Type = typeof(ParamValueOrientateBlockItem))]
        public List<ParamValueOrientateBlockItem> ValueOrientateItems { get; set; }

        /// <summary>
        /// Filled by ParseData; a block ID that appears in several items gets all their values
        /// appended to one list.
        /// </summary>
        private Dictionary<int, List<string>> _blockOrientateValues = new Dictionary<int, List<string>>();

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

            ParamType? type = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            if (type == null)
            {
                ThrowGetSourceBlockIdError();
            }
            // A table-attached or row parameter with no target table or row leaves param null,
            // which throws code 1179652 below.
            ParamBase param = null;
            //优先级，实际上CommonParam应当不存在类型冲突的情况
            if (type == ParamType.CommonParam)
            {
                param = template.GetParamBase(ParamId);
            }
            else if (type == ParamType.TableAttachParam && targetTable != null)
            {
                param = targetTable.AttachedData.FirstOrDefault(p => p.Id == ParamId);
            }
            else if (type == ParamType.RowParam && targetRow != null)
            {
                param = targetRow.GetParamByParamId(ParamId);
            }
            if (param == null)
            {
                ThrowGetSourceBlockIdError();
            }
            //返回第一个包括参数值Block
            var item = _blockOrientateValues.FirstOrDefault(p => p.Value.Contains(param.Value));
            // FirstOrDefault on a dictionary yields a default pair with a null list when nothing
            // matches, so the Value is tested instead of the Key. With block 5 holding ["A","B"]
            // and block 7 holding ["C"], a value "C" returns 7 and "D" returns null.
            if (item.Value == null)
            {
                return null;
            }
            return item.Key;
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
            // The filter only checks that at least one requested ID is known; the whole map is
            // returned, so asking for [5, 9] gives the entries for both 5 and 7. The map returned
            // is the internal one, not a copy.
            blockIds = blockIds.Where(p => this._blockOrientateValues.ContainsKey(p)).ToList();
            if (blockIds == null || !blockIds.Any())
            {
                ThrowGetAllOrientateParamValuesError();
            }
            return this._blockOrientateValues;
        }

        public override void ParseData(SourceLinkItem linkItem)
        {
            if (ParseDataRight)
            {
                return;
            }
            if (linkItem == null || ValueOrientateItems == null || !ValueOrientateItems.Any())
            {
                ThrowParseDataError();
            }
            if (ValueOrientateItems.Exists(p => !linkItem.SourceBlocks.Exists(q => q.BlockId == p.BlockId) || !p.Values.Any()))
            {
                ThrowParseDataError();
            }
            foreach (var item in ValueOrientateItems)
            {
                if (!_blockOrientateValues.ContainsKey(item.BlockId))
                {
                    _blockOrientateValues.Add(item.BlockId, new List<string>());
                }
                _blockOrientateValues[item.BlockId].AddRange(item.Values);
            }
            this.OrientateParamIds.Add(ParamId);
            ParseDataRight = true;
        }

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamValuesBlockOrientate ParseData error!");
        }
        private void ThrowGetSourceBlockIdError()
        {
            throw new ErrorCodeException(1179652, "ParamValuesBlockOrientate GetSourceBlockId error!");
        }
        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException(1179666, "ParamValuesBlockOrientate GetAllOrientateParamValues error!");
        }
    }
}
