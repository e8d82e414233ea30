/*
 * Holds the results that import check rules produce. TableInfo carries the converted rows of one
 * block; the contact rules fill its Rows and add it to result.TableResult. Table2DInfo groups
 * several TableInfo objects under one block id, and AttachParamsInfo and GroupInfo carry loose
 * parameters. Each constructor starts with IsSuccess true, empty collections and empty strings, so
 * a new object reads as a successful, empty result until code sets otherwise.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// 一个二维表格对应的信息
    /// </summary>
    public class Table2DInfo
    {
        /// <summary>
        /// 构造函数.
        /// </summary>
        public Table2DInfo()
        {
            BlockId = 0;
            IsSuccess = true;
            // Collections start empty rather than null so callers can add to them at once; the
            // public setters still allow replacing them.
            Tables = new List<TableInfo>();
            Name = string.Empty;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// 构造函数.
        /// </summary>
        public Table2DInfo(int blockId, string name)
        {
            // Same defaults as the parameterless constructor, apart from the given block id and
            // name.
            BlockId = blockId;
            IsSuccess = true;
            Tables = new List<TableInfo>();
            Name = name;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Table2D对应的blockId.
        /// </summary>
        public int BlockId
        {
            get;
            set;
        }

        /// <summary>
        /// 应用校验是否成功.
        /// </summary>
        public bool IsSuccess
        {
            get;
            set;
        }

        /// <summary>
        /// 一个二维表格对应的数据.
        /// </summary>
        public ICollection<TableInfo> Tables { get; set; }

        /// <summary>
        /// 表格名称.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 获取错误提示.
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 一个表格对应的附加参数信息
    /// </summary>
    public class AttachParamsInfo
    {
        /// <summary>
        /// 构造函数.
        /// </summary>
        public AttachParamsInfo()
        {
            IsSuccess = true;
            // Params starts empty, so a table with no attached parameters still has a usable
            // collection.
            Params = new List<ParamBase>();
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// 应用校验是否成功.
        /// </summary>
        public bool IsSuccess
        {
            get;
            set;
        }

        /// <summary>
        /// 一个表格对应的数据.
        /// </summary>
        public ICollection<ParamBase> Params { get; set; }

        /// <summary>
        /// 获取错误提示.
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 一个表格对应的信息
    /// </summary>
    public class TableInfo
    {
        /// <summary>
        /// 构造函数. 
        /// </summary>
        public TableInfo()
        {
            IsSuccess = true;
            BlockId = 0;
            Rows = new List<RowItemParam>();
            // Each TableInfo gets its own AttachParamsInfo, so AttachParams is not null right
            // after construction.
            AttachParams = new AttachParamsInfo();
            Name = string.Empty;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// 构造函数.
        /// </summary>
        public TableInfo(int blockId, string name)
        {
            // The contact check rules use this constructor, passing the rule's block id and the
            // imported table's name.
            IsSuccess = true;
            BlockId = blockId;
            Rows = new List<RowItemParam>();
            AttachParams = new AttachParamsInfo();
            Name = name;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// 应用校验是否成功.
        /// </summary>
        public bool IsSuccess
        {
            // Starts true from the constructors; these classes never set it to false themselves.
            get;
            set;
        }

        /// <summary>
        /// Table对应的blockId.
        /// </summary>
        public int BlockId
        {
            get;
            set;
        }

        /// <summary>
        /// 一个表格对应的行数据.
        /// </summary>
        public ICollection<RowItemParam> Rows { get; set; }

        /// <summary>
        /// 一个表格对应的附加参数.
        /// </summary>
        public AttachParamsInfo AttachParams { get; set; }

        /// <summary>
        /// 表格的名称.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 获取错误提示.
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 一个参数组对应的信息
    /// </summary>
    public class GroupInfo
    {
        /// <summary>
        /// 构造函数.
        /// </summary>
        public GroupInfo()
        {
            IsSuccess = true;
            Params = new List<ParamBase>();
            PageName = string.Empty;
            Name = string.Empty;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// 构造函数.
        /// </summary>
        public GroupInfo(string groupName, string pageName)
        {
            // Argument order is group name, then page name; swapping them fills Name and PageName
            // the wrong way round.
            Name = groupName;
            PageName = pageName;
            IsSuccess = true;
            Params = new List<ParamBase>();
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// 应用校验是否成功.
        /// </summary>
        public bool IsSuccess
        {
            get;
            set;
        }

        /// <summary>
        /// 一个参数组对应的数据.
        /// </summary>
        public ICollection<ParamBase> Params { get; set; }

        /// <summary>
        /// 参数组的名称.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 参数组对应的页面名称.
        /// </summary>
        public string PageName
        {
            get;
            set;
        }

        /// <summary>
        /// 获取错误提示.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
