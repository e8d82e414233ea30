/*
 * Keeps dial-id parameters of a template consistent with the active dial rule, MPT1343 or CPSX.
 * Each update method finds its block through BlockDataFactory and asks QueryMPT1343Scheme or
 * QueryCPSXScheme whether a parameter's value belongs to the current scheme. Values that fail are
 * replaced by the scheme's first dial id or by a fixed default, and rows that fail are deleted.
 * Deletions and row replacements go through ComplexLinkService.TryAppliedLink.
 * SetDialParamAidedInfo is the shared step that stamps rule type, id type, UI type and lookup
 * delegates on a parameter, and most methods call it before writing a value. Apart from the lazily
 * built singleton, the class holds only its default strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DBService.Common.EnumsDefine;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.Special;

namespace WELRITO.ComplexRule.Helpers
{
    /// <summary>
    /// Reached only through Instance; the private constructor blocks creation from outside.
    /// </summary>
    internal class MPTRuleHelper
    {
        #region MPT1343调度制
        /// <summary>
        /// Built on the first read of Instance and reused for every later call.
        /// </summary>
        private static MPTRuleHelper _instance;
        //MPT方案块管理
        private const int _MPT1343SchemeBlockId = 732;
        /// <summary>
        /// Parameter id read from MPT1343 scheme rows; UpdateRadioId and UpdateOwnFleetGroupNumber
        /// both take fleet numbers from it.
        /// </summary>
        private const int _MPT1343Scheme_FleetNumber = 3033;
        private const int _MPT1343Scheme_BaseID = 3034;
        /// <summary>
        /// Parameter id of the scheme row value that UpdateRadioId appends after the fleet number.
        /// </summary>
        private const int _MPT1343Scheme_StartNumber = 3035;
        private const int _MPT1343Scheme_FleetLength = 3036;
        private const int _MPT1343Scheme_CallType = 3037;
        private const int _MPT1343Scheme_FleetSize = 3039;

        //自身Id
        private const int _MPTRadioId = 2978;
        private const int _MPTEmergencyId = 3848;
        /// <summary>
        /// Id that UpdateGreateId searches for among the passed parameters.
        /// </summary>
        private const int _MPTGatewayId = 3597;

        //群号，自组合群组一编号
        private const int _MPTGroupFleetNum = 2983;

        #endregion

        #region CPSX调度制
        /// <summary>
        /// Fallback written by UpdateRadioId when the radio id fails the CPSX scheme check.
        /// </summary>
        private string _defaultCpsxRaidoId = "20020200";
        /// <summary>
        /// CPSX fallback for private-number parameters, used by UpdateEmergencyCallId and
        /// UpdateGreateId.
        /// </summary>
        private string _defaultCpsxPrivateContactId = "20020201";
        /// <summary>
        /// Prefix of a rebuilt MPT1343 radio id: with fleet number "12" and start number "34",
        /// UpdateRadioId writes "200" + "12" + "34" = "2001234".
        /// </summary>
        private string _defaultNpUiValue = "200";
        /// <summary>
        /// CPSX fallback for group-number emergency parameters in UpdateEmergencyCallId.
        /// </summary>
        private string _defaultCpsxGroupContactId = "20020901";
        private string _defaultPSTNIdUiValue = "00000000";
        private string _defaultPABXIdUiValue = "1000";
        /// <summary>
        /// Default phone value for parameters whose DialIdType is PstnNo, and the value forced on
        /// phone parameters in sub-group rows and contact templates.
        /// </summary>
        private string _defaultPSTNPhoneUiValue = "0";
        /// <summary>
        /// Default phone value chosen whenever the phone parameter's DialIdType is not PstnNo, for
        /// example PabxNo.
        /// </summary>
        private string _defaultPABXPhoneUiValue = "0";
        #endregion CPSX调度制

        #region 本系统通用
        #region 私呼参数Id

        //当个人私呼时才处理
        private const int _MptPrivateCallBlockId = 723;
        /// <summary>
        /// Type, contact id and phone number parameter ids inside the private call block's row
        /// template, read by UpdatePrivateCallTemplate.
        /// </summary>
        private const int _MptPrivateCallType = 2969;
        private const int _MptPrivateCallId = 2971;
        private const int _MptPrivateCallPhoneNum = 2972;

        #endregion

        #region 组呼参数Id

        /// <summary>
        /// UpdateGroupCallTemplate leaves the row template editable only when it is handed this
        /// block id.
        /// </summary>
        private const int _MptGroupCallBlockId = 724;
        private const int _MptGroupCgalsaRexs = 2973;
        private const int _MptGroupCallId = 2974;

        #endregion

        #region 电话联系人(会议联系人) 格式：#联系人ID+联系人类型+电话号码#
        /// <summary>
        /// Contact id, contact type and phone number parameter ids inside the sub-group 2D table
        /// template.
        /// </summary>
        const int _MptSubGroupContactId = 2964;
        const int _MptSubGroupContactType = 2965;
        const int _MptSubGroupPhoneNumId = 2967;
        #endregion

        /// <summary>
        /// Block looked up by UpdateSubGroupTemplate.
        /// </summary>
        private const int _MptSubGroupBlockId = 722;

        #endregion 本系统通用
        private MPTRuleHelper() { }

        public static MPTRuleHelper Instance
        {
            get
            {
                // Created lazily with no locking.
                if (_instance == null)
                {
                    _instance = new MPTRuleHelper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 设置辅助信息
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="dialIdType"></param>
        /// <param name="paramBase"></param>
        public void SetDialParamAidedInfo(DialRuleType ruleType, DialIdType dialIdType, ParamBase paramBase)
        {
            // A null parameter is ignored, so callers may pass the result of GetParamByParamId
            // without checking it.
            if (paramBase == null)
            {
                return;
            }

            paramBase.DialRuleType = ruleType;
            paramBase.DialIdType = dialIdType;
            // Only group numbers get a fixed enumerated range, taken from every group value of the
            // rule; all other id types become multi-option inputs without a range.
            if (dialIdType == DialIdType.GroupNo)
            {
                paramBase.SetRange(MptCommonData.Instance.GetAllCgalsaRexs(ruleType));
                paramBase.SetUiType(ParamUiType.Enumerate);
            }
            else
            {
                paramBase.SetUiType(ParamUiType.MultipleOpitons);
            }
            // All three delegates are set whatever the rule, so the parameter can consult either
            // scheme; any delegates set earlier are overwritten.
            paramBase.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
            paramBase.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
            paramBase.DialIdIsUseable = QueryMPT1343Scheme.Instance.DialIdIsUsable;  //处理条件表达式
        }

        /// <summary>
        /// 更新通道ID
        /// </summary>
        /// <param name="template"></param>
        /// <param name="ID"></param>
        public void UpdateGateWayID(TemplateBase template, ParamBase ID)
        {
            if (ID == null)
            {
                return;
            }

            //如果是没有方案可选的话，不置为第一个
            var isInScheme = QueryMPT1343Scheme.Instance.IsInSchemePlan(ID.UiValue, ID.DialIdType);
            if (isInScheme)
            {
                return;
            }

            // When the scheme offers no first id (null or empty), the invalid value is left in
            // place rather than cleared.
            var firstGatewayId = QueryMPT1343Scheme.Instance.GetFirstDialId(ID.DialIdType);
            if (!string.IsNullOrEmpty(firstGatewayId))
            {
                ID.SetUIValue(firstGatewayId, false);
            }
        }

        /// <summary>
        /// 更新紧急呼叫ID
        /// </summary>
        /// <param name="template"></param>
        /// <param name="dialType"></param>
        /// <param name="ID"></param>
        public void UpdateEmergyID(TemplateBase template, DialIdType dialType, ParamBase ID)
        {
            if (ID == null)
            {
                return;
            }

            //如果是没有方案可选的话，不置为第一个
            var isInScheme = QueryMPT1343Scheme.Instance.IsInSchemePlan(ID.UiValue, dialType);
            if (isInScheme)
            {
                return;
            }

            var firstEmergyId = QueryMPT1343Scheme.Instance.GetFirstDialId(dialType);
            if (!string.IsNullOrEmpty(firstEmergyId))
            {
                ID.SetUIValue(firstEmergyId, false);
            }
        }

        /// <summary>
        /// 更新MPT1343联系人
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="paramId"></param>
        public void UpdateMPT1343Contact(TemplateBase template, int blockId, int paramId)
        {
            // Returns without changes when the block or its flat table is missing.
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (block == null || block.Table == null)
            {
                return;
            }

            var invalidRowItems = block.Table.RowParams.Where(x =>
            {
                var p = x.GetParamByParamId(paramId);
                return !QueryMPT1343Scheme.Instance.IsInSchemePlan(p.UiValue, p.DialIdType);
            });
            // Indexes are sorted highest first, the order that keeps the remaining indexes valid
            // while rows are removed one at a time; with rows 1 and 3 invalid the list becomes [3,
            // 1].
            var deleteIndexes = invalidRowItems.Select(x =>
            {
                return block.Table.GetIndex(x);
            }).OrderByDescending(x => x).ToList();
            if (deleteIndexes.Any())
            {
                //的删除
                var args = new BatchDeleteRowArgs(deleteIndexes, new List<RowItemParam>(),
                    block.Table);
                // The batch deletion is handed to the link service, which applies it to
                // block.Table.
                ComplexLinkService.Instance.TryAppliedLink(template, args);
                //删除表格行

            }
            // A default row is added when the table is empty, so RowParams[0] below always exists.
            if (block.Table.Count == 0)
            {
                block.Table.AddDefaultRow();
            }
            // Only the first row is checked again, because it may be the new default row with an
            // out-of-scheme id.
            var rowParam = block.Table.RowParams[0];
            var contactIdPb = rowParam.GetParamByParamId(paramId);
            if (contactIdPb == null)
            {
                return;
            }
            if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(contactIdPb.UiValue, contactIdPb.DialIdType))
                                {
                // The row is cloned and the clone edited, so RowChangedArgs can carry both the new
                // row and the untouched previous row.
                var fixRowItem = rowParam.DeepClone();
                var p = fixRowItem.GetParamByParamId(paramId);
                // The first dial id is written even if it is empty, unlike UpdateGateWayID, which
                // keeps the old value in that case.
                var firstValidParam = QueryMPT1343Scheme.Instance.GetFirstDialId(contactIdPb.DialIdType);
                p.UiValue = firstValidParam;
                block.Table.RowParams[0] = fixRowItem;
                ComplexLinkService.Instance.TryAppliedLink(template, new RowChangedArgs(block.Table, fixRowItem, rowParam));
            }

            // The column template is repaired as well, so rows added later start with a value that
            // is in the scheme.
            var contactIdTemplate = block.Table.DataTemplate.GetParamByParamId(paramId);
            if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(contactIdTemplate.UiValue, contactIdTemplate.DialIdType))
            {
                var firstValidParam = QueryMPT1343Scheme.Instance.GetFirstDialId(contactIdTemplate.DialIdType);
                contactIdTemplate.SetUIValue(firstValidParam, false);
            }
        }

        /// <summary>
        /// 更新MPT1343 【电话联系人/会议联系人】
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="paramId"></param>
        /// <param name="typeParamId"></param>
        /// <param name="ruleType"></param>
        public void UpdateSubGroup(TemplateBase template, int blockId, int paramId, int typeParamId, DialRuleType ruleType, int defaltDialIdSourceBlockId, int defaltDialIdSourceParamId)
        {
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            // Works on the 2D table: a list of tables whose rows are all checked together.
            if (block == null || block.Table2D == null)
            {
                return;
            }

            // Rows that get nothing from the source block fall back to this value.
            var defaultDialNo = string.Empty;//默认目标值，兼容表达式为空时的处理
            var invalidRowItems = new List<RowItemParam>();
            var allRowItems = block.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
            // MPT1343 uses IsInSchemePlan; every other rule is checked against the CPSX formation
            // plan.
            if (ruleType == DialRuleType.MPT1343)
            {
                defaultDialNo = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.GroupNo);
                invalidRowItems = allRowItems.Where(x =>
                {
                    var p = x.GetParamByParamId(paramId);
                    return !QueryMPT1343Scheme.Instance.IsInSchemePlan(p.UiValue, p.DialIdType);
                }).ToList();
            }
            else
            {
                defaultDialNo = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.GroupNo);
                invalidRowItems = allRowItems.Where(x =>
                {
                    var p = x.GetParamByParamId(paramId);
                    return !QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(p.UiValue, p.DialIdType);
                }).ToList();
            }
            // Each invalid row is removed directly from every table, without the link service.
            // Only the table that holds the row loses anything.
            foreach (var rowItem in invalidRowItems)
            {
                foreach (var tableParam in block.Table2D.TableParams)
                {
                    tableParam.RowParams.Remove(rowItem);
                }
            }
            // Tables left empty by the removal are refilled below.
            var invalidTables = block.Table2D.TableParams.Where(x => x.Count == 0);

            foreach (var table in invalidTables)
            {
                // Row i takes its default from row i of the source block. With a minimum of 2 rows
                // and a source holding 1 row, row 0 gets the source value and row 1 gets
                // defaultDialNo.
                var minCount = table.GetMinRowCount();//最小行数
                for (var i = 0; i < minCount; i++)
                {
                    //增加一个默认行
                    var rowItem = table.AddDefaultRow(false);
                    //为这个列赋值
                    var paramItem = rowItem.GetParamByParamId(paramId);
                    // Called before the null check; SetDialParamAidedInfo itself ignores a null
                    // parameter.
                    SetDialParamAidedInfo(ruleType, DialIdType.GroupNo, paramItem);
                    var defaultValue = GetDefaultDialId(defaltDialIdSourceBlockId, defaltDialIdSourceParamId,
                        template, i);

                    if (paramItem != null)
                        paramItem.UiValue = string.IsNullOrEmpty(defaultValue)
                            ? defaultDialNo
                            : defaultValue;
                    // The type column stores the numeric value of GroupNo as text.
                    var typeParamItem = rowItem.GetParamByParamId(typeParamId);
                    if (typeParamItem != null)
                        typeParamItem.Value = ((int)DialIdType.GroupNo).ToString(); //自动赋值为组号

                    //设置默认值
                    var phoneParamItem = rowItem.GetParamByParamId(_MptSubGroupPhoneNumId);
                    // The aided-info call is then overridden: the phone parameter becomes a PstnNo
                    // multi-option input with the "0" default and fresh delegates.
                    SetDialParamAidedInfo(ruleType, DialIdType.GroupNo, phoneParamItem);
                    phoneParamItem.DialRuleType = ruleType;
                    phoneParamItem.DialIdType = DialIdType.PstnNo;
                    phoneParamItem.SetUiType(ParamUiType.MultipleOpitons);
                    phoneParamItem.SetUIValue(_defaultPSTNPhoneUiValue, false);

                    phoneParamItem.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
                    phoneParamItem.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                }
            }
            //处理默认值
            var firstContactId = GetDefaultDialId(defaltDialIdSourceBlockId, defaltDialIdSourceParamId,
                   template, 0);
            block.Table2D.DataTemplate.GetParamByParamId(paramId).SetUIValue(firstContactId, false);

            //处理表格的更新
            if (block.Table2D.TableParams.Any())
            {
                // Only the first table is passed in the update args after the refill.
                var table2dChangedArg = new UpdateVirtualArgs(block.Table2D.TableParams.FirstOrDefault());
                ComplexLinkService.Instance.TryAppliedLink(template, table2dChangedArg);
            }
        }

        /// <summary>
        /// Returns an empty string when any step fails: block missing, wrong block type, index out
        /// of range, or row or parameter missing. Callers treat empty as "use another default".
        /// </summary>
        private string GetDefaultDialId(int defaltDialIdSourceBlockId, int defaltDialIdSourceParamId, TemplateBase template, int rowIndex)
        {
            var defaultContactId = string.Empty;

            var block = BlockDataFactory.Instance.FindBlockData(defaltDialIdSourceBlockId, template);
            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                return defaultContactId;
            }
            // Only Table and Table2D2 blocks are read, through their flat Table.
            if (block.BlockType != BlockType.Table && block.BlockType != BlockType.Table2D2)
            {
                return defaultContactId;
            }

            //index不存在
            if (rowIndex + 1 > block.Table.RowParams.Count)
            {
                return defaultContactId;
            }

            var rowItem = block.Table.RowParams[rowIndex];
            if (rowItem == null)
            {
                return defaultContactId;
            }

            var param = rowItem.GetParamByParamId(defaltDialIdSourceParamId);
            if (param == null)
            {
                return defaultContactId;
            }

            defaultContactId = param.UiValue;
            return defaultContactId;
        }


        /// <summary>
        /// 更新CPSX联系人
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        public void UpdateCpsxContact(TemplateBase template, int blockId, int paramId, DialIdType dialIdType)
        {
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (block == null || block.Table == null)
            {
                return;
            }

            // Rows are judged with the passed dialIdType instead of each parameter's own type.
            var invalidRowItems = block.Table.RowParams.Where(x =>
            {
                return !QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(x.GetParamByParamId(paramId).UiValue, dialIdType);
            });
            var deleteIndexes = invalidRowItems.Select(x =>
            {
                return block.Table.GetIndex(x);
            }).OrderByDescending(x => x).ToList();
            if (deleteIndexes.Any())
            {
                //的删除
                var args = new BatchDeleteRowArgs(deleteIndexes, new List<RowItemParam>(),
                    block.Table);
                ComplexLinkService.Instance.TryAppliedLink(template, args);
                //删除表格行

            }
            if (block.Table.Count == 0)
            {
                block.Table.AddDefaultRow();
            }
            var rowParam = block.Table.RowParams[0];
            var contactIdPb = rowParam.GetParamByParamId(paramId);

            // The first row is checked with the parameter's own DialIdType, but the replacement is
            // looked up with the passed dialIdType. The column template is not repaired here,
            // unlike UpdateMPT1343Contact.
            if (contactIdPb != null && !QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(contactIdPb.UiValue, contactIdPb.DialIdType))
            {
                var fixRowItem = rowParam.DeepClone();
                var p = fixRowItem.GetParamByParamId(paramId);
                var firstValidParam = QueryCPSXScheme.Instance.GetFirstDialId(dialIdType);
                p.UiValue = firstValidParam;
                block.Table.RowParams[0] = fixRowItem;
                ComplexLinkService.Instance.TryAppliedLink(template, new RowChangedArgs(block.Table, fixRowItem, rowParam));
            }
        }

        /// <summary>
        /// 更新紧急呼叫,V126，只有传入规则时调用修复方法
        /// </summary>
        /// <param name="passivityParamBases"></param>
        public void UpdateEmergencyCallId(ICollection<ParamBase> passivityParamBases, DialRuleType ruleType, int paramId)
        {
            // Takes the first parameter whose Id matches; without one, nothing happens.
            var emergencyCallId = passivityParamBases.FirstOrDefault(x => x.Id == paramId);
            if (emergencyCallId == null)
            {
                return;
            }
            if (ruleType == DialRuleType.MPT1343)
            {
                // Aided info is refreshed only when the value fails the scheme check; valid values
                // keep their existing setup.
                if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(emergencyCallId.UiValue, emergencyCallId.DialIdType))
                {
                    var firstValidDialId = QueryMPT1343Scheme.Instance.GetFirstDialId(emergencyCallId.DialIdType);
                    Instance.SetDialParamAidedInfo(DialRuleType.MPT1343, emergencyCallId.DialIdType, emergencyCallId);
                    emergencyCallId.SetUIValue(firstValidDialId, false);
                }
            }
            else if (ruleType == DialRuleType.CPSX)
            {
                if (!QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(emergencyCallId.UiValue, emergencyCallId.DialIdType))
                {
                    // CPSX has a fixed fallback only for private and group numbers. For any other
                    // type the aided info is still refreshed, but the value stays unchanged.
                    var firstValidDialId = "";
                    if (emergencyCallId.DialIdType == DialIdType.PrivateNo)
                    {
                        firstValidDialId = _defaultCpsxPrivateContactId;
                    }
                    else if (emergencyCallId.DialIdType == DialIdType.GroupNo)
                    {
                        firstValidDialId = _defaultCpsxGroupContactId;
                    }
                    Instance.SetDialParamAidedInfo(DialRuleType.CPSX, emergencyCallId.DialIdType, emergencyCallId);
                    //之后写值
                    if (string.IsNullOrWhiteSpace(firstValidDialId)) //空值则不修改
                        return;
                    emergencyCallId.SetUIValue(firstValidDialId, false);
                }
            }
        }

        /// <summary>
        /// 更新网关Id
        /// </summary>
        /// <param name="passivityParamBases"></param>
        public void UpdateGreateId(ICollection<ParamBase> passivityParamBases, DialRuleType ruleType)
        {
            // The first private id is looked up before the parameter search, even though only the
            // MPT1343 branch uses it.
            var firstGateWayId = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.PrivateNo);
            var gatewayId = passivityParamBases.FirstOrDefault(x => x.Id == _MPTGatewayId);
            if (gatewayId == null)
            {
                return;
            }
            // Under MPT1343 the gateway id is overwritten without any scheme check, even when the
            // current value is valid. The CPSX branch replaces it only when it fails the check,
            // and other rules leave it unchanged.
            if (ruleType == DialRuleType.MPT1343)
            {
                Instance.SetDialParamAidedInfo(DialRuleType.MPT1343, DialIdType.PrivateNo, gatewayId);
                gatewayId.SetUIValue(firstGateWayId, false);
            }
            else if (ruleType == DialRuleType.CPSX)
            {
                if (!QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(gatewayId.UiValue, DialIdType.PrivateNo))
                {
                    Instance.SetDialParamAidedInfo(DialRuleType.CPSX, DialIdType.PrivateNo, gatewayId);
                    gatewayId.SetUIValue(_defaultCpsxPrivateContactId, false);
                }
            }
        }

        /// <summary>
        /// 更新无线标识Id
        /// </summary>
        /// <param name="passivityParamBases"></param>
        public void UpdateRadioId(ICollection<ParamBase> passivityParamBases, DialRuleType ruleType)
        {
            var radioId = passivityParamBases.FirstOrDefault(x => x.Id == _MPTRadioId);
            if (radioId == null)
            {
                return;
            }
            if (ruleType == DialRuleType.MPT1343)
            {
                var rowItems = new List<RowItemParam>();
                // Fills rowItems through the ref argument and returns the first valid
                // private-number scheme row, or null when there is none.
                var firstValidItem = QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref rowItems,
                    DialIdType.PrivateNo);
                if (firstValidItem == null)
                {
                    return;
                }
                var fleetNumber = firstValidItem.GetParamByParamId(_MPT1343Scheme_FleetNumber).Value;
                var startNumber = firstValidItem.GetParamByParamId(_MPT1343Scheme_StartNumber).Value;
                // The rebuilt id is written only when the current value falls outside the scheme,
                // although the fleet and start numbers are read either way.
                if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(radioId.UiValue, radioId.DialIdType))
                {
                    //修复为有效的id值
                    Instance.SetDialParamAidedInfo(DialRuleType.MPT1343, DialIdType.PrivateNo, radioId);
                    var validRadioId = _defaultNpUiValue + fleetNumber + startNumber;
                    radioId.SetUIValue(validRadioId, false);
                }
            }
            else if (ruleType == DialRuleType.CPSX)
            {
                // Under CPSX an out-of-plan radio id becomes the fixed default.
                if (!QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(radioId.UiValue, DialIdType.PrivateNo))
                {
                    Instance.SetDialParamAidedInfo(DialRuleType.CPSX, DialIdType.PrivateNo, radioId);
                    radioId.SetUIValue(_defaultCpsxRaidoId, false);
                }
            }
        }

        /// <summary>
        /// 更新所属机车组编号
        /// </summary>
        /// <param name="passivityParamBases"></param>
        public void UpdateOwnFleetGroupNumber(ICollection<ParamBase> passivityParamBases)
        {
            var rowItems = new List<RowItemParam>();
            // Only the ref-filled rowItems are used here; the returned first row is discarded.
            QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref rowItems, DialIdType.GroupNo);
            var radioId = passivityParamBases.FirstOrDefault(x => x.Id == _MPTGroupFleetNum);
            if (radioId == null)
            {
                return;
            }

            // Keys and values are the same fleet number. Blank entries and repeats are skipped, so
            // "5", "5", "" and "7" become the options {5, 7}.
            var dict = new Dictionary<string, string>();
            var validFleetNumber = rowItems.Select(x => x.GetParamByParamId(_MPT1343Scheme_FleetNumber)).ToList();
            for (var i = 0; i < validFleetNumber.Count(); i++)
            {
                if (validFleetNumber[i] != null && !string.IsNullOrWhiteSpace(validFleetNumber[i].Value) && !dict.ContainsValue(validFleetNumber[i].Value))
                    dict.Add(validFleetNumber[i].Value, validFleetNumber[i].Value);
            }
            radioId.SetRange(dict);
            radioId.SetUiType(ParamUiType.Enumerate);
            // The parameter's Value is compared rather than its UiValue. A value outside the
            // options is reset to the first one; with no options the value is left as it is.
            if (dict.Count > 0 && !dict.ContainsValue(radioId.Value))
            {
                radioId.SetRamValue(dict.First().Key.ToString());
            }
            // Enabled in every case where the parameter exists, even when no fleet numbers were
            // found.
            radioId.Enable = true;
        }

        /// <summary>
        /// 添加私呼联系人号码的辅助信息
        /// </summary>
        /// <param name="currentDialRule"></param>
        /// <param name="templateDialType"></param>
        /// <param name="templateTypePb"></param>
        /// <param name="templateContactIdPb"></param>
        /// <param name="templatePhoneNumPb"></param>
        public void SetPrivateContactDialParams(DialRuleType currentDialRule, DialIdType templateDialType, ParamBase templateTypePb, ParamBase templateContactIdPb, ParamBase templatePhoneNumPb)
        {
            // Does nothing unless all three parameters are present.
            if (templateTypePb != null && templateContactIdPb != null && templatePhoneNumPb != null)
            {
                //参数类型判断
                if (templateDialType == DialIdType.PstnNo || templateDialType == DialIdType.PabxNo)
                {
                    //值类参数的辅助信息设置
                    Instance.SetDialParamAidedInfo(currentDialRule, templateDialType, templatePhoneNumPb);

                    //联系人参数的辅助信息配置
                    templateContactIdPb.DialRuleType = currentDialRule;
                    templateContactIdPb.DialIdType = DialIdType.PrivateNo;
                    templateContactIdPb.SetUiType(ParamUiType.MultipleOpitons);
                    templateContactIdPb.MPT1343GetUserIdByAirID_Func =
                        QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
                    templateContactIdPb.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                }
                else
                {
                    //联系人参数的辅助信息设置
                    Instance.SetDialParamAidedInfo(currentDialRule, templateDialType, templateContactIdPb);

                    //值类参数的辅助信息配置[默认值写死]
                    templatePhoneNumPb.DialRuleType = currentDialRule;
                    templatePhoneNumPb.DialIdType = DialIdType.PstnNo;
                    templatePhoneNumPb.SetUiType(ParamUiType.MultipleOpitons);
                    templatePhoneNumPb.SetUIValue(_defaultPSTNPhoneUiValue, false);
                    templatePhoneNumPb.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
                    templatePhoneNumPb.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                }
            }
        }

        /// <summary>
        /// 私呼和重联ID模板被更新的时候触发，主要配置新值的辅助信息【参数类型联系人参数/辅助号码参数】
        /// </summary>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        public void UpdatePrivateCallTemplate(DialRuleType currentDialRule, TemplateBase template)
        {
            var block = BlockDataFactory.Instance.FindBlockData(_MptPrivateCallBlockId, template);
            var rowItem = block.Table.DataTemplate;
            //1.给列模板赋值
            var callIdTemplate = rowItem.GetParamByParamId(_MptPrivateCallId);
            var typeTemplate = rowItem.GetParamByParamId(_MptPrivateCallType);
            var phoneNumTemplate = rowItem.GetParamByParamId(_MptPrivateCallPhoneNum);
            // The dial type is parsed from the stored Value of the type parameter, not from its
            // UiValue.
            var templateDialType = MPTDialExtend.AnalyzingDialIdType(typeTemplate.Value);
            // Must run before the next step, because it sets the contact id's DialIdType, which
            // picks the scheme lookup below; for PSTN or PABX types this is PrivateNo.
            SetPrivateContactDialParams(currentDialRule, templateDialType, typeTemplate, callIdTemplate,
                phoneNumTemplate);
            var firstContactId = string.Empty;
            if (currentDialRule == DialRuleType.MPT1343)
            {
                firstContactId = QueryMPT1343Scheme.Instance.GetFirstDialId(callIdTemplate.DialIdType);
            }
            else
            {
                firstContactId = QueryCPSXScheme.Instance.GetFirstDialId(callIdTemplate.DialIdType);
            }
            callIdTemplate.SetUIValue(firstContactId, false);
            // The phone parameter's DialIdType, set just above, picks the default; a PabxNo
            // template gets the PABX default.
            var defaultPhoneValue = phoneNumTemplate.DialIdType == DialIdType.PstnNo ? _defaultPSTNPhoneUiValue : _defaultPABXPhoneUiValue;
            phoneNumTemplate.SetUIValue(defaultPhoneValue, false);
        }

        /// <summary>
        /// 更新组呼template
        /// </summary>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="paramId"></param>
        public void UpdateGroupCallTemplate(DialRuleType currentDialRule, TemplateBase template, int blockId, int paramId)
        {
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (block == null)
            {
                return;
            }

            // The row template is editable only for the group call block; any other block id
            // passed in makes it read-only.
            var editable = blockId == _MptGroupCallBlockId;

            var rowItem = block.Table.DataTemplate;
            //1.给列模板赋值
            var callIdTemplate = rowItem.GetParamByParamId(paramId);
            // Sets the group-number range and delegates before the first group id is written; that
            // id is written even if it is empty.
            Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.GroupNo, callIdTemplate);
            var firstContactId = string.Empty;
            if (currentDialRule == DialRuleType.MPT1343)
            {
                firstContactId = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.GroupNo);
            }
            else
            {
                firstContactId = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.GroupNo);
            }
            callIdTemplate.SetUIValue(firstContactId, false);
            rowItem.CanEdit = editable;
        }

        /// <summary>
        /// 更新自组台电话联系人模板
        /// </summary>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        public void UpdateSubGroupTemplate(DialRuleType currentDialRule, TemplateBase template)
        {
            var block = BlockDataFactory.Instance.FindBlockData(_MptSubGroupBlockId, template);
            if (block == null)
            {
                return;
            }

            // Reads the column template of the 2D table; unlike UpdatePrivateCallTemplate, the
            // contact id value is not reset here.
            var rowItem = block.Table2D.DataTemplate;
            //1.给列模板赋值
            var callIdTemplate = rowItem.GetParamByParamId(_MptSubGroupContactId);
            var typeTemplate = rowItem.GetParamByParamId(_MptSubGroupContactType);
            var phoneNumTemplate = rowItem.GetParamByParamId(_MptSubGroupPhoneNumId);
            var templateDialType = MPTDialExtend.AnalyzingDialIdType(typeTemplate.Value);
            SetPrivateContactDialParams(currentDialRule, templateDialType, typeTemplate, callIdTemplate,
                phoneNumTemplate);

            var defaultPhoneValue = phoneNumTemplate.DialIdType == DialIdType.PstnNo ? _defaultPSTNPhoneUiValue : _defaultPABXPhoneUiValue;
            phoneNumTemplate.SetUIValue(defaultPhoneValue, false);
            // The sub-group row template is always made read-only.
            rowItem.CanEdit = false;
        }
    }
}
