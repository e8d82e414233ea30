namespace WELRITO.DataCheck
{
    using System.Collections.Generic;

    using WELRITO.Data.BusinessData;

    /// <summary>
    /// GroupInfo
    /// </summary>
    public class GroupInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is success.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is success; otherwise, <c>false</c>.
        /// </value>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Gets or sets the params.
        /// </summary>
        /// <value>The params.</value>
        public ICollection<ParamBase> Params { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the page.
        /// </summary>
        /// <value>The name of the page.</value>
        public string PageName { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupInfo" /> class.
        /// </summary>
        public GroupInfo()
        {
            // A new group reads as successful with no params and empty strings, so it can be
            // filled and reported without null checks.
            this.IsSuccess = true;
            this.Params = new List<ParamBase>();
            this.PageName = string.Empty;
            this.Name = string.Empty;
            this.ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupInfo" /> class.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="pageName">Name of the page.</param>
        public GroupInfo(string groupName, string pageName)
        {
            // Name and PageName are kept as given and may be null, unlike with the parameterless
            // constructor.
            this.Name = groupName;
            this.PageName = pageName;
            this.IsSuccess = true;
            this.Params = new List<ParamBase>();
            this.ErrorMessage = string.Empty;
        }
    }

    /// <summary>
    /// AttachParamsInfo
    /// </summary>
    public class AttachParamsInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is success.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is success; otherwise, <c>false</c>.
        /// </value>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Gets or sets the params.
        /// </summary>
        /// <value>The params.</value>
        public ICollection<ParamBase> Params { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachParamsInfo" /> class.
        /// </summary>
        public AttachParamsInfo()
        {
            // Starts successful with an empty param list, so attached params can be added without
            // a null check.
            this.IsSuccess = true;
            this.Params = new List<ParamBase>();
            this.ErrorMessage = string.Empty;
        }
    }

    /// <summary>
    /// 2D Check
    /// </summary>
    public class Table2DInfo
    {
        /// <summary>
        /// Gets or sets the block id.
        /// </summary>
        /// <value>The block id.</value>
        public int BlockId { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is success.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is success; otherwise, <c>false</c>.
        /// </value>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 2D Rows
        /// </summary>
        public ICollection<TableInfo> Tables { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Table2DInfo" /> class.
        /// </summary>
        public Table2DInfo()
        {
            // BlockId stays 0 until it is set, and Tables starts empty so 2D pages can be added
            // directly.
            this.BlockId = 0;
            this.IsSuccess = true;
            this.Tables = new List<TableInfo>();            
            this.Name = string.Empty;
            this.ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Table2DInfo" /> class.
        /// </summary>
        /// <param name="blockId">The block id.</param>
        /// <param name="name">The name.</param>
        public Table2DInfo(int blockId, string name)
        {
            // The name is kept as given and may be null. IsSuccess starts true and is cleared only
            // by whoever reports a failure.
            this.BlockId = blockId;
            this.IsSuccess = true;
            this.Tables = new List<TableInfo>();
            this.Name = name;
            this.ErrorMessage = string.Empty;
        }
    }

    /// <summary>
    /// TableInfo
    /// </summary>
    public class TableInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is success.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is success; otherwise, <c>false</c>.
        /// </value>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Gets or sets the block id.
        /// </summary>
        /// <value>The block id.</value>
        public int BlockId { get; set; }

        /// <summary>
        /// Gets or sets the rows.
        /// </summary>
        /// <value>The rows.</value>
        public ICollection<RowItemParam> Rows { get; set; }

        /// <summary>
        /// Gets or sets the attach params.
        /// </summary>
        /// <value>The attach params.</value>
        public AttachParamsInfo AttachParams { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableInfo" /> class.
        /// </summary>
        public TableInfo()
        {
            // AttachParams is always created, so callers can add attached params without checking
            // for null.
            this.IsSuccess = true;
            this.BlockId = 0;
            this.Rows = new List<RowItemParam>();
            this.AttachParams = new AttachParamsInfo();
            this.Name = string.Empty;
            this.ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableInfo" /> class.
        /// </summary>
        /// <param name="blockId">The block id.</param>
        public TableInfo(int blockId, string name)
        {
            // The contact check rules build one instance per imported table, keyed by block id and
            // table name. The name may be null.
            this.IsSuccess = true;
            this.BlockId = blockId;
            this.Rows = new List<RowItemParam>();
            this.AttachParams = new AttachParamsInfo();
            this.Name = name;
            this.ErrorMessage = string.Empty;
        }
    }
}
