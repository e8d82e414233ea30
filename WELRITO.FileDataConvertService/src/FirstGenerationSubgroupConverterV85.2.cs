/*
 * Fills the rows of the two-dimensional subgroup table in the business data from the source file's
 * private-call and group-call tables. Each destination row's call-type cell holds the name of the
 * source table it refers to. The row's alias cell is matched against that table's alias column,
 * and the first matching source row supplies the ID, type and scan-group values. A group-call
 * reference whose source type is neither participant nor response is removed from the destination
 * table. An unmatched group alias gets a default call ID, while an unmatched private alias leaves
 * its row as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 把基于第一代平台的集群引用的集群组群到集群组群的转换器V85(具有特殊的数据关系像个呼)
    /// </summary>
    public class FirstGenerationSubgroupConverterV85 : FileDataConvertBase
    {
        #region 成员变量

        /// <summary>
        /// Source table and column names. The column names are matched against ParamData.Alias in
        /// the source's first row, not against parameter names.
        /// </summary>
        private string _privateCallTableAliasCn = "个呼";
        private string _privateCallTableAliasEn = "Private Call";

        private string _privateCgalsaRexsCn = "个呼别名";
        private string _privateCgalsaRexsEn = "Private Call Alias";

        private string _privateCallTypeCn = "个呼类型";
        private string _privateCallTypeEn = "Private Call Type";

        private string _privateCallIdCn = "个呼 ID";
        private string _privateCallIdEn = "Private Call ID";

        /// <summary>
        /// The Chinese scan-group names are the same in source and destination, but the English
        /// destination name ("SG List") differs, so the language has to be chosen correctly.
        /// </summary>
        private string _privateCallScanGroupListCn = "扫描组列表";
        private string _privateCallScanGroupListEn = "Scan Group List";


        private string _groupCallTableAliasCn = "组呼";
        private string _groupCallTableAliasEn = "Group Call";

        private string _groupCgalsaRexsCn = "组呼别名";
        private string _groupCgalsaRexsEn = "Group Call Alias";

        private string _groupCallTypeCn = "组呼类型";
        private string _groupCallTypeEn = "Group Call Attribute";

        private string _groupCallIdCn = "组呼 ID";
        private string _groupCallIdEn = "Group Call ID";

        private string _groupCallScanGroupListCn = "扫描组列表";
        private string _groupCallScanGroupListEn = "Scan Group List";


        /// <summary>
        /// Searched in Table2DsData. Each of its TablesData entries is processed as a separate row
        /// list.
        /// </summary>
        private string _destSubgroupsTableAliasCn = "集群组群";
        private string _destSubgroupsTableAliasEn = "Trunking Subgroups";

        /// <summary>
        /// In the destination, this cell first holds a source table name, which routes the row.
        /// Private-call conversion later overwrites it with the source call type.
        /// </summary>
        private string _destSubgroupsCallTypeCn = "联系人类型";
        private string _destSubgroupsCallTypeEn = "Call Type";

        private string _destSubgroupsCallIdCn = "联系人ID";
        private string _destSubgroupsCallIdEn = "Call ID";

        private string _destSubgroupsPhoneNumberCn = "电话号码";
        private string _destSubgroupsPhoneNumberEn = "Phone Number";

        private string _destSubgroupsScanGroupListCn = "扫描组列表";
        private string _destSubgroupsScanGroupListEn = "SG List";

        private string _destSubgroupsAliasCn = "别名";
        private string _destSubgroupsAliasEn = "Alias";

        private string _pstnType = "PSTN";
        private string _pabxType = "PABX";

        /// <summary>
        /// Written to the call ID only when no group-call source row has the destination row's
        /// alias.
        /// </summary>
        private string _groupCallIdDefaultValue = "32820900";

        /// <summary>
        /// The only group-call type values that keep a destination row. Any other type causes the
        /// row to be removed.
        /// </summary>
        private string _participantCn = "参与组";
        private string _participantEn = "Participant";

        private string _responseCn = "响应组";
        private string _responseEn = "Response";

        #endregion

        #region 构造函数

        /// <summary>
        /// Sets the same identification as the private-call converter: first generation,
        /// PrivateCall data type, version "85".
        /// </summary>
        public FirstGenerationSubgroupConverterV85()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.PrivateCall;
            StartVersion = "85";
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Both source tables and the destination table must exist, or the method returns false.
        /// The source tables are looked up through FileDataHelper with both the English and the
        /// Chinese name lists, while the destination is chosen by language.
        /// </summary>
        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if(fileData == null || businessData == null)
            {
                return false;
            }

            TableData privateCallTable = FileDataHelper.Instance.GetTable(fileData, new List<string> { _privateCallTableAliasEn }, new List<string> { _privateCallTableAliasCn });
            TableData groupCallTable = FileDataHelper.Instance.GetTable(fileData, new List<string> { _groupCallTableAliasEn }, new List<string> { _groupCallTableAliasCn });

            Table2DInformation destSubgroupsTable = null;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destSubgroupsTable = businessData.Table2DsData.FirstOrDefault(p => p.Name == _destSubgroupsTableAliasCn);
            }
            else
            {
                destSubgroupsTable = businessData.Table2DsData.FirstOrDefault(p => p.Name == _destSubgroupsTableAliasEn);
            }
            
            if(privateCallTable == null || groupCallTable == null || destSubgroupsTable == null)
            {
                return false;
            }

            // A destination with no tables succeeds without any change.
            if(!destSubgroupsTable.TablesData.Any())
            {
                return true;
            }

            // The row's call-type value is compared with these table names, so routing depends on
            // the names in the file's language.
            string destSubgroupsCallType = null;
            
            string privateCallTableName = null;
            string groupCallTableName = null;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destSubgroupsCallType = _destSubgroupsCallTypeCn;
                privateCallTableName = _privateCallTableAliasCn;
                groupCallTableName = _groupCallTableAliasCn;
            }
            else
            {
                destSubgroupsCallType = _destSubgroupsCallTypeEn;
                privateCallTableName = _privateCallTableAliasEn;
                groupCallTableName = _groupCallTableAliasEn;
            }

            foreach (TableInformation tableItem in destSubgroupsTable.TablesData)
            {
                int i = 0;

                // The index is advanced by hand because filtered rows are removed in place.
                // Example: for rows [A, B, C] where B is filtered at i = 1, B is removed, C moves
                // to index 1, and continue checks C next without skipping it.
                while (i < tableItem.TableData.Count)
                {
                    ParamGroupInformation destRow = tableItem.TableData[i];

                    ParamInformation callTypeParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsCallType);

                    // Rows whose call type names neither source table are left unchanged.
                    if (callTypeParam.Value == privateCallTableName)
                    {
                        ConvertPrivateCallData(privateCallTable, destRow, fileData.LanguageType);
                    }
                    else if (callTypeParam.Value == groupCallTableName)
                    {
                        bool beFiltered = false;
                        ConvertGroupCallData(groupCallTable, destRow, fileData.LanguageType, ref beFiltered);

                        if (beFiltered)
                        {
                            tableItem.TableData.RemoveAt(i);

                            continue;
                        }
                    }

                    ++i;
                }
            }

            return true;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Finds the first source private-call row whose alias display value equals the destination
        /// alias and copies its data into destRow. If a source or destination column is missing, or
        /// nothing matches, the method returns and the row stays unchanged.
        /// </summary>
        private void ConvertPrivateCallData(TableData privateCallTable, ParamGroupInformation destRow, LanguageType languageType)
        {
            if(privateCallTable == null || !privateCallTable.Rows.Any())
            {
                return;
            }

            string privateCgalsaRexs = null;
            string privateCallType = null;
            string privateCallId = null;
            string privateCallScanGroupList = null;

            string destSubgroupsCallId = null;
            string destSubgroupsPhoneNumber = null;
            string destSubgroupsScanGroupList = null;
            string destSubgroupsAlias = null;
            string destSubgroupsCallType = null;

            if (languageType == LanguageType.Chinese)
            {
                privateCgalsaRexs = _privateCgalsaRexsCn;
                privateCallType = _privateCallTypeCn;
                privateCallId = _privateCallIdCn;
                privateCallScanGroupList = _privateCallScanGroupListCn;

                destSubgroupsCallId = _destSubgroupsCallIdCn;
                destSubgroupsPhoneNumber = _destSubgroupsPhoneNumberCn;
                destSubgroupsScanGroupList = _destSubgroupsScanGroupListCn;
                destSubgroupsAlias = _destSubgroupsAliasCn;
                destSubgroupsCallType = _destSubgroupsCallTypeCn;
            }
            else
            {
                privateCgalsaRexs = _privateCgalsaRexsEn;
                privateCallType = _privateCallTypeEn;
                privateCallId = _privateCallIdEn;
                privateCallScanGroupList = _privateCallScanGroupListEn;

                destSubgroupsCallId = _destSubgroupsCallIdEn;
                destSubgroupsPhoneNumber = _destSubgroupsPhoneNumberEn;
                destSubgroupsScanGroupList = _destSubgroupsScanGroupListEn;
                destSubgroupsAlias = _destSubgroupsAliasEn;
                destSubgroupsCallType = _destSubgroupsCallTypeEn;
            }

            ParamInformation callIdDestParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsCallId);
            ParamInformation numberDestParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsPhoneNumber);
            ParamInformation scanGroupDestParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsScanGroupList);
            ParamInformation aliasDestParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsAlias);
            ParamInformation callTypeDestParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsCallType);

            if(callIdDestParam == null || numberDestParam == null || scanGroupDestParam == null ||
                aliasDestParam == null || callTypeDestParam == null)
            {
                return;
            }

            // Column positions are taken from the first source row and applied to every source row
            // by index.
            List<ParamData> paramAliasesItems = privateCallTable.Rows.FirstOrDefault();

            ParamData privateCgalsaRexsMap = paramAliasesItems.FirstOrDefault(p => p.Alias == privateCgalsaRexs);
            ParamData privateCallTypeMap = paramAliasesItems.FirstOrDefault(p => p.Alias == privateCallType);
            ParamData privateCallIdMap = paramAliasesItems.FirstOrDefault(p => p.Alias == privateCallId);
            ParamData privateCallScanGroupListMap = paramAliasesItems.FirstOrDefault(p => p.Alias == privateCallScanGroupList);

            if (privateCgalsaRexsMap == null || privateCallTypeMap == null || privateCallIdMap == null || privateCallScanGroupListMap == null)
            {
                return;
            }

            int aliasIndex = paramAliasesItems.IndexOf(privateCgalsaRexsMap);
            int typeIndex = paramAliasesItems.IndexOf(privateCallTypeMap);
            int idIndex = paramAliasesItems.IndexOf(privateCallIdMap);
            int scanGroupIndex = paramAliasesItems.IndexOf(privateCallScanGroupListMap);

            // The first match wins, because of the break below. Later source rows with the same
            // alias are ignored.
            foreach (List<ParamData> rowParamItems in privateCallTable.Rows)
            {
                privateCgalsaRexsMap = rowParamItems[aliasIndex];

                if (privateCgalsaRexsMap.DisplayValue != aliasDestParam.Value)
                {
                    continue;
                }

                privateCallTypeMap = rowParamItems[typeIndex];
                privateCallIdMap = rowParamItems[idIndex];

                // For PSTN or PABX the source ID goes into the phone-number cell and the call-ID
                // cell keeps its value; for any other type it goes into the call-ID cell. Example:
                // source type "PABX", ID "600" sets Phone Number to "600".
                if (privateCallTypeMap.DisplayValue == _pstnType || privateCallTypeMap.DisplayValue == _pabxType)
                {
                    numberDestParam.Value = privateCallIdMap.DisplayValue;
                }
                else
                {
                    callIdDestParam.Value = privateCallIdMap.DisplayValue;
                }

                privateCallScanGroupListMap = rowParamItems[scanGroupIndex];

                // This replaces the table-name marker that routed the row with the source's own
                // call type.
                callTypeDestParam.Value = privateCallTypeMap.DisplayValue;
                scanGroupDestParam.Value = privateCallScanGroupListMap.DisplayValue;

                break;
            }
        }

        /// <summary>
        /// Like the private-call lookup, but it fills only the call ID and scan-group list.
        /// beFiltered tells the caller to remove the row. An empty source table, or a missing
        /// destination or source column, returns with no change and no filtering.
        /// </summary>
        private void ConvertGroupCallData(TableData groupCallTable, ParamGroupInformation destRow, LanguageType languageType, ref bool beFiltered)
        {
            if (groupCallTable == null || !groupCallTable.Rows.Any())
            {
                return;
            }

            string groupCgalsaRexs = null;
            string groupCallType = null;
            string groupCallId = null;
            string groupCallScanGroupList = null;

            string destSubgroupsCallId = null;
            string destSubgroupsScanGroupList = null;
            string destSubgroupsAlias = null;

            string participant = null;
            string response = null;

            if (languageType == LanguageType.Chinese)
            {
                groupCgalsaRexs = _groupCgalsaRexsCn;
                groupCallType = _groupCallTypeCn;
                groupCallId = _groupCallIdCn;
                groupCallScanGroupList = _groupCallScanGroupListCn;

                destSubgroupsCallId = _destSubgroupsCallIdCn;
                destSubgroupsScanGroupList = _destSubgroupsScanGroupListCn;
                destSubgroupsAlias = _destSubgroupsAliasCn;

                participant = _participantCn;
                response = _responseCn;
            }
            else
            {
                groupCgalsaRexs = _groupCgalsaRexsEn;
                groupCallType = _groupCallTypeEn;
                groupCallId = _groupCallIdEn;
                groupCallScanGroupList = _groupCallScanGroupListEn;

                destSubgroupsCallId = _destSubgroupsCallIdEn;
                destSubgroupsScanGroupList = _destSubgroupsScanGroupListEn;
                destSubgroupsAlias = _destSubgroupsAliasEn;

                participant = _participantEn;
                response = _responseEn;
            }

            ParamInformation callIdDestParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsCallId);
            ParamInformation scanGroupDestParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsScanGroupList);
            ParamInformation aliasDestParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsAlias);

            // Only three destination columns are needed here. The call-type and phone-number cells
            // are not touched.
            if (callIdDestParam == null || scanGroupDestParam == null || aliasDestParam == null)
            {
                return;
            }

            // Same first-row position lookup as for private calls, using the group-call column
            // names.
            List<ParamData> paramAliasesItems = groupCallTable.Rows.FirstOrDefault();

            ParamData groupCgalsaRexsMap = paramAliasesItems.FirstOrDefault(p => p.Alias == groupCgalsaRexs);
            ParamData groupCallTypeMap = paramAliasesItems.FirstOrDefault(p => p.Alias == groupCallType);
            ParamData groupCallIdMap = paramAliasesItems.FirstOrDefault(p => p.Alias == groupCallId);
            ParamData groupCallScanGroupListMap = paramAliasesItems.FirstOrDefault(p => p.Alias == groupCallScanGroupList);

            if (groupCgalsaRexsMap == null || groupCallTypeMap == null || groupCallIdMap == null || groupCallScanGroupListMap == null)
            {
                return;
            }

            int aliasIndex = paramAliasesItems.IndexOf(groupCgalsaRexsMap);
            int typeIndex = paramAliasesItems.IndexOf(groupCallTypeMap);
            int idIndex = paramAliasesItems.IndexOf(groupCallIdMap);
            int scanGroupIndex = paramAliasesItems.IndexOf(groupCallScanGroupListMap);

            foreach (List<ParamData> rowParamItems in groupCallTable.Rows)
            {
                groupCgalsaRexsMap = rowParamItems[aliasIndex];

                if (groupCgalsaRexsMap.DisplayValue != aliasDestParam.Value)
                {
                    continue;
                }

                groupCallTypeMap = rowParamItems[typeIndex];
                //暂时的方案 标准中定义联系人表中的组呼类型限定只能有“参与组”和“响应组”

                if(groupCallTypeMap.DisplayValue != participant && groupCallTypeMap.DisplayValue != response)
                {
                    // Even when this flag is set, the ID and scan-group values below are still
                    // written; the caller then removes the row anyway.
                    beFiltered = true;
                }

                groupCallIdMap = rowParamItems[idIndex];
                groupCallScanGroupListMap = rowParamItems[scanGroupIndex];

                callIdDestParam.Value = groupCallIdMap.DisplayValue;
                scanGroupDestParam.Value = groupCallScanGroupListMap.DisplayValue;

                // Returning here skips the default below and keeps the first match as the winner.
                return;
            }

            // Reached only when no source alias matches. Example: destination alias "G9" absent
            // from the source gives the default call ID, leaves the scan-group cell unchanged and
            // does not filter the row.
            callIdDestParam.Value = _groupCallIdDefaultValue;
        }

        #endregion
    }
}
