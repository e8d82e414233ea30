/*
 * Adjusts a template's parameters when features are switched on or off: roaming off, encryption on
 * or off, and two-tone on. Each method gets blocks through BlockDataFactory.Instance.FindBlockData
 * with a block id and the template. It then rewrites the option ranges of the same twelve params
 * in block 50, and shows, hides or zeroes params in other blocks and table rows. Range edits
 * follow one pattern: copy the current CollectionRange.Values, add, rename or remove keys, re-sort
 * by numeric key and pass the result to SetRange. The template is the only state the methods
 * share.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public partial class AuthorizationRelationRule:ComlpexRuleBase
    {
        /// <summary>
        /// Takes option "33" out of the block-50 ranges and resets any param that held it. Then it
        /// hides and zeroes param 6456, hides param 850, and relabels and disables param 6186 on
        /// every channel row and the table template.
        /// </summary>
        private void RoamClose(TemplateBase template)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(50, template);
            // The same twelve ids appear in every method of this file, so all four act on the same
            // set of block-50 params.
            int[] ids = { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };
            var values = blockData.Params.Where(x => ids.Contains(x.Id));

            if (values != null && values.Count() > 0)
            {
                foreach (ParamBase param in values)
                {
                    // Params with no range, or an empty one, are skipped, so their values are
                    // never reset here.
                    if (param.CollectionRange != null && param.CollectionRange.Values != null && param.CollectionRange.Values.Count > 0)
                    {
                        // Edits are made on a new dictionary built from the range's values;
                        // nothing changes until SetRange is called with the sorted result.
                        Dictionary<string, string> changeValues = new Dictionary<string, string>(param.CollectionRange.Values);
                        // The value is read before SetRange runs, so the check below uses the
                        // value the param held before "33" was removed.
                        var currValue = param.Value;
                        if (changeValues.ContainsKey("33"))
                        {
                            changeValues.Remove("33");
                        }
                        // Keys must be numeric strings, or Convert.ToInt32 throws. Sorting is
                        // numeric, not by string, so keys "10", "2", "7" are rebuilt in the order
                        // 2, 7, 10 before SetRange receives them.
                        changeValues = changeValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                        param.SetRange(changeValues);

                        // Example: a range {"0","7","33"} with value "33" becomes {"0","7"}, and
                        // the value is set to "0", so the param never points at a removed option.
                        // Values other than "33" are left as they are.
                        if (currValue == "33")
                        {
                            param.SetRamValue("0");


                        }
                    }
                }
            }
            BlockData generalParams = BlockDataFactory.Instance.FindBlockData(904, template);
            // Requires block 904 to contain param 6456; if it does not, FirstOrDefault yields null
            // and the next line throws. The same holds for each FirstOrDefault lookup in this
            // file.
            ParamBase roamEnable = generalParams.Params.FirstOrDefault(x => x.Id == 6456);
            roamEnable.Visiable = false;
            roamEnable.Value = "0";
            BlockData spamBaseInfo = BlockDataFactory.Instance.FindBlockData(579, template);
            ParamBase upConvertToMB = spamBaseInfo.Params.FirstOrDefault(x => x.Id == 850);
            upConvertToMB.Visiable = false;
            BlockData channelInfo = BlockDataFactory.Instance.FindBlockData(1, template);
            // The table's DataTemplate is added after the existing rows, so the template row gets
            // the same edits as the rows already present.
            List<RowItemParam> modeparams = new List<RowItemParam>(channelInfo.Table.RowParams);
            modeparams.Add(channelInfo.Table.DataTemplate);

            foreach (RowItemParam item in modeparams)
            {
                ParamBase param29 = item.GetParamByParamId(29);
                ParamBase param20 = item.GetParamByParamId(20);
                ParamBase param19 = item.GetParamByParamId(19);
                ParamBase param6186 = item.GetParamByParamId(6186);
                param29.AliasCn = "使用扫描列表";
                param29.AliasEn = "Use Scan List";
                param20.AliasCn = "自动扫描";
                param20.AliasEn = "Auto Start Scan";
                param19.AliasCn = "扫描列表";
                param19.AliasEn = "Scan List";
                // The old value is saved before it is overwritten, because it is passed on to the
                // link service below.
                string powerValue = param6186.Value;
                param6186.Visiable = false;
                param6186.Value = "0";
                // The new value "0" is written before TryAppliedLink runs, so linked rules see the
                // new value; the args carry the row, the param id and the saved previous value.
                ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(item, param6186.Id, powerValue, null, false));
                // Enable is cleared only after the link has been applied to the row.
                param6186.Enable = false;
            }
        }
        /// <summary>
        /// Adds or relabels option "7" in the block-50 ranges to match pureAnalog and pureDigital.
        /// It then shows param 6464 and row params 32 and 37, without changing their values.
        /// </summary>
        private void EncryptOpen(TemplateBase template, ParamBase pureAnalog, ParamBase pureDigital)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(50, template);
            int[] ids = { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };
            var values = blockData.Params.Where(x => ids.Contains(x.Id));

            if (values != null && values.Count() > 0)
            {
                foreach (ParamBase param in values)
                {
                    if (param.CollectionRange != null && param.CollectionRange.Values != null && param.CollectionRange.Values.Count > 0)
                    {
                        Dictionary<string, string> changeValues = new Dictionary<string, string>(param.CollectionRange.Values);

                        // If key "7" is missing it is added; if it is present its label is
                        // overwritten. Either way the label follows the current pureAnalog and
                        // pureDigital values.
                        if (!changeValues.ContainsKey("7"))
                        {
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                // pureAnalog is tested first, so if both flags are "1" the label
                                // is Scramble. pureDigital "1" alone gives Encrypt, and both "0"
                                // gives Scramble/Encrypt.
                                if (pureAnalog.Value == "1")
                                {
                                    changeValues.Add("7", "扰频");
                                }
                                else if (pureDigital.Value == "1")
                                {
                                    changeValues.Add("7", "加密");
                                }
                                else if (pureAnalog.Value == "0" && pureDigital.Value == "0")
                                {
                                    changeValues.Add("7", "扰频/加密");
                                }
                            }
                            else
                            {
                                if (pureAnalog.Value == "1")
                                {
                                    changeValues.Add("7", "Scramble");
                                }
                                else if (pureDigital.Value == "1")
                                {
                                    changeValues.Add("7", "Encrypt");
                                }
                                else if (pureAnalog.Value == "0" && pureDigital.Value == "0")
                                {
                                    changeValues.Add("7", "Scramble/Encrypt");
                                }
                            }
                        }
                        else
                        {
                            // When key "7" already exists, the same three cases rename it, with
                            // the zh-CN branch using Chinese labels. A flag pair that matches no
                            // case leaves the old label.
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                if (pureAnalog.Value == "1")
                                {
                                    changeValues["7"] = "扰频";
                                }
                                else if (pureDigital.Value == "1")
                                {
                                    changeValues["7"] = "加密";
                                }
                                else if (pureAnalog.Value == "0" && pureDigital.Value == "0")
                                {
                                    changeValues["7"] = "扰频/加密";
                                }
                            }
                            else if (pureAnalog.Value == "1")
                            {
                                changeValues["7"] = "Scramble";
                            }
                            else if (pureDigital.Value == "1")
                            {
                                changeValues["7"] = "Encrypt";
                            }
                            else if (pureAnalog.Value == "0" && pureDigital.Value == "0")
                            {
                                changeValues["7"] = "Scramble/Encrypt";
                            }
                        }
                        // Re-sorted numerically so that an added key "7" sits between its
                        // neighbours rather than at the end.
                        changeValues = changeValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                      
                        param.SetRange(changeValues);


                    }
                }
            }

            BlockData generalParams = BlockDataFactory.Instance.FindBlockData(904, template);
            // Only visibility changes here; the param's value is kept as it was, whereas
            // EncryptClose zeroes it.
            ParamBase cphEncryptEnable = generalParams.Params.FirstOrDefault(x => x.Id == 6464);
            cphEncryptEnable.Visiable = true;
            BlockData channelInfo = BlockDataFactory.Instance.FindBlockData(1, template);
            List<RowItemParam> modeparams = new List<RowItemParam>(channelInfo.Table.RowParams);
            modeparams.Add(channelInfo.Table.DataTemplate);

            // Covers the existing channel rows and the DataTemplate.
            foreach (RowItemParam item in modeparams)
            {
                ParamBase param32 = item.GetParamByParamId(32);
                ParamBase param37 = item.GetParamByParamId(37);
                param32.Visiable = true;
                param37.Visiable = true;
            }
        }
        /// <summary>
        /// Reduces option "7" in the block-50 ranges to scrambling only, or removes it. It resets
        /// any param left on a removed option, then zeroes and hides param 6464 and row params 32
        /// and 37.
        /// </summary>
        private void EncryptClose(TemplateBase template,ParamBase pureAnalog, ParamBase pureDigital)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(50, template);
            int[] ids = { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };
            var values = blockData.Params.Where(x => ids.Contains(x.Id));
            if (values != null && values.Count() > 0)
            {
                foreach (ParamBase param in values)
                {
                    if (param.CollectionRange != null && param.CollectionRange.Values != null && param.CollectionRange.Values.Count > 0)
                    {
                        Dictionary<string, string> changeValues = new Dictionary<string, string>(param.CollectionRange.Values);
                        var currValue = param.Value;
                        if (LanguagePackage.CurrentLanguageType == "zh-CN")
                        {
                            // Option "7" is kept as Scramble when pureAnalog is "1" or both flags
                            // are "0"; in every other case, such as pureDigital "1" with
                            // pureAnalog "0", it is removed.
                            if (pureAnalog.Value == "1" || (pureAnalog.Value == "0" && pureDigital.Value == "0"))
                            {
                                if (!changeValues.ContainsKey("7"))
                                {
                                    changeValues.Add("7", "扰频");
                                }
                                else
                                {
                                    changeValues["7"] = "扰频";
                                }
                            }
                            else
                            {
                                // Removing a key that is absent is skipped, so ranges without "7"
                                // pass through unchanged apart from sorting.
                                if (changeValues.ContainsKey("7"))
                                {
                                    changeValues.Remove("7");
                                }
                            }
                        }
                        else
                        {
                            if (pureAnalog.Value == "1" || (pureAnalog.Value == "0" && pureDigital.Value == "0"))
                            {
                                if (!changeValues.ContainsKey("7"))
                                {
                                    changeValues.Add("7", "Scramble");
                                }
                                else
                                {
                                    changeValues["7"] = "Scramble";
                                }
                            }
                            else
                            {
                                if (changeValues.ContainsKey("7"))
                                {
                                    changeValues.Remove("7");
                                }
                            }
                        }

                        changeValues = changeValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);                        
                        param.SetRange(changeValues);

                        // Example: with pureDigital "1", a param whose value was "7" loses that
                        // option and is set to "0". With pureAnalog "1", "7" stays as Scramble and
                        // the value is kept.
                        if (currValue == "7" && !changeValues.ContainsKey("7"))
                        {
                            param.SetRamValue("0");

                        }
                    }
                }
            }
            BlockData generalParams = BlockDataFactory.Instance.FindBlockData(904, template);
            ParamBase cphEncryptEnable = generalParams.Params.FirstOrDefault(x => x.Id == 6464);
            // The value is set to "0" before the param is hidden, so no hidden param keeps a
            // non-zero setting.
            cphEncryptEnable.Value = "0";
            cphEncryptEnable.Visiable = false;

            BlockData channelInfo = BlockDataFactory.Instance.FindBlockData(1, template);
            List<RowItemParam> modeparams = new List<RowItemParam>(channelInfo.Table.RowParams);
            modeparams.Add(channelInfo.Table.DataTemplate);

            foreach (RowItemParam item in modeparams)
            {
                ParamBase param32 = item.GetParamByParamId(32);
                ParamBase param37 = item.GetParamByParamId(37);
                // Both row params are zeroed as well as hidden, on every row and on the template
                // row.
                param32.Value = "0";
                param37.Value = "0";

                param32.Visiable = false;
                param37.Visiable = false;
            }
        }
        /// <summary>
        /// Adds two-tone options to the ranges and makes the related params in blocks 633, 904, 807
        /// and 4 visible. It only adds options and shows params; no value is reset or removed.
        /// </summary>
        private void TwoToneOpen(TemplateBase template)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(50, template);
            int[] ids = { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };
            var values = blockData.Params.Where(x => ids.Contains(x.Id));

            if (values != null && values.Count() > 0)
            {
                foreach (ParamBase param in values)
                {
                    if (param.CollectionRange != null && param.CollectionRange.Values != null && param.CollectionRange.Values.Count > 0)
                    {
                        Dictionary<string, string> changeValues = new Dictionary<string, string>(param.CollectionRange.Values);
                        // Keys 39 to 43 are added only where missing, so existing entries keep
                        // their labels.
                        for (int i = 39; i <= 43; i++)
                        {
                            if (!changeValues.ContainsKey(i.ToString()))
                            {
                                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                                {
                                    // The suffix is i - 38, so key 39 gets label number 1 and key
                                    // 43 gets number 5; in English, key 41 becomes "One Touch
                                    // Call3", with no space before the digit.
                                    changeValues.Add(i.ToString(), "一键呼叫" + (i - 38).ToString());
                                }
                                else
                                {
                                    changeValues.Add(i.ToString(), "One Touch Call" + (i - 38).ToString());
                                }
                            }
                        }

                        // Example: existing keys "0", "7", "44" plus the five new ones come out as
                        // 0, 7, 39, 40, 41, 42, 43, 44.
                        changeValues = changeValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                        param.SetRange(changeValues);

                    }
                }
            }

            //2T Decode Usage
            BlockData caiInfo = BlockDataFactory.Instance.FindBlockData(633, template);
            // These four params, and the three from block 904 below, are made visible with their
            // values unchanged.
            ParamBase hDecode2TEnabled = caiInfo.Params.FirstOrDefault(x => x.Id == 6500);
            ParamBase genHTUDelay = caiInfo.Params.FirstOrDefault(x => x.Id == 6501);
            ParamBase respDelay = caiInfo.Params.FirstOrDefault(x => x.Id == 6248);
            ParamBase lastCallIDDelay = caiInfo.Params.FirstOrDefault(x => x.Id == 6258);
            hDecode2TEnabled.Visiable = true;
            genHTUDelay.Visiable = true;
            respDelay.Visiable = true;
            lastCallIDDelay.Visiable = true;

            //General info
            BlockData generalInfo = BlockDataFactory.Instance.FindBlockData(904, template);
            ParamBase sqlHoldDelay = generalInfo.Params.FirstOrDefault(x => x.Id == 6615);
            ParamBase callDurationTimeout = generalInfo.Params.FirstOrDefault(x => x.Id == 6665);
            ParamBase backToChDelay = generalInfo.Params.FirstOrDefault(x => x.Id == 6659);

            sqlHoldDelay.Visiable = true;
            callDurationTimeout.Visiable = true;
            backToChDelay.Visiable = true;

            //2T callinfo
            BlockData callOptInfo = BlockDataFactory.Instance.FindBlockData(807, template);
            // Only existing rows are processed here; unlike the other tables in this file, the
            // DataTemplate is not included.
            foreach (RowItemParam item in callOptInfo.Table.RowParams)
            {
                ParamBase param6446 = item.GetParamByParamId(6446);
                // No copy is made at this point. Add acts on the dictionary that Values returns,
                // and the variable is replaced by a new sorted dictionary before SetRange.
                IDictionary<string, string> changeValues = param6446.CollectionRange.Values;
                if (!changeValues.ContainsKey("2"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        changeValues.Add("2", "模拟");
                    }
                    else
                    {
                        changeValues.Add("2", "Analog");
                    }

                    // Sorting and SetRange happen only when key "2" was missing, so rows that
                    // already have it are left alone.
                    changeValues = changeValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                    param6446.SetRange(changeValues);
                }
            }


            //Tone info
            BlockData toneInfo = BlockDataFactory.Instance.FindBlockData(4, template);
            // The tone table's DataTemplate is processed together with its rows.
            List<RowItemParam> toneInfoParams = new List<RowItemParam>(toneInfo.Table.RowParams);
            toneInfoParams.Add(toneInfo.Table.DataTemplate);

            foreach (RowItemParam item in toneInfoParams)
            {
              
                ParamBase tagTone6343 = item.GetParamByParamId(6343);
                ParamBase transmitIndefTone6348 = item.GetParamByParamId(6348);
                ParamBase toneOff6345 = item.GetParamByParamId(6345);

                tagTone6343.Visiable = true;
                transmitIndefTone6348.Visiable = true;
                toneOff6345.Visiable = true;

                // Param 6343 gets key "1" if it is missing. SetRange below is called either way,
                // so its range is always rebuilt in numeric order.
                Dictionary<string, string> afterVals = new Dictionary<string, string>(tagTone6343.CollectionRange.Values);

                if (!afterVals.ContainsKey("1"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        afterVals.Add("1", "两音");
                    }
                    else
                    {
                        afterVals.Add("1", "2-Tone");
                    }
                }
                afterVals = afterVals.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                tagTone6343.SetRange(afterVals);


                // The lookup uses param id 92. Keys "2", "3" and "4" are each checked and added on
                // their own, so a range already holding "3" still gains "2" and "4".
                ParamBase settingSelMode6351 = item.GetParamByParamId(92);
                Dictionary<string, string> changeValues = new Dictionary<string, string>(settingSelMode6351.CollectionRange.Values);

                if (!changeValues.ContainsKey("2"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        changeValues.Add("2", "可选信令");
                    }
                    else
                    {
                        changeValues.Add("2", "Optional Signaling");
                    }
                }

                if (!changeValues.ContainsKey("3"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        changeValues.Add("3", "亚音与可选信令");
                    }
                    else
                    {
                        changeValues.Add("3", "CTCSS/CDCSS and Optional Signaling");
                    }
                }

                if (!changeValues.ContainsKey("4"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        changeValues.Add("4", "亚音或可选信令");
                    }
                    else
                    {
                        changeValues.Add("4", "CTCSS/CDCSS or Optional Signaling");
                    }
                }

                // One sort after all three additions places keys 2 to 4 in numeric order among any
                // existing keys.
                changeValues = changeValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                settingSelMode6351.SetRange(changeValues);

                // Params 102 and 103 are looked up on the same row and only made visible.
                ParamBase optTone1Digits6352 = item.GetParamByParamId(102);
                ParamBase optTone2Digits6353 = item.GetParamByParamId(103);
                optTone1Digits6352.Visiable = true;
                optTone2Digits6353.Visiable = true;

                ParamBase transmitIndefiniteTimeout6346 = item.GetParamByParamId(6346);
                transmitIndefiniteTimeout6346.Visiable = true;

                // Param 6491 is the last one shown for each row; as with the others in this loop,
                // its value is not changed.
                ParamBase firstOptToneTime6491 = item.GetParamByParamId(6491);
                firstOptToneTime6491.Visiable = true;

            }
        }

    }
}
