/*
 * Keeps the channel parameters of an IXSANIX link consistent: each direction's CTCorCDC type picks
 * the value list and step range its value parameter may use, and the Rx/Tx settings decide the
 * channel mode status and whether talk-around is editable. AppliedPassivityParamRule handles a
 * single row value change. AppliedPassivityBlockRule runs only with null args and applies the same
 * steps to every table row and to the table's data template. Both go through
 * ApplyCTCorCDCTypeChange, which fills the shared _values cache from the database on first use,
 * and then ApplyChannelModeStatusChange. That order means types and values are settled before the
 * modes are compared.
 */
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.Special.IxsanixParams.Validator.Operator;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System;
using CommonBase.BaseDefine;
using DBService.Common;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// One instance holds the _values cache, so the lists read from the first value parameter it
    /// meets serve every later call on it, for Rx and Tx alike.
    /// </summary>
    class AnalogChannelModeStatusRule: ComlpexRuleBase
    {
        /// <summary>
        /// Mode written when receive and transmit settings match; talk-around is then forced to 0
        /// and locked.
        /// </summary>
        private readonly string _dmoState = "0";
        /// <summary>
        /// Mode written for any mismatch; talk-around becomes editable unless rx only is 1.
        /// </summary>
        private readonly string _rmoState = "1";
        /// <summary>
        /// Maps a CTCorCDC type value, "0" to "3", to the RAM-to-UI value list allowed for that
        /// type; ParseValues fills it and nothing in this class clears it.
        /// </summary>
        private ConcurrentDictionary<string, Dictionary<string, string>> _values = new ConcurrentDictionary<string, Dictionary<string, string>>();

        public override int GetLinkType()
        {
            return 2031;
        }

        /// <summary>
        /// 获取模块类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 应用载频参数变化规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing or empty input returns null instead of a collection.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
              !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            //主动参数必须存在变更参数
            if (!(args is RowValueChangedArgs))
            {
                // Only row value changes are handled here; the null-args initialisation goes
                // through AppliedPassivityBlockRule.
                return null;
            }

            #region 参数初始化

            // Each lookup finds the relation entry whose Index matches the enum slot, then the
            // parameter carrying that entry's ParamId; a parameter absent from the list gives
            // null.
            ParamBase initiativeRxFrequencyPB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.RxFrequency).ParamId);
            ParamBase initiativeTxFrequencyPB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.TxFrequency).ParamId);
            ParamBase initiativeRxCTCorCDCTypePB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.RxCTCorCDCType).ParamId);
            ParamBase initiativeTxCTCorCDCTypePB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.TxCTCorCDCType).ParamId);
            ParamBase initiativeRxCTCorCDCValuePB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.RxCTCorCDCValue).ParamId);
            ParamBase initiativeTxCTCorCDCValuePB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.TxCTCorCDCValue).ParamId);
            ParamBase initiativeRxOnlyPB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.RxOnly).ParamId);

            ParamBase passivityChannelModeStatusPB = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == (int)PassivityParamIndex.ChannelModeStatus).ParamId);
            ParamBase passivityTalkAroundPB = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == (int)PassivityParamIndex.TalkAround).ParamId);
            ParamBase passivityRxOnlyPB = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == (int)PassivityParamIndex.RxOnly).ParamId);

            #endregion

            #region 相关：CTCEDC编辑状态变化

            RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
            // Editing the Rx type sets the passive rx only RAM value to 1 for any type other than
            // 0, so type 2 gives 1 and type 0 gives 0. This runs before the change test below, so
            // it applies even when ChangedValue equals the current value.
            if (rowValueChangedArgs.ParamId.Equals(initiativeRxCTCorCDCTypePB.Id) && passivityRxOnlyPB!=null)
            {
                if (initiativeRxCTCorCDCTypePB.Value == "0")
                {
                    passivityRxOnlyPB.SetRamValue("0", false);
                }
                else
                {
                    passivityRxOnlyPB.SetRamValue("1", false);
                }
            }

            #endregion

            #region 参数联动：参数CTCEDC有变化

            // Only one direction is reworked per event, the Rx branch being tested first, and a
            // branch runs only when ChangedValue differs from the parameter's current Value.
            if (rowValueChangedArgs.ParamId.Equals(initiativeRxCTCorCDCTypePB.Id) && 
                !(rowValueChangedArgs).ChangedValue.Equals(initiativeRxCTCorCDCTypePB.Value))
            {
                ApplyCTCorCDCTypeChange(initiativeRxCTCorCDCTypePB, initiativeRxCTCorCDCValuePB, false,template,args);
                // The reworked value parameter is appended to the returned collection so it is
                // reported together with the passive parameters.
                passivityParamBases.Add(initiativeRxCTCorCDCValuePB);
            }
            else if (rowValueChangedArgs.ParamId.Equals(initiativeTxCTCorCDCTypePB.Id) && 
                !(rowValueChangedArgs).ChangedValue.Equals(initiativeTxCTCorCDCTypePB.Value))
            {
                ApplyCTCorCDCTypeChange(initiativeTxCTCorCDCTypePB, initiativeTxCTCorCDCValuePB, false,template,args);
                passivityParamBases.Add(initiativeTxCTCorCDCValuePB);
            }

            #endregion

            #region 参数联动：参数都发生变化

            // Runs on every row change, whichever parameter changed, so mode and talk-around
            // follow frequency, type and value edits alike; it comes after the type handling
            // because it compares value parameters that step may have reset.
            ApplyChannelModeStatusChange(initiativeRxFrequencyPB, initiativeTxFrequencyPB,
                                                initiativeRxCTCorCDCTypePB, initiativeTxCTCorCDCTypePB,
                                                initiativeRxCTCorCDCValuePB, initiativeTxCTCorCDCValuePB,
                                                passivityChannelModeStatusPB, passivityTalkAroundPB,initiativeRxOnlyPB);
            #endregion

            return passivityParamBases;
        }

        /// <summary>
        /// 应用块参数的变化规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
              !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            //由于参数的更改没有行为参数数据，应用初始化规则
            if (args != null)
            {
                // Non-null args means a parameter edit, handled by AppliedPassivityParamRule; this
                // path only serves the null-args initialisation call.
                return null;
            }

            #region 参数初始化
            // The passive table block is found by its enum slot and then matched to block data by
            // ID; a missing block, block data or table returns null.
            PassivityBlock passivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)PassivityBlockIndex.Table);
            if (passivityBlock == null)
            {
                return null;
            }

            BlockData passivityBlockData = passivityBlockDatas.FirstOrDefault(x => x.ID == passivityBlock.BlockId);
            if (passivityBlockData == null || passivityBlockData.Table == null)
            {
                return null;
            }

            // Only IDs are resolved here, because each row holds its own parameter objects, looked
            // up per row in the loop.
            int initiativeRxFrequencyParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.RxFrequency).ParamId;
            int initiativeTxFrequencyParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.TxFrequency).ParamId;
            int initiativeRxCTCorCDCTypeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.RxCTCorCDCType).ParamId;
            int initiativeTxCTCorCDCTypeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.TxCTCorCDCType).ParamId;
            int initiativeRxCTCorCDCValueParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.RxCTCorCDCValue).ParamId;
            int initiativeTxCTCorCDCValueParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.TxCTCorCDCValue).ParamId;
            int initiativeRxOnlyIdParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeParamIndex.RxOnly).ParamId;
            int passivityChannelModeStatusParamId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == (int)PassivityParamIndex.ChannelModeStatus).ParamId;
            int passivityTalkAroundParamId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == (int)PassivityParamIndex.TalkAround).ParamId;

            // Working on a copy of RowParams plus the DataTemplate lets the template receive the
            // same ranges and states as the existing rows without altering Table.RowParams.
            List<RowItemParam> rowBlockItems = new List<RowItemParam>(passivityBlockData.Table.RowParams);
            rowBlockItems.Add(passivityBlockData.Table.DataTemplate);

            #endregion

            #region 相关：CTCEDC编辑状态变化

            foreach (RowItemParam item in rowBlockItems)
            {
                ParamBase initiativeRxFrequencyPB = item.GetParamByParamId(initiativeRxFrequencyParamId);
                ParamBase initiativeTxFrequencyPB = item.GetParamByParamId(initiativeTxFrequencyParamId);
                ParamBase initiativeRxCTCorCDCTypePB = item.GetParamByParamId(initiativeRxCTCorCDCTypeParamId);
                ParamBase initiativeTxCTCorCDCTypePB = item.GetParamByParamId(initiativeTxCTCorCDCTypeParamId);
                ParamBase initiativeRxCTCorCDCValuePB = item.GetParamByParamId(initiativeRxCTCorCDCValueParamId);
                ParamBase initiativeTxCTCorCDCValuePB = item.GetParamByParamId(initiativeTxCTCorCDCValueParamId);
                ParamBase initiativeRxOnlyIdPB = item.GetParamByParamId(initiativeRxOnlyIdParamId);
                ParamBase passivityChannelModeStatusPB = item.GetParamByParamId(passivityChannelModeStatusParamId);
                ParamBase passivityTalkAroundPB = item.GetParamByParamId(passivityTalkAroundParamId);
                
                #endregion

                #region 参数联动：CTCEDC类型发生变化

                // isInit true keeps a row's stored value when it still lies in the new range, and
                // null args skips the reset-on-change block in ApplyCTCorCDCTypeChange.
                ApplyCTCorCDCTypeChange(initiativeRxCTCorCDCTypePB, initiativeRxCTCorCDCValuePB, true,template,null);
                ApplyCTCorCDCTypeChange(initiativeTxCTCorCDCTypePB, initiativeTxCTCorCDCValuePB, true,template,null);

                #endregion

                #region 参数联动：参数都发生变化

                // Evaluated per row after both type passes, using that row's own parameters.
                ApplyChannelModeStatusChange(initiativeRxFrequencyPB, initiativeTxFrequencyPB,
                                               initiativeRxCTCorCDCTypePB, initiativeTxCTCorCDCTypePB,
                                               initiativeRxCTCorCDCValuePB, initiativeTxCTCorCDCValuePB,
                                               passivityChannelModeStatusPB, passivityTalkAroundPB, initiativeRxOnlyIdPB);

                #endregion
            }

            return passivityBlockDatas;
        }

        /// <summary>
        /// 解析设置值
        /// </summary>
        /// <param name="CTCorCDCValueParamId"></param>
        private void ParseValues(int CTCorCDCValueParamId)
        {
            // The value parameter's database definition supplies the full list of RAM/UI pairs;
            // with no definition, _values stays empty and the next call tries again.
            DBService.DBData.DBParam dbParam = DataBaseAdapter.Instance.FindDbParam(CTCorCDCValueParamId);
            if (dbParam == null)
            {
                return;
            }

            // TryAdd keeps any list already present; keys 0 to 3 are the type values looked up in
            // ApplyCTCorCDCTypeChange.
            _values.TryAdd("0", new Dictionary<string, string>());
            _values.TryAdd("1", new Dictionary<string, string>());
            _values.TryAdd("2", new Dictionary<string, string>());
            _values.TryAdd("3", new Dictionary<string, string>());

            foreach (var rangeIxsanixItem in dbParam.RangeIxsanix)
            {
                // A RangeValue shaped like RAM:670,UI:67.0 gives ram 670 and ui 67.0; an entry
                // without exactly one comma, and one colon in each half, is skipped.
                string[] valueItems = rangeIxsanixItem.RangeValue.Split(',');
                if (2 != valueItems.Length)
                {
                    continue;
                }

                string[] ramValueItems = valueItems[0].Split(':');
                string[] uiValueItems = valueItems[1].Split(':');
                if (2 != ramValueItems.Length || 2 != uiValueItems.Length)
                {
                    continue;
                }

                string ram = ramValueItems[1];
                if (ram == null)
                {
                    continue;
                }
                // Every pair goes into list 0 below, and Dictionary.Add throws on a repeated key,
                // so ram values must be unique within the range list.
                string ui = uiValueItems[1];

                //设置默认值
                _values["0"].Add(ram, ui);
                // A ui with a dot after its first character, such as 67.0, also goes into list 1;
                // any other, such as 023 or .5, goes into lists 2 and 3.
                if (ui.IndexOf(".") > 0)
                {
                    //添加小数点键值对
                    _values["1"].Add(ram, ui);
                }
                else
                {
                    //添加整数键值对
                    _values["2"].Add(ram, ui);
                    _values["3"].Add(ram, ui);
                }
            }
        }

        /// <summary>
        /// 应用CTC或CDC类型值发生变化
        /// </summary>
        /// <param name="CTCorCDCTypeParam"></param>
        /// <param name="CTCorCDCValueParam"></param>
        /// <param name="isInit"></param>
        private void ApplyCTCorCDCTypeChange(ParamBase CTCorCDCTypeParam, ParamBase CTCorCDCValueParam, bool isInit = false, TemplateBase template = null, BaseSourceArgs args = null)
        {
            //初始化读取暂存器
            if (!_values.Any())
            {
                // The cache is filled from whichever value parameter arrives first, Rx or Tx, and
                // then serves both.
                ParseValues(CTCorCDCValueParam.Id);
            }

            var selectValues = new Dictionary<string, string>();
            // The type's Value selects the list; a type outside 0 to 3, or an empty cache, leaves
            // the value parameter untouched.
            if (!_values.TryGetValue(CTCorCDCTypeParam.Value, out selectValues))
            {
                return;
            }

            //设置成员属性
            CTCorCDCValueParam.SetRange(selectValues, true);

            // Range, step and edit-state rework happens only when a template is passed; without
            // one, only the list set above and the default-value logic below apply.
            if (template != null)
            {
                RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
                //设置编辑状态
                if (CTCorCDCTypeParam.Value != "0")
                {
                    // Type 0 skips this block, keeping the full list from SetRange and getting no
                    // step range.
                    IncreaseRangeDatas increaseRangeDatas = null;
                    //是否同步更新到显示模型应用中
                    bool issynchornous = false;

                    var valuess = selectValues;
                    selectValues = new Dictionary<string, string>();
                    string increaseRangeRamMin = string.Empty;
                    string increaseRangeRamMax = string.Empty;
                    string increaseRangeUiMin = string.Empty;
                    string increaseRangeUiMax = string.Empty;
                    string indexValue = string.Empty;
                    string indexValueStr = string.Empty;
                    // Type 1 keeps the dotted list with a fixed RAM span of 670 to 2541, shown as
                    // 67.0 to 254.1 with one decimal.
                    if (CTCorCDCTypeParam.Value == "1")
                    {
                        selectValues = valuess;
                        increaseRangeRamMin = "670";
                        increaseRangeRamMax = "2541";
                        increaseRangeUiMin = "67.0";
                        increaseRangeUiMax = "254.1";
                        CTCorCDCValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.Decimal, 1);
                    }
                    else if (CTCorCDCTypeParam.Value == "2")
                    {
                        // Types 2 and 3 rebuild the list keyed by the plain number: i = 23 adds
                        // key 23 with text 023 only if the integer list holds a UI value 023, so
                        // numbers outside 23 to 754 or absent from the database are dropped.
                        for (int i = 23; i <= 754; i++)
                        {
                            indexValue = i.ToString();
                            indexValueStr = i.ToString("000");
                            if (valuess.ContainsValue(indexValueStr))
                            {
                                selectValues.Add(indexValue, indexValueStr);
                            }
                        }
                        // The rebuilt list replaces the one set before the template branch.
                        CTCorCDCValueParam.SetRange(selectValues, true);
                        CTCorCDCValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.String, 3);
                        increaseRangeRamMin = "23";
                        increaseRangeUiMin = "23";
                        increaseRangeRamMax = "754";
                        increaseRangeUiMax = "754";
                    }
                    else if (CTCorCDCTypeParam.Value == "3")
                    {
                        for (int i = 23; i <= 754; i++)
                        {
                            indexValue = i.ToString();
                            indexValueStr = i.ToString("000");
                            if (valuess.ContainsValue(indexValueStr))
                            {
                                selectValues.Add(indexValue, indexValueStr);
                            }
                        }
                        CTCorCDCValueParam.SetRange(selectValues, true);
                        CTCorCDCValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.String, 3);
                        increaseRangeRamMin = "23";
                        increaseRangeUiMin = "23";
                        increaseRangeRamMax = "754";
                        increaseRangeUiMax = "754";
                    }

                    //解析设置步进规则
                    string incRange = string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:{4}", increaseRangeRamMin, increaseRangeRamMax, increaseRangeUiMin, increaseRangeUiMax, "1");
                    string steps = string.Empty;
                    // The step follows the first list entry: dotted UI text gives 0.1, anything
                    // else 1; it replaces the Step:1 written into incRange once the text is
                    // parsed.
                    if (selectValues.FirstOrDefault().Value.Contains("."))
                    {
                        steps = "0.1";
                    }
                    else
                    {
                        steps = "1";
                    }
                    // ParseIncreaseRange builds increaseRangeDatas from incRange; its first range
                    // then takes the UI step, as OneFrac for dotted lists and Decimal otherwise.
                    RangeParser.ParseIncreaseRange(incRange, DBService.Common.EnumsDefine.DataUnitType.Decimal, ref increaseRangeDatas, ref issynchornous);
                    DBService.Common.EnumsDefine.DataUnitType type = selectValues.FirstOrDefault().Value.Contains(".") ? DBService.Common.EnumsDefine.DataUnitType.OneFrac : DBService.Common.EnumsDefine.DataUnitType.Decimal;
                    //设置步进规则
                    increaseRangeDatas.Ranges[0].UiData.Increase = CommonObject.CreateIntObejct(type, steps);

                    CTCorCDCValueParam.IncreaseRangeDatas = increaseRangeDatas;
                    CTCorCDCValueParam.ReSetRange();
                    CTCorCDCValueParam.SetUiType(ParamUiType.ValueRange);
                    CTCorCDCValueParam.IsShowPointValueRange = false;
                }

                // The value is reset only when the event concerns this very type parameter and its
                // value really changed; initialisation calls pass null args and skip this.
                if (rowValueChangedArgs != null && 
                    rowValueChangedArgs.CurrentParamBase.Id == CTCorCDCTypeParam.Id &&
                    rowValueChangedArgs.ChangedValue != rowValueChangedArgs.CurrentParamBase.Value)
                {
                    // Type 0 sets 670 and locks the value, type 1 sets 670 and unlocks it, and
                    // types 2 and 3 set 23 and unlock it.
                    if (rowValueChangedArgs.CurrentParamBase.Value == "0")
                    {
                        CTCorCDCValueParam.Value = "670";
                        CTCorCDCValueParam.Enable = false;
                    }
                    else if (rowValueChangedArgs.CurrentParamBase.Value == "1")
                    {
                        CTCorCDCValueParam.Value = "670";
                        CTCorCDCValueParam.Enable = true;
                    }
                    else
                    {
                        CTCorCDCValueParam.Value = "23";
                        CTCorCDCValueParam.Enable = true;
                    }
                }
            }

            // With isInit false this always runs, so after an edit the value ends as the first key
            // of selectValues, such as 23 for types 2 and 3 with a template when 023 is listed; at
            // initialisation the stored value survives if IsRamValueInRange accepts it.
            if (!isInit || !CTCorCDCValueParam.IsRamValueInRange(CTCorCDCValueParam.Value))
            {
                //设置默认值
                CTCorCDCValueParam.Value = selectValues.FirstOrDefault().Key.ToString();
            }

            // Initialisation only locks the value for type 0; other types keep whatever Enable
            // state the parameter already has.
            if (isInit && CTCorCDCTypeParam.Value == "0")
            {
                CTCorCDCValueParam.Enable = false;
            }
        }

        /// <summary>
        /// 应用双工模式发生变化
        /// </summary>
        /// <param name="rxFrequencyPB"></param>
        /// <param name="txFrequencyPB"></param>
        /// <param name="rxCTCorCDCTypePB"></param>
        /// <param name="txCTCorCDCTypePB"></param>
        /// <param name="rxCTCorCDCValuePB"></param>
        /// <param name="txCTCorCDCValuePB"></param>
        /// <param name="channelModeStatusPB"></param>
        /// <param name="talkAroundPB"></param>
        private void ApplyChannelModeStatusChange(ParamBase rxFrequencyPB, ParamBase txFrequencyPB,
                                                    ParamBase rxCTCorCDCTypePB, ParamBase txCTCorCDCTypePB,
                                                    ParamBase rxCTCorCDCValuePB, ParamBase txCTCorCDCValuePB,
                                                    ParamBase channelModeStatusPB, ParamBase talkAroundPB,ParamBase rxOnly)
        {
            // Mode 0 needs equal Rx and Tx frequency and type, plus equal values unless the type
            // is 0. Both types 0 with equal frequencies gives 0 even if the values differ; both
            // types 1 with values 670 and 719 gives 1.
            if (rxFrequencyPB.Value == txFrequencyPB.Value &&
                rxCTCorCDCTypePB.Value == txCTCorCDCTypePB.Value &&
                (rxCTCorCDCTypePB.Value.Equals("0") ? true :
                (!rxCTCorCDCTypePB.Value.Equals("0") && rxCTCorCDCValuePB.Value == txCTCorCDCValuePB.Value)))
            {
                channelModeStatusPB.Value = _dmoState;
            }
            else
            {
                channelModeStatusPB.Value = _rmoState;
            }

            if (channelModeStatusPB.Value.Equals(_dmoState))
            {
                // Talk-around is reset to 0 and locked whenever the mode is 0.
                talkAroundPB.SetRamValue("0", false);
                talkAroundPB.Enable = false;
            }
            else if (channelModeStatusPB.Value.Equals(_rmoState))
            {
                talkAroundPB.Enable = true;
            }

            //rx only为1的时候，不可调节
            if (rxOnly.Value == "1")
            {
                // This check runs last, so rx only 1 overrides the enable set by the mode 1
                // branch.
                talkAroundPB.Enable = false;
            }
        }
    }
}
