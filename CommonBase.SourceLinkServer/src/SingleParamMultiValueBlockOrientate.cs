/*
 * Picks which source block to use from the value of one parameter. ParseData turns
 * ValueOrientateItems into a map from block id to the list of accepted values, merging items that
 * name the same block, and registers ParamId as the orientation parameter. GetSourceBlockId reads
 * ParamId's current value from the template, the target table or the target row, depending on the
 * parameter type. It then returns the first block whose list contains that value.
 * GetAllOrientateParamValues exposes the map, and both lookups require ParseData to have
 * succeeded.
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
    /// 单参数多值区块定位
    /// </summary>
    public class SingleParamMultiValueBlockOrientate : BlockOrientateBase
    {
        #region 属性

        /// <summary>
        /// 定位参数编号
        /// </summary>
        public int ParamId { get; set; }

        /// <summary>
        /// 值区块定位项
        /// </summary>
        [XmlArrayItem(ElementName = "ValueOrientateItem", Type = typeof(ParamValueOrientateBlockItem))]
        public List<ParamValueOrientateBlockItem> ValueOrientateItems { get; set; }

        #endregion

        #region 变量

        /// <summary>
        /// 区块编号-值集合
        /// </summary>      
        private Dictionary<int, List<string>> _blockOrientateValues = new Dictionary<int, List<string>>();

        #endregion

        #region 公共方法

        /// <summary>
        /// 获取数据对应的区块编号
        /// </summary>
        /// <param name="template">作业模板</param>
        /// <param name="targetTable">目标表格参数</param>
        /// <param name="targetRow">目标行参数</param>
        /// <returns>无返回值表示没有配置对应的定位项</returns>
        public override int? GetSourceBlockId(TemplateBase template, TableParam targetTable = null,
            RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetSourceBlockId Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "GetSourceBlockId NotParseData!");
            }

            // The parameter type decides where the value is read from: the template for common
            // parameters, the target table's attached data, or the target row.
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            if (paramType == null)
            {
                ThrowGetSourceBlockIdError();
            }

            // Any other type, or a missing target table or row, leaves param null and raises the
            // error below.
            ParamBase param = null;
            switch (paramType)
            {
                case ParamType.CommonParam:
                    param = template.GetParamBase(ParamId, false);
                    break;
    
                case ParamType.TableAttachParam:
                    if (targetTable != null)
                    {
                        param = targetTable.AttachedData.FirstOrDefault(p => p.Id == ParamId);
                    }

                    break;
                case ParamType.RowParam:
                    if (targetRow != null)
                    {
                        param = targetRow.GetParamByParamId(ParamId);
                    }

                    break;
            }

            if (param == null)
            {
                ThrowGetSourceBlockIdError();
            }

            // Stored lists are never null, so a null Value means the default pair, meaning no
            // block lists this value. Example: with {3: ["A", "B"], 5: ["C"]}, a value of "C"
            // returns 5 and "D" returns null; the match is exact string equality through
            // List.Contains.
            KeyValuePair<int, List<string>> keyValue =
              _blockOrientateValues.FirstOrDefault(p => p.Value.Contains(param.Value));
            if (keyValue.Value == null)
            {
                return null;
            }

            return keyValue.Key;
        }

        /// <summary>
        /// 获取定位参数对应的所有区块定位参数值
        /// </summary>
        /// <param name="blockIds">区块编号集合</param>
        /// <returns>定位参数对应的定位区块编号和值集合。如果区块编号没有找到，会抛异常</returns>
        public override Dictionary<int, List<string>> GetAllOrientateParamValues(List<int> blockIds)
        {
            if (blockIds == null)
            {
                throw new ArgumentNullException("GetAllOrientateParamValues Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "GetAllOrientateParamValues NotParseData!");
            }

            // The filtered list is used only to require at least one known block id. The return
            // value is the whole internal map, including blocks that were not asked for. It is the
            // same instance the class keeps, so a caller's changes affect later lookups.
            blockIds = blockIds.Where(p => _blockOrientateValues.ContainsKey(p)).ToList();
            if (blockIds == null || !blockIds.Any())
            {
                ThrowGetAllOrientateParamValuesError();
            }

            return _blockOrientateValues;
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

            // At least one value item is required.
            if (linkItem == null || ValueOrientateItems == null || !ValueOrientateItems.Any())
            {
                ThrowParseDataError();
            }

            // Every item must name a block present in the link item's SourceBlocks and must carry
            // at least one value.
            if (ValueOrientateItems.Exists(p => !linkItem.SourceBlocks.Exists(q => q.BlockId == p.BlockId)||
                                               !p.Values.Any()))
            {
                ThrowParseDataError();
            }

            // Items with the same BlockId are merged. Example: items (4, ["x"]) and (4, ["y"])
            // give 4 -> ["x", "y"]; duplicate values are kept.
            foreach (ParamValueOrientateBlockItem paramValueItem in ValueOrientateItems)
            {
                if (!_blockOrientateValues.ContainsKey(paramValueItem.BlockId))
                {
                    _blockOrientateValues.Add(paramValueItem.BlockId, new List<string>());
                }

                _blockOrientateValues[paramValueItem.BlockId].AddRange(paramValueItem.Values);
            }

            // ParamId is recorded as the single orientation parameter before parsing is marked as
            // done.
            OrientateParamIds.Add(ParamId);
            ParseDataRight = true;
        }

        #endregion

        #region 私有方法

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError,
                "ParamValuesBlockOrientate ParseData error!");
        }

        private void ThrowGetSourceBlockIdError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.GetSourceBlockIdError,
                "ParamValuesBlockOrientate GetSourceBlockId error!");
        }

        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.GetAllOrientateParamValuesError,
                "ParamValuesBlockOrientate GetAllOrientateParamValues error!");
        }

        #endregion
    }
}
