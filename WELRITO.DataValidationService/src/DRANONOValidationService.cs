/*
 * Flags rows in several configuration tables whose alias names a background group, and checks
 * trunking subgroup rows against the private-call, group-call and all-call entries configured
 * elsewhere in the same FileBusinessData. Each class sets the inherited BlockId in its
 * constructor, which selects its 2D table from Table2DsData. ValidationDataSource then reads
 * lookup values from flat tables in TablesData and walks every row of every sub-table. It adds or
 * removes ValidationItem entries on rows, or validation errors on single params. The classes share
 * no state, and every result is written back onto the business data passed in.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// Marks each row of the 2D table for block 25 whose alias value also appears among the
    /// background-group aliases held in block 36.
    /// </summary>
    internal class DRANONOFolderListSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Flat table that holds the background-group rows; their aliases form the lookup set.
        /// </summary>
        private readonly int _backGroundGroupBlockId = 36;

        /// <summary>
        /// Param id of the alias inside each background-group row.
        /// </summary>
        private readonly int _backGroundGroupAliaseParamId = -14;

        /// <summary>
        /// Param id of the alias inside each row of this class's own 2D table.
        /// </summary>
        private readonly int _folderListAliaseParamId = -15;

        public DRANONOFolderListSourceValidation()
        {
            // BlockId comes from the base class and is the key used to find this class's 2D table
            // in Table2DsData.
            BlockId = 25;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // The 2D table is this class's own data; the flat table supplies the background-group
            // aliases to compare against.
            var table2DInformation = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            // With either table absent there is nothing to compare, so existing flags on the rows
            // are left as they are.
            if (table2DInformation == null || tableInformation == null) return;
            // Collects the alias value of every background-group row, skipping rows without param
            // -14; for rows A, B and one with no alias this yields "A", "B".
            var uids = tableInformation.TableData.SelectMany(p => p.ParamsData.Where(q => q.Id == _backGroundGroupAliaseParamId)).Select(p => p.Value);
            // An empty background-group set also returns early, before any flag is added or
            // removed.
            if (uids == null || !uids.Any())
                return;
            // A 2D table holds several sub-tables, and each of their rows is checked on its own.
            foreach (var tableItem in table2DInformation.TablesData)
            {
                foreach (
                    var paramInformation in tableItem.TableData)
                {
                    // Only the first param with the alias id is used if a row carries more than
                    // one.
                    var param =
                        paramInformation.ParamsData.FirstOrDefault(p => p.Id == _folderListAliaseParamId);
                    // Rows without the alias param, or whose alias is not a background-group
                    // member, lose an earlier flag.
                    if (param == null || !uids.Contains(param.Value))
                    {
                        // RemoveAll clears every matching item, so a row that was flagged more
                        // than once ends up clean.
                        paramInformation.ValidationItems.RemoveAll(p => DataValidationResultType.DeleteUidInBackGroundGroup == p.Result);
                        continue;
                    }
                    // The Exists check keeps a row from gaining a second identical flag when
                    // validation runs again on unchanged data.
                    if (!paramInformation.ValidationItems.Exists(p => DataValidationResultType.DeleteUidInBackGroundGroup == p.Result))
                    {
                        var item = new ValidationItem { Result = DataValidationResultType.DeleteUidInBackGroundGroup };
                        paramInformation.ValidationItems.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the folder-list rule to the 2D table of block 584, reading the row alias from param
    /// -16 and matching it against the same background-group set from block 36.
    /// </summary>
    internal class DRANONOScanListSourceValidation : DataSourceValidationBase
    {
        private readonly int _backGroundGroupBlockId = 36;

        private readonly int _backGroundGroupAliaseParamId = -14;

        private readonly int _scanListAliaseParamId = -16;

        public DRANONOScanListSourceValidation()
        {
            // Selects the 2D table for block 584 from Table2DsData.
            BlockId = 584;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var table2DInformation = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (table2DInformation == null || tableInformation == null) return;
            // Same alias collection as the folder-list check: the values of param -14 in every row
            // of block 36.
            var uids = tableInformation.TableData.SelectMany(p => p.ParamsData.Where(q => q.Id == _backGroundGroupAliaseParamId)).Select(p => p.Value);
            if (uids == null || !uids.Any())
                return;
            foreach (var tableItem in table2DInformation.TablesData)
            {
                foreach (
                    var paramInformation in tableItem.TableData)
                {
                    var param =
                        paramInformation.ParamsData.FirstOrDefault(p => p.Id == _scanListAliaseParamId);
                    // Rows that no longer point at a background group drop an earlier
                    // DeleteUidInBackGroundGroup flag, so the flag follows the current alias
                    // value.
                    if (param == null || !uids.Contains(param.Value))
                    {
                        paramInformation.ValidationItems.RemoveAll(p => DataValidationResultType.DeleteUidInBackGroundGroup == p.Result);
                        continue;
                    }
                    // A row keeps at most one DeleteUidInBackGroundGroup item, which is added only
                    // when none is present.
                    if (!paramInformation.ValidationItems.Exists(p => DataValidationResultType.DeleteUidInBackGroundGroup == p.Result))
                    {
                        var item = new ValidationItem { Result = DataValidationResultType.DeleteUidInBackGroundGroup };
                        paramInformation.ValidationItems.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks rows of the 2D table for block 763 whose alias (param -28) matches a background-group
    /// alias, and marks them with NotEditBackGroundGroupUid.
    /// </summary>
    internal class TMOOATGListSourceValidation : DataSourceValidationBase
    {
        private readonly int _backGroundGroupBlockId = 36;

        private readonly int _backGroundGroupAliaseParamId = -14;

        private readonly int _OATGListAliaseParamId = -28;

        public TMOOATGListSourceValidation()
        {
            // Selects the 2D table for block 763 from Table2DsData.
            BlockId = 763;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var table2DInformation = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (table2DInformation == null || tableInformation == null) return;
            // Background-group aliases are read the same way as in the two checks above: param -14
            // of every row in block 36.
            var uids = tableInformation.TableData.SelectMany(p => p.ParamsData.Where(q => q.Id == _backGroundGroupAliaseParamId)).Select(p => p.Value);
            if (uids == null || !uids.Any())
                return;
            foreach (var tableItem in table2DInformation.TablesData)
            {
                foreach (
                    var paramInformation in tableItem.TableData)
                {
                    var param =
                        paramInformation.ParamsData.FirstOrDefault(p => p.Id == _OATGListAliaseParamId);
                    // Unlike the folder and scan list checks, a non-matching row is skipped
                    // without removing any earlier item.
                    if (param == null || !uids.Contains(param.Value))
                        continue;
                    if (!paramInformation.ValidationItems.Exists(p => DataValidationResultType.DeleteUidInBackGroundGroup == p.Result))
                    {
                        // The item added here carries NotEditBackGroundGroupUid, a different
                        // result type from the DeleteUidInBackGroundGroup used by the two list
                        // checks above.
                        var item = new ValidationItem { Result = DataValidationResultType.NotEditBackGroundGroupUid };
                        paramInformation.ValidationItems.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Validates each trunking subgroup row of block 545. The row's call type decides which
    /// reference list its call id and group alias are matched against. Rows that reference a
    /// missing private or group call, or a background group, are flagged with
    /// DeleteUidInBackGroundGroup. Rows with bad all-call or short-data values get
    /// InitParamDataError on the offending params.
    /// </summary>
    internal class TrunkingSubgroupSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// This class reads background-group aliases from block 617, not from block 36 as the three
        /// checks above do.
        /// </summary>
        private readonly int _backGroundGroupBlockId = 617;

        private readonly int _backGroundGroupAliaseParamId = -14;

        /// <summary>
        /// Param ids of the call type, call id, phone number and group alias within a subgroup row.
        /// </summary>
        private readonly int _subgroupCallTypeParamId = 278;

        private readonly int _subgroupCallIdParamId = 277;

        private readonly int _subgroupPhoneNumParamId = 2830;

        private readonly int _subgroupGroupAliaseParamId = -11;

        /// <summary>
        /// Private-call rows are turned into keys with the same format the subgroup rows use, so
        /// the two can be compared as strings.
        /// </summary>
        private readonly int _privateCallBlockId = 546;

        private readonly int _privateCallTypeParamId = 280;

        private readonly int _privateCallIdParamId = 283;

        private readonly int _privateCallPhoneNumParamId = 1644;

        private readonly int _privateCgalsaRexseParamId = 279;

        /// <summary>
        /// Group-call rows supply the call id and alias used to build "id-alias" keys.
        /// </summary>
        private readonly int _groupCallBlockId = 547;

        private readonly int _groupCallIdParamId = 291;

        private readonly int _groupCgalsaRexseParamId = 284;

        public TrunkingSubgroupSourceValidation()
        {
            BlockId = 545;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            var table2DInformation = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            if (table2DInformation == null)
                return;
            // Any of the four lookup lists is null only when its source table is absent. The
            // all-call list is never null, but is empty for languages other than zh-CN and en-US.
            var privateCallList = GetPrivateCallUids(businessData);
            var grouppCallList = GetGroupCallUids(businessData);
            var backGroundGroupList = GetBackGroundGroupUids(businessData);
            var allCalllist = GetAllCallUids(businessData);
            // If a source table is missing, the row-level validation for every row is skipped.
            if (privateCallList == null || grouppCallList == null || backGroundGroupList == null || allCalllist == null)
                return;
            foreach (
                var tableItem in table2DInformation.TablesData)
            {
                foreach (
                    var paramInformation in tableItem.TableData)
                {
                    // Earlier flags are cleared first, so after this pass a row carries the flag
                    // only if it still fails the check below.
                    paramInformation.ValidationItems.RemoveAll(p => DataValidationResultType.DeleteUidInBackGroundGroup == p.Result);
                    var callTypeParam = paramInformation.GetParamInformation(_subgroupCallTypeParamId);
                    var paramId = paramInformation.GetParamInformation(_subgroupCallIdParamId);
                    var phoneParam = paramInformation.GetParamInformation(_subgroupPhoneNumParamId);
                    var groupAliseParam = paramInformation.GetParamInformation(_subgroupGroupAliaseParamId);
                    // All four params are needed to build a key; the loop ends at the first row
                    // that lacks one.
                    if (callTypeParam == null || paramId == null || phoneParam == null || groupAliseParam == null)
                        break;
                    // Stale InitParamDataError marks from an earlier run are removed before the
                    // row is rechecked, so each error below reflects only the current values.
                    callTypeParam.ValidationResult.RemoveValidationError(DataValidationResultType.InitParamDataError);
                    paramId.ValidationResult.RemoveValidationError(DataValidationResultType.InitParamDataError);
                    phoneParam.ValidationResult.RemoveValidationError(DataValidationResultType.InitParamDataError);
                    groupAliseParam.ValidationResult.RemoveValidationError(DataValidationResultType.InitParamDataError);
                    // The call-type text is mapped to a DialIdType according to the terminal
                    // language. An unrecognised label is flagged on the call-type param and the
                    // row gets no further checks.
                    var callType = GetCallType(businessData, callTypeParam);
                    if (!callType.HasValue)
                    {
                        callTypeParam.ValidationResult.AddValidationError(DataValidationResultType.InitParamDataError);
                        continue;
                    }
                    string uid = null;
                    List<string> list = null;
                    if (callType.Value == WELRITO.Data.DialService.DialIdType.UserVisible)
                    {
                        // The key matches GetPrivateCallUids, for example call type "Private
                        // Call", id "1001", alias "A" gives "Private Call-1001-A".
                        uid = callTypeParam.Value + "-" + paramId.Value + "-" + groupAliseParam.Value;
                        list = privateCallList;
                    }
                    else if (WELRITO.Data.DialService.DialIdType.Pstn == callType.Value ||
                             WELRITO.Data.DialService.DialIdType.PabxPstn == callType.Value)
                    {
                        // PSTN and PABX keys use the phone number instead of the id, with a double
                        // dash, so "PSTN", "123" and alias "A" give "PSTN--123-A".
                        uid = callTypeParam.Value + "--" + phoneParam.Value + "-" + groupAliseParam.Value;
                        list = privateCallList;
                    }
                    else if (WELRITO.Data.DialService.DialIdType.Group == callType.Value)
                    {
                        // Group keys omit the call type: id "2001" and alias "G" give "2001-G",
                        // matching the keys built by GetGroupCallUids.
                        uid = paramId.Value + "-" + groupAliseParam.Value;
                        list = grouppCallList;
                    }
                    else if (WELRITO.Data.DialService.DialIdType.All == callType.Value)
                    {
                        // An all-call row is valid only when its id is one of the fixed all-call
                        // labels and its alias equals that id; it is never compared against the
                        // private or group call lists.
                        if (!allCalllist.Contains(paramId.Value))
                        {
                            paramId.ValidationResult.AddValidationError(DataValidationResultType.InitParamDataError);
                            // When the id is not a known label, the alias is also flagged unless
                            // it is itself a known label.
                            if (!allCalllist.Contains(groupAliseParam.Value))
                            {
                                groupAliseParam.ValidationResult.AddValidationError(
                                    DataValidationResultType.InitParamDataError);
                            }
                        }
                        else
                        {
                            // A known label passes only if the alias repeats it exactly. Any other
                            // alias, even another valid label, is flagged.
                            if (groupAliseParam.Value == paramId.Value)
                                continue;
                            groupAliseParam.ValidationResult.AddValidationError(
                                DataValidationResultType.InitParamDataError);
                        }
                        // All-call rows never receive DeleteUidInBackGroundGroup, because the
                        // final check below is not reached.
                        continue;
                    }
                    else if (WELRITO.Data.DialService.DialIdType.ShortData == callType.Value)
                    {
                        // For short-data rows under zh-CN or en-US, the id must be that language's
                        // short-data call-type label; otherwise the id is flagged, and the alias
                        // too if it is not an all-call label.
                        if ("zh-CN" == businessData.TerminalData.Language && "个人ID" != paramId.Value)
                        {
                            paramId.ValidationResult.AddValidationError(DataValidationResultType.InitParamDataError);
                            if (!allCalllist.Contains(groupAliseParam.Value))
                            {
                                groupAliseParam.ValidationResult.AddValidationError(DataValidationResultType.InitParamDataError);
                            }
                        }
                        else if ("en-US" == businessData.TerminalData.Language && "Radio ID" != paramId.Value)
                        {
                            paramId.ValidationResult.AddValidationError(DataValidationResultType.InitParamDataError);
                            if (!allCalllist.Contains(groupAliseParam.Value))
                            {
                                groupAliseParam.ValidationResult.AddValidationError(
                                    DataValidationResultType.InitParamDataError);
                            }
                        }
                        else
                        {
                            // This branch is also reached for languages other than zh-CN and
                            // en-US. In every case the row passes only when the alias equals the
                            // id.
                            if (groupAliseParam.Value == paramId.Value)
                                continue;
                            groupAliseParam.ValidationResult.AddValidationError(
                                DataValidationResultType.InitParamDataError);
                        }
                        continue;
                    }
                    // A row is flagged when its alias is itself a background-group alias, or when
                    // its key has no counterpart in the private or group call list chosen above.
                    if (uid == null || list == null || backGroundGroupList.Contains(groupAliseParam.Value) || !list.Contains(uid))
                    {
                        var item = new ValidationItem { Result = DataValidationResultType.DeleteUidInBackGroundGroup };
                        paramInformation.ValidationItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the call-type text to a DialIdType using the zh-CN or en-US label set. The match is
        /// exact and case-sensitive, and unmatched text or any other language yields null.
        /// </summary>
        private WELRITO.Data.DialService.DialIdType? GetCallType(FileBusinessData businessData,
           ParamInformation callTypeParam)
        {
            // Null inputs give null, which callers treat the same as an unknown call type.
            if (businessData == null || callTypeParam == null)
                return null;
            WELRITO.Data.DialService.DialIdType? callType = null;
            // Only PSTN and PABX share a spelling across both languages. Every other label exists
            // in one language only, so a value entered under one language is not recognised under
            // the other.
            if ("zh-CN" == businessData.TerminalData.Language)
            {
                if (callTypeParam.Value.Equals("个呼"))
                    callType = WELRITO.Data.DialService.DialIdType.UserVisible;
                else if (callTypeParam.Value.Equals("组呼"))
                    callType = WELRITO.Data.DialService.DialIdType.Group;
                else if (callTypeParam.Value.Equals("PSTN"))
                    callType = WELRITO.Data.DialService.DialIdType.Pstn;
                else if (callTypeParam.Value.Equals("PABX"))
                    callType = WELRITO.Data.DialService.DialIdType.PabxPstn;
                else if (callTypeParam.Value.Equals("全呼"))
                    callType = WELRITO.Data.DialService.DialIdType.All;
                else if (callTypeParam.Value.Equals("个人ID"))
                    callType = WELRITO.Data.DialService.DialIdType.ShortData;
            }
            else if ("en-US" == businessData.TerminalData.Language)
            {
                if (callTypeParam.Value.Equals("Private Call"))
                    callType = WELRITO.Data.DialService.DialIdType.UserVisible;
                else if (callTypeParam.Value.Equals("Group Call"))
                    callType = WELRITO.Data.DialService.DialIdType.Group;
                else if (callTypeParam.Value.Equals("PSTN"))
                    callType = WELRITO.Data.DialService.DialIdType.Pstn;
                else if (callTypeParam.Value.Equals("PABX"))
                    callType = WELRITO.Data.DialService.DialIdType.PabxPstn;
                else if (callTypeParam.Value.Equals("All Call"))
                    callType = WELRITO.Data.DialService.DialIdType.All;
                else if (callTypeParam.Value.Equals("Radio ID"))
                    callType = WELRITO.Data.DialService.DialIdType.ShortData;
            }
            // The value is null when no label matched.
            return callType;
        }

        /// <summary>
        /// Builds the comparison keys for every private-call row in block 546, using the same
        /// format as the subgroup check. Returns null only when that table is absent.
        /// </summary>
        private List<string> GetPrivateCallUids(FileBusinessData businessData)
        {
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _privateCallBlockId);
            if (tableInformation == null)
                return null;
            var uidList = new List<string>();
            foreach (var paramGroupInformation in tableInformation.TableData)
            {
                var callTypeParam = paramGroupInformation.GetParamInformation(_privateCallTypeParamId);
                var paramId = paramGroupInformation.GetParamInformation(_privateCallIdParamId);
                var phoneParam = paramGroupInformation.GetParamInformation(_privateCallPhoneNumParamId);
                var aliseParam = paramGroupInformation.GetParamInformation(_privateCgalsaRexseParamId);
                // A row without all four params ends the scan, so keys are built only from the
                // rows before it.
                if (callTypeParam == null || paramId == null || phoneParam == null || aliseParam == null)
                    break;
                var callType = GetCallType(businessData, callTypeParam);
                if (!callType.HasValue)
                    continue;
                // Rows of group, all-call or short-data type, or with an unrecognised type,
                // contribute no key.
                if (callType.Value == WELRITO.Data.DialService.DialIdType.UserVisible)
                {
                    string uid = callTypeParam.Value + "-" + paramId.Value + "-" + aliseParam.Value;
                    uidList.Add(uid);
                }
                else if (WELRITO.Data.DialService.DialIdType.Pstn == callType.Value ||
                         WELRITO.Data.DialService.DialIdType.PabxPstn == callType.Value)
                {
                    // A PSTN or PABX key uses the phone number and a double dash; for example
                    // "PABX", "200", "B" becomes "PABX--200-B".
                    string uid = callTypeParam.Value + "--" + phoneParam.Value + "-" + aliseParam.Value;
                    uidList.Add(uid);
                }
            }
            return uidList;
        }

        /// <summary>
        /// Builds "id-alias" keys from the group-call rows of block 547; it returns null only when
        /// that table is absent.
        /// </summary>
        private List<string> GetGroupCallUids(FileBusinessData businessData)
        {
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _groupCallBlockId);
            if (tableInformation == null)
                return null;
            var uidList = new List<string>();
            foreach (var paramGroupInformation in tableInformation.TableData)
            {
                var paramId = paramGroupInformation.GetParamInformation(_groupCallIdParamId);
                var aliseParam = paramGroupInformation.GetParamInformation(_groupCgalsaRexseParamId);
                if (paramId == null || aliseParam == null)
                    break;
                // Duplicate rows give duplicate keys, which is harmless because the list is only
                // searched with Contains.
                string uid = paramId.Value + "-" + aliseParam.Value;
                uidList.Add(uid);
            }
            return uidList;
        }

        /// <summary>
        /// Returns the alias value of every background-group row in block 617, or null when that
        /// table is missing.
        /// </summary>
        private List<string> GetBackGroundGroupUids(FileBusinessData businessData)
        {
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (tableInformation == null)
                return null;
            var uids = tableInformation.TableData.SelectMany(p => p.ParamsData.Where(q => q.Id == _backGroundGroupAliaseParamId)).Select(p => p.Value);
            // SelectMany never returns null, so in practice only the table lookup above can make
            // this method return null.
            if (uids == null)
                return null;
            return uids.ToList();
        }

        /// <summary>
        /// Returns the fixed all-call labels for the terminal language: 14 entries each for zh-CN
        /// and en-US, ten of them numbered prefix variants 0 to 9.
        /// </summary>
        private List<string> GetAllCallUids(FileBusinessData businessData)
        {
            List<string> uidList = new List<string>();
            // The label text must match what the subgroup rows store, since rows are checked
            // against this list by exact string comparison.
            if ("zh-CN" == businessData.TerminalData.Language)
            {
                uidList.Add("基站全呼");
                uidList.Add("本地全呼");
                uidList.Add("全网全呼");
                uidList.Add("地域全呼");
                uidList.Add("前缀全呼0");
                uidList.Add("前缀全呼1");
                uidList.Add("前缀全呼2");
                uidList.Add("前缀全呼3");
                uidList.Add("前缀全呼4");
                uidList.Add("前缀全呼5");
                uidList.Add("前缀全呼6");
                uidList.Add("前缀全呼7");
                uidList.Add("前缀全呼8");
                uidList.Add("前缀全呼9");
            }
            else if ("en-US" == businessData.TerminalData.Language)
            {
                uidList.Add("All Call in Station");
                uidList.Add("All Call in Area");
                uidList.Add("All Call in System");
                uidList.Add("All Call in Region");
                uidList.Add("All Call in Prefix0");
                uidList.Add("All Call in Prefix1");
                uidList.Add("All Call in Prefix2");
                uidList.Add("All Call in Prefix3");
                uidList.Add("All Call in Prefix4");
                uidList.Add("All Call in Prefix5");
                uidList.Add("All Call in Prefix6");
                uidList.Add("All Call in Prefix7");
                uidList.Add("All Call in Prefix8");
                uidList.Add("All Call in Prefix9");
            }
            // Any other language returns an empty list rather than null. As a result, every
            // all-call row's id fails the known-label check in ValidationDataSource.
            return uidList;
        }
    }
}
