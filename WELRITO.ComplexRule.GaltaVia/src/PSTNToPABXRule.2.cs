/*
 * Keeps a row's phone-number parameter (passive Index 0), dial-plan parameter (passive Index 1)
 * and contact parameter (passive Index 2) in step with a type parameter (initiative Index 0). One
 * of the Calculate*RulePattern overrides runs first and stores RulePattern from the change event.
 * AppliedPassivityParamRule then reads that shared field to pick a path. ApplideInitialRule
 * re-derives every row, template and sub-table of the block. ApplideTypeIdChangedRule updates only
 * the parameters passed in for the changed row. Whole-table updates skip the rule. Both paths
 * parse the dial plan's value into a DialRuleType and the type's value into a DialIdType. They
 * then set the UI type, the dial types and the default values, and decide whether the phone number
 * or the contact carries the IsIdentity/IsDuplication flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DBService.Common.EnumsDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using G2CPS.DBService.DBConvert;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 基于CT000077（PSTN到PABX/MSC）只在1个地方配置关系号码、显示类型、PSTN网络类型的规则
    /// </summary>
    class PSTNToPABXRule : ComlpexRuleBase
    {
        //Default Dial Value
        private string DefaultP3Dial = "1048577";
        /// <summary>
        /// Values given to the Index-2 parameter when the type is PABX or EmergencyTrunk.
        /// DefaultP3Dial is used for P3Pause/P3NoPause plans and DefaultFlatDial for Flat plans.
        /// </summary>
        private string DefaultFlatDial = "0000001";

        //Default PSTN Value
        private const string P3DefaultPSTNValue = "10 00 10 FF FF FF FF FF FF FF FF FF";
        /// <summary>
        /// P3 constants serve P3Pause and P3NoPause plans, and Flat constants serve Flat plans. The
        /// PSTN values go to the phone number for PABX and for every type other than
        /// EmergencyTrunk. The PABX values are written only by PSTNToPABXDealRule, which is called
        /// for EmergencyTrunk.
        /// </summary>
        private const string P3DefaultPABXValue = "20 00 10 FF FF FF FF FF FF FF FF FF";
        private const string FlatDefaultPSTNValue = "09 10 FF FF FF FF FF FF FF FF FF FF";
        private const string FlatDefaultPABXValue = "08 10 FF FF FF FF FF FF FF FF FF FF";

        public override int GetLinkType()
        {
            return 3018;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.SCPS;
        }

        /// <summary>
        /// 根据参数更改事件的发生源判断规则模式
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            // Reset first, so a null event or relation leaves the pattern at Nothing.
            // AppliedPassivityParamRule treats Nothing as a full re-derivation that keeps the
            // numbers already entered.
            RulePattern = RulePatternEnum.Nothing;
            if (e == null || relation == null)
            {
                return;
            }
            //行参数类型更改则拆电话号码参数的拨号类型与显示流程
            RulePattern = RulePatternEnum.TypeIdChranged;
        }

        /// <summary>
        /// 根据参数更改事件的发生源判断规则模式
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            RulePattern = RulePatternEnum.Nothing;
            if (e == null || relation == null)
            {
                return;
            }

            //如果更改的是Privity参数第一个，则拆电话号码参数的拨号类型与显示流程
            ParamBase eventParam = e.CurrentParamBase;
            // The relation must define an Index-1 initiative parameter for this comparison. A
            // change to it selects UIChanged, which rebuilds all rows and resets numbers to
            // defaults. A change to any other parameter selects TypeIdChranged, which touches only
            // the changed row's parameters.
            if (eventParam.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId)
            {
                RulePattern = RulePatternEnum.UIChanged;
                return;
            }
            RulePattern = RulePatternEnum.TypeIdChranged;
        }

        /// <summary>
        /// 根据更改区域的类型(如模板,单块,行,整表)判断是哪种规则模式
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs args)
        {
            // A non-null table-level change always ends in WhleTableIsUpdate, which makes
            // AppliedPassivityParamRule return null without touching any parameter.
            RulePattern = RulePatternEnum.Nothing;
            if (args == null || relation == null)
            {
                return;
            }
            //如果是整表更新则将不再使用关系规则
            RulePattern = RulePatternEnum.WhleTableIsUpdate;
        }

        /// 显示类型与P_PSTN的切换操作规则
        /// <summary>
        /// 实现CT000077（PSTN到PCX/OC(交换局端的外线用户(Basic)信令格式设置)的逻辑：       
        /// 1.修改关系号码、显示类型的参数值，则修改关系P_PSTN的值与独特属性;
        /// 2.“全部”特殊处理; 
        /// </summary>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Relies on the enum's declared order: WhleTableIsUpdate and any value declared after
            // it skip the rule, as does an empty passive collection.
            if (passivityParamBases == null || !passivityParamBases.Any() || RulePattern >= RulePatternEnum.WhleTableIsUpdate)
            {
                return null;
            }
            ICollection<ParamBase> assiveParams = null;

            // Nothing and UIChanged both re-derive every row. Only UIChanged also overwrites
            // existing phone-number values with defaults.
            if (RulePattern == RulePatternEnum.Nothing || RulePattern == RulePatternEnum.UIChanged)
            {
                assiveParams = ApplideInitialRule(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            else if (RulePattern == RulePatternEnum.TypeIdChranged)
            {
                // Works on the parameters passed in rather than on the block's rows, and returns
                // the passive collection it changed in place.
                assiveParams = ApplideTypeIdChangedRule(initiativeParamBases, passivityParamBases, relation, args, template);
            }

            // Null after ApplideInitialRule, because that method returns null on every path. Also
            // null for any pattern not handled above.
            return assiveParams;
        }
        /// <summary>
        /// P_PSTN_NumberFormat参数属性赋值(逻辑运算PSTN与PABX)
        /// </summary>
        /// <param name="pb"></param>
        /// <param name="ruleType"></param>
        /// <param name="currentType"></param>
        private void PSTNToPABXDealRule(ParamBase pb, DialRuleType ruleType, DialIdType currentType)
        {
            // Called only for EmergencyTrunk. It writes the PABX default matching the plan. For
            // rule types other than P3 or Flat it changes only the metadata and keeps Value.
            if (pb == null)
            {
                return;
            }
            pb.SetUiType(ParamUiType.PhoneNum);
            pb.DialRuleType = ruleType;
            pb.DialIdType = currentType;

            if (ruleType == DialRuleType.P3Pause || ruleType == DialRuleType.P3NoPause)
            {
                pb.Value = P3DefaultPABXValue;
            }
            else if (ruleType == DialRuleType.Flat)
            {
                pb.Value = FlatDefaultPABXValue;
            }
        }
        /// <summary>
        /// Same steps as PSTNToPABXDealRule, but it writes the PSTN defaults.
        /// ApplideTypeIdChangedRule calls it only when the type is PABX. Neither helper clears
        /// ValidationResult.
        /// </summary>
        private void PABXToPSTNDealRule(ParamBase pb, DialRuleType ruleType, DialIdType currentType)
        {
            if (pb == null)
            {
                return;
            }
            pb.SetUiType(ParamUiType.PhoneNum);
            pb.DialRuleType = ruleType;
            pb.DialIdType = currentType;
            if (ruleType == DialRuleType.P3Pause || ruleType == DialRuleType.P3NoPause)
            {
                pb.Value = P3DefaultPSTNValue;
            }
            else if (ruleType == DialRuleType.Flat)
            {
                pb.Value = FlatDefaultPSTNValue;
            }
        }
        /// <summary>
        /// 从官端信令逻辑出发(CT000077)==初始模式
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private ICollection<ParamBase> ApplideInitialRule(
        ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
        ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            //拨号计划参数（P_DIAL_Plan）
            ParamBase pbDialPlan = passivityParamBases.First(p => p.Id == relation.PassivityParamCollection.First(x => x.Index == 1).ParamId);
            // First throws when passive Index 1 is missing, so the relation must define it. Its
            // value decides whether P3 or Flat defaults are written below.
            DialRuleType ruleType = TrunkingDialExtend.AnalyzingDialRuleType(pbDialPlan.Value);

            // Passive Index 0 gives both the phone number's id and the block it belongs to.
            // Without either, nothing is changed.
            PassivityParam PbPhoneNumber = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (PbPhoneNumber == null)
            {
                return null;
            }
            BlockData block = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
            if (block == null)
            {
                return null;
            }

            // These ids are looked up again inside each row: phone number (passive 0), type
            // (initiative 0) and contact (passive 2).
            int phoneNumId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            int typeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int contactId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            // This is true only when no change event set a pattern. The phone numbers already
            // entered are then kept, while UIChanged resets them to defaults.
            bool _setDefaultValue = (RulePatternEnum.Nothing == RulePattern);
            //根据不同的情况进行规则更改
            switch (block.BlockType)
            {
                // Row-based blocks. The table's DataTemplate is put in front of the existing rows,
                // so it receives the same dial settings and identity flags as every row.
                case BlockType.SingleOneLineBlock:
                case BlockType.MultiMultiLineBlock:
                    //检测模版参数是否为整块式
                    if (block.Table == null || block.Table.RowParams == null)
                    {
                        return null;
                    }
                    List<RowItemParam> rowParams = new List<RowItemParam>();
                    rowParams.Add(block.Table.DataTemplate);
                    rowParams.AddRange(block.Table.RowParams);
                    foreach (RowItemParam row in rowParams)
                    {
                        ParamBase paramContact = row.GetParamByParamId(contactId);
                        ParamBase paramNo = row.GetParamByParamId(phoneNumId);
                        ParamBase paramType = row.GetParamByParamId(typeId);
                        if (paramType != null && paramNo != null)
                        {
                            // Under Nothing the row keeps its number and only the metadata is set.
                            // Under UIChanged the number is replaced by the PSTN default whenever
                            // the row's type is neither PABX nor EmergencyTrunk.
                            SetPhoneNumParam(paramNo, paramType, ruleType, !_setDefaultValue);
                            DialIdType typeId1 = paramType != null ? paramType.Value.AnalyzingDialIdType() : DialIdType.NONE;
                            // This decides which field is the row's unique key. For example, a row
                            // whose type parses to PABX gets paramNo.IsIdentity/IsDuplication =
                            // true and paramContact = false, and any other type gets the reverse.
                            if (typeId1 != DialIdType.PABX && typeId1 != DialIdType.EmergencyTrunk)
                            {
                                paramContact.IsIdentity = true;
                                paramContact.IsDuplication = true;

                                paramNo.IsIdentity = false;
                                paramNo.IsDuplication = false;
                            }
                            else
                            {
                                paramContact.IsIdentity = false;
                                paramContact.IsDuplication = false;
                                paramNo.IsIdentity = true;
                                paramNo.IsDuplication = true;
                            }
                            // Only real rows re-register identity-change handling with the table
                            // and notify the UI handlers of both parameters. The template row gets
                            // its flags set but raises nothing.
                            if (row != block.Table.DataTemplate)
                            {
                                if (block != null && block.Table != null)
                                {
                                    block.Table.IdentityFlagValueChangedEventRegister(row);
                                }
                                if (paramContact.UniqueParamBaseUIValueEventHandler != null)
                                {
                                    paramContact.UniqueParamBaseUIValueEventHandler(paramContact);
                                }
                                if (paramNo.UniqueParamBaseUIValueEventHandler != null)
                                {
                                    paramNo.UniqueParamBaseUIValueEventHandler(paramNo);
                                }
                            }
                        }
                    }
                    break;

                // Single block: the parameters come straight from the passed collections. The
                // phone number always takes its default here, because setDefaultValue keeps its
                // default of true.
                case BlockType.Single:
                    //模式比较固定
                    ParamBase passivityPhoneNum = passivityParamBases.FirstOrDefault(x => x.Id == phoneNumId);
                    ParamBase initativeType = initiativeParamBases.FirstOrDefault(x => x.Id == typeId);
                    ParamBase passivityType = passivityParamBases.FirstOrDefault(x => x.Id == contactId);
                    if (initativeType == null || passivityPhoneNum == null || passivityType == null)
                    {
                        return null;
                    }
                    SetPhoneNumParam(passivityPhoneNum, initativeType, ruleType);
                    DialIdType typeId2 = initativeType.Value.AnalyzingDialIdType();
                    // For types other than PABX or EmergencyTrunk the contact is left as it is.
                    // For those two types it becomes a phone-number field holding the plan's
                    // default dial value.
                    if (typeId2 != DialIdType.PABX && typeId2 != DialIdType.EmergencyTrunk)
                    {
                        return null;
                    }
                    passivityType.DialRuleType = ruleType;
                    passivityType.DialIdType = DialIdType.NONE;
                    passivityType.SetUiType(ParamUiType.PhoneNum);
                    // A rule type that is neither P3 nor Flat leaves the contact's Value
                    // unchanged.
                    if (ruleType == DialRuleType.P3NoPause || ruleType == DialRuleType.P3Pause)
                    {
                        passivityType.Value = DefaultP3Dial;
                    }
                    else if (ruleType == DialRuleType.Flat)
                    {
                        passivityType.Value = DefaultFlatDial;
                    }
                    break;

                // Multi-table block: each sub-table template, each sub-table row and finally the
                // block's own template are processed in that order.
                case BlockType.MutiTable:
                    if (block.Table2D == null || block.Table2D.TableParams == null)
                    {
                        return null;
                    }
                    foreach (TableParam tableParam in block.Table2D.TableParams)
                    {
                        if (tableParam == null)
                        {
                            continue;
                        }
                        ParamBase templPhoneParam = tableParam.DataTemplate.GetParamByParamId(phoneNumId);
                        if (templPhoneParam == null)
                        {
                            // A sub-table whose template lacks the phone parameter ends the whole
                            // method. Later sub-tables and the block template are then left
                            // untouched.
                            return null;
                        }
                        // With a null type the parsed type is NONE, so the template is tagged PABX
                        // and reset to the PSTN default of the plan. For example, a Flat plan
                        // gives FlatDefaultPSTNValue.
                        SetPhoneNumParam(templPhoneParam, null, ruleType);
                        if (tableParam.RowParams == null)
                        {
                            continue;
                        }
                        foreach (RowItemParam rowParam in tableParam.RowParams)
                        {
                            if (rowParam != null)
                            {
                                ParamBase paramPhoneNum = rowParam.GetParamByParamId(phoneNumId);
                                ParamBase paramType = rowParam.GetParamByParamId(typeId);
                                ParamBase paramContact = rowParam.GetParamByParamId(contactId);
                                if (paramType != null && paramPhoneNum != null)
                                {
                                    // Rows here get dial settings only. Unlike row-based blocks,
                                    // no identity flags are changed and no UI handler is raised.
                                    SetPhoneNumParam(paramPhoneNum, paramType, ruleType, !_setDefaultValue);
                                }
                            }
                        }
                    }
                    ParamBase blcokPhoneNum = block.Table2D.DataTemplate.GetParamByParamId(phoneNumId);
                    if (blcokPhoneNum == null)
                    {
                        return null;
                    }
                    // The block-level template is reset the same way as the sub-table templates,
                    // with a null type.
                    SetPhoneNumParam(blcokPhoneNum, null, ruleType);
                    break;
            }

            return null;
        }

        /// <summary>
        /// 从显示类型关系参数的变化(CT000546)
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns> 
        private ICollection<ParamBase> ApplideTypeIdChangedRule(
        ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
        ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // An empty initiative collection or a null relation returns null without changing
            // anything.
            if (initiativeParamBases == null || relation == null || !initiativeParamBases.Any())
            {
                return null;
            }
            //1.获得更改的显示类型
            ParamBase pbTypeId = initiativeParamBases.First(p => p.Id == relation.InitiativeParamCollection.First(x => x.Index == 0).ParamId);
            // The type value of the changed row decides which branch below runs.
            DialIdType currentativeType = pbTypeId.Value.AnalyzingDialIdType();
            //2.获得关联的参数

            ParamBase pbPhoneNum = passivityParamBases.First(p => p.Id == relation.PassivityParamCollection.First(x => x.Index == 0).ParamId);
            ParamBase pbPhoneNormalFormat = passivityParamBases.First(p => p.Id == relation.PassivityParamCollection.First(x => x.Index == 1).ParamId);
            ParamBase pbDialP3 = passivityParamBases.First(p => p.Id == relation.PassivityParamCollection.First(x => x.Index == 2).ParamId);

            // The rule type is read from the passive Index-1 value, the dial plan, just as in
            // ApplideInitialRule.
            DialRuleType currentRule = TrunkingDialExtend.AnalyzingDialRuleType(pbPhoneNormalFormat.Value);
            // The block is looked up through the type parameter's BlockId, not through the phone
            // number's.
            int blockId = relation.InitiativeParamCollection.First(x => x.Index == 0).BlockId;
            BlockData block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            //3.判定自己的显示类型
            //3.1独特的PSTN进入
            if (currentativeType == DialIdType.PABX || currentativeType == DialIdType.EmergencyTrunk)
            {
                //3.2更改P_PSTN
                if (currentativeType == DialIdType.EmergencyTrunk)
                {
                    // Example: type EmergencyTrunk under a Flat plan gives the phone number
                    // FlatDefaultPABXValue and DialIdType EmergencyTrunk. Type PABX under a Flat
                    // plan gives FlatDefaultPSTNValue and DialIdType PABX.
                    PSTNToPABXDealRule(pbPhoneNum, currentRule, currentativeType);
                }
                else if (currentativeType == DialIdType.PABX)
                {
                    PABXToPSTNDealRule(pbPhoneNum, currentRule, currentativeType);
                }

                //3.3如果是独特表则不继续往下
                if (block == null || pbDialP3 == null || blockId == 546)
                {
                    //重置为非独特属性
                    pbDialP3.IsIdentity = false;
                    pbDialP3.IsDuplication = false;

                    //重置为独特属性

                    pbPhoneNum.IsIdentity = true;
                    // The flag swap and the UI notifications in this branch run only when the
                    // condition above holds. Otherwise only the Index-2 reset below takes effect.
                    pbPhoneNum.IsDuplication = true;


                    //通知界面刷行实体的属性变化
                    RowValueChangedArgs e = args as RowValueChangedArgs;
                    // args is expected to be a RowValueChangedArgs here. Its block id and current
                    // row select the table whose identity handling is re-registered.
                    BlockData dataLine = BlockDataFactory.Instance.FindBlockData(e.GetBlockId(), template, false);
                    if (dataLine != null && dataLine.Table != null)
                    {
                        dataLine.Table.IdentityFlagValueChangedEventRegister(e.CurrentRow);
                    }

                    if (pbDialP3.UniqueParamBaseUIValueEventHandler != null)
                    {
                        pbDialP3.UniqueParamBaseUIValueEventHandler(pbDialP3);
                    }
                    if (pbPhoneNum.UniqueParamBaseUIValueEventHandler != null)
                    {
                        pbPhoneNum.UniqueParamBaseUIValueEventHandler(pbPhoneNum);
                    }
                }
                // Runs for both PABX and EmergencyTrunk. The Index-2 parameter becomes a
                // phone-number field with the plan's default dial value, and its validation error
                // is cleared. For other rule types only the metadata changes.
                pbDialP3.DialRuleType = currentRule;
                pbDialP3.DialIdType = DialIdType.NONE;
                pbDialP3.SetUiType(ParamUiType.PhoneNum);
                if (currentRule == DialRuleType.P3NoPause || currentRule == DialRuleType.P3Pause)
                {
                    pbDialP3.Value = DefaultP3Dial;
                    pbDialP3.ValidationResult.ErrorType = ErrorTypeEnum.NoError;
                }
                else if (currentRule == DialRuleType.Flat)
                {
                    pbDialP3.Value = DefaultFlatDial;
                    pbDialP3.ValidationResult.ErrorType = ErrorTypeEnum.NoError;
                }
            }
            else
            {
                //3.4更改P_PSTN
                pbPhoneNum.SetUiType(ParamUiType.PhoneNum);
                // Any other type: the phone number is tagged PABX and gets the PSTN default with
                // its validation error cleared, as SetPhoneNumParam does for non-PABX rows.
                pbPhoneNum.DialRuleType = currentRule;
                pbPhoneNum.DialIdType = DialIdType.PABX;
                if (currentRule == DialRuleType.P3NoPause || currentRule == DialRuleType.P3Pause)
                {
                    pbPhoneNum.Value = P3DefaultPSTNValue;
                    pbPhoneNum.ValidationResult.ErrorType = ErrorTypeEnum.NoError;
                }
                else if (currentRule == DialRuleType.Flat)
                {
                    pbPhoneNum.Value = FlatDefaultPSTNValue;
                    pbPhoneNum.ValidationResult.ErrorType = ErrorTypeEnum.NoError;
                }
                //重置为独特属性
                pbDialP3.IsIdentity = true;
                // The reverse of the PABX/EmergencyTrunk case: the Index-2 parameter becomes the
                // row's unique key and the phone number stops being one.
                pbDialP3.IsDuplication = true;

                //重置为非独特属性

                pbPhoneNum.IsIdentity = false;
                pbPhoneNum.IsDuplication = false;
                //通知界面刷行实体的属性变化
                RowValueChangedArgs e1 = args as RowValueChangedArgs;
                // Args that are not row events give null here, which skips re-registration while
                // the UI handlers below still run.
                BlockData dataLine = e1 != null ? BlockDataFactory.Instance.FindBlockData(e1.GetBlockId(), template, false) : null;
                if (dataLine != null && dataLine.Table != null)
                {
                    dataLine.Table.IdentityFlagValueChangedEventRegister(e1.CurrentRow);
                }
                if (pbDialP3.UniqueParamBaseUIValueEventHandler != null)
                {
                    pbDialP3.UniqueParamBaseUIValueEventHandler(pbDialP3);
                }
                if (pbPhoneNum.UniqueParamBaseUIValueEventHandler != null)
                {
                    pbPhoneNum.UniqueParamBaseUIValueEventHandler(pbPhoneNum);
                }
            }
            // The same passive collection is returned, with its parameters changed in place.
            return passivityParamBases;
        }

        /// <summary>
        /// 根据数据类型进行赋值
        /// </summary>
        /// <param name="pbPhoneNum"></param>
        /// <param name="pbType"></param>
        /// <param name="ruleType"></param>
        private void SetPhoneNumParam(ParamBase pbPhoneNum, ParamBase pbType, DialRuleType ruleType, bool setDefaultValue = true)
        {
            //拨号号码参数（P_PSTN_NumberFormat)
            DialIdType pbTypeParamValue = pbType != null ? pbType.Value.AnalyzingDialIdType() : DialIdType.NONE;
            // A null type parses as NONE and is treated like any non-PABX type.
            pbPhoneNum.SetUiType(ParamUiType.PhoneNum);
            pbPhoneNum.DialRuleType = ruleType;
            if (pbTypeParamValue != DialIdType.PABX && pbTypeParamValue != DialIdType.EmergencyTrunk)
            {
                pbPhoneNum.DialIdType = DialIdType.PABX;
                // This value is written only when setDefaultValue is true. Any non-Flat rule gets
                // the P3 default.
                if (setDefaultValue)
                {
                    pbPhoneNum.Value = ruleType == DialRuleType.Flat ? FlatDefaultPSTNValue : P3DefaultPSTNValue;
                }
                return;
            }
            //PABX内线或是非呼出
            pbPhoneNum.DialIdType = pbTypeParamValue;
            // For PABX or EmergencyTrunk the Value is never overwritten, whatever setDefaultValue
            // says. Only the DialIdType follows the row's type.
            if (DialIdType.PABX == pbTypeParamValue)
            {
                //CT000076 如果是PABX则跟随于拨号计划参数（M-CLP_002箱下电话号码+话机号码3）       
                pbPhoneNum.DialIdType = DialIdType.PABX;
            }
            else if (DialIdType.EmergencyTrunk == pbTypeParamValue)
            {
                //CT000077的拨号类型跟随于组件类型参数       
                pbPhoneNum.DialIdType = DialIdType.EmergencyTrunk;
            }
        }
    }

}
