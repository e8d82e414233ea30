/*
 * Checks each row of the two-dimensional trunking-subgroup block 545 against the private-call
 * block 546, the group-call block 547, the background-group block 617 and a fixed per-language
 * list of all-call names. Helper methods first build lookup lists from those sources, and the
 * method returns unchanged if the 546, 547 or 617 table is missing. For each row, the call type
 * text is mapped through the terminal language to a DialIdType, and that type decides which key is
 * built and which list it is checked against. Private, PSTN, PABX and Group mismatches are flagged
 * on the row itself, while all-call and radio-ID mismatches are flagged on the individual
 * parameters. Old NotFindSourceData marks are cleared first, so each run reflects only the current
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.DialService;
using WELRITO.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class TrunkingSubgroupSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// This validator reads background-group aliases from block 617, not from block 36 like the
        /// list validators.
        /// </summary>
        readonly int _backGroundGroupBlockId = 617;
        readonly int _backGroundGroupAliaseParamId = -14;
        readonly int _subgroupCallTypeParamId = 278;
        readonly int _subgroupCallIdParamId = 277;
        readonly int _subgroupPhoneNumParamId = 2830;
        readonly int _subgroupGroupAliaseParamId = -11;

        /// <summary>
        /// Parameter ids in block 546 that mirror the subgroup's call type, call id, phone number
        /// and alias, so keys built from both sides line up.
        /// </summary>
        readonly int _privateCallBlockId = 546;
        readonly int _privateCallTypeParamId = 280;
        readonly int _privateCallIdParamId = 283;
        readonly int _privateCallPhoneNumParamId = 1644;
        readonly int _privateCgalsaRexseParamId = 279;

        readonly int _groupCallBlockId = 547;
        readonly int _groupCallIdParamId = 291;
        readonly int _groupCgalsaRexseParamId = 284;

        public TrunkingSubgroupSourceValidation()
        {
            BlockId = 545;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // Block 545 is read from Table2DsData, while the three source tables come from
            // TablesData.
            var tableInformation = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            if (tableInformation == null) return;

            var privateCallUids = GetPrivateCallUids(businessData);
            var groupCallUids = GetGroupCallUids(businessData);
            var backGroundGroups =  GetBackGroundGroupUids(businessData);
            var allCallAliseUids=  GetAllCallUids(businessData);            
            // The all-call list is always a new list, so only a missing 546, 547 or 617 table can
            // stop validation here.
            if (privateCallUids == null || groupCallUids == null || backGroundGroups == null || allCallAliseUids == null) return;
            
            foreach (var table in tableInformation.TablesData)
            {
                foreach (var paramGroup in table.TableData)
                {
                    // Row-level flags are removed before any parameter lookup, so every visited
                    // row starts clean.
                    paramGroup.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.NotFindSourceData);

                    var callTypeParam = paramGroup.GetParamInformation(_subgroupCallTypeParamId);
                    var callIdParam = paramGroup.GetParamInformation(_subgroupCallIdParamId);
                    var phoneNumParam = paramGroup.GetParamInformation(_subgroupPhoneNumParamId);
                    var groupAliasParam = paramGroup.GetParamInformation(_subgroupGroupAliaseParamId);

                    if (callTypeParam == null || callIdParam == null || phoneNumParam == null) break;
                    if (groupAliasParam == null) break;

                    // Parameter-level flags are cleared after the null checks, because each of the
                    // four parameters is known to exist at this point.
                    callTypeParam.ValidationResult.RemoveValidationError(DataValidationResultType.NotFindSourceData);
                    callIdParam.ValidationResult.RemoveValidationError(DataValidationResultType.NotFindSourceData);
                    phoneNumParam.ValidationResult.RemoveValidationError(DataValidationResultType.NotFindSourceData);
                    groupAliasParam.ValidationResult.RemoveValidationError(DataValidationResultType.NotFindSourceData);

                    // Returns null for an unrecognised label or a language other than zh-CN and
                    // en-US. Such rows are flagged only on the call-type parameter.
                    var callType = GetCallType(businessData, callTypeParam);

                    if (callType == null)
                    {
                        callTypeParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                        continue;
                    }

                    string combineValue = null;
                    List<string> combineValues = null;

                    // Private keys join type, call id and alias with single hyphens. For example,
                    // "Private Call", "1001" and "G1" give "Private Call-1001-G1".
                    if (callType == DialIdType.Private)
                    {
                        combineValue = string.Format("{0}-{1}-{2}", callTypeParam.Value, callIdParam.Value, groupAliasParam.Value);
                        combineValues = privateCallUids;
                    }
                    else if (DialIdType.PSTN == callType || DialIdType.PABX == callType)
                    {
                        // The double hyphen stands in for the unused call-id slot. For example,
                        // "PSTN", "800" and "G1" give "PSTN--800-G1". This format cannot equal a
                        // private key that has a non-empty call id. Both kinds are looked up in
                        // the block-546 list.
                        combineValue = string.Format("{0}--{1}-{2}", callTypeParam.Value, phoneNumParam.Value, groupAliasParam.Value);
                        combineValues = privateCallUids;
                    }
                    else if (DialIdType.Group == callType)
                    {
                        // Group keys leave out the type. For example, call id "2001" and alias
                        // "G1" give "2001-G1", matched against block 547.
                        combineValue = string.Format("{0}-{1}", callIdParam.Value, groupAliasParam.Value);
                        combineValues = groupCallUids;
                    }
                    else if (DialIdType.NormalAll == callType)
                    {
                        // An all-call row must name one of the fixed all-call entries. If it does
                        // not, the call id is flagged, and the alias is flagged too when it is
                        // also not such an entry.
                        if (!allCallAliseUids.Contains(callIdParam.Value))
                        {
                            callIdParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                            if (!allCallAliseUids.Contains(groupAliasParam.Value))
                                groupAliasParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                        }
                        else
                        {
                            // With a valid all-call name, the alias must repeat the call id
                            // exactly.
                            if (groupAliasParam.Value != callIdParam.Value)
                                groupAliasParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                        }
                        // All-call rows never reach the row-level check below. Their results live
                        // only on the parameters.
                        continue;
                    }
                    else if(DialIdType.RadioIDGroup == callType)
                    {
                        // A radio-ID row expects the call id to hold the language's radio-ID
                        // label. When it does not, the call id is flagged, and the alias is
                        // flagged unless it is an all-call name. For any other language the code
                        // goes to the else branch and compares alias with call id.
                        if(businessData.TerminalData.Language == "zh-CN" && callIdParam.Value != "个人ID")
                        {
                            callIdParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                            if (!allCallAliseUids.Contains(groupAliasParam.Value))
                                groupAliasParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                        }
                        else if(businessData.TerminalData.Language == "en-US" && callIdParam.Value != "Radio ID")
                        {
                            callIdParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                            if (!allCallAliseUids.Contains(groupAliasParam.Value))
                                groupAliasParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                        }
                        else
                        {
                            if (groupAliasParam.Value != callIdParam.Value)
                                groupAliasParam.ValidationResult.AddValidationError(DataValidationResultType.NotFindSourceData);
                        }
                        continue;
                    }
                    // A Private, PSTN, PABX or Group row is flagged once when its alias is a
                    // background group or its key is absent from the chosen source list. A
                    // matching key is not enough if the alias is in block 617.
                    if (combineValue == null || combineValues == null || backGroundGroups.Contains(groupAliasParam.Value) || !combineValues.Contains(combineValue))
                    {
                        var validationItem = new ValidationItem();
                        validationItem.Result = DataValidationResultType.NotFindSourceData;
                        paramGroup.ValidationItems.Add(validationItem);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the call type text to a DialIdType by exact match in a table chosen by the terminal
        /// language. Both tables carry the same six types, and PSTN and PABX use the same text in
        /// both languages.
        /// </summary>
        DialIdType? GetCallType(FileBusinessData businessData, ParamInformation callTypeParam)
        {
            if (businessData == null || callTypeParam == null) return null;

            DialIdType? callType = null;

            if (businessData.TerminalData.Language == "zh-CN")
            {
                if (callTypeParam.Value.Equals("个呼"))
                {
                    callType = DialIdType.Private;
                }
                else if (callTypeParam.Value.Equals("组呼"))
                {
                    callType = DialIdType.Group;
                }
                else if (callTypeParam.Value.Equals("PSTN"))
                {
                    callType = DialIdType.PSTN;
                }
                else if (callTypeParam.Value.Equals("PABX"))
                {
                    callType = DialIdType.PABX;
                }
                else if (callTypeParam.Value.Equals("全呼"))
                {
                    callType = DialIdType.NormalAll;
                }
                else if (callTypeParam.Value.Equals("个人ID"))
                {
                    callType = DialIdType.RadioIDGroup;
                }
            }
            else if (businessData.TerminalData.Language == "en-US")
            {
                if (callTypeParam.Value.Equals("Private Call"))
                {
                    callType = DialIdType.Private;
                }
                else if (callTypeParam.Value.Equals("Group Call"))
                {
                    callType = DialIdType.Group;
                }
                else if (callTypeParam.Value.Equals("PSTN"))
                {
                    callType = DialIdType.PSTN;
                }
                else if (callTypeParam.Value.Equals("PABX"))
                {
                    callType = DialIdType.PABX;
                }
                else if (callTypeParam.Value.Equals("All Call"))
                {
                    callType = DialIdType.NormalAll;
                }
                else if (callTypeParam.Value.Equals("Radio ID"))
                {
                    callType = DialIdType.RadioIDGroup;
                }
            }
            return callType;
        }

        /// <summary>
        /// Builds keys from block 546 in the same two formats used for block 545 rows, so a
        /// subgroup row matches only when type, number or id, and alias all agree. Rows of any
        /// other call type add nothing. An empty table yields an empty list, not null.
        /// </summary>
        List<string> GetPrivateCallUids(FileBusinessData businessData)
        {
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _privateCallBlockId);
            if (tableInformation == null) return null;

            var combineValues = new List<string>();

            foreach (var paramGroup in tableInformation.TableData)
            {
                var callTypeParam = paramGroup.GetParamInformation(_privateCallTypeParamId);
                var callIdParam = paramGroup.GetParamInformation(_privateCallIdParamId);
                var phoneNumParam = paramGroup.GetParamInformation(_privateCallPhoneNumParamId);
                var groupAliasParam = paramGroup.GetParamInformation(_privateCgalsaRexseParamId);

                if (callTypeParam == null || callIdParam == null || phoneNumParam == null) break;
                if (groupAliasParam == null) break;

                var callType = GetCallType(businessData, callTypeParam);
                if (callType.HasValue)
                {
                    if (callType == DialIdType.Private)
                    {
                        var combineValue = string.Format("{0}-{1}-{2}", callTypeParam.Value, callIdParam.Value, groupAliasParam.Value);
                        combineValues.Add(combineValue);
                    }
                    else if (DialIdType.PSTN == callType || DialIdType.PABX == callType)
                    {
                        var combineValue = string.Format("{0}--{1}-{2}", callTypeParam.Value, phoneNumParam.Value, groupAliasParam.Value);
                        combineValues.Add(combineValue);
                    }
                }
            }

            return combineValues;
        }

        /// <summary>
        /// Builds "callId-alias" keys from every row of block 547. No call-type filter is applied,
        /// unlike the private-call list.
        /// </summary>
        List<string> GetGroupCallUids(FileBusinessData businessData)
        {
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _groupCallBlockId);
            if (tableInformation == null) return null;

            var combineValues = new List<string>();

            foreach (var paramGroup in tableInformation.TableData)
            {
                var callIdParam = paramGroup.GetParamInformation(_groupCallIdParamId);
                var groupAliasParam = paramGroup.GetParamInformation(_groupCgalsaRexseParamId);

                if (callIdParam == null) break;
                if (groupAliasParam == null) break;

                var combineValue = string.Format("{0}-{1}", callIdParam.Value, groupAliasParam.Value);
                combineValues.Add(combineValue);
            }
            return combineValues;
        }

        /// <summary>
        /// Collects every -14 alias in block 617, duplicates included. The list is used only for
        /// membership tests.
        /// </summary>
        List<string> GetBackGroundGroupUids(FileBusinessData businessData)
        {
            var tableInformation = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (tableInformation == null) return null;

            var combineValues =
                tableInformation.TableData.SelectMany(
                    p => p.ParamsData.Where(q => q.Id == _backGroundGroupAliaseParamId)).Select(p => p.Value);
            if (combineValues == null) return null;
            return combineValues.ToList();
        }

        /// <summary>
        /// Returns the fixed all-call names for zh-CN or en-US, the only names an all-call row may
        /// use. Any other language gets an empty list. With that list, every all-call check fails,
        /// while radio-ID rows only have their alias compared with the call id.
        /// </summary>
        List<string> GetAllCallUids(FileBusinessData businessData)
        {
            List<string> combineValues = new List<string> ();

            // The zh-CN and en-US lists hold 14 entries each, in matching order: four general
            // names, then ten numbered prefix names from 0 to 9.
            if (businessData.TerminalData.Language == "zh-CN")
            {
                combineValues.Add("基站全呼");
                combineValues.Add("本地全呼");
                combineValues.Add("全网全呼");
                combineValues.Add("地域全呼");
                combineValues.Add("前缀全呼0");
                combineValues.Add("前缀全呼1");
                combineValues.Add("前缀全呼2");
                combineValues.Add("前缀全呼3");
                combineValues.Add("前缀全呼4");
                combineValues.Add("前缀全呼5");
                combineValues.Add("前缀全呼6");
                combineValues.Add("前缀全呼7");
                combineValues.Add("前缀全呼8");
                combineValues.Add("前缀全呼9");
            }
            else if (businessData.TerminalData.Language == "en-US")
            {
                combineValues.Add("All Call in Station");
                combineValues.Add("All Call in Area");
                combineValues.Add("All Call in System");
                combineValues.Add("All Call in Region");
                combineValues.Add("All Call in Prefix0");
                combineValues.Add("All Call in Prefix1");
                combineValues.Add("All Call in Prefix2");
                combineValues.Add("All Call in Prefix3");
                combineValues.Add("All Call in Prefix4");
                combineValues.Add("All Call in Prefix5");
                combineValues.Add("All Call in Prefix6");
                combineValues.Add("All Call in Prefix7");
                combineValues.Add("All Call in Prefix8");
                combineValues.Add("All Call in Prefix9");
            }

            return combineValues;
        }
    }
}
