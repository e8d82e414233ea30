/*
 * Turns validation results into yes/no checks and localized message text. A single shared
 * instance, created on first use of Instance, maps each DataValidationResultType to a language key
 * looked up through LanguagePackage. FileBusinessDataHadError and GetFileBusinessDataErrorMsg walk
 * the same tree in the same order: parameter pages, then flow tables, then 2D tables, and inside a
 * table its own items, then attached groups, then rows. A node counts as failed when any
 * ValidationItem or parameter error is not Succeed. Messages are built bottom-up, with tables and
 * 2D tables prefixing their name and a colon, and rows their number.
 */
using System;
using System.Linq;
using DotNet.Language;

namespace WELRITO.BusinessData
{
    public class ValidationHelper
    {
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops a second thread that waited on the lock from creating another
        /// instance.
        /// </summary>
        public static ValidationHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ValidationHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 根据结果类型获取对应的结果描述
        /// </summary>
        public string GetErrorDescription(DataValidationResultType errorType)
        {
            string errorDescription = string.Empty;
            if (errorType == DataValidationResultType.Succeed)
            {
                return errorDescription;
            }
            // Several kinds share text: ValueWrong and DataWrong both use "DataError", and
            // OutRowCount and OutTableCount both use "OverMaxLength". NoTableHeadeDemines has no
            // case and falls to default, giving an empty string, as does any value outside the
            // enum.
            switch (errorType)
            {
                case DataValidationResultType.UnKnown:
                    errorDescription = LanguagePackage.FindKey("UnKnowError");
                    break;
                case DataValidationResultType.ValueWrong:
                case DataValidationResultType.DataWrong:
                    errorDescription = LanguagePackage.FindKey("DataError");
                    break;
                case DataValidationResultType.IsEmpty:
                    errorDescription = LanguagePackage.FindKey("EmptyValue");
                    break;
                case DataValidationResultType.FormatWrong:
                    errorDescription = LanguagePackage.FindKey("FormatWrong");
                    break;
                case DataValidationResultType.OutRange:
                    errorDescription = LanguagePackage.FindKey("OutRange");
                    break;
                case DataValidationResultType.RowDataRepeated:
                    errorDescription = LanguagePackage.FindKey("RowDataRepeated");
                    break;
                case DataValidationResultType.TableDataRepeated:
                    errorDescription = LanguagePackage.FindKey("TableDataRepeated");
                    break;
                case DataValidationResultType.OutRowCount:
                    errorDescription = LanguagePackage.FindKey("OverMaxLength");
                    break;
                case DataValidationResultType.OutTableCount:
                    errorDescription = LanguagePackage.FindKey("OverMaxLength");
                    break;
                case DataValidationResultType.UnKnownData:
                    errorDescription = LanguagePackage.FindKey("UnKnownData");
                    break;
                case DataValidationResultType.NotFindSourceData:
                    errorDescription = LanguagePackage.FindKey("NotFindSourceData");
                    break;
                case DataValidationResultType.OutLenghtRange:
                    errorDescription = LanguagePackage.FindKey("OutLenghtRange");
                    break;
                case DataValidationResultType.ImportRestriction:
                    errorDescription = LanguagePackage.FindKey("ImportRestriction");
                    break;
                default:
                    errorDescription = string.Empty;
                    break;
            }
            return errorDescription;
        }

        /// <summary>
        /// 验证由BLL返回的FileBusinessData是否有错误
        /// </summary>
        public bool FileBusinessDataHadError(FileBusinessData fileBusinessData)
        {
            // Returns at the first failure found, so later pages and tables are not visited; an
            // empty FileBusinessData reports no error.
            foreach (var pageData in fileBusinessData.ParamPagesData)
            {
                foreach (var groupData in pageData.GroupData)
                {
                    if (ParamGroupHadError(groupData))
                    {
                        return true;
                    }
                }
            }
            foreach (var tableData in fileBusinessData.TablesData)
            {
                if (TableHadError(tableData))
                {
                    return true;
                }
            }
            foreach (var table2dData in fileBusinessData.Table2DsData)
            {
                // A 2D table's own results are checked before the flow tables it holds.
                if (table2dData.ValidationItems.Exists(p => p.Result != DataValidationResultType.Succeed))
                {
                    return true;
                }
                foreach (var tableData in table2dData.TablesData)
                {
                    if (TableHadError(tableData))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取由BLL返回的FileBusinessData的错误描述
        /// </summary>
        public string GetFileBusinessDataErrorMsg(FileBusinessData fileBusinessData)
        {
            // Collects the messages of every failing page group, flow table and 2D table, in that
            // order; parts with no error add nothing, so a file with no errors gives an empty
            // string.
            string errorMsg = string.Empty;
             
            foreach (var pageData in fileBusinessData.ParamPagesData)
            {
                foreach (var groupData in pageData.GroupData)
                {
                    // Page groups pass true so their message starts with the group name; groups
                    // inside tables are named by the table and row instead.
                    string groupDataErrorMsg = GetParamGroupErrorMsg(groupData, true);
                    if (!string.IsNullOrEmpty(groupDataErrorMsg))
                    {
                        // The first block is added bare; each later block gets two newlines before
                        // it, which leaves one blank line between blocks.
                        errorMsg += string.IsNullOrEmpty(errorMsg) ? groupDataErrorMsg : Environment.NewLine + Environment.NewLine + groupDataErrorMsg;
                    }
                }
            }
            foreach (var tableData in fileBusinessData.TablesData)
            {
                string tableDataErrorMsg = GetTableErrorMsg(tableData);
                if (!string.IsNullOrEmpty(tableDataErrorMsg))
                {
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? tableDataErrorMsg : Environment.NewLine + Environment.NewLine + tableDataErrorMsg;
                }
            }
            foreach (var table2d in fileBusinessData.Table2DsData)
            {
                string table2dDataErrorMsg = GetTable2dErrorMsg(table2d);
                if (!string.IsNullOrEmpty(table2dDataErrorMsg))
                {
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? table2dDataErrorMsg : Environment.NewLine + Environment.NewLine + table2dDataErrorMsg;
                }
            }

            return errorMsg;
        }

        /// <summary>
        /// A table fails if any table-level item, any attached group or any row group fails,
        /// checked in that order and stopping at the first hit.
        /// </summary>
        private bool TableHadError(TableInformation tableData)
        {
            if (tableData.ValidationItems.Exists(p => p.Result != DataValidationResultType.Succeed))
            {
                return true;
            }
            foreach (var groupData in tableData.AttachParams)
            {
                if (ParamGroupHadError(groupData))
                {
                    return true;
                }
            }
            foreach (var groupData in tableData.TableData)
            {
                if (ParamGroupHadError(groupData))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A group fails on any group-level ValidationItem or any parameter error other than
        /// Succeed; empty lists mean no failure.
        /// </summary>
        private bool ParamGroupHadError(ParamGroupInformation groupData)
        {
            if (groupData.ValidationItems.Exists(p => p.Result != DataValidationResultType.Succeed))
            {
                return true;
            }
            foreach (var param in groupData.ParamsData)
            {
                // The set can hold Succeed, so the test looks for a kind other than Succeed rather
                // than for a non-empty set.
                if (param.ValidationResult.ValidationErrors.Any(p => p != DataValidationResultType.Succeed))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lists the 2D table's own failing descriptions, then each flow table's message, one per
        /// line, and prefixes the whole with the 2D table name and a colon.
        /// </summary>
        private string GetTable2dErrorMsg(Table2DInformation table2dData)
        {
            string errorMsg = string.Empty;

            foreach (var validationItem in table2dData.ValidationItems)
            {
                if (validationItem.Result != DataValidationResultType.Succeed)
                {
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? validationItem.ErrorDescription : Environment.NewLine + validationItem.ErrorDescription;
                }
            }
            foreach (var tableData in table2dData.TablesData)
            {
                string tableDataErrorMsg = GetTableErrorMsg(tableData);
                if (!string.IsNullOrEmpty(tableDataErrorMsg))
                {
                    // GetTableErrorMsg prefixes Name + ":" + NewLine to any non-empty message, so
                    // a nameless table's message starts with a colon and a newline; cutting that
                    // many characters removes the empty header. On Windows the length is 3 (colon,
                    // CR, LF).
                    if (string.IsNullOrEmpty(tableData.Name))
                    {
                        int length = (":" + Environment.NewLine).Length;
                        tableDataErrorMsg = tableDataErrorMsg.Substring(length);
                    }
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? tableDataErrorMsg : Environment.NewLine + tableDataErrorMsg;
                }
            }
            if (!string.IsNullOrEmpty(errorMsg))
            {
                // Applied only when something failed, so a 2D table without errors contributes an
                // empty string, and the caller skips it.
                errorMsg = table2dData.Name + ":" + Environment.NewLine + errorMsg;
            }
            return errorMsg;
        }

        /// <summary>
        /// Builds one table's message: failing table-level descriptions, then attached-group
        /// messages, then row messages, each on its own line, under a header of the table name and
        /// a colon.
        /// </summary>
        private string GetTableErrorMsg(TableInformation tableData)
        {
            string errorMsg = string.Empty;

            foreach (var validationItem in tableData.ValidationItems)
            {
                if (validationItem.Result != DataValidationResultType.Succeed)
                {
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? validationItem.ErrorDescription : Environment.NewLine + validationItem.ErrorDescription;
                }
            }
            foreach (var groupData in tableData.AttachParams)
            {
                string groupDataErrorMsg = GetParamGroupErrorMsg(groupData);
                if (!string.IsNullOrEmpty(groupDataErrorMsg))
                {
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? groupDataErrorMsg : Environment.NewLine + groupDataErrorMsg;
                }
            }
            // i runs from 1 so messages show 1-based row numbers, while the list is read at i - 1;
            // the third row's errors appear after the "Row" text followed by 3 and a colon.
            for (int i = 1; i <= tableData.TableData.Count; i++)
            {
                var rowData = tableData.TableData[i - 1];
                string rowDataErrorMsg = GetParamGroupErrorMsg(rowData);
                if (!string.IsNullOrEmpty(rowDataErrorMsg))
                {
                    rowDataErrorMsg = LanguagePackage.FindKey("Row") + i.ToString() + ":" + Environment.NewLine + rowDataErrorMsg;
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? rowDataErrorMsg : Environment.NewLine + rowDataErrorMsg;
                }
            }
            if (!string.IsNullOrEmpty(errorMsg))
            {
                errorMsg = tableData.Name + ":" + Environment.NewLine + errorMsg;
            }
            return errorMsg;
        }

        /// <summary>
        /// Builds one group's message: failing group-level descriptions, then a Name: line for each
        /// parameter with errors. needGroupName adds the group name as a header, but only when
        /// there is something to report.
        /// </summary>
        private string GetParamGroupErrorMsg(ParamGroupInformation groupData, bool needGroupName = false)
        {
            string errorMsg = string.Empty;
            
            foreach (var validationItem in groupData.ValidationItems)
            {
                if (validationItem.Result != DataValidationResultType.Succeed)
                {
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? validationItem.ErrorDescription : Environment.NewLine + validationItem.ErrorDescription;
                }
            }
            foreach (var param in groupData.ParamsData)
            {
                // The description already starts with a space, so a parameter named Speed with
                // IsEmpty yields "Speed: " followed by the empty-value text.
                string paramErrorMsg = param.ValidationResult.GetErrorDescription();
                if (!string.IsNullOrEmpty(paramErrorMsg))
                {
                    paramErrorMsg = param.Name + ":" + paramErrorMsg;
                    errorMsg += string.IsNullOrEmpty(errorMsg) ? paramErrorMsg : Environment.NewLine + paramErrorMsg;
                }
            }
            if (!string.IsNullOrEmpty(errorMsg) & needGroupName)
            {
                errorMsg = groupData.GroupName + ":" + Environment.NewLine + errorMsg;
            }
            return errorMsg;
        }

        public ValidationHelper()
        {
        }

        /// <summary>
        /// Backing field for Instance, filled on first access under _thisLock.
        /// </summary>
        private static ValidationHelper _instance = null;

        private static object _thisLock = new object();
    }
}
