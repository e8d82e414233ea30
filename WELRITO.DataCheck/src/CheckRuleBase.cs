namespace WELRITO.DataCheck
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using CommonBase.BaseDefine;

    using ComplexRule;

    using Config;

    using Data;
    using Data.BusinessData;
    using Data.DialService;

    using DataManager;

    using InterActionData;

    using DotNet.Log4Net.LogBuilder;

    /// <summary>
    /// CheckRuleBase
    /// </summary>
    public class CheckRuleBase : ICheckRule
    {
        /// <summary>
        /// Gets or sets Rule.
        /// </summary>
        public virtual int Rule { get; set; }

        /// <summary>
        /// Gets or sets BlockId.
        /// </summary>
        public virtual int BlockId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is need applied rule.
        /// </summary>
        public virtual bool IsNeedAppliedRule { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckRuleBase"/> class.
        /// </summary>
        public CheckRuleBase()
        {
            // Rules start out applicable; a caller or subclass has to clear IsNeedAppliedRule to
            // skip one.
            this.IsNeedAppliedRule = true;
        }

        /// <summary>
        /// Gets or sets MessageHandler.
        /// </summary>
        public System.Action<MessageEventArgs> MessageHandler { get; set; }

        /// <summary>
        /// The on message handler.
        /// </summary>
        /// <param name="args">
        /// The args.
        /// </param>
        protected void OnMessageHandler(MessageEventArgs args)
        {
            // With no handler attached, messages are dropped without error.
            if (MessageHandler != null)
            {
                MessageHandler(args);
            }
        }

        /// <summary>
        /// The apply check rule.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <param name="contentData">
        /// The content data.
        /// </param>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        public virtual void ApplyCheckRule(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result)
        {
            try
            {
                // Mode is compared with CheckModel cast to int. A mode not listed here does
                // nothing and leaves result unchanged.
                switch (rule.Mode)
                {
                    case (int)CheckModel.Params:
                        this.ApplyCheckRule(template, contentData.ParamGroupsData, rule, result);
                        break;
                    case (int)CheckModel.Table:
                        if (contentData.TablesData != null)
                        {
                            // A block ID absent from the import is not rejected here. The override
                            // receives whatever the lookup yields and decides what a missing table
                            // means.
                            TableInformation table = contentData.TablesData.FirstOrDefault(x => x.Key == rule.BlockId).Value;
                            this.ApplyCheckRule(template, table, rule, result);
                        }

                        break;
                    case (int)CheckModel.Table2D:
                        if (contentData.Table2DsData != null)
                        {
                            Table2DInformation table2D = contentData.Table2DsData.FirstOrDefault(x => x.Key == rule.BlockId).Value;
                            this.ApplyCheckRule(template, table2D, rule, result);
                        }

                        break;
                    case (int)CheckModel.Mix:
                        this.ApplyMixCheckRule(template, contentData, rule, result);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from an override ends here, so a failing rule marks result as
                // unsuccessful instead of propagating to the caller.
                string content = string.Format("ApplyCheckRule is Error:{0} ", ex, rule.CheckRule.ToString());
                result.IsSuccess = false;
                result.ErrorMessage = content;
                Logger.Error(content);
            }
        }

        /// <summary>
        /// The apply check rule.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <param name="paramsData">
        /// The params data.
        /// </param>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        protected virtual void ApplyCheckRule(TemplateBase template, ParamGroupsInformation paramsData, DataCheckRule rule, CheckResult result)
        {
        }

        /// <summary>
        /// The apply check rule.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <param name="table">
        /// The table.
        /// </param>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        protected virtual void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
        }

        /// <summary>
        /// The apply check rule.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <param name="table2D">
        /// The table 2 d.
        /// </param>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        protected virtual void ApplyCheckRule(TemplateBase template, Table2DInformation table2D, DataCheckRule rule, CheckResult result)
        {
        }

        /// <summary>
        /// The apply mix check rule.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <param name="contentData">
        /// The content data.
        /// </param>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        protected virtual void ApplyMixCheckRule(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result)
        {
        }

        /// <summary>
        /// The apply rule.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        public bool ApplyRule(TemplateBase template, CheckResult data, DataCheckRule rule)
        {
            return true;
        }

        /// <summary>
        /// The apply import data rule.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        public virtual void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result)
        {
        }

        /// <summary>
        /// The data row to row item.
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="block">
        /// The block.
        /// </param>
        /// <returns>
        /// The Data.BusinessData.RowItemParam.
        /// </returns>
        protected virtual RowItemParam DataRowToRowItem(DataRow row, BlockData block)
        {
            // Table takes precedence over Table2D. A block with neither has no row template and
            // gives null, which callers must skip.
            RowItemParam templateRow = null;

            if (block.Table != null)
            {
                templateRow = block.Table.DataTemplate;
            }
            else if (block.Table2D != null)
            {
                templateRow = block.Table2D.DataTemplate;
            }

            if (templateRow == null)
            {
                return null;
            }

            RowItemParam rowItemParam = new RowItemParam(block.ID, templateRow);

            // Every column name must be an integer param ID, because int.Parse throws on anything
            // else. For example, a column named "12" feeds param 12. Columns naming no param of
            // the row are ignored, and cell text is trimmed first.
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase paramBase = rowItemParam.GetParamByParamId(paramId);

                if (paramBase != null)
                {
                    // The value is set through SetUIValueWithoutLink; UpdateTables and
                    // UpdateTable2Ds trigger links once per table after the rows are in place.
                    paramBase.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            return rowItemParam;
        }

        /// <summary>
        /// The data row to row item.
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="templateRow">
        /// The template row.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected bool IsValidData(DataRow row, RowItemParam templateRow)
        {
            bool result = true;

            // The loop does not stop at the first bad cell, so every invalid param gets its
            // ValidationResult set in one pass. VirtualParam entries are not checked.
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                // ValidationResult is written onto templateRow's own params, so they reflect the
                // last row checked.
                ParamBase paramBase = templateRow.GetParamByParamId(paramId);

                // 检查数据
                if (paramBase != null && !(paramBase is VirtualParam))
                {
                    if (!this.ParamValueValid(row[i].ToString().Trim(), paramBase))
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The param value valid.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="currentParam">
        /// The current param.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected bool ParamValueValid(string value, ParamBase currentParam)
        {
            // The result is overwritten in both outcomes, so a warning left from an earlier value
            // does not survive a valid one.
            bool result = currentParam.CheckUiValue(value);
            if (result)
            {
                // 当校验成功时设置校验结果为成功，方便之后对值进行恢复
                this.SetValidateResult(currentParam, string.Empty, true, ErrorTypeEnum.Succeed);
                return result;
            }

            this.SetValidateResult(currentParam, value, false, ErrorTypeEnum.ValueError);
            return result;
        }

        /// <summary>
        /// The set validate result.
        /// </summary>
        /// <param name="currentParam">
        /// The current param.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="isCorrect">
        /// The is correct.
        /// </param>
        /// <param name="errorType">
        /// The error type.
        /// </param>
        protected void SetValidateResult(
            ParamBase currentParam,
            string value = "",
            bool isCorrect = false,
            ErrorTypeEnum errorType = ErrorTypeEnum.ValueError)
        {
            currentParam.ValidationResult = new ValidateResult() { ErrorType = errorType };
        }

        /// <summary>
        /// The get column values from data table.
        /// </summary>
        /// <param name="table">
        /// The table.
        /// </param>
        /// <param name="paramId">
        /// The param id.
        /// </param>
        /// <returns>
        /// The System.Collections.Generic.IEnumerable`1[T -&gt; System.String].
        /// </returns>
        protected IEnumerable<string> GetColumnValuesFromDataTable(DataTable table, int paramId)
        {
            // paramId must name a column of table. Otherwise GetColoumIndex returns -1, and r[-1]
            // throws as soon as the table has a row. Blank and whitespace-only cells are left out
            // of the list.
            int index = this.GetColoumIndex(table, paramId);
            return table.AsEnumerable().Select(r => r[index].ToString()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList() ?? new List<string>();
        }

        /// <summary>
        /// The set attach params.
        /// </summary>
        /// <param name="templateAttachParams">
        /// The template attach params.
        /// </param>
        /// <param name="tableInfomation">
        /// The table infomation.
        /// </param>
        /// <param name="tableInfo">
        /// The table info.
        /// </param>
        /// <param name="isDeepClone">
        /// The is deep clone.
        /// </param>
        protected void SetAttachParams(
            ICollection<ParamBase> templateAttachParams,
            TableInformation tableInfomation,
            TableInfo tableInfo,
            bool isDeepClone = true)
        {
            // With isDeepClone false, the template's own attach param instances are changed and
            // added to tableInfo. Template attach params with no imported counterpart are not
            // added at all. tableInfomation.AttacParamsData.ParamsData must be non-null.
            foreach (ParamBase attachParam in templateAttachParams)
            {
                // 同一个附加参数见到，所以必须Deep Clone
                if (attachParam != null)
                {
                    ParamInformation attachParamForImport = tableInfomation.AttacParamsData.ParamsData.FirstOrDefault(x => x.Id == attachParam.Id);
                    ParamBase pb = attachParam;
                    if (isDeepClone)
                    {
                        pb = attachParam.DeepClone(false);
                    }

                    if (attachParamForImport != null)
                    {
                        // The value is set before validation, so an invalid imported value is
                        // still kept and added. Only the success flags of tableInfo and its
                        // AttachParams record the failure.
                        pb.SetUIValueWithoutLink(attachParamForImport.Value);
                        if (!this.IsValidUiValue(pb, attachParamForImport.Value))
                        {
                            tableInfo.IsSuccess = false;
                            tableInfo.AttachParams.IsSuccess = false;
                        }

                        tableInfo.AttachParams.Params.Add(pb);
                    }
                }
            }
        }

        /// <summary>
        /// The get coloum index.
        /// </summary>
        /// <param name="table">
        /// The table.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The System.Int32.
        /// </returns>
        protected int GetColoumIndex(DataTable table, int id)
        {
            int index = -1;
            // Matching is on text: the trimmed column name must equal the ID's decimal form. A
            // column "007" matches nothing for ID 7 here, although int.Parse in DataRowToRowItem
            // reads it as 7. The first match is returned, or -1 when there is none.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (table.Columns[i].ToString().Trim() == id.ToString())
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// The is valid Ui value.
        /// </summary>
        /// <param name="pb">
        /// The Pb.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected bool IsValidUiValue(ParamBase pb, string value)
        {
            // A null param counts as invalid and gets no ValidationResult.
            if (pb == null)
            {
                return false;
            }

            bool result = pb.CheckUiValue(value);
            if (result)
            {
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
                return result;
            }

            pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ValueError };
            return result;
        }

        /// <summary>
        /// The is exist.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="datas">
        /// The datas.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected bool IsExist(string value, List<string> datas)
        {
            bool result = false;
            // A null or empty list never contains the value.
            if (datas == null || !datas.Any())
            {
                return result;
            }

            // Only value is trimmed; list entries are compared as stored, with ordinal
            // case-sensitive equality. So an entry " 12" in the list does not match "12".
            if (datas.Contains(value.Trim()))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The get id collection.
        /// </summary>
        /// <param name="rows">
        /// The rows.
        /// </param>
        /// <param name="paramId">
        /// The param id.
        /// </param>
        /// <returns>
        /// The System.Collections.Generic.ICollection`1[T -&gt; System.String].
        /// </returns>
        protected ICollection<string> GetIdCollection(ICollection<RowItemParam> rows, int paramId)
        {
            List<string> result = new List<string>();
            // rows must be non-null. Null rows and rows without the param are skipped; duplicate
            // values are kept, in row order.
            rows.ToList().ForEach(x =>
            {
                if (x != null)
                {
                    ParamBase pb = x.GetParamByParamId(paramId);
                    if (pb != null)
                    {
                        result.Add(pb.UiValue);
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// The update params.
        /// </summary>
        /// <param name="groupInfos">
        /// The group infos.
        /// </param>
        /// <param name="template">
        /// The template.
        /// </param>
        protected void UpdateParams(ICollection<GroupInfo> groupInfos, TemplateBase template)
        {
            // 根据Template参数更新
            if (groupInfos == null || template == null)
            {
                return;
            }

            // 取得新计算过后的参数
            var paramBaseNews = groupInfos.SelectMany(x => x.Params).ToList();
            if (!paramBaseNews.Any())
            {
                return;
            }

            // Only template params whose IDs appear among the new params are touched; all others
            // keep their current state.
            List<int> ids = paramBaseNews.Select(x => x.Id).ToList();

            // 根据模板里面的参数更新这些参数 只更新 值 数据范围（根据Codes） 和 拨码属性
            foreach (var templateParam in template.FindParamBase(ids))
            {
                // 更新数据
                ParamBase paramBase = paramBaseNews.FirstOrDefault(x => x.Id == templateParam.Id);
                // If several new params share an ID, the first one wins.
                if (paramBase != null)
                {
                    templateParam.DialRuleType = paramBase.DialRuleType;
                    templateParam.DialIdType = paramBase.DialIdType;

                    // 如果有赋值则赋值
                    if (paramBase.CollectionRange != null)
                    {
                        templateParam.SetRange(paramBase.CollectionRange.Values);
                    }

                    templateParam.SetUiType(paramBase.UiType);
                    templateParam.Value = paramBase.Value;
                }
            }
        }

        /// <summary>
        /// The update tables.
        /// </summary>
        /// <param name="tableInfos">
        /// The table infos.
        /// </param>
        /// <param name="template">
        /// The template.
        /// </param>
        protected void UpdateTables(ICollection<TableInfo> tableInfos, TemplateBase template)
        {
            if (tableInfos == null || template == null)
            {
                return;
            }

            var ids = tableInfos.Select(x => x.BlockId).ToList();

            if (!tableInfos.Any())
            {
                return;
            }

            foreach (TableInfo tableInfo in tableInfos)
            {
                if (tableInfo != null)
                {
                    BlockData blockData = BlockDataFactory.Instance.FindBlockData(tableInfo.BlockId, template);
                    // Blocks not found in the template, or without a plain Table, are skipped;
                    // paged tables go through UpdateTable2Ds.
                    if (blockData != null)
                    {
                        TableParam table = blockData.Table;
                        if (table != null)
                        {
                            // Existing rows are deleted first, so the import replaces the table's
                            // contents instead of merging into them.
                            table.DeleteAllRows();

                            int rowAddedCount = 0;

                            // 增加数据
                            foreach (RowItemParam rowItemParam in tableInfo.Rows)
                            {
                                if (rowItemParam != null)
                                {
                                    table.RowParams.Add(rowItemParam);
                                    rowAddedCount++;
                                }
                            }

                            #region 触发联动

                            // Links run once per table after all rows are added. rowAddedCount
                            // counts only the non-null rows.
                            ComplexLinkService.Instance.TryAppliedLink(template, new BatchAddRowArgs(rowAddedCount, table, null));

                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The update table 2 ds.
        /// </summary>
        /// <param name="table2DInfos">
        /// The table 2 d infos.
        /// </param>
        /// <param name="template">
        /// The template.
        /// </param>
        protected void UpdateTable2Ds(ICollection<Table2DInfo> table2DInfos, TemplateBase template)
        {
            if (table2DInfos == null || template == null)
            {
                return;
            }

            if (!table2DInfos.Any())
            {
                return;
            }

            foreach (Table2DInfo table2DInfo in table2DInfos)
            {
                if (table2DInfo != null)
                {
                    BlockData blockData = BlockDataFactory.Instance.FindBlockData(table2DInfo.BlockId, template);
                    if (blockData != null)
                    {
                        Table2dParam table2D = blockData.Table2D;
                        if (table2D != null && table2D.TableParams != null)
                        {
                            // All existing pages are discarded. One new page is then created per
                            // non-null TableInfo, in list order.
                            table2D.TableParams.Clear();
                            foreach (TableInfo tableInfo in table2DInfo.Tables)
                            {
                                if (tableInfo != null)
                                {
                                    TableParam newTableParam = table2D.AddPage();

                                    newTableParam.Name = tableInfo.Name;
                                    // Attach data is set before the rows are added.
                                    this.UpdateAttachDatas(newTableParam, tableInfo.AttachParams);

                                    // The page is emptied so that it holds only imported rows,
                                    // whatever AddPage put in it.
                                    newTableParam.DeleteAllRows();
                                    foreach (RowItemParam rowItemParam in tableInfo.Rows)
                                    {
                                        if (rowItemParam != null)
                                        {
                                            newTableParam.RowParams.Add(rowItemParam);
                                        }
                                    }
                                    // Links run once per page, after its rows are in place.
                                    ComplexLinkService.Instance.TryAppliedLink(template, new AddTableArgs(newTableParam, table2D));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The update attach datas.
        /// </summary>
        /// <param name="tableParam">
        /// The table param.
        /// </param>
        /// <param name="attachParamsInfo">
        /// The attach params info.
        /// </param>
        private void UpdateAttachDatas(TableParam tableParam, AttachParamsInfo attachParamsInfo)
        {
            if (attachParamsInfo == null || attachParamsInfo.Params == null || !attachParamsInfo.Params.Any())
            {
                return;
            }

            foreach (ParamBase pb in attachParamsInfo.Params)
            {
                if (pb == null)
                {
                    continue;
                }

                // Only attach params that already exist on the page are updated, matched by ID;
                // imported ones without a match are ignored. The same attributes are copied as in
                // UpdateParams.
                ParamBase paramBase = tableParam.AttachedData.FirstOrDefault(x => x.Id == pb.Id);
                if (paramBase != null)
                {
                    paramBase.DialRuleType = pb.DialRuleType;
                    paramBase.DialIdType = pb.DialIdType;

                    // 如果有赋值则赋值
                    if (pb.CollectionRange != null)
                    {
                        paramBase.SetRange(pb.CollectionRange.Values);
                    }

                    paramBase.SetUiType(pb.UiType);
                    paramBase.Value = pb.Value;
                }
            }
        }
    }
}
