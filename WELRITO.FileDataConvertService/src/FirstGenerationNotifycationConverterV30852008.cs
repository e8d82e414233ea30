/*
 * Builds DRANONO notification group tables from the source file's DRANONO group list and fills
 * each one with the groups associated with it. A helper first finds or creates a 2D table in the
 * business data and clears it. For each group row whose notification-group cell shows TRUE, the
 * helper adds one table, keyed in a dictionary by that row's GSSI. The conversion then walks the
 * group list again. For each row whose associated-notification-group switch is on, it appends a
 * row holding the group name to the table whose GSSI matches the row's associated group value. All
 * aliases, table names and On/Off texts are picked in Chinese or English from the file's language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using WELRITO.Data.BusinessData;

namespace WELRITO.FileDataConvertService
{
    public class FirstGenerationNotifycationConverterV30852008 : FileDataConvertBase
    {
        /// <summary>
        /// These are aliases of the source group list and its columns. The table is looked up by
        /// both its English and Chinese names, while columns are matched only in the file's
        /// language.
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
        /// These names are written into the business data for the 2D table, for each table's
        /// attached parameters and for its single row column.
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
        /// This is the exact, case-sensitive display text of a ticked cell in the source table.
        /// </summary>
        private string _selectedValue = "TRUE";
        private string _onValueCn = "开启";
        private string _onValueEn = "On";
        private string _offValueCn = "关闭";
        private string _offValueEn = "Off";
        private string _notificationGroupTableNameValueCn = "宣告组";
        /// <summary>
        /// The English name ends in a space, so appending the counter gives "Notification Group 1";
        /// the Chinese name is joined directly, as "宣告组1".
        /// </summary>
        private string _notificationGroupTableNameValueEn = "Notification Group ";

        public FirstGenerationNotifycationConverterV30852008()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.Data;
            StartVersion = "V3.08.52.008";
        }

        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null)
            {
                return false;
            }

            Dictionary<string, TableInformation> dranonoNotifycationGroupTables = CreatAndGetDestTables(fileData, businessData);
            // An empty dictionary means that no notification group was selected, or that the group
            // list or one of its columns was missing, so no rows can be placed.
            if (dranonoNotifycationGroupTables == null || !dranonoNotifycationGroupTables.Any())
            {
                return false;
            }

            TableData dranonoGroupTable = FileDataHelper.Instance.GetTable(fileData, new List<string>() { _dranonoGroupListAliasEn }, new List<string>() { _dranonoGroupListAliasCn });
            if (dranonoGroupTable == null)
            {
                return false;
            }

            string dranonoGroupNameAlias = _dranonoGroupNameAliasEn;
            string dranonoAssociatedNotificationGroupEnableAlias = _dranonoAssociatedNotificationGroupEnableAliasEn;
            string dranonoAssociatedNotificationGroupAlias = _dranonoAssociatedNotificationGroupAliasEn;
            string destDranonoNotifycationGroupNameParamAlias = _destDranonoNotifycationGroupNameParamAliasEn;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                dranonoGroupNameAlias = _dranonoGroupNameAliasCn;
                dranonoAssociatedNotificationGroupEnableAlias = _dranonoAssociatedNotificationGroupEnableAliasCn;
                dranonoAssociatedNotificationGroupAlias = _dranonoAssociatedNotificationGroupAliasCn;
                destDranonoNotifycationGroupNameParamAlias = _destDranonoNotifycationGroupNameParamAliasCn;
            }

            // A non-empty dictionary implies the group list has rows, so this first row exists.
            // Its cells give the column positions by alias, and the loop below still visits it as
            // an ordinary data row.
            List<ParamData> headerRow = dranonoGroupTable.Rows.FirstOrDefault();
            ParamData dranonoGroupNameParam = headerRow.FirstOrDefault(p => p.Alias == dranonoGroupNameAlias);
            ParamData dranonoAssociatedNotificationGroupEnableParam = headerRow.FirstOrDefault(p => p.Alias == dranonoAssociatedNotificationGroupEnableAlias);
            ParamData dranonoAssociatedNotificationGroupParam = headerRow.FirstOrDefault(p => p.Alias == dranonoAssociatedNotificationGroupAlias);

            // All three columns are read for every row. A missing one stops the conversion,
            // leaving the tables already created with no rows.
            if (dranonoGroupNameParam == null || dranonoAssociatedNotificationGroupEnableParam == null || dranonoAssociatedNotificationGroupParam == null)
            {
                return false;
            }

            int dranonoGroupNameParamIndex = headerRow.IndexOf(dranonoGroupNameParam);
            int dranonoAssociatedNotificationGroupEnableParamIndex = headerRow.IndexOf(dranonoAssociatedNotificationGroupEnableParam);
            int dranonoAssociatedNotificationGroupParamIndex = headerRow.IndexOf(dranonoAssociatedNotificationGroupParam);

            foreach (var dranonoGroupParamsRow in dranonoGroupTable.Rows)
            {
                dranonoAssociatedNotificationGroupEnableParam = dranonoGroupParamsRow[dranonoAssociatedNotificationGroupEnableParamIndex];
                // Only rows whose associated-notification switch displays exactly TRUE contribute
                // a row.
                if (!dranonoAssociatedNotificationGroupEnableParam.DisplayValue.Equals(_selectedValue))
                {
                    continue;
                }

                dranonoAssociatedNotificationGroupParam = dranonoGroupParamsRow[dranonoAssociatedNotificationGroupParamIndex];
                // The associated value must equal the GSSI of a notification group the helper
                // created. For example, a row pointing at GSSI 1001 is skipped unless some row
                // marked TRUE as a notification group has GSSI 1001.
                if (String.IsNullOrEmpty(dranonoAssociatedNotificationGroupParam.DisplayValue) || !dranonoNotifycationGroupTables.ContainsKey(dranonoAssociatedNotificationGroupParam.DisplayValue))
                {
                    continue;
                }

                dranonoGroupNameParam = dranonoGroupParamsRow[dranonoGroupNameParamIndex];
                // Each matching group becomes one row with a single cell, named like the column
                // header the helper added, so the rows and the header agree.
                ParamGroupInformation group = new ParamGroupInformation();
                ParamInformation param = new ParamInformation();
                param.Name = destDranonoNotifycationGroupNameParamAlias;
                param.Value = dranonoGroupNameParam.DisplayValue;
                group.ParamsData.Add(param);
                dranonoNotifycationGroupTables[dranonoAssociatedNotificationGroupParam.DisplayValue].TableData.Add(group);
            }

            return true;
        }

        /// <summary>
        /// Every early exit returns an empty dictionary rather than null, so callers only test for
        /// emptiness.
        /// </summary>
        private Dictionary<string, TableInformation> CreatAndGetDestTables(FileData fileData, FileBusinessData businessData)
        {
            Dictionary<string, TableInformation> resultDicTable = new Dictionary<string, TableInformation>();
            if (fileData == null || businessData == null)
            {
                return resultDicTable;
            }

            TableData dranonoGroupTable = FileDataHelper.Instance.GetTable(fileData, new List<string>() { _dranonoGroupListAliasEn }, new List<string>() { _dranonoGroupListAliasCn });
            if (dranonoGroupTable == null)
            {
                return resultDicTable;
            }

            string onValueTest = _onValueEn;
            string offValueTest = _offValueEn;
            string notificationGroupTableNameValue = _notificationGroupTableNameValueEn;
            string dranonoGroupNameAlias = _dranonoGroupNameAliasEn;
            string dranonoGSSIAlias = _dranonoGSSIAliasEn;
            string dranonoNotificationGroupAlias = _dranonoNotificationGroupAliasEn;
            string dranonoInitiateNotificationCgalsaRexs = _dranonoInitiateNotificationCgalsaRexsEn;
            string destDranonoNotifycationGroupAlias = _destDranonoNotifycationGroupAliasEn;
            string destDranonoNotifycationGroupParamAlias = _destDranonoNotifycationGroupParamAliasEn;
            string destDranonoNotifycationGroupTxCallParamAlias = _destDranonoNotifycationGroupTxCallParamAliasEn;
            string destDranonoNotifycationGroupNameParamAlias = _destDranonoNotifycationGroupNameParamAliasEn;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                onValueTest = _onValueCn;
                offValueTest = _offValueCn;
                notificationGroupTableNameValue = _notificationGroupTableNameValueCn;
                dranonoGroupNameAlias = _dranonoGroupNameAliasCn;
                dranonoGSSIAlias = _dranonoGSSIAliasCn;
                dranonoNotificationGroupAlias = _dranonoNotificationGroupAliasCn;
                dranonoInitiateNotificationCgalsaRexs = _dranonoInitiateNotificationCgalsaRexsCn;
                destDranonoNotifycationGroupAlias = _destDranonoNotifycationGroupAliasCn;
                destDranonoNotifycationGroupParamAlias = _destDranonoNotifycationGroupParamAliasCn;
                destDranonoNotifycationGroupTxCallParamAlias = _destDranonoNotifycationGroupTxCallParamAliasCn;
                destDranonoNotifycationGroupNameParamAlias = _destDranonoNotifycationGroupNameParamAliasCn;
            }

            // An existing 2D table with this name is reused, or a new one is added, and then it is
            // cleared. Repeated conversions therefore replace earlier notification tables instead
            // of adding to them. The 2D table stays even when no notification group follows.
            var destTable2d = businessData.Table2DsData.FirstOrDefault(p => p.Name == destDranonoNotifycationGroupAlias);
            if (destTable2d == null)
            {
                destTable2d = new Table2DInformation();
                destTable2d.Name = destDranonoNotifycationGroupAlias;
                businessData.Table2DsData.Add(destTable2d);
            }
            destTable2d.TablesData.Clear();

            if (dranonoGroupTable.Rows == null || !dranonoGroupTable.Rows.Any())
            {
                return resultDicTable;
            }

            List<ParamData> headerRow = dranonoGroupTable.Rows.FirstOrDefault();
            ParamData dranonoGroupNameParam = headerRow.FirstOrDefault(p => p.Alias == dranonoGroupNameAlias);
            ParamData dranonoGSSIParam = headerRow.FirstOrDefault(p => p.Alias == dranonoGSSIAlias);
            ParamData dranonoNotificationGroupParam = headerRow.FirstOrDefault(p => p.Alias == dranonoNotificationGroupAlias);
            ParamData dranonoInitiateNotificationCallParam = headerRow.FirstOrDefault(p => p.Alias == dranonoInitiateNotificationCgalsaRexs);

            if (dranonoGroupNameParam == null || dranonoGSSIParam == null || dranonoNotificationGroupParam == null || dranonoInitiateNotificationCallParam == null)
            {
                return resultDicTable;
            }

            int dranonoGroupNameParamIndex = headerRow.IndexOf(dranonoGroupNameParam);
            int dranonoGSSIParamIndex = headerRow.IndexOf(dranonoGSSIParam);
            int dranonoNotificationGroupParamIndex = headerRow.IndexOf(dranonoNotificationGroupParam);
            int dranonoInitiateNotificationCallParamIndex = headerRow.IndexOf(dranonoInitiateNotificationCallParam);
            // The counter rises only for selected rows, so table names run 1, 2, 3 with no gaps
            // where rows are skipped.
            int dranonoNotificationGroupId = 1;
            foreach (var dranonoGroupParamsRow in dranonoGroupTable.Rows)
            {
                dranonoNotificationGroupParam = dranonoGroupParamsRow[dranonoNotificationGroupParamIndex];
                // Rows not marked as a notification group create no table and use no counter
                // value.
                if (!dranonoNotificationGroupParam.DisplayValue.Equals(_selectedValue))
                {
                    continue;
                }

                dranonoGroupNameParam = dranonoGroupParamsRow[dranonoGroupNameParamIndex];
                dranonoGSSIParam = dranonoGroupParamsRow[dranonoGSSIParamIndex];
                dranonoInitiateNotificationCallParam = dranonoGroupParamsRow[dranonoInitiateNotificationCallParamIndex];

                TableInformation dranonoNotificationTable = new TableInformation();
                // For example, the third selected row in an English file gives a table named
                // "Notification Group 3".
                dranonoNotificationTable.Name = notificationGroupTableNameValue + dranonoNotificationGroupId.ToString();
                dranonoNotificationGroupId++;

                ParamGroupInformation paramGroup = new ParamGroupInformation();
                // Table-level settings go in this attached group, kept apart from the row data
                // that ConvertFileData fills in later.
                dranonoNotificationTable.AttachParams.Add(paramGroup);

                ParamInformation paramHeader = new ParamInformation();
                paramHeader.Name = destDranonoNotifycationGroupNameParamAlias;
                dranonoNotificationTable.TableColumnHeader.ParamsData.Add(paramHeader);

                ParamInformation dranonoNotifycationGroupParam = new ParamInformation();
                dranonoNotifycationGroupParam.Name = destDranonoNotifycationGroupParamAlias;
                dranonoNotifycationGroupParam.Value = dranonoGroupNameParam.DisplayValue;
                paramGroup.ParamsData.Add(dranonoNotifycationGroupParam);

                ParamInformation dranonoTxCallParam = new ParamInformation();
                dranonoTxCallParam.Name = destDranonoNotifycationGroupTxCallParamAlias;
                // Any display value other than exactly TRUE, including an empty one, gives the Off
                // text.
                dranonoTxCallParam.Value = dranonoInitiateNotificationCallParam.DisplayValue.Equals(_selectedValue) ? onValueTest : offValueTest;
                paramGroup.ParamsData.Add(dranonoTxCallParam);

                destTable2d.TablesData.Add(dranonoNotificationTable);
                // The table is keyed by its GSSI display text. Two selected rows with the same
                // GSSI make Dictionary.Add throw ArgumentException, after the second table has
                // already been added to the 2D table.
                resultDicTable.Add(dranonoGSSIParam.DisplayValue, dranonoNotificationTable);
            }

            return resultDicTable;
        }
    }
}
