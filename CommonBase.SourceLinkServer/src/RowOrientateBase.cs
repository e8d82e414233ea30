/*
 * Row locators find which rows of a source block correspond to the current template, table or
 * rows. RowOrientateBase holds the configured orientation blocks, the link item, the locating
 * parameter IDs and the parse flag. Its GetSourceRow wraps one source table and an optional target
 * table and row into row collections, then takes the first result of the subclass's GetSourceRows.
 * RowIndexOrientate treats an integer parameter value as a row number. It subtracts the block's
 * configured start index to get a zero-based row position, and GetAllOrientateParamValues performs
 * the reverse conversion. ParseData must run first, because it records each block's start index
 * and sets the flag both queries check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    #region 竖向定位

    /// <summary>
    /// 竖向定位器(输入中一个单元格的值，返回该单元格在来源块中的位置)
    /// </summary>
    public interface IRowOrientate : IOrientate, IParseData
    {
        List<OrientateBlockItem> OrientateBlockItems { get; set; }

        /// <summary>
        /// 根据制定的模板和来源表格，来找到来源表所对应的来源行，
        /// 若targetTable表格，根据制定的表格和来源表格，来找到来源表所对应的来源行;
        /// 若targetRow行，根据制定的行和来源表格，来找到来源表所对应的来源行
        /// 需先调用ParseData函数
        /// </summary>
        RowItemParam GetSourceRow(TemplateBase template, TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null); 

        /// <summary>
        /// 根据制定的模板和来源行集合，来找到来源行所对应的来源行集合，
        /// 若targetTable表格，根据制定的表格和来源行集合，来找到来源行所对应的来源行;
        /// 若targetRow行，根据制定的行和来源行集合，来找到来源行所对应的来源行
        /// 需先调用ParseData函数
        /// </summary>
        List<RowItemParam> GetSourceRows(TemplateBase template, RowCollection sourceRowCollection, RowCollection targetRowCollection = null);

        /// <summary>
        /// 获取定位器通过自定义参数取来源块的参数定位块的块参数（一次取出，解析时判断合法性）
        /// 需先调用ParseData函数
        /// </summary>
        Dictionary<int, List<string>> GetAllOrientateParamValues(RowCollection rowCollection);
    }

    /// <summary>
    /// 行定位器基类
    /// </summary>
    public abstract class RowOrientateBase : IRowOrientate
    {
        #region 属性

        /// <summary>
        /// 定位块合集
        /// </summary>
        [XmlArrayItem(ElementName = "BlockItem", Type = typeof(OrientateBlockItem))]
        public List<OrientateBlockItem> OrientateBlockItems { get; set; }

        /// <summary>
        /// 用于定位的参数ID
        /// </summary>
        [XmlIgnore]
        protected List<int> OrientateParamIds { get; private set; }

        /// <summary>
        /// Set by a subclass's ParseData to the link item being parsed.
        /// </summary>
        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        /// <summary>
        /// 定位器解析标识
        /// </summary>
        [XmlIgnore]
        protected bool ParseDataRight { get; set; }
        #endregion

        #region 构造函数

        /// <summary>
        /// Starts with no locating parameters and the flag false, so queries in a subclass throw
        /// until its ParseData succeeds.
        /// </summary>
        public RowOrientateBase()
        {
            OrientateParamIds = new List<int>();
            ParseDataRight = false;
        }
        #endregion

        #region 实现函数

        /// <summary>
        /// Returns the same list instance that ParseData fills.
        /// </summary>
        public List<int> GetOrientateParamIds()
        {
            return OrientateParamIds;
        }

        public List<OrientateBlockItem> GetOrientateBlockItems()
        {
            return OrientateBlockItems;
        }

        /// <summary>
        /// 根据制定的模板和来源表格，来找到来源表所对应的来源行，
        /// 若targetTable表格，根据制定的表格和来源表格，来找到来源表所对应的来源行;
        /// 若targetRow行，根据制定的行和来源表格，来找到来源表所对应的来源行
        /// 需先调用ParseData函数
        /// </summary>
        public virtual RowItemParam GetSourceRow(TemplateBase template, TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null) 
        {
            if (template == null || sourceTable == null)
            {
                throw new ArgumentNullException("GetSourceRow Argument null!");
            }

            // An empty source table returns null before any parse check is made.
            if (!sourceTable.RowParams.Any())
            {
                return null;
            }

            // Without targetTable the target collection stays null, so a targetRow passed alone is
            // ignored.
            RowCollection orientateRows = null;
            if (targetTable != null)
            {
                orientateRows = new RowCollection(targetTable);
                if (targetRow != null)
                {
                    orientateRows.Rows.Add(targetRow);
                }
            }

            //设置来源行集合
            RowCollection sourceRows = new RowCollection(sourceTable, sourceTable.RowParams.ToList());
            // Null comes back both when nothing is found and when the first located row falls out
            // of range, because GetSourceRows stores null placeholders.
            return GetSourceRows(template, sourceRows, orientateRows).FirstOrDefault();
        }

        /// <summary>
        /// 根据制定的模板和来源行集合，来找到来源行所对应的来源行集合，
        /// 若targetTable表格，根据制定的表格和来源行集合，来找到来源行所对应的来源行;
        /// 若targetRow行，根据制定的行和来源行集合，来找到来源行所对应的来源行
        /// 需先调用ParseData函数
        /// </summary>
        public abstract List<RowItemParam> GetSourceRows(TemplateBase template, RowCollection sourceRowCollection, RowCollection targetRowCollection = null);

        /// <summary>
        /// 获取定位器通过自定义参数取来源块的参数定位块的块参数（一次取出，解析时判断合法性）
        /// 需先调用ParseData函数
        /// </summary>
        public abstract Dictionary<int, List<string>> GetAllOrientateParamValues(RowCollection rowCollection);

        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
        }

        #endregion
    }
    #endregion

    #region 行索引定位器(四期)
    /// <summary>
    /// 行索引定位器(输入中一个单元格的值，返回该单元格在来源表格中的位置)
    /// </summary>
    public class RowIndexOrientate : RowOrientateBase
    {
        #region 属性

        /// <summary>
        /// 参数ID
        /// </summary>
        public int? ParamId { get; set; }

        /// <summary>
        /// 索引起始
        /// </summary>
        private Dictionary<int, int> _blockStartIndexs = new Dictionary<int, int>();

        #endregion

        #region 构造函数

        #endregion

        #region 实现函数

        /// <summary>
        /// 根据制定的模板和来源行集合，来找到来源行所对应的来源行集合，
        /// 若targetTable表格，根据制定的表格和来源行集合，来找到来源行所对应的来源行;
        /// 若targetRow行，根据制定的行和来源行集合，来找到来源行所对应的来源行
        /// 需先调用ParseData函数
        /// </summary>
        public override List<RowItemParam> GetSourceRows(TemplateBase template, RowCollection sourceRowCollection, RowCollection targetRowCollection = null)
        {
            if (template == null || sourceRowCollection == null || sourceRowCollection.Table == null)
            {
                throw new ArgumentNullException("GetSourceRow Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetSourceRow NotParseData!");
            }

            #region 校验模板参数ID合法性并获取当前值
            // ParamId must have a value by this point; ParseData either copies it from a param
            // link or requires it to be preset.
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId.Value);
            if (paramType == null)
            {
                ThrowGetSourceRowsError();
            }

            List<ParamBase> modelParams = new List<ParamBase>();
            // A General or Table parameter yields one value. A Row parameter yields one value per
            // target row, in order, so results line up with targetRowCollection.Rows.
            if (paramType == ParamType.General)
            {
                ParamBase modelParam = template.GetParamBase(ParamId.Value);
                if (modelParam == null)
                {
                    ThrowGetSourceRowsError();
                }

                modelParams.Add(modelParam);
            }
            else if (paramType == ParamType.Table && targetRowCollection != null && targetRowCollection.Table != null)
            {
                ParamBase modelParam = targetRowCollection.Table.AttachedData.FirstOrDefault(p => p.Id == ParamId.Value);
                if (modelParam == null)
                {
                    ThrowGetSourceRowsError();
                }

                modelParams.Add(modelParam);
            }
            else if (paramType == ParamType.Row && targetRowCollection != null && targetRowCollection.Rows != null)
            {
                foreach (var row in targetRowCollection.Rows)
                {
                    ParamBase modelParam = row.GetParamByParamId(ParamId.Value);
                    if (modelParam == null)
                    {
                        ThrowGetSourceRowsError();
                    }
                    modelParams.Add(modelParam);
                }
            }

            List<RowItemParam> result = new List<RowItemParam>();
            // A Table or Row parameter without the matching target data gives an empty list, not
            // an error.
            if (!modelParams.Any())
            {
                return result;
            }
            #endregion

            foreach (var item in modelParams)
            {
                int index = 0;
                // Values that are not integers add a null, which keeps each result aligned with
                // its input value.
                if (!int.TryParse(item.Value, out index))
                {
                    result.Add(null);
                    continue;
                }
                //参数值和块起始索引之差转索引，范围校验
                index = index - _blockStartIndexs[sourceRowCollection.Table.BlockID];
                // The source table's block must have a start index from ParseData. Example: start
                // index 1, value "3" gives position 2, so Rows[2] is returned; value "0" gives -1
                // and adds null.
                if (index < 0 || index >= sourceRowCollection.Rows.Count)
                {
                    result.Add(null);
                    continue;
                }

                result.Add(sourceRowCollection.Rows[index]);
            }
            return result;
        }

        /// <summary>
        /// 获取定位器通过自定义参数取来源块的参数定位块的块参数（一次取出，解析时判断合法性）
        /// 需先调用ParseData函数
        /// </summary>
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
            // An empty or missing row list gives an empty result.
            if (rowCollection.Rows == null || !rowCollection.Rows.Any())
            {
                return result;
            }

            // The first row's block ID supplies the start index used for every row.
            int blockId = rowCollection.Rows.FirstOrDefault().BlockID;
            if (!_blockStartIndexs.ContainsKey(blockId))
            {
                ThrowGetAllOrientateParamValuesError();
            }
            foreach (RowItemParam item in rowCollection.Rows)
            {
                if (!result.ContainsKey(ParamId.Value))
                {
                    result.Add(ParamId.Value, new List<string>());
                }
                //行索引转参数值
                int orientateValueIndex = rowCollection.Table.RowParams.IndexOf(item);
                // Reverses GetSourceRows: the row's position in its table plus the start index.
                // Example: start 1, position 2 gives "3". A row absent from the table's RowParams
                // has position -1 and gives start minus one.
                result[ParamId.Value].Add((orientateValueIndex + _blockStartIndexs[blockId]).ToString());
            }
            return result;
        }

        /// <summary>
        /// A ParamId set beforehand takes precedence over the link's. For links that are not ParamLink
        /// links, it must already be set, or adding it to OrientateParamIds below throws.
        /// </summary>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Parsing runs once, and later calls are ignored.
            if (ParseDataRight)
            {
                return;
            }

            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }
            // The link item is stored before validation, so it stays set even when a later check
            // throws.
            LinkItem = sourceLinkItem;

            SourceLinkType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            if (type == null)
            {
                ThrowParseDataError();
            }

            if (type == SourceLinkType.ParamLink)
            {
                if (!ParamId.HasValue)
                {
                    ParamId = sourceLinkItem.ParamId;
                }
            }

            //合法性校验
            if (sourceLinkItem.SourceBlocks == null || !sourceLinkItem.SourceBlocks.Any())
            {
                ThrowParseDataError();
            }

            // Every orientation block must be one of the link item's source blocks.
            if (OrientateBlockItems.Exists(p => !sourceLinkItem.SourceBlocks.Exists(q => q.BlockId == p.BlockId)))
            {
                ThrowParseDataError();
            }

            //行索引定位器定位块只能是参数为索引的块
            if (OrientateBlockItems.Exists(p => SourceOrientateDataType.Param != p.OrientateType))
            {
                // Only blocks whose orientation type is Param are accepted, since their parameter
                // values are row numbers.
                ThrowParseDataError();
            }

            foreach (var item in OrientateBlockItems)
            {
                // A block listed more than once keeps its first start index.
                if (!_blockStartIndexs.ContainsKey(item.BlockId))
                {
                    _blockStartIndexs.Add(item.BlockId, item.StartIndex);
                }
            }

            OrientateParamIds.Add(ParamId.Value);
            // The flag is set only after all checks pass and the start indexes are stored.
            ParseDataRight = true;
        }
        #endregion

        #region 私有

        /// <summary>
        /// Each helper throws unconditionally, so a call to one ends the calling method.
        /// </summary>
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "RowIndexOrientate ParseData error!");
        }

        private void ThrowGetSourceRowsError()
        {
            throw new ErrorCodeException(1179654, "RowIndexOrientate GetSourceRows error!");
        }

        private void ThrowGetAllOrientateParamValuesError()
        {
            throw new ErrorCodeException(1179666, "RowIndexOrientate GetAllOrientateParamValues error!");
        }
        #endregion
    }
    #endregion
}
