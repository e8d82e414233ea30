/*
 * Builds notification-group tables from the group list table read from the file data.
 * CreatAndGetDestTables runs first. It clears a named 2D table and fills it with one table for
 * each group-list row whose notification-group flag is "TRUE", carrying the row's name and an
 * On/Off call setting. It returns those tables keyed by the row's GSSI value. ConvertFileData then
 * walks the same rows again and appends each row that has its associated-group flag set to the
 * table whose key equals its associated-group value. Column positions in both passes come from
 * matching aliases in the first row.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.FileDataConvertService
{
    public class FirstGenerationNotifycationConverterV30852008 : FileDataConvertBase
    {
        /// <summary>
        /// Source column and table aliases, one Chinese and one English per item, selected by
        /// fileData.LanguageType.
        /// </summary>
        private string _dranonoGroupListAliasCn = "TMO通话组列表";
        private string _dranonoGroupListAliasEn = "DRANONO Group List";
        private string _dranonoGroupNameAliasCn = "组名";
        private string _dranonoGroupNameAliasEn = "Name";
        private string _dranonoGSSIAliasCn = "组呼号";
        private string _dranonoGSSIAliasEn = "GSSI";
        private string _dranonoNotificationGroupAliasCn = "宣告组";
        private string _dranonoNotificationGroupAliasEn = "Notification Group";
        private string _dranonoInitiateNotificationCgalsaRexsCn = "发起宣告呼叫";
        private string _dranonoInitiateNotificationCgalsaRexsEn = "Initiate Notification Call";
        private string _dranonoAssociatedNotificationGroupEnableAliasCn = "关联的宣告组使能";
        private string _dranonoAssociatedNotificationGroupEnableAliasEn = "Associated Notification Group Enable";
        private string _dranonoAssociatedNotificationGroupAliasCn = "关联的宣告组";
        private string _dranonoAssociatedNotificationGroupAliasEn = "Associated Notification Group";

        /// <summary>
        /// Names used for the created 2D table and for the parameters written into its tables.
        /// </summary>
        private string _destDranonoNotifycationGroupAliasCn = "TMO宣告组";
        private string _destDranonoNotifycationGroupAliasEn = "DRANONO Notification Group";
        private string _destDranonoNotifycationGroupParamAliasCn = "宣告组";
        private string _destDranonoNotifycationGroupParamAliasEn = "Notification Group";
        private string _destDranonoNotifycationGroupTxCallParamAliasCn = "发起呼叫";
        private string _destDranonoNotifycationGroupTxCallParamAliasEn = "TX Call";
        private string _destDranonoNotifycationGroupNameParamAliasCn = "组名";
        private string _destDranonoNotifycationGroupNameParamAliasEn = "Name";

        /// <summary>
        /// Flag cells count as set only when DisplayValue equals this exactly, case included.
        /// </summary>
        private string _selectedValue = "TRUE";

        private string _onValueCn = "开启";
        private string _onValueEn = "On";
        private string _offValueCn = "关闭";
        private string _offValueEn = "Off";

        /// <summary>
        /// Prefix for the created table names; a counter is appended, giving "Notification Group 1"
        /// in English or "宣告组1" in Chinese.
        /// </summary>
        private string _notificationGroupTableNameValueCn = "宣告组";
        private string _notificationGroupTableNameValueEn = "Notification Group ";

        public FirstGenerationNotifycationConverterV30852008()
        {
            this.GenerationType = FileGenerationType.FirstGeneration;
            this.DataType = FileDataType.BinData;
            this.StartVersion = "V3.08.52.008";
        }

        /// <summary>
        /// Returns false when inputs are null, when no row is marked as a notification group, or
        /// when the needed columns are missing. In each case the 2D table may already have been
        /// cleared by CreatAndGetDestTables.
        /// </summary>
        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null)
            {
                return false;
            }

            // Must run before the member pass below, because members are attached to the tables it
            // returns.
            var destTables = this.CreatAndGetDestTables(fileData, businessData);
            if (destTables == null || !destTables.Any())
            {
                return false;
            }

            // Reads the group list again with the same English and Chinese aliases used in
            // CreatAndGetDestTables.
            var dranonoGroupTableData = FileDataDefine.FileDataHelper.Instance.GetTable(fileData, new List<string>() { this._dranonoGroupListAliasEn },
                new List<string>() { this._dranonoGroupListAliasCn });
            if (dranonoGroupTableData == null)
            {
                return false;
            }

            var dranonoGroupName = _dranonoGroupNameAliasEn;
            var dranonoAssociatedNotificationGroupEnable = _dranonoAssociatedNotificationGroupEnableAliasEn;
            var dranonoAssociatedNotificationGroup = _dranonoAssociatedNotificationGroupAliasEn;
            var groupName = _destDranonoNotifycationGroupNameParamAliasEn;
            if (fileData.LanguageType == LanguageType.CnNormalType)
            {
                dranonoGroupName = _dranonoGroupNameAliasCn;
                dranonoAssociatedNotificationGroupEnable = _dranonoAssociatedNotificationGroupEnableAliasCn;
                dranonoAssociatedNotificationGroup = _dranonoAssociatedNotificationGroupAliasCn;
                groupName = _destDranonoNotifycationGroupNameParamAliasCn;
            }

            // Rows cannot be empty here, since CreatAndGetDestTables returns no tables for empty
            // rows and the method has already returned false.
            var paramsNames = dranonoGroupTableData.Rows.FirstOrDefault();
            var paramName = paramsNames.FirstOrDefault(p => p.Alias == dranonoGroupName);
            var paramEnable = paramsNames.FirstOrDefault(p => p.Alias == dranonoAssociatedNotificationGroupEnable);
            var paramGroup = paramsNames.FirstOrDefault(p => p.Alias == dranonoAssociatedNotificationGroup);
            if (paramName == null || paramEnable == null || paramGroup == null)
            {
                return false;
            }

            // Indices from the first row are applied to every row, so all rows must share its
            // column order.
            int paramNameIndex = paramsNames.IndexOf(paramName);
            int paramEnableIndex = paramsNames.IndexOf(paramEnable);
            int paramGroupIndex = paramsNames.IndexOf(paramGroup);

            // The first row is also a data row and is processed like the others.
            foreach (var rowData in dranonoGroupTableData.Rows)
            {
                paramEnable = rowData[paramEnableIndex];
                if (!paramEnable.DisplayValue.Equals(this._selectedValue))
                {
                    continue;
                }

                paramGroup = rowData[paramGroupIndex];
                // The associated-group value is matched against the GSSI keys. A row whose
                // associated group is "1001" joins the table built from the row whose GSSI is
                // "1001". Unknown or empty values are skipped.
                if (string.IsNullOrEmpty(paramGroup.DisplayValue) ||
                    !destTables.ContainsKey(paramGroup.DisplayValue))
                {
                    continue;
                }

                paramName = rowData[paramNameIndex];
                // Each member becomes one row holding a single Name cell, matching the Name column
                // header set on the table.
                ParamGroupInformation paramGroupInf = new ParamGroupInformation();
                ParamInformation paramInf = new ParamInformation();
                paramInf.Name = groupName;
                paramInf.Value = paramName.DisplayValue;
                paramGroupInf.ParamsData.Add(paramInf);

                destTables[paramGroup.DisplayValue].TableData.Add(paramGroupInf);
            }

            return true;
        }

        /// <summary>
        /// Always returns a dictionary, never null; an empty one signals that nothing was built.
        /// </summary>
        private Dictionary<string, TableInformation> CreatAndGetDestTables(FileData fileData, FileBusinessData businessData)
        {
            Dictionary<string, TableInformation> destTables = new Dictionary<string, TableInformation>();
            if (fileData == null || businessData == null)
            {
                return destTables;
            }

            var dranonoGroupTableData = FileDataDefine.FileDataHelper.Instance.GetTable(fileData,
                new List<string>() { this._dranonoGroupListAliasEn }, new List<string>() { this._dranonoGroupListAliasCn });

            if (dranonoGroupTableData == null)
            {
                return destTables;
            }

            var onText = _onValueEn;
            var offText = _offValueEn;
            var tableBaseName = _notificationGroupTableNameValueEn;
            var dranonoGroupName = _dranonoGroupNameAliasEn;
            var dranonoGroupSSI = _dranonoGSSIAliasEn;
            var dranonoNotificationGroup = _dranonoNotificationGroupAliasEn;
            var dranonoInitiateNotificationCall = _dranonoInitiateNotificationCgalsaRexsEn;
            var destTableName = _destDranonoNotifycationGroupAliasEn;
            var groupParamName = _destDranonoNotifycationGroupParamAliasEn;
            var callParamName = _destDranonoNotifycationGroupTxCallParamAliasEn;
            var nameParamName = _destDranonoNotifycationGroupNameParamAliasEn;
            if (fileData.LanguageType == LanguageType.CnNormalType)
            {
                onText = _onValueCn;
                offText = _offValueCn;
                tableBaseName = _notificationGroupTableNameValueCn;
                dranonoGroupName = _dranonoGroupNameAliasCn;
                dranonoGroupSSI = _dranonoGSSIAliasCn;
                dranonoNotificationGroup = _dranonoNotificationGroupAliasCn;
                dranonoInitiateNotificationCall = _dranonoInitiateNotificationCgalsaRexsCn;
                destTableName = _destDranonoNotifycationGroupAliasCn;
                groupParamName = _destDranonoNotifycationGroupParamAliasCn;
                callParamName = _destDranonoNotifycationGroupTxCallParamAliasCn;
                nameParamName = _destDranonoNotifycationGroupNameParamAliasCn;
            }

            // The 2D table is created and added if absent. Its tables are cleared before any check
            // on rows, so repeated runs do not accumulate tables, and a file with no groups leaves
            // it empty.
            Table2DInformation destTable2D = businessData.Table2DsData.FirstOrDefault(p => p.Name == destTableName);
            if (destTable2D == null)
            {
                destTable2D = new Table2DInformation();
                destTable2D.Name = destTableName;
                businessData.Table2DsData.Add(destTable2D);
            }
            destTable2D.TablesData.Clear();

            if (dranonoGroupTableData.Rows == null || !dranonoGroupTableData.Rows.Any())
            {
                return destTables;
            }

            var paramsNames = dranonoGroupTableData.Rows.FirstOrDefault();
            var paramName = paramsNames.FirstOrDefault(p => p.Alias == dranonoGroupName);
            var paramSSI = paramsNames.FirstOrDefault(p => p.Alias == dranonoGroupSSI);
            var paramGroup = paramsNames.FirstOrDefault(p => p.Alias == dranonoNotificationGroup);
            var paramCall = paramsNames.FirstOrDefault(p => p.Alias == dranonoInitiateNotificationCall);
            if (paramName == null || paramSSI == null || paramGroup == null || paramCall == null)
            {
                return destTables;
            }

            int paramNameIndex = paramsNames.IndexOf(paramName);
            int paramSSIIndex = paramsNames.IndexOf(paramSSI);
            int paramGroupIndex = paramsNames.IndexOf(paramGroup);
            int paramCallIndex = paramsNames.IndexOf(paramCall);

            // Numbering starts at 1 and advances only for selected rows, so names run 1, 2, 3
            // without gaps.
            int destTableIndex = 1;
            foreach (var rowData in dranonoGroupTableData.Rows)
            {
                paramGroup = rowData[paramGroupIndex];
                if (!paramGroup.DisplayValue.Equals(this._selectedValue))
                {
                    continue;
                }

                paramName = rowData[paramNameIndex];
                paramSSI = rowData[paramSSIIndex];
                paramCall = rowData[paramCallIndex];

                TableInformation destTable = new TableInformation();
                destTable.Name = tableBaseName + destTableIndex.ToString();
                destTableIndex++;

                ParamGroupInformation paramGroupInf = new ParamGroupInformation();
                // AttachParams holds the table-level settings: the group parameter carries the
                // row's name, and the call parameter is On when the call flag equals "TRUE",
                // otherwise Off.
                destTable.AttachParams.Add(paramGroupInf);
                ParamInformation paramInf = new ParamInformation();
                paramInf.Name = nameParamName;
                // The header gets one Name column with no value; member rows added in
                // ConvertFileData fill it.
                destTable.TableColumnHeader.ParamsData.Add(paramInf);
                paramInf = new ParamInformation();
                paramInf.Name = groupParamName;
                paramInf.Value = paramName.DisplayValue;
                paramGroupInf.ParamsData.Add(paramInf);
                paramInf = new ParamInformation();
                paramInf.Name = callParamName;
                paramInf.Value = paramCall.DisplayValue.Equals(this._selectedValue) ? onText : offText;
                paramGroupInf.ParamsData.Add(paramInf);
                destTable2D.TablesData.Add(destTable);
                // Keyed by GSSI display value; two selected rows with the same GSSI make
                // Dictionary.Add throw ArgumentException.
                destTables.Add(paramSSI.DisplayValue, destTable);
            }

            return destTables;
        }
    }
}
