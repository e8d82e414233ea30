/*
 * Fills the rows of the trunking subgroups two-dimensional table in business data from the file
 * data's private call and group call tables. ConvertFileData walks every row of every inner table
 * and routes it by its call type. If that value equals the private call table name,
 * ConvertPrivateCallData handles the row; if it equals the group call table name,
 * ConvertGroupCallData handles it. A source row is paired with a destination row by equal alias
 * text, and only the first match is used. A group call match whose attribute is neither
 * participant nor response marks the row filtered, and ConvertFileData deletes it.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 芝加哥Cap+ V8.5版本第一代码号订户集群组群内对讲的数据转换，需要根据个呼和组呼表的数据进行转换
    /// </summary>
    public class FirstGenerationSubgroupConverterV85 : FileDataConvertBase
    {
        #region 个呼参数中英文字段

        /// <summary>
        /// 个呼表中文名
        /// </summary>
        private string _privateCallTableAliasCn = "个呼";

        /// <summary>
        /// 个呼表英文名
        /// </summary>
        private string _privateCallTableAliasEn = "Private Call";

        /// <summary>
        /// 个呼别名--中文
        /// </summary>
        private string _privateCgalsaRexsCn = "个呼别名";

        /// <summary>
        /// 个呼别名--英文
        /// </summary>
        private string _privateCgalsaRexsEn = "Private Call Alias";

        /// <summary>
        /// 个呼类型--中文
        /// </summary>
        private string _privateCallTypeCn = "个呼类型";

        /// <summary>
        /// 个呼类型--英文
        /// </summary>
        private string _privateCallTypeEn = "Private Call Type";

        /// <summary>
        /// 个呼ID--中文
        /// </summary>
        private string _privateCallIdCn = "个呼 ID";

        /// <summary>
        /// 个呼ID--英文
        /// </summary>
        private string _privateCallIdEn = "Private Call ID";

        /// <summary>
        /// 扫描组列表--中文
        /// </summary>
        private string _privateCallScanGroupListCn = "扫描组列表";

        /// <summary>
        /// 扫描组列表--英文
        /// </summary>
        private string _privateCallScanGroupListEn = "Scan Group List";

        #endregion

        #region 组呼参数中英文字段

        /// <summary>
        /// 组呼表中文名
        /// </summary>
        private string _groupCallTableAliasCn = "组呼";

        /// <summary>
        /// 组呼表英文名
        /// </summary>
        private string _groupCallTableAliasEn = "Group Call";

        /// <summary>
        /// 组呼别名--中文
        /// </summary>
        private string _groupCgalsaRexsCn = "组呼别名";

        /// <summary>
        /// 组呼别名--英文
        /// </summary>
        private string _groupCgalsaRexsEn = "Group Call Alias";

        /// <summary>
        /// 组呼类型--中文
        /// </summary>
        private string _groupCallTypeCn = "组呼类型";

        /// <summary>
        /// 组呼类型--英文
        /// </summary>
        private string _groupCallTypeEn = "Group Call Attribute";

        /// <summary>
        /// 组呼ID--中文
        /// </summary>
        private string _groupCallIdCn = "组呼 ID";

        /// <summary>
        /// 组呼ID--英文
        /// </summary>
        private string _groupCallIdEn = "Group Call ID";

        /// <summary>
        /// 扫描组列表--中文
        /// </summary>
        private string _groupCallScanGroupListCn = "扫描组列表";

        /// <summary>
        /// 扫描组列表--英文
        /// </summary>
        private string _groupCallScanGroupListEn = "Scan Group List";

        #endregion

        #region 集群组群参数中英文字段

        /// <summary>
        /// 集群组群表中文名
        /// </summary>
        private string _destSubgroupsTableAliasCn = "集群组群";

        /// <summary>
        /// 集群组群表英文名
        /// </summary>
        private string _destSubgroupsTableAliasEn = "Trunking Subgroups";

        /// <summary>
        /// 联系人类型--中文
        /// </summary>
        private string _destSubgroupsCallTypeCn = "联系人类型";

        /// <summary>
        /// 联系人类型--英文
        /// </summary>
        private string _destSubgroupsCallTypeEn = "Call Type";

        /// <summary>
        /// 联系人ID--中文
        /// </summary>
        private string _destSubgroupsCallIdCn = "联系人ID";

        /// <summary>
        /// 联系人ID--英文
        /// </summary>
        private string _destSubgroupsCallIdEn = "Call ID";

        /// <summary>
        /// 电话号码--中文
        /// </summary>
        private string _destSubgroupsPhoneNumberCn = "电话号码";

        /// <summary>
        /// 电话号码--英文
        /// </summary>
        private string _destSubgroupsPhoneNumberEn = "Phone Number";

        /// <summary>
        /// 扫描组列表--中文
        /// </summary>
        private string _destSubgroupsScanGroupListCn = "扫描组列表";

        /// <summary>
        /// 扫描组列表--英文
        /// </summary>
        private string _destSubgroupsScanGroupListEn = "SG List";

        /// <summary>
        /// 联系人别名--中文
        /// </summary>
        private string _destSubgroupsAliasCn = "别名";

        /// <summary>
        /// 联系人别名--英文
        /// </summary>
        private string _destSubgroupsAliasEn = "Alias";

        #endregion

        /// <summary>
        /// Private call type values that send the source ID into the phone number parameter instead
        /// of the call ID parameter. They are compared by exact string equality.
        /// </summary>
        private string _pstnType = "PSTN";

        private string _pabxType = "PABX";

        /// <summary>
        /// 组呼中联系人类型为PSTN或PABX时的ID填充值
        /// </summary>
        private string _groupCallIdDefaultValue = "32820900";

        /// <summary>
        /// 组呼属性为“参与组”时的值--中文
        /// </summary>
        private string _participantCn = "参与组";

        /// <summary>
        /// 组呼属性为“参与组”时的值--英文
        /// </summary>
        private string _participantEn = "Participant";
        /// <summary>
        /// 组呼属性为“响应组”时的值--中文
        /// </summary>
        private string _responseCn = "响应组";

        /// <summary>
        /// 组呼属性为“响应组”时的值--英文
        /// </summary>
        private string _responseEn = "Response";

        /// <summary>
        /// Tags this converter as first generation, trunk data, starting at version "85", the same
        /// tags the private call converter sets.
        /// </summary>
        public FirstGenerationSubgroupConverterV85()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.Trunk;
            StartVersion = "85";
        }

        /// <summary>
        /// 将文件数据转换成CPS能识别的
        /// </summary>
        /// <param name="fileData">基站文件数据，作为转换的数据来源</param>
        /// <param name="businessData">CPS可识别的业务数据，作为转换的目标数据</param>
        /// <param name="template">文件模版端结构，在互相转换时用到，用原始文件的模版</param>
        /// <returns></returns>
        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData,
            TemplateBase template)
        {
            if (null == fileData || null == businessData)
            {
                return false;
            }

            // Each source table is fetched through FileDataHelper, with its English and Chinese
            // aliases passed as separate lists. A null result for either table makes the
            // conversion return false below.
            TableData privateCallTable = FileDataHelper.Instance.GetTable(fileData, new List<string> {_privateCallTableAliasEn}, new List<string> {_privateCallTableAliasCn});
            TableData groupCallTable = FileDataHelper.Instance.GetTable(fileData, new List<string> {_groupCallTableAliasEn}, new List<string> {_groupCallTableAliasCn});

            // The destination is looked up by its Chinese name for Chinese data and by its English
            // name for every other language.
            Table2DInformation destTable = null;

            //根据语言类型，找出正确的表
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destTable = businessData.Table2DsData.FirstOrDefault(p => p.Name == _destSubgroupsTableAliasCn);
            }
            else
            {
                destTable = businessData.Table2DsData.FirstOrDefault(p => p.Name == _destSubgroupsTableAliasEn);
            }

            // The destination is checked together with both source tables, so a missing source
            // table fails the conversion even when the destination has no rows.
            if (null == privateCallTable || null == groupCallTable || null == destTable)
            {
                return false;
            }

            // A destination with no inner tables has nothing to fill and counts as success.
            if (!destTable.TablesData.Any())
            {
                return true;
            }

            string destSubgroupsCallType = null;
            string privateCallTableAlias = null;

            //用于判断接口类型是组呼还是个呼
            string groupCallTableAlias = null;

            // The values compared against the call type are the source table names themselves. In
            // English data, for example, a row is routed by whether its call type reads "Private
            // Call" or "Group Call".
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destSubgroupsCallType = _destSubgroupsCallTypeCn;
                privateCallTableAlias = _privateCallTableAliasCn;
                groupCallTableAlias = _groupCallTableAliasCn;
            }
            else
            {
                destSubgroupsCallType = _destSubgroupsCallTypeEn;
                privateCallTableAlias = _privateCallTableAliasEn;
                groupCallTableAlias = _groupCallTableAliasEn;
            }

            foreach (TableInformation tableInfo in destTable.TablesData)
            {
                // Rows can be removed during the walk, so the index is managed by hand instead of
                // with foreach.
                for (int i = 0; i < tableInfo.TableData.Count; i++)
                {
                    ParamGroupInformation destRow = tableInfo.TableData[i];
                    //用于判断接口类型是组呼还是个呼
                    ParamInformation destSubgroupsCallTypeParam =
                        destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsCallType);
                    // Rows whose call type matches neither table name are skipped without change.
                    if (destSubgroupsCallTypeParam.Value == privateCallTableAlias)
                    {
                        ConvertPrivateCallData(privateCallTable, destRow, fileData.LanguageType);
                    }
                    else if (destSubgroupsCallTypeParam.Value == groupCallTableAlias)
                    {
                        // beFiltered starts false for every row, and only ConvertGroupCallData can
                        // set it.
                        bool beFiltered = false;
                        ConvertGroupCallData(groupCallTable, destRow, fileData.LanguageType, ref beFiltered);
                        //如果被过滤，则直接将集群组群的行数据删除，不进行转换
                        if (beFiltered)
                        {
                            // Example: rows A, B and C, with B filtered at i = 1. B is removed and
                            // C moves to index 1. i drops to 0, and the loop's i++ brings it back
                            // to 1, so C is still processed.
                            tableInfo.TableData.RemoveAt(i);
                            //因为已经被删除，只能减1，指向还有没有处理的
                            i--;
                            continue;
                        }
                    }
                }
            }
            // Returns true even when some rows found no matching source row. Those rows keep their
            // values, or for group calls get the default ID.
            return true;
        }

        /// <summary>
        /// 转换个呼数据
        /// </summary>
        /// <param name="privateCallTable"></param>
        /// <param name="destRow"></param>
        /// <param name="languageType"></param>
        private void ConvertPrivateCallData(TableData privateCallTable, ParamGroupInformation destRow, LanguageType languageType)
        {
            // An absent or empty private call table leaves the destination row unchanged.
            if (null == privateCallTable || !privateCallTable.Rows.Any())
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
            // Source parameters are matched by Alias and destination parameters by Name, both in
            // the file data's language. The names differ between the two sides, for example "Scan
            // Group List" against "SG List" in English.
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

            ParamInformation destSubgroupsCallIdParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsCallId);
            ParamInformation destSubgroupsPhoneNumberParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsPhoneNumber);
            ParamInformation destSubgroupsScanGroupListParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsScanGroupList);
            ParamInformation destSubgroupsAliasParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsAlias);
            ParamInformation destCallTypeParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsCallType);
            // If any of the five destination parameters is missing from this row, nothing is
            // written.
            if (null == destSubgroupsCallIdParam || null == destSubgroupsPhoneNumberParam || null == destSubgroupsScanGroupListParam || null == destSubgroupsAliasParam || null == destCallTypeParam)
            {
                return;
            }

            // Source positions are taken from the first private call row and reused for every row,
            // so all rows must share that parameter order.
            List<ParamData> privateCallParams = privateCallTable.Rows.FirstOrDefault();
            ParamData privateCgalsaRexsParam = privateCallParams.FirstOrDefault(p => p.Alias == privateCgalsaRexs);
            ParamData privateCallTypeParam = privateCallParams.FirstOrDefault(p => p.Alias == privateCallType);
            ParamData privateCallIdParam = privateCallParams.FirstOrDefault(p => p.Alias == privateCallId);
            ParamData privateCallScanGroupListParam = privateCallParams.FirstOrDefault(p => p.Alias == privateCallScanGroupList);
            if (null == privateCgalsaRexsParam || null == privateCallTypeParam || null == privateCallIdParam || null == privateCallScanGroupListParam)
            {
                return;
            }

            int privateCgalsaRexsIndex = privateCallParams.IndexOf(privateCgalsaRexsParam);
            int privateCallTypeIndex = privateCallParams.IndexOf(privateCallTypeParam);
            int privateCallIdIndex = privateCallParams.IndexOf(privateCallIdParam);
            int privateCallScanGroupListIndex = privateCallParams.IndexOf(privateCallScanGroupListParam);

            //设置个呼的值是相应的集群组群个呼的值
            foreach (List<ParamData> row in privateCallTable.Rows)
            {
                ParamData currPrivateCgalsaRexsParam = row[privateCgalsaRexsIndex];
                // The source alias display text is compared with the destination alias value. The
                // first equal row is used and the break below stops the search, so later rows with
                // the same alias are ignored.
                if (currPrivateCgalsaRexsParam.DisplayValue != destSubgroupsAliasParam.Value)
                {
                    continue;
                }

                ParamData currPrivateCallTypeParam = row[privateCallTypeIndex];
                ParamData currPrivateCallIdParam = row[privateCallIdIndex];
                // Example: a matching row with type "PSTN" and ID "5551234" writes "5551234" to
                // the phone number and leaves the destination call ID untouched. A row of any
                // other type writes its ID to the call ID instead.
                if (currPrivateCallTypeParam.DisplayValue == _pstnType || currPrivateCallTypeParam.DisplayValue == _pabxType)
                {
                    //如果是PSTN或是PABX类型的，需要将个呼ID转换为电话号码
                    destSubgroupsPhoneNumberParam.Value = currPrivateCallIdParam.DisplayValue;
                }
                else
                {
                    destSubgroupsCallIdParam.Value = currPrivateCallIdParam.DisplayValue;
                }
                // The destination call type then takes the source row's private call type. After
                // that it no longer holds the table name the row was routed by.
                ParamData currPrivateCallScanGroupListParam = row[privateCallScanGroupListIndex];
                //对于另一方呼叫的类型，直接取个呼表中的个呼类型
                destCallTypeParam.Value = currPrivateCallTypeParam.DisplayValue;
                // The scan group list is copied as display text from the source column into the
                // differently named destination column.
                destSubgroupsScanGroupListParam.Value = currPrivateCallScanGroupListParam.DisplayValue;
                break;
            }
        }

        /// <summary>
        /// 转换组呼数据
        /// </summary>
        /// <param name="groupCallTable">原始数据中的组呼表</param>
        /// <param name="destRow">需要转换的集群组群数据</param>
        /// <param name="languageType">文件块数据语言类型</param>
        /// <param name="beFiltered">默认为false，当组呼被集群组群过滤时，设置为true</param>
        private void ConvertGroupCallData(TableData groupCallTable, ParamGroupInformation destRow, LanguageType languageType, ref bool beFiltered)
        {
            // An absent or empty group call table returns before any write. In that case
            // beFiltered stays false and the default ID is not applied either.
            if (null == groupCallTable || !groupCallTable.Rows.Any())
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
            //组呼表属性为“参与组”时的值
            string participant = null;
            //组呼属性为“响应组”时的值
            string response = null;
            // Participant and response are the only group attribute values that keep a destination
            // row. Their text is picked in the file data's language.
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

            ParamInformation destSubgroupsCallIdParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsCallId);
            ParamInformation destSubgroupsScanGroupListParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsScanGroupList);
            ParamInformation destSubgroupsAliasParam = destRow.ParamsData.FirstOrDefault(p => p.Name == destSubgroupsAlias);
            // A missing destination parameter returns without writing and without filtering the
            // row.
            if (null == destSubgroupsCallIdParam || null == destSubgroupsScanGroupListParam || null == destSubgroupsAliasParam)
            {
                return;
            }

            // As for private calls, positions come from the first group call row and are applied
            // to all rows.
            List<ParamData> groupCallParams = groupCallTable.Rows.FirstOrDefault();
            ParamData groupCgalsaRexsParam = groupCallParams.FirstOrDefault(p => p.Alias == groupCgalsaRexs);
            ParamData groupCallTypeParam = groupCallParams.FirstOrDefault(p => p.Alias == groupCallType);
            ParamData groupCallIdParam = groupCallParams.FirstOrDefault(p => p.Alias == groupCallId);
            ParamData groupCallScanGroupListParam = groupCallParams.FirstOrDefault(p => p.Alias == groupCallScanGroupList);
            if (null == groupCgalsaRexsParam || null == groupCallTypeParam || null == groupCallIdParam || null == groupCallScanGroupListParam)
            {
                return;
            }

            int groupCgalsaRexsIndex = groupCallParams.IndexOf(groupCgalsaRexsParam);
            int groupCallTypeIndex = groupCallParams.IndexOf(groupCallTypeParam);
            int groupCallIdIndex = groupCallParams.IndexOf(groupCallIdParam);
            int groupCallScanGroupListIndex = groupCallParams.IndexOf(groupCallScanGroupListParam);

            foreach (List<ParamData> row in groupCallTable.Rows)
            {
                // Only the first row whose alias display text equals the destination alias is
                // used. The return below ends the search.
                ParamData currGroupCgalsaRexsParam = row[groupCgalsaRexsIndex];
                if (currGroupCgalsaRexsParam.DisplayValue != destSubgroupsAliasParam.Value)
                {
                    continue;
                }

                ParamData currGroupCallTypeParam = row[groupCallTypeIndex];

                //如果取到的组呼表中的组呼类型不是“参与组”、“响应组”时，该值需要过滤，不填充
                if (currGroupCallTypeParam.DisplayValue != participant && currGroupCallTypeParam.DisplayValue != response)
                {
                    // Example: in English data, a matching row whose attribute is neither
                    // "Participant" nor "Response" sets beFiltered. Its ID and scan group list are
                    // still written below, but the caller then deletes the whole destination row.
                    beFiltered = true;
                }

                //目的联系人类型是集群组，不管组呼的联系人类型是什么都需要将联系人的ID填充过去
                destSubgroupsCallIdParam.Value = row[groupCallIdIndex].DisplayValue;
                destSubgroupsScanGroupListParam.Value = row[groupCallScanGroupListIndex].DisplayValue;
                // Returning here skips the default ID after the loop. The default is written only
                // when no group call alias matched, and such a row is kept, not filtered.
                return;
            }
            //没有找到目的联系人，需要将ID填充一个默认值
            destSubgroupsCallIdParam.Value = _groupCallIdDefaultValue;
        }
    }
}
