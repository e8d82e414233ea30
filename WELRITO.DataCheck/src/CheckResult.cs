namespace WELRITO.DataCheck
{
    using System.Collections.Generic;
    using System.Linq;

    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;

    /// <summary>
    /// CheckResult
    /// </summary>
    public class CheckResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether [is valid rule type]
        /// </summary>
        /// <value><c>true</c> if [is valid rule type]; otherwise, <c>false</c>.</value>
        public bool IsValidRuleType { get; set; }

        /// <summary>
        /// Gets or sets the type of the import rule
        /// </summary>
        /// <value>The type of the import rule</value>
        public DialRuleType ImportRuleType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [rule type is changed]
        /// </summary>
        /// <value><c>true</c> if [rule type is changed]; otherwise, <c>false</c>.</value>
        public bool RuleTypeIsChanged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is success.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is success; otherwise, <c>false</c>.
        /// </value>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Gets or sets the group param.
        /// </summary>
        /// <value>The group param.</value>
        public ICollection<GroupInfo> GroupResult { get; set; }

        /// <summary>
        /// Gets or sets the 1D table.
        /// </summary>
        /// <value>The 1D table.</value>
        public ICollection<TableInfo> TableResult { get; set; }

        /// <summary>
        /// Gets or sets the 2D table.
        /// </summary>
        /// <value>The 2D table.</value>
        public ICollection<Table2DInfo> Table2DResult { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckResult" /> class.
        /// </summary>
        public CheckResult()
        {
            // A new result starts valid and successful, with empty collections and no error text.
            // Check rules can then add groups and tables without null checks.
            this.IsValidRuleType = true;
            this.IsSuccess = true;
            this.GroupResult = new List<GroupInfo>();
            this.Table2DResult = new List<Table2DInfo>();
            this.TableResult = new List<TableInfo>();
            // The contact check rules read ImportRuleType only when RuleTypeIsChanged is set, so
            // this Default has no effect on them until the flag is turned on.
            this.ImportRuleType = DialRuleType.None;
            this.RuleTypeIsChanged = false;
            this.ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Gets all basic params id.
        /// </summary>
        /// <returns>Param ids</returns>
        public List<int> GetAllBasicParamsId()
        {
            List<int> ids = new List<int>();
            // Params are flattened in group order. An id that appears in two groups appears twice
            // here.
            var paramIds = this.GroupResult.SelectMany(g => g.Params).Select(x => x.Id).ToList();
            // The caller always gets a non-null list. With no groups, or groups without params,
            // the list is empty.
            if (paramIds.Any())
            {
                ids = paramIds;
            }

            return ids;
        }

        /// <summary>
        /// Gets the basic param by id.
        /// </summary>
        /// <param name="paramId">The param id.</param>
        public ParamBase GetBasicParamById(int paramId)
        {
            // Groups are searched in order and the first param with this id wins. Returns null
            // when no group holds the id.
            return this.GroupResult.SelectMany(x => x.Params).FirstOrDefault(x => x.Id == paramId);
        }
    }
}
