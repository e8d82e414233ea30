/*
 * Keeps each channel row's rx and tx CTCorCDC value parameters in line with their type parameters,
 * and derives the channel mode status and the talk-around parameters from the row's frequencies
 * and CTCorCDC settings. The two overridden rule methods find every parameter by its index in the
 * ComplexLink relation. The param rule handles a single cell change or newly added rows, and the
 * block rule, when called without args, walks every table row plus the data template. Both pass
 * through ApplyCTCorCDCTypeChange, which picks a value set from the _values cache; only the param
 * rule then calls ApplyChannelModeStatusChange. _values is filled on the first
 * ApplyCTCorCDCTypeChange call that finds it empty, from the database range of the value parameter
 * passed in, and every later call on this instance reuses it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DBService.Common;
using static DBService.Common.EnumsDefine;
using DBService.DBData;
using WELRITO.Config;
using WELRITO.DataBaseService;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    internal class AnalogChannelModeStatusRule : ComlpexRuleBase
    {
        #region Members
        /// <summary>
        /// Written to the channel mode status parameter: _dmoState when the rx and tx settings
        /// match, _rmoState otherwise. ApplyChannelModeStatusChange then compares the status
        /// against these to drive talk-around.
        /// </summary>
        private readonly string _dmoState = "0";
        private readonly string _rmoState = "1";
        /// <summary>
        /// Cache keyed by CTCorCDC type value "0" to "3", each inner map going from RAM string to
        /// UI string. "0" holds every entry, "1" only UI values with a dot after the first
        /// character, and "2" and "3" the same undotted entries.
        /// </summary>
        private ConcurrentDictionary<string, Dictionary<string, string>> _values = new ConcurrentDictionary<string, Dictionary<string, string>>();
        #endregion
        #region Protected
        public override int GetLinkType()
        {
            return 2031;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
           ICollection<ParamBase> passivityParamBases,
           ComplexLink relation,
           BaseSourceArgs args,
           TemplateBase template = null
           )
        {
            // Missing or empty inputs give null rather than an empty collection.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }

            // Only row-changed, add-row and batch-add-row events are handled; any other event type
            // returns null.
            if (!(args is RowValueChangedArgs) 
                && !(args is BatchAddRowArgs) 
                && !(args is AddRowArgs))
            {
                return null;
            }

            //row changed
            if (args is RowValueChangedArgs)
            {
                // Each lookup dereferences FirstOrDefault(...).ParamId, so the relation must
                // define initiative indexes 0 to 6 and passivity indexes 0 to 3 or a
                // NullReferenceException follows. A parameter absent from the passed collections
                // yields null instead. Passivity index 2 (txOnly) is only resolved on this path.
                var rxFrequencyPB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                var txFrequencyPB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var rxCTCorCDCTypePB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
                var txCTCorCDCTypePB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);
                var rxCTCorCDCValuePB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);
                var txCTCorCDCValuePB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 5).ParamId);
                var channelModeStatusPB = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId);
                var talkAroundPB = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                var rxOnly = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var txOnly = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
                var talkAroundStatusPB = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);

                var args1 = args as RowValueChangedArgs;

                // txOnly follows the rx type: "0" gives "0", and any other type gives "1". This
                // runs on every rx type event, even when ChangedValue equals the current Value,
                // and before the value range is updated below.
                if (args1.ParamId.Equals(rxCTCorCDCTypePB.Id) && txOnly != null)
                {
                    if (rxCTCorCDCTypePB.Value == "0")
                    {
                        txOnly.SetRamValue("0", false);
                    }
                    else
                    {
                        txOnly.SetRamValue("1", false);
                    }
                }

                // The rx and tx branches are exclusive because one event names one ParamId. The
                // updated value parameter is added to passivityParamBases so that the caller
                // receives it with the other affected parameters.
                if (args1.ParamId.Equals(rxCTCorCDCTypePB.Id)
                    && !args1.ChangedValue.Equals(rxCTCorCDCTypePB.Value))
                {
                    ApplyCTCorCDCTypeChange(rxCTCorCDCTypePB,
                        rxCTCorCDCValuePB, template: template, args: args);
                    passivityParamBases.Add(rxCTCorCDCValuePB);
                }
                else if (args1.ParamId.Equals(txCTCorCDCTypePB.Id)
                    && !args1.ChangedValue.Equals(txCTCorCDCTypePB.Value))
                {
                    ApplyCTCorCDCTypeChange(txCTCorCDCTypePB,
                        txCTCorCDCValuePB, template: template, args: args);
                    passivityParamBases.Add(txCTCorCDCValuePB);
                }

                // The mode status is recomputed on every row-changed event, whichever of the row's
                // parameters changed.
                ApplyChannelModeStatusChange(rxFrequencyPB, txFrequencyPB,
                    rxCTCorCDCTypePB, txCTCorCDCTypePB,
                    rxCTCorCDCValuePB, txCTCorCDCValuePB,
                    channelModeStatusPB, talkAroundPB, rxOnly, talkAroundStatusPB);
            }
            else
            {
                // Ids are resolved once here and looked up per row below; passivity index 2 is not
                // needed on the add-row path.
                var rxFrequencyInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
                var txFrequencyInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
                var rxCTCorCDCTypeInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
                var txCTCorCDCTypeInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
                var rxCTCorCDCValueInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId;
                var txCTCorCDCValueInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 5).ParamId;
                var channelModeStatusInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId;
                var talkAroundPassivityParamId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
                var rxOnlyPassivityParamId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
                var talkAroundStatusPassivityParamId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;

                var rowItems = new List<RowItemParam>();
                // A single added row and a batch are both reduced to one list so the loop below
                // treats them alike.
                if (args is AddRowArgs)
                {
                    var args1 = args as AddRowArgs;
                    rowItems.Add(args1.CurrentRow);
                }
                else if (args is BatchAddRowArgs)
                {
                    var args1 = args as BatchAddRowArgs;
                    rowItems.AddRange(args1.AddRows);
                }

                foreach (var row in rowItems)
                {
                    var rxFrequencyPB = row.GetParamByParamId(rxFrequencyInitiativeParamId);
                    var txFrequencyPB = row.GetParamByParamId(txFrequencyInitiativeParamId);
                    var rxCTCorCDCTypePB = row.GetParamByParamId(rxCTCorCDCTypeInitiativeParamId);
                    var txCTCorCDCTypePB = row.GetParamByParamId(txCTCorCDCTypeInitiativeParamId);

                    // Rows lacking any of the four frequency or type params are skipped. The
                    // value, status and talk-around params are not checked and must exist.
                    if (rxFrequencyPB != null
                        && txFrequencyPB != null
                        && rxCTCorCDCTypePB != null
                        && txCTCorCDCTypePB != null)
                    {
                        var rxCTCorCDCValuePB = row.GetParamByParamId(rxCTCorCDCValueInitiativeParamId);
                        // When template is null, ApplyCTCorCDCTypeChange leaves IsOctalUI
                        // untouched, so this is then the only place types "2" and "3" get marked
                        // octal. With a template the flag is set again there.
                        if (rxCTCorCDCTypePB.Value == "2" || rxCTCorCDCTypePB.Value == "3")
                        {
                            rxCTCorCDCValuePB.IsOctalUI = true;
                        }
                        var txCTCorCDCValuePB = row.GetParamByParamId(txCTCorCDCValueInitiativeParamId);
                        if (txCTCorCDCTypePB.Value == "2" || txCTCorCDCTypePB.Value == "3")
                        {
                            txCTCorCDCValuePB.IsOctalUI = true;
                        }
                        var talkAroundPB = row.GetParamByParamId(talkAroundPassivityParamId);
                        var rxOnlyPB = row.GetParamByParamId(rxOnlyPassivityParamId);
                        var channelModeStatusPB = row.GetParamByParamId(channelModeStatusInitiativeParamId);
                        var talkAroundStatusPB = row.GetParamByParamId(talkAroundStatusPassivityParamId);

                        // isInit is true and no args are passed, so a value already inside the new
                        // range is kept and the UiValue reset for a type change is skipped.
                        ApplyCTCorCDCTypeChange(rxCTCorCDCTypePB,
                            rxCTCorCDCValuePB, true, template);

                        ApplyCTCorCDCTypeChange(txCTCorCDCTypePB,
                            txCTCorCDCValuePB, true, template);

                        ApplyChannelModeStatusChange(rxFrequencyPB, txFrequencyPB,
                            rxCTCorCDCTypePB, txCTCorCDCTypePB,
                            rxCTCorCDCValuePB, txCTCorCDCValuePB,
                            channelModeStatusPB, talkAroundPB, rxOnlyPB, talkAroundStatusPB);
                    }
                }
            }
            // The input collection is returned, including any value parameter added on the
            // row-changed path.
            return passivityParamBases;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
           ICollection<BlockData> passivityBlockDatas,
           ComplexLink relation,
           BaseSourceArgs args,
           TemplateBase template = null
           )
        {
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any())
            {
                return null;
            }

            // This rule acts only when args is null; every event-driven call returns null and is
            // left to the param rule.
            if (args != null)
            {
                return null;
            }
            var passivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            if (passivityBlock == null)
            {
                return null;
            }
            // The block data is matched by ID to the block at relation index 0 and must carry a
            // Table.
            var passivityBlockData = passivityBlockDatas.FirstOrDefault(x => x.ID == passivityBlock.BlockId);
            if (passivityBlockData == null || passivityBlockData.Table == null)
            {
                return null;
            }

            var rxFrequencyInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            var txFrequencyInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            var rxCTCorCDCTypeInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
            var txCTCorCDCTypeInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            var rxCTCorCDCValueInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId;
            var txCTCorCDCValueInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 5).ParamId;
            var channelModeStatusInitiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId;
            var talkAroundPassivityParamId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            var rxOnlyPassivityParamId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            var talkAroundStatusPassivityParamId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;

            // The list is a copy of RowParams plus the DataTemplate row, so rows created later
            // from the template start with the same value ranges as existing rows.
            var rowItems = new List<RowItemParam>(passivityBlockData.Table.RowParams);
            rowItems.Add(passivityBlockData.Table.DataTemplate);
            foreach (var row in rowItems)
            {
                row.GetParamByParamId(rxFrequencyInitiativeParamId);
                row.GetParamByParamId(txFrequencyInitiativeParamId);
                // Unlike the add-row path there is no null check here, so every row, the template
                // included, must contain both type and value params.
                var rxCTCorCDCTypePB = row.GetParamByParamId(rxCTCorCDCTypeInitiativeParamId);
                var txCTCorCDCTypePB = row.GetParamByParamId(txCTCorCDCTypeInitiativeParamId);
                var rxCTCorCDCValuePB = row.GetParamByParamId(rxCTCorCDCValueInitiativeParamId);
                if (rxCTCorCDCTypePB.Value == "2" || rxCTCorCDCTypePB.Value == "3") 
                {
                    rxCTCorCDCValuePB.IsOctalUI = true;
                }
                var txCTCorCDCValuePB = row.GetParamByParamId(txCTCorCDCValueInitiativeParamId);
                if (txCTCorCDCTypePB.Value == "2" || txCTCorCDCTypePB.Value == "3")
                {
                    txCTCorCDCValuePB.IsOctalUI = true;
                }
                row.GetParamByParamId(talkAroundPassivityParamId);
                row.GetParamByParamId(rxOnlyPassivityParamId);
                row.GetParamByParamId(channelModeStatusInitiativeParamId);
                row.GetParamByParamId(talkAroundStatusPassivityParamId);

                // Only the value ranges are set on this path; the mode status and talk-around
                // params are not recalculated.
                ApplyCTCorCDCTypeChange(rxCTCorCDCTypePB,
                    rxCTCorCDCValuePB, true, template);

                ApplyCTCorCDCTypeChange(txCTCorCDCTypePB,
                    txCTCorCDCValuePB, true, template);
            }

            return passivityBlockDatas;
        }
        #endregion

        #region Private
        /// <summary>
        /// Builds the _values cache from the database range list of the given parameter; nothing is
        /// cached when that parameter is not found. Each RangeValue must have two comma-separated
        /// parts, each with two colon-separated fields. For example, "p:670,q:67.0" gives RAM key
        /// "670" with UI value "67.0". Entries of any other shape are skipped.
        /// </summary>
        private void ParseValues(int CTCorCDCValueParamId)
        {
            var dbParam = DataBaseAdapter.Instance.FindDbParam(CTCorCDCValueParamId);
            if (dbParam == null)
            {
                return;
            }

            // TryAdd keeps any dictionaries that already exist, so a repeated call appends to the
            // same sets.
            _values.TryAdd("0", new Dictionary<string, string>());//CTC or CDC = None
            _values.TryAdd("1", new Dictionary<string, string>());//CTC or CDC = CTC
            _values.TryAdd("2", new Dictionary<string, string>());//CTC or CDC = CDC
            _values.TryAdd("3", new Dictionary<string, string>());//CTC or CDC = OptSquelch

            foreach (var factory in dbParam.RangeIxsanix)
            {
                var patterns = factory.RangeValue.Split(',');
                if (2 == patterns.Length)
                {
                    var ramPattern = patterns[0].Split(':');
                    var uiPattern = patterns[1].Split(':');
                    //one ram value match both ui value
                    if (2 == ramPattern.Length && 2 == uiPattern.Length)
                    {
                        var key = ramPattern[1];
                        if (key != null)
                        {
                            var value = uiPattern[1];
                            //None
                            _values["0"].Add(key, value);

                            // IndexOf > 0 means a dot after the first character: "67.0" (dot at 2)
                            // goes to "1", while "023" goes to "2" and "3". Dictionary.Add throws
                            // ArgumentException on a repeated key, so RAM keys must be unique
                            // across entries.
                            if (value.IndexOf(".") > 0)
                            {
                                //CTC
                                _values["1"].Add(key, value);
                            }
                            else
                            {
                                //CDC
                                _values["2"].Add(key, value);
                                //OptSquelch
                                _values["3"].Add(key, value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the value parameter's range, default and value from the set matching the type
        /// parameter's current Value. With a template it also rebuilds the spin-edit range, format,
        /// regex and, for type changes, UiValue. isInit keeps an in-range value, and args is read
        /// only as a RowValueChangedArgs.
        /// </summary>
        private void ApplyCTCorCDCTypeChange(ParamBase CTCorCDCTypeParam,
            ParamBase CTCorCDCValueParam,
            bool isInit = false,
            TemplateBase template = null,
            BaseSourceArgs args = null)
        {
            // The cache is filled lazily from whichever value parameter arrives first; if the
            // database lookup fails, it stays empty and the method returns at the next check.
            if (!_values.Any())
            {
                ParseValues(CTCorCDCValueParam.Id);
            }

            Dictionary<string, string> values = null;
            // A type value outside "0" to "3" leaves the value parameter unchanged.
            if (!_values.TryGetValue(CTCorCDCTypeParam.Value, out values))
            {
                return;
            }
            CTCorCDCValueParam.SetRange(values);
            // Keys.First() throws on an empty set, so the chosen set must hold at least one entry.
            CTCorCDCValueParam.DefaultValue = values.Keys.First();

            if (template != null)
            {
                RowValueChangedArgs args1 = args as RowValueChangedArgs;
                IncreaseRangeDatas increaseRanges = null;
                bool isDoubleType = false;
                // currentRange keeps the cached set, and values is rebuilt below as the set used
                // for the spin-edit range and the final value reset.
                var currentRange = values;//current range

                values = new Dictionary<string, string>();
                var ramMin = string.Empty;
                var ramMax = string.Empty;
                var uiMin = string.Empty;
                var uiMax = string.Empty;
                var ramValue = string.Empty;
                var uiValue = string.Empty;  
                if (CTCorCDCTypeParam.Value != "0")
                {
                    if (CTCorCDCTypeParam.Value == "1")
                    {
                        //CTC only support UI value in accord with firmware value, divided by 10 from DB
                        values = currentRange;//CTC
                        // CTC bounds are fixed: RAM 670 to 2541 maps to UI 67.0 to 254.1, shown
                        // with one decimal place.
                        ramMin = "670";
                        ramMax = "2541";
                        uiMin = "67.0";
                        uiMax = "254.1";
                        CTCorCDCValueParam.IsOctalUI = false;
                        CTCorCDCValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.FRACTION, 1);
                        CTCorCDCValueParam.RegexString = null;
                    }
                    else if (CTCorCDCTypeParam.Value == "2")
                    {
                        // i is counted in decimal, and only the three-digit UI strings present in
                        // currentRange are kept, each keyed by the same digits read as octal. For
                        // example, i=23 gives UI "023" and key "19", and i=754 gives UI "754" and
                        // key "492".
                        for (int i = 23; i <= 754; i++)
                        {
                            ramValue = i.ToString();
                            uiValue = i.ToString("000");
                            if (currentRange.ContainsValue(uiValue))
                            {
                                values.Add(OctalToDecimalism(ramValue), uiValue);
                            }
                        }
                        CTCorCDCValueParam.IsOctalUI = true;
                        // This replaces the range set from currentRange with the octal-keyed one.
                        CTCorCDCValueParam.SetRange(values);
                        CTCorCDCValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.NORMAL, 3);
                        CTCorCDCValueParam.RegexString = "^(0|[1-7])+$";//8进制
                        ramMin = "23";
                        uiMin = "23";
                        ramMax = "754";
                        uiMax = "754";
                    }
                    else if (CTCorCDCTypeParam.Value == "3")
                    {
                        // Type "3" builds exactly the same octal-keyed set, flags and bounds as
                        // type "2".
                        for (int i = 23; i <= 754; i++)
                        {
                            ramValue = i.ToString();
                            uiValue = i.ToString("000");
                            if (currentRange.ContainsValue(uiValue))
                            {
                                values.Add(OctalToDecimalism(ramValue), uiValue);
                            }
                        }
                        CTCorCDCValueParam.IsOctalUI = true;
                        CTCorCDCValueParam.SetRange(values);
                        CTCorCDCValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.NORMAL, 3);
                        CTCorCDCValueParam.RegexString = "^(0|[1-7])+$";//8进制
                        ramMin = "23";
                        uiMin = "23";
                        ramMax = "754";
                        uiMax = "754";
                    }
                    // For types "2" and "3" this gives "RAM:[23,754],UI:[23,754],Step:1".
                    var rangeStr = string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:{4}", ramMin, ramMax, uiMin, uiMax, "1");
                    // The step comes from the first entry only: a dotted UI value gives "0.1" with
                    // unit HZ, otherwise "1" with COUNT. If values is empty, FirstOrDefault yields
                    // a null Value and Contains throws, so at least one entry must match.
                    string incStr = values.FirstOrDefault().Value.Contains(".") ? "0.1" : "1";
                    // increaseRanges is filled through ref and is read straight after, so the parse must
                    // produce at least one range.
                    RangeParser.ParseIncreaseRange(rangeStr, DataUnitType.COUNT, ref increaseRanges, ref isDoubleType);
                    //CTC decimal, other count
                    var dataUnit = values.FirstOrDefault().Value.Contains(".") ? DataUnitType.HZ : DataUnitType.COUNT;
                    // Range 0's UI increase is overwritten so that the spin step matches incStr
                    // rather than the "Step:1" parsed above.
                    increaseRanges.Ranges[0].UiData.Increase = CommonObject.CreateIntObejct(dataUnit, incStr);
                    CTCorCDCValueParam.IncreaseRangeDatas = increaseRanges;

                    CTCorCDCValueParam.ReSetRange();
                    CTCorCDCValueParam.SetUiType(ParamUiType.SPINEDIT);
                    CTCorCDCValueParam.IsShowPointValueRange = false;

                    // A "0.1" step switches to the decimal regex; otherwise the regex set above is
                    // kept (octal for "2" and "3", null for "1").
                    CTCorCDCValueParam.RegexString = incStr == "0.1" ? "^(\\.\\d+|\\d+(\\.\\d*)?)$" : CTCorCDCValueParam.RegexString;
                }
                else
                {
                    // Type "0" sets up the value parameter exactly like CTC, but uses the full "0"
                    // set. Its step and unit therefore depend on whichever entry comes first, and
                    // this branch also clears IsOctalUI on the type parameter itself.
                    CTCorCDCTypeParam.IsOctalUI = false;
                    values = currentRange;//CTC
                    ramMin = "670";
                    ramMax = "2541";
                    uiMin = "67.0";
                    uiMax = "254.1";
                    CTCorCDCValueParam.IsOctalUI = false;
                    CTCorCDCValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.FRACTION, 1);
                    CTCorCDCValueParam.RegexString = null;
                    var rangeStr = string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:{4}", ramMin, ramMax, uiMin, uiMax, "1");
                    string incStr = values.FirstOrDefault().Value.Contains(".") ? "0.1" : "1";
                    RangeParser.ParseIncreaseRange(rangeStr, DataUnitType.COUNT, ref increaseRanges, ref isDoubleType);
                    //CTC decimal, other count
                    var dataUnit = values.FirstOrDefault().Value.Contains(".") ? DataUnitType.HZ : DataUnitType.COUNT;
                    increaseRanges.Ranges[0].UiData.Increase = CommonObject.CreateIntObejct(dataUnit, incStr);
                    CTCorCDCValueParam.IncreaseRangeDatas = increaseRanges;

                    CTCorCDCValueParam.ReSetRange();
                    CTCorCDCValueParam.SetUiType(ParamUiType.SPINEDIT);
                    CTCorCDCValueParam.IsShowPointValueRange = false;

                    CTCorCDCValueParam.RegexString = incStr == "0.1" ? "^(\\.\\d+|\\d+(\\.\\d*)?)$" : CTCorCDCValueParam.RegexString;
                }
                //set ctc value
                if (args1 != null && args1.CurrentParamBase.Id == CTCorCDCTypeParam.Id && 
                    args1.ChangedValue != args1.CurrentParamBase.Value)
                {
                    //0:None 1:CTC 67.0 2:CDC 023 3:OptSquelch 023
                    if (args1.CurrentParamBase.Value == "0")
                    {
                        // Reached only for a row-changed event on this very type parameter whose
                        // ChangedValue differs from its Value. The branch follows
                        // CurrentParamBase.Value: "0" gives 67.0 and disables the value, "1" gives
                        // 67.0 enabled, and any other type gives 023 enabled.
                        CTCorCDCValueParam.UiValue = "67.0";
                        CTCorCDCValueParam.Enable = false;
                        CTCorCDCValueParam.RegexString = "^(\\.\\d+|\\d+(\\.\\d*)?)$";
                    }
                    else if (args1.CurrentParamBase.Value == "1")
                    {
                        //CTC
                        CTCorCDCValueParam.UiValue = "67.0";
                        CTCorCDCValueParam.Enable = true;
                        CTCorCDCValueParam.RegexString = "^(\\.\\d+|\\d+(\\.\\d*)?)$";
                    }
                    else
                    {
                        //CDC
                        CTCorCDCValueParam.UiValue = "023";
                        CTCorCDCValueParam.Enable = true;
                    }
                }
            }

            // This runs after the UiValue step. A non-init call always resets Value to the first
            // key of values, which is the rebuilt octal-keyed set with a template (for example
            // "19") or the cached set without one. An init call keeps an in-range value.
            if (!isInit || !CTCorCDCValueParam.IsRamValueInRange(CTCorCDCValueParam.Value))
            {
                CTCorCDCValueParam.Value = values.FirstOrDefault().Key.ToString();
            }

            if (isInit)
            {
                // On init, a type of "0" disables the value; on non-init calls, disabling comes
                // only from the args branch above.
                if (CTCorCDCTypeParam.Value == "0")
                {
                    CTCorCDCValueParam.Enable = false;
                }
            }
        }
        /// <summary>
        /// Reads the digit string as base 8, so "754" gives 7×64 + 5×8 + 4 = 492. A string that is
        /// not an integer comes back unchanged.
        /// </summary>
        private string OctalToDecimalism(string octalValue)
        {
            int temp = -1;
            if (!int.TryParse(octalValue, out temp))
            {
                return octalValue;
            }
            return Convert.ToInt32(octalValue, 8).ToString();
        }
        /// <summary>
        /// Derives the mode status from the rx/tx settings, then sets talk-around and its status
        /// from it; rxOnly can only disable talk-around further.
        /// </summary>
        private void ApplyChannelModeStatusChange(ParamBase rxFrequencyPB, ParamBase txFrequencyPB,
            ParamBase rxCTCorCDCTypePB, ParamBase txCTCorCDCTypePB,
            ParamBase rxCTCorCDCValuePB, ParamBase txCTCorCDCValuePB,
            ParamBase channelModeStatusPB, ParamBase talkAroundPB, ParamBase rxOnly, ParamBase talkAroundStatusPB)
        {
            // Example: equal frequencies with both types "1" and values 670 and 719 give
            // _rmoState. With both types "0", the values are ignored and the result is _dmoState.
            if (rxFrequencyPB.Value == txFrequencyPB.Value
                && rxCTCorCDCTypePB.Value == txCTCorCDCTypePB.Value)
            {
                if (rxCTCorCDCTypePB.Value.Equals("0") ||
                        (!rxCTCorCDCTypePB.Value.Equals("0") &&
                         rxCTCorCDCValuePB.Value == txCTCorCDCValuePB.Value))
                {
                    channelModeStatusPB.Value = _dmoState;
                }
                else
                {
                    channelModeStatusPB.Value = _rmoState;
                }
            }
            else
            {
                channelModeStatusPB.Value = _rmoState;
            }

            // For _dmoState, talk-around is forced to "0" and locked, with status "1". For
            // _rmoState, talk-around is unlocked and its value kept, with status "0".
            if (channelModeStatusPB.Value.Equals(_dmoState))
            {
                talkAroundPB.SetRamValue("0", false);
                talkAroundPB.Enable = false;
                talkAroundStatusPB.SetRamValue("1", false);
            }
            else if (channelModeStatusPB.Value.Equals(_rmoState))
            {
                talkAroundPB.Enable = true;
                talkAroundStatusPB.SetRamValue("0", false);
            }

            // This check comes last so that an rx-only row stays disabled even after the _rmoState
            // branch has enabled talk-around.
            if (rxOnly.Value == "1")
            {
                talkAroundPB.Enable = false;
            }
        }
        #endregion
    }
}
