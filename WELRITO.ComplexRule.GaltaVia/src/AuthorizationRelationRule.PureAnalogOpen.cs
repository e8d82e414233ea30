/*
 * Reconfigures a template's parameters for the mode these blocks are commented with, working block
 * by block through blocks 50, 633, 903, 904, 807 and 619. Option lists are rebuilt from a copy of
 * each parameter's CollectionRange: missing keys are added with a label in Chinese or English, the
 * entries are sorted by numeric key, disallowed keys are removed, and the result is applied with
 * SetRange. A value that pointed at a removed option is then reset. In blocks 807 and 619 that
 * reset is passed to ComplexLinkService so linked parameters follow. Blocks 633, 903 and 904 are
 * hidden and zeroed, except that a few parameters keep their value and stay visible when
 * twoTone.Value is "1". SettingZone runs last.
 */
#region NameSpaces

using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion // NameSpaces

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// AuthorizationRelationRule class
    /// </summary>
    public partial class AuthorizationRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Each FindBlockData result is dereferenced without a null check, so the template must
        /// contain all six blocks. twoTone is only read, through its Value compared with the string
        /// "1".
        /// </summary>
        private void PureAnalogOpen(TemplateBase template, ParamBase twoTone)
        {
            BlockData block50 = BlockDataFactory.Instance.FindBlockData(50, template); //素通打开
            int[] block50Ids = new int[] { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };

            // Where is deferred, so Count() and the foreach each run the filter over
            // block50.Params again.
            IEnumerable<ParamBase> params50 = block50.Params.Where(x => block50Ids.Contains(x.Id));
            if (params50 != null && params50.Count() > 0)
            {
                foreach (var item in params50)
                {
                    if (item.CollectionRange != null && item.CollectionRange.Values != null && item.CollectionRange.Values.Count > 0)
                    {
                        // The entries are copied into a new dictionary, so the additions and
                        // removals below do not touch the parameter's current range until SetRange
                        // is called.
                        Dictionary<string, string> values = new Dictionary<string, string>(item.CollectionRange.Values);
                        // The value is captured before SetRange so the check at the end sees the
                        // value the parameter had on entry.
                        string currentValue = item.Value;

                        // Keys 7, 9, 10 and 31 are added only when absent, because Dictionary.Add
                        // throws on a duplicate key; the Chinese label is used only when
                        // CurrentLanguageType is exactly "zh-CN", and English otherwise.
                        if (!values.ContainsKey("7"))
                        {
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                values.Add("7", "扰频");
                            }
                            else
                            {
                                values.Add("7", "Scrambler");
                            }

                        }
                        if (!values.ContainsKey("9"))
                        {
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                values.Add("9", "静噪打开");
                            }
                            else
                            {
                                values.Add("9", "Squelch Open");
                            }
                        }

                        if (!values.ContainsKey("10"))
                        {
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                values.Add("10", "监听");
                            }
                            else
                            {
                                values.Add("10", "Monitor");
                            }
                        }

                        if (!values.ContainsKey("31"))
                        {
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                values.Add("31", "调整静噪级别");
                            }
                            else
                            {
                                values.Add("31", "Adjust Squelch Level");
                            }
                        }

                        // Sorts by the integer value of the key rather than the string, e.g. keys
                        // "0","10","7","31","9" become 0,7,9,10,31 instead of 0,10,31,7,9;
                        // Convert.ToInt32 throws on any non-numeric key, so every key in the range
                        // must be numeric.
                        values = new Dictionary<string, string>(values.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value));

                        // Keys 13 and 14 are removed after the sort whether they came from the
                        // original range or not.
                        if (values.ContainsKey("13"))
                        {
                            values.Remove("13");
                        }

                        if (values.ContainsKey("14"))
                        {
                            values.Remove("14");
                        }

                        item.SetRange(values, true);

                        // If the parameter held one of the removed options, it falls back to "0";
                        // any other current value is left as it was.
                        if (currentValue == "13" || currentValue == "14")
                        {
                            item.SetRamValue("0", false);
                        }
                    }
                }
            }

            BlockData block633 = BlockDataFactory.Instance.FindBlockData(633, template); //素通打开
            int[] block633Ids = new int[] { 6244, 6254, 6245, 6255, 6246, 6256, 6248, 6258, 6249, 6259 };

            IEnumerable<ParamBase> params633 = block633.Params.Where(x => block633Ids.Contains(x.Id));
            // Once the filtered set is non-empty, FirstOrDefault results are dereferenced directly
            // below, so all ten IDs must be present in block 633.
            if (params633 != null && params633.Count() > 0)
            {
                ParamBase param6244 = params633.FirstOrDefault(x => x.Id == 6244);
                ParamBase param6254 = params633.FirstOrDefault(x => x.Id == 6254);
                ParamBase param6245 = params633.FirstOrDefault(x => x.Id == 6245);
                ParamBase param6255 = params633.FirstOrDefault(x => x.Id == 6255);
                ParamBase param6246 = params633.FirstOrDefault(x => x.Id == 6246);
                ParamBase param6256 = params633.FirstOrDefault(x => x.Id == 6256);
                ParamBase param6248 = params633.FirstOrDefault(x => x.Id == 6248);
                ParamBase param6258 = params633.FirstOrDefault(x => x.Id == 6258);
                ParamBase param6249 = params633.FirstOrDefault(x => x.Id == 6249);
                ParamBase param6259 = params633.FirstOrDefault(x => x.Id == 6259);

                //自动电平控制
                param6244.Visiable = false;
                // Switch parameters are hidden and set to "0", while their paired value parameters
                // are only hidden and keep their values.
                param6244.Value = "0";
                //自动电平控制值
                param6254.Visiable = false;
                //归零开/关
                param6245.Visiable = false;
                param6245.Value = "0";
                //归零值
                param6255.Visiable = false;
                //均衡
                param6246.Visiable = false;
                param6246.Value = "0";
                //均衡值
                param6256.Visiable = false;

                // The value is saved before zeroing so it can be restored. Example: with twoTone
                // "1" and 6248 at "3", 6248 ends at "3" and visible and 6258 becomes visible; with
                // any other twoTone value, 6248 ends at "0" and both stay hidden.
                string param6248Value = param6248.Value;
                param6248.Visiable = false;
                param6248.Value = "0";

                //DTMF电平控制
                param6258.Visiable = false;

                if (twoTone.Value == "1")
                {
                    param6248.Value = param6248Value;
                    param6248.Visiable = true;
                    param6258.Visiable = true;
                }

                //DTMF电平调节
                param6249.Visiable = false;
                param6249.Value = "0";
                //DTMF电平调节值
                param6259.Visiable = false;
            }

            BlockData block903 = BlockDataFactory.Instance.FindBlockData(903, template); //素通打开
            int[] block903Ids = new int[] { 6169, 6170, 6171, 6172 };

            IEnumerable<ParamBase> params903 = block903.Params.Where(x => block903Ids.Contains(x.Id));
            if (params903 != null && params903.Count() > 0)
            {
                // As with block 633, all four IDs must be present when the filtered set is
                // non-empty.
                ParamBase param6169 = params903.FirstOrDefault(x => x.Id == 6169);
                ParamBase param6170 = params903.FirstOrDefault(x => x.Id == 6170);
                ParamBase param6171 = params903.FirstOrDefault(x => x.Id == 6171);
                ParamBase param6172 = params903.FirstOrDefault(x => x.Id == 6172);

                // All four are zeroed and hidden, but only 6170 to 6172 are also disabled; 6169
                // keeps its Enable state.
                param6169.Value = "0";
                param6170.Value = "0";
                param6171.Value = "0";
                param6172.Value = "0";

                //主班通话爆破音抑制
                param6170.Enable = false;
                param6171.Enable = false;
                param6172.Enable = false;

                param6169.Visiable = false;
                param6170.Visiable = false;
                param6171.Visiable = false;
                param6172.Visiable = false;
            }

            BlockData block904 = BlockDataFactory.Instance.FindBlockData(904, template); //素通打开

            // Block 904 has no non-empty guard, so all eight IDs must exist for the dereferences
            // below.
            ParamBase param6615 = block904.Params.FirstOrDefault(x => x.Id == 6615);
            //接口音量大小修正
            ParamBase param6460 = block904.Params.FirstOrDefault(x => x.Id == 6460);
            //TK/EM音量大小修正
            ParamBase param6461 = block904.Params.FirstOrDefault(x => x.Id == 6461);
            //FAX/MODEM音量大小修正
            ParamBase param6655 = block904.Params.FirstOrDefault(x => x.Id == 6655);
            //EM_UI音量大小修正
            ParamBase param6656 = block904.Params.FirstOrDefault(x => x.Id == 6656);
            //FAX/MODEM(2/4W)音量大小修正
            ParamBase param6657 = block904.Params.FirstOrDefault(x => x.Id == 6657);
            //TK音量大小修正
            ParamBase param6659 = block904.Params.FirstOrDefault(x => x.Id == 6659);
            //TONE音量大小修正
            ParamBase param6660 = block904.Params.FirstOrDefault(x => x.Id == 6660);

            // 6655, 6656, 6657 and 6660 are hidden and zeroed regardless of twoTone.
            param6655.Visiable = false;
            param6655.Value = "0";
            param6656.Visiable = false;
            param6656.Value = "0";
            param6657.Visiable = false;
            param6657.Value = "0";

            // This follows the same save, zero, hide and restore pattern as 6248: 6659 keeps its
            // old value and becomes visible only when twoTone.Value is "1".
            string param6659Value = param6659.Value;
            param6659.Visiable = false;
            param6659.Value = "0";
            if (twoTone.Value == "1")
            {
                param6659.Visiable = true;
                param6659.Value = param6659Value;
            }
            param6660.Visiable = false;
            param6660.Value = "0";

            // This is the same pattern again for 6615.
            string param6615Value = param6615.Value;
            param6615.Value = "0";
            param6615.Visiable = false;
            if (twoTone.Value == "1")
            {
                param6615.Value = param6615Value;
                param6615.Visiable = true;
            }
            //陆地电台通话音量大小
            if (!param6460.Visiable && !template.Product.ToLower().StartsWith("bp56") && !template.Product.ToLower().StartsWith("bp3"))
            {
                // 6460 is made visible only when it is currently hidden and the product name,
                // lowercased, starts with neither "bp56" nor "bp3"; in every other case its
                // visibility is left unchanged.
                param6460.Visiable = true;
            }
            // 6461 is made visible unconditionally.
            param6461.Visiable = true;

            // Every table row in block 807 is processed, and each row must carry parameter 6446
            // with a non-null CollectionRange.
            BlockData block807 = BlockDataFactory.Instance.FindBlockData(807, template);
            foreach (RowItemParam row in block807.Table.RowParams)
            {
                ParamBase rxDevice = row.GetParamByParamId(6446);
                // For 6446, option "2" is added if missing, the list is sorted, and option "1" is
                // removed.
                Dictionary<string, string> deviceValues = new Dictionary<string, string>(rxDevice.CollectionRange.Values);
                string rxDeviceValue = rxDevice.Value;
                if (!deviceValues.ContainsKey("2"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        deviceValues.Add("2", "模拟");
                    }
                    else
                    {
                        deviceValues.Add("2", "Analog");
                    }
                }

                deviceValues = new Dictionary<string, string>(deviceValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value));

                if (deviceValues.ContainsKey("1"))
                {
                    deviceValues.Remove("1");
                }

                // A row whose device was "1" is set to "0", and the link service is called with
                // the row, the parameter ID and the saved old value so that dependent parameters
                // in that row can be updated.
                rxDevice.SetRange(deviceValues, true);
                if (rxDeviceValue == "1")
                {
                    rxDevice.Value = "0";
                    ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(row, rxDevice.Id, rxDeviceValue));
                }
            }

            //设置左右通道PLL参考源为模拟
            BlockData block619 = BlockDataFactory.Instance.FindBlockData(619, template);
            // The attached parameter list of every Table2D cell is collected, plus
            // AttachDataTemplate, so the template list is rewritten the same way as the existing
            // entries.
            List<List<ParamBase>> lists = new List<List<ParamBase>>(block619.Table2D.TableParams.Select(x => x.AttachedData));
            lists.Add(block619.Table2D.AttachDataTemplate);

            foreach (List<ParamBase> list in lists)
            {
                // Each list must contain parameter 1191. Option "1" is added if missing and option
                // "0" is removed.
                ParamBase pllRefSource = list.FirstOrDefault(x => x.Id == 1191);
                string pllRefSourceValue = pllRefSource.Value;
                Dictionary<string, string> pllValues = new Dictionary<string, string>(pllRefSource.CollectionRange.Values);
                if (!pllValues.ContainsKey("1"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        pllValues.Add("1", "模拟");
                    }
                    else
                    {
                        pllValues.Add("1", "Analog");
                    }
                }
                pllValues = new Dictionary<string, string>(pllValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value));
                if (pllValues.ContainsKey("0"))
                {
                    pllValues.Remove("0");
                }
                pllRefSource.SetRange(pllValues, true);
                // A value of "0" is moved to "1", and the change is reported with ValueChangedArgs
                // carrying the new value "1".
                if (pllRefSourceValue == "0")
                {
                    pllRefSource.Value = "1";
                    ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(pllRefSource, "1"));
                }

                // Each list must also contain 1187, which is forced visible and loses options "1"
                // and "2". Here the sort runs after the removals, since nothing is added.
                ParamBase fxoRxCMR = list.FirstOrDefault(x => x.Id == 1187);
                if (!fxoRxCMR.Visiable)
                {
                    fxoRxCMR.Visiable = true;
                }
                string fxoRxCMRValue = fxoRxCMR.Value;
                Dictionary<string, string> fxoValues = new Dictionary<string, string>(fxoRxCMR.CollectionRange.Values);
                if (fxoValues.ContainsKey("1"))
                {
                    fxoValues.Remove("1");
                }
                if (fxoValues.ContainsKey("2"))
                {
                    fxoValues.Remove("2");
                }
                fxoValues = new Dictionary<string, string>(fxoValues.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value));
                fxoRxCMR.SetRange(fxoValues, true);
                // A value pointing at a removed option falls back to "0". Unlike 1191, no link is
                // triggered for this change.
                if (fxoRxCMRValue == "1" || fxoRxCMRValue == "2")
                {
                    fxoRxCMR.Value = "0";
                }
            }

            // SettingZone is called once, after every block has been adjusted, with the arguments
            // "0" and "1".
            SettingZone(template, "0", "1");
        }
    }
}
