/*
 * Picks the source block that corresponds to the current template from the values of its custom
 * parameters. BlockOrientateBase keeps the shared state: the parameter IDs used for locating and a
 * flag that records whether parsing succeeded. In MultiParamSingleValueBlockOrientate, ParseData
 * must run first. It checks the configured items against the link item and turns them into a map
 * from block ID to parameter ID to value. GetSourceBlockId then narrows that map parameter by
 * parameter against the template's current values. GetAllOrientateParamValues reads the same map
 * back out for the requested blocks. Both query methods throw ErrorCodeException 1179667 until
 * ParseData has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    #region 横向定位

    /// <summary>
    /// 横向定位器(输入模板中一个单元格的值，返回该单元格在来源块中的位置)
    /// </summary>
    public interface IBlockOrientate : IOrientate,IParseData
    {
        /// <summary>
        /// 根据制定的模板，来找所对应的来源块;
        /// 若targetTable表格，那么根据制定的表格来找所对应的来源块;
        /// 若targetRow行，那么根据制定的行来找所对应的来源块
        /// 需先调用ParseData函数
        /// </summary>
        int? GetSourceBlockId(TemplateBase template, TableParam targetTable = null, RowItemParam targetRow = null);

        /// <summary>
        /// 获取定位器通过自定义参数取来源块的参数定位块的块参数（一次取出，解析时判断合法性）
        /// 需先调用ParseData函数
        /// </summary>
        Dictionary<int, List<string>> GetAllOrientateParamValues(List<int> blockIds);
    }

    /// <summary>
    /// 定位器基类
    /// </summary>
    public abstract class BlockOrientateBase : IBlockOrientate
    {
        #region 属性

        /// <summary>
        /// 用于定位的参数ID
        /// </summary>
        [XmlIgnore]
        protected List<int> OrientateParamIds { get; private set; }

        /// <summary>
        /// 定位器解析标识
        /// </summary>
        [XmlIgnore]
        protected bool ParseDataRight { get; set; }

        #endregion

        #region 构造函数

        /// <summary>
        /// Starts with no locating parameters and the flag false, so a subclass's query methods
        /// throw until its ParseData sets the flag.
        /// </summary>
        public BlockOrientateBase()
        {
            OrientateParamIds = new List<int>();
            ParseDataRight = false;
        }
        #endregion

        #region 实现函数

        /// <summary>
        /// Every locator derived from this class reports the Param orientation type; no subclass
        /// here changes it.
        /// </summary>
        public OrientateType GetOrientateType()
        {
            return OrientateType.Param;
        }

        /// <summary>
        /// Returns the same list instance the locator fills during parsing, so a caller that edits
        /// it changes the locator's state.
        /// </summary>
        public List<int> GetOrientateParamIds()
        {
            return OrientateParamIds;
        }

        /// <summary>
        /// 根据制定的模板，来找所对应的来源块;
        /// 若targetTable表格，那么根据制定的表格来找所对应的来源块;
        /// 若targetRow行，那么根据制定的行来找所对应的来源块
        /// 需先调用ParseData函数
        /// </summary>
        public abstract int? GetSourceBlockId(TemplateBase template, TableParam targetTable = null, RowItemParam targetRow = null);

        /// <summary>
        /// 获取定位器通过自定义参数取来源块的参数定位块的块参数（一次取出，解析时判断合法性）
        /// 需先调用ParseData函数
        /// </summary>
        public abstract Dictionary<int, List<string>> GetAllOrientateParamValues(List<int> blockIds);

        /// <summary>
        /// The base version does nothing and leaves ParseDataRight as it was.
        /// </summary>
        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
        }

        #endregion
    }
    #endregion

    #region 多个参数等于唯一值(二期)
    /// <summary>
    /// 多个参数等于唯一值定位器(输入模板中一个单元格的值，返回该单元格在来源块中的位置)
    /// </summary>
    public class MultiParamSingleValueBlockOrientate : BlockOrientateBase
    {
        #region 属性

        /// <summary>
        /// 自定义参数ID合集
        /// </summary>
        public List<int> ParamIds { get; set; }

        /// <summary>
        /// 块号自定义参数唯一值合集
        /// </summary>
        [XmlArrayItem(ElementName = "ValueOrientateItem", Type = typeof(ParamValueOrientateBlockItem))]
        public List<ParamValueOrientateBlockItem> ValueOrientateItems { get; set; }

        /// <summary>
        /// <块ID,<自定义参数ID,值>>存储，用于解析，判断模板中参数ID、值是否能找到对应的块
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> _blockOrientateValues = new Dictionary<int, Dictionary<int, string>>();
        #endregion

        #region 构造函数
        
        #endregion

        #region 实现函数

        /// <summary>
        /// 根据制定的模板，来找所对应的来源块;
        /// 若targetTable表格，那么根据制定的表格来找所对应的来源块;
        /// 若targetRow行，那么根据制定的行来找所对应的来源块
        /// 需先调用ParseData函数
        /// </summary>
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

            // Filtering works on a shallow copy of the outer map, so repeated calls always start
            // from every parsed block and the parsed map is never narrowed.
            Dictionary<int, Dictionary<int, string>> orientateValues = new Dictionary<int, Dictionary<int, string>>(_blockOrientateValues);
            foreach (var item in ParamIds)
            {
                #region 校验模板参数ID合法性并获取当前参数值
                // The parameter's type decides where its current value is read: General from the
                // template, Table from targetTable's attached data, Row from targetRow. For a
                // Table or Row parameter without the matching target, modelParam stays null and
                // the call throws.
                ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(item);
                if (paramType == null)
                {
                    ThrowGetSourceBlockIdError();
                }
                ParamBase modelParam = null;
                if (paramType == ParamType.General)
                {
                    modelParam = template.GetParamBase(item);
                }
                else if (paramType == ParamType.Table && targetTable != null)
                {
                    modelParam = targetTable.AttachedData.FirstOrDefault(p => p.Id == item);
                }
                else if (paramType == ParamType.Row && targetRow != null)
                {
                    modelParam = targetRow.GetParamByParamId(item);
                }
                if (modelParam == null)
                {
                    ThrowGetSourceBlockIdError();
                }
                #endregion

                // Keeps only blocks whose stored value equals the template's value as a string.
                // Example: blocks {1:{10:"A",11:"X"}, 2:{10:"A",11:"Y"}}, ParamIds [10,11],
                // template 10="A", 11="Y": both blocks survive 10, only block 2 survives 11, so 2
                // is returned.
                orientateValues = orientateValues.Where(p => p.Value[item] == modelParam.Value).ToDictionary(m => m.Key, n => n.Value);
            }

            // When no block matches every value, the result is null rather than an error.
            if (!orientateValues.Any())
            {
                return null;
            }

            // If several blocks match, the first key the dictionary enumerates is returned, and
            // the other matches are not reported.
            return orientateValues.FirstOrDefault().Key;
        }

        /// <summary>
        /// 获取定位器通过自定义参数取来源块的参数定位块的块参数（一次取出，解析时判断合法性）
        /// 需先调用ParseData函数
        /// </summary>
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

            //自定义解析中包含的块
            blockIds = blockIds.Where(p => _blockOrientateValues.ContainsKey(p)).ToList();
            // IDs not present in the parsed map are dropped first. The call throws only when none
            // of the requested blocks were parsed.
            if (blockIds == null || !blockIds.Any())
            {
                ThrowGetAllOrientateParamValuesError();
            }

            // The result is keyed by parameter ID, with one value per kept block in blockIds
            // order. Example: blockIds [2,1,9] with 9 unknown gives {10:["A","A"], 11:["Y","X"]}.
            // A repeated block ID adds its values twice.
            Dictionary<int, List<string>> result = new Dictionary<int, List<string>>();
            foreach (int item in blockIds)
            {
                foreach (int paramId in ParamIds)
                {
                    if (!result.ContainsKey(paramId))
                    {
                        result.Add(paramId, new List<string>());
                    }
                    result[paramId].Add(_blockOrientateValues[item][paramId]);
                }
            }

            return result;
        }

        public override void ParseData(SourceLinkItem linkItem)
        {
            // Parsing runs once. Later calls return at once, even if they pass a different link
            // item.
            if (ParseDataRight)
            {
                return;
            }

            //定位器自定义映射合法性校验
            if (linkItem == null || ParamIds == null || !ParamIds.Any() ||
                ValueOrientateItems == null || !ValueOrientateItems.Any())
            {
                ThrowParseDataError();
            }

            // Every configured block must be one of the link item's source blocks.
            if (ValueOrientateItems.Exists(p => !linkItem.SourceBlocks.Exists(q => q.BlockId == p.BlockId)))
            {
                ThrowParseDataError();
            }

            // Values are matched to ParamIds by position, so each item needs exactly one value per
            // parameter ID.
            if (ValueOrientateItems.Exists(p => p.Values.Count != ParamIds.Count))
            {
                ThrowParseDataError();
            }

            foreach (var item in ValueOrientateItems)
            {
                // Items that repeat a BlockId merge into one entry, and for any parameter the
                // first value seen is kept.
                if (!_blockOrientateValues.ContainsKey(item.BlockId))
                {
                    _blockOrientateValues.Add(item.BlockId, new Dictionary<int, string>());
                }

                var paramValues = _blockOrientateValues[item.BlockId];
                for (int i = 0; i < ParamIds.Count; i++)
                {
                    string paramValue = item.Values[i];
                    if (!paramValues.ContainsKey(ParamIds[i]))
                    {
                        paramValues.Add(ParamIds[i], paramValue);
                    }
                }
            }

            OrientateParamIds.AddRange(ParamIds);
            // The flag is set only after every check has passed, so a failed parse leaves the
            // locator unusable.
            ParseDataRight = true;
        }
        #endregion

        #region 私有
        /// <summary>
        /// Each helper throws unconditionally, so a call to one ends the calling method.
        /// </summary>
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
        #endregion
    }

    /// <summary>
    /// 参数定位器块号及自定义参数、值键值对
    /// </summary>
    public class ParamValueOrientateBlockItem
    {
        #region 属性

        /// <summary>
        /// 块号
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// 自定义参数值合集
        /// </summary>
        public List<string> Values { get; set; }
        #endregion
    }
    #endregion
}
