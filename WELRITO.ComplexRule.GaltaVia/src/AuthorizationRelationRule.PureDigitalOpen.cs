/*
 * Switches a template's parameters to a purely digital setup. The method first checks that block 1
 * has a row whose param 4019 is not "1". If there is none, it reports an error and returns false
 * before changing anything. Otherwise it rewrites the option lists of parameters in blocks 50, 807
 * and 619, and resets any value whose option was removed. It also makes the listed parameters in
 * blocks 633, 903 and 904 visible, zeroes and hides two in block 904, and calls SettingZone last.
 * In every rewrite, the old value is read before the options change, so the reset check sees what
 * was set before.
 */
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using WELRITO.Special;
using DotNet.Language;
using DotNet.Log4Net;
using DotNet.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace WELRITO.ComplexRule
{
    public partial class AuthorizationRelationRule : ComlpexRuleBase
    {
        private bool PureDigitalOpen(TemplateBase template) {
            BlockData blockdate1 = BlockDataFactory.Instance.FindBlockData(1, template);
            // FirstOrDefault gives the first row whose 4019 value differs from "1". It is null
            // when the table has no rows or when every row holds "1". The row is used only as this
            // guard.
            RowItemParam param = blockdate1.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(4019).Value != "1");
            if (param == null)
            {
                // The error text comes from the language package key, so it follows the current UI
                // language. Returning here leaves the template untouched.
                MessageEventArgs mssg = new MessageEventArgs(LanguagePackage.FindKey("ZoneNoDataFound"), MessageTypeEnum.ErrorMessage);
                OnMessageHandler(mssg);

                return false;
            }

            BlockData blockdate2 = BlockDataFactory.Instance.FindBlockData(50, template);
            //键盘呼叫代码表（模拟使用）
            int[] AccessCode = new int[] { 6105, 6106, 1466, 1461/*亚音频*/, 6124, 6125,
                                           6126, 6127, 6128, 6129/*亚音黑白名单使能*/,6468, 6469/*基站和亚音频代码*/};
            // Where is deferred, so Count() and the foreach each enumerate blockdate2.Params again
            // with the same AccessCode filter.
            IEnumerable<ParamBase> AccessCodeParam = blockdate2.Params.Where(x => AccessCode.Contains(x.Id));
            if (AccessCodeParam != null && AccessCodeParam.Count() > 0)
            {
                foreach (ParamBase item in AccessCodeParam)
                {
                    // Only parameters that already have a non-empty option collection are
                    // rewritten. Parameters without options keep their value and range.
                    if (item.CollectionRange != null && item.CollectionRange.Values != null && item.CollectionRange.Values.Count > 0)
                    {
                        Dictionary<string, string> newRangeVal;
                        // The value is captured before any SetRamValue call, so both reset checks
                        // below test the value the parameter had on entry.
                        string itemValue = item.Value;

                        // The product name is lowered before the prefix test, so "BP51..." and
                        // "bp51..." match alike. Other products gain options "13" and "14", while
                        // bp51 products lose them.
                        if (!template.Product.ToLower().StartsWith("bp51"))
                        {
                            // A copy of the current options is edited, so the parameter's own
                            // collection is only replaced through SetRange below.
                            newRangeVal = new Dictionary<string, string>(item.CollectionRange.Values);
                            // The ContainsKey guard keeps an existing label and avoids the
                            // exception Dictionary.Add throws on a duplicate key.
                            if (!newRangeVal.ContainsKey("13"))
                            {
                                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                                {
                                    newRangeVal.Add("13", "呼叫记录");
                                }
                                else
                                {
                                    newRangeVal.Add("13", "Call Log");
                                }
                            }
                            if (!newRangeVal.ContainsKey("14"))
                            {
                                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                                {
                                    newRangeVal.Add("14", "联系人");
                                }
                                else
                                {
                                    newRangeVal.Add("14", "Contact");
                                }
                            }
                        }
                        else
                        {
                            newRangeVal = new Dictionary<string, string>(item.CollectionRange.Values);
                            if (newRangeVal.ContainsKey("13"))
                            {
                                newRangeVal.Remove("13");
                            }

                            if (newRangeVal.ContainsKey("14"))
                            {
                                newRangeVal.Remove("14");
                            }

                            // On bp51 a value of "13" or "14" no longer has a matching option, so
                            // it is set back to "0".
                            if (itemValue == "13" || itemValue == "14")
                            {
                                item.SetRamValue("0", false);
                            }
                        }

                        // Keys are compared as integers, not strings. For example, keys "10", "2",
                        // "13" order as 2, 10, 13, where string order would give "10", "13", "2".
                        // Every key must therefore parse as an int, or Convert.ToInt32 throws.
                        newRangeVal = newRangeVal.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);//数值排序
                        // Options "7", "9", "10" and "31" are removed for every product, after the
                        // product-specific additions and removals above.
                        if (newRangeVal.ContainsKey("7"))
                        {
                            newRangeVal.Remove("7");
                        }
                        if (newRangeVal.ContainsKey("9"))
                        {
                            newRangeVal.Remove("9");
                        }
                        if (newRangeVal.ContainsKey("10"))
                        {
                            newRangeVal.Remove("10");
                        }
                        if (newRangeVal.ContainsKey("31"))
                        {
                            newRangeVal.Remove("31");
                        }
                        item.SetRange(newRangeVal);

                        // The reset uses the original value, so a parameter that held a
                        // just-removed option ends at "0". On bp51 a value of "13" or "14" was
                        // already reset above.
                        if (itemValue == "7" || itemValue == "9" || itemValue == "10" || itemValue == "31")
                        {
                            item.SetRamValue("0", false);
                        }
                    }
                }
            }

            BlockData blocka = BlockDataFactory.Instance.FindBlockData(633, template);
            // The ten ids are looked up individually below, and the chained assignment sets
            // Visiable true on all of them together.
            int[] tableCode = new int[] { 6244, 6254, 6245, 6255, 6246, 6256, 6248, 6258, 6249, 6259 };
            IEnumerable<ParamBase> tableCodeParam = blocka.Params.Where(x => tableCode.Contains(x.Id));
            if (tableCodeParam != null && tableCodeParam.Count() > 0)
            {
                ParamBase transceiver = tableCodeParam.FirstOrDefault(x => x.Id == 6244);
                ParamBase rxOnlyTransceiver = tableCodeParam.FirstOrDefault(x => x.Id == 6254);
                ParamBase talkArndHomeChan = tableCodeParam.FirstOrDefault(x => x.Id == 6245);
                ParamBase rxOnlyTalkArndHomeChan = tableCodeParam.FirstOrDefault(x => x.Id == 6255);
                ParamBase talkArndCurntChan = tableCodeParam.FirstOrDefault(x => x.Id == 6246);
                ParamBase txOnlyTalkArndCurntChan = tableCodeParam.FirstOrDefault(x => x.Id == 6256);
                ParamBase selResLink = tableCodeParam.FirstOrDefault(x => x.Id == 6248);
                ParamBase rxOnlyResCodePlusStore = tableCodeParam.FirstOrDefault(x => x.Id == 6258);
                ParamBase ltrFuncKey = tableCodeParam.FirstOrDefault(x => x.Id == 6249);
                ParamBase rxOnlyLtrFuncKey = tableCodeParam.FirstOrDefault(x => x.Id == 6259);

                transceiver.Visiable =
                rxOnlyTransceiver.Visiable =
                talkArndHomeChan.Visiable =
                rxOnlyTalkArndHomeChan.Visiable =
                talkArndCurntChan.Visiable =
                txOnlyTalkArndCurntChan.Visiable =
                selResLink.Visiable =
                rxOnlyResCodePlusStore.Visiable =
                ltrFuncKey.Visiable =
                rxOnlyLtrFuncKey.Visiable =
                true;
            }

            BlockData blockdate3 = BlockDataFactory.Instance.FindBlockData(903, template);
            // All four ids found in block 903 are made visible. Their values are not changed.
            int[] otarCode = new int[] { 6169, 6170, 6171, 6172 };
            IEnumerable<ParamBase> otarParam = blockdate3.Params.Where(x => otarCode.Contains(x.Id));
            if (otarParam != null && otarParam.Count() > 0)
            {
                ParamBase keyMgmtFuncOtar = otarParam.FirstOrDefault(x => x.Id == 6169);
                ParamBase keyMgmtMsgOtar = otarParam.FirstOrDefault(x => x.Id == 6170);
                ParamBase crypSvcOtar = otarParam.FirstOrDefault(x => x.Id == 6171);
                ParamBase otherParamsOtap = otarParam.FirstOrDefault(x => x.Id == 6172);

                keyMgmtFuncOtar.Visiable = true;
                keyMgmtMsgOtar.Visiable = true;
                crypSvcOtar.Visiable = true;
                otherParamsOtap.Visiable = true;
            }

            // Block 904 gets three kinds of change: one parameter shown, two zeroed and hidden,
            // and five optional ones shown.
            BlockData blockdate5 = BlockDataFactory.Instance.FindBlockData(904, template);
            ParamBase extTimingMaster = blockdate5.Params.FirstOrDefault(x => x.Id == 6615);

            ParamBase supportedProtocolVersion = blockdate5.Params.FirstOrDefault(x => x.Id == 6460);
            ParamBase protocolVersion = blockdate5.Params.FirstOrDefault(x => x.Id == 6461);
            // Value is assigned directly here rather than through SetRamValue, and both version
            // parameters are hidden after being set to "0".
            supportedProtocolVersion.Value = "0";
            supportedProtocolVersion.Visiable = false;
            protocolVersion.Value = "0";
            protocolVersion.Visiable = false;

            ParamBase mtRetry = blockdate5.Params.FirstOrDefault(x => x.Id == 6655);
            ParamBase ptRetry = blockdate5.Params.FirstOrDefault(x => x.Id == 6656);
            ParamBase mtTimer = blockdate5.Params.FirstOrDefault(x => x.Id == 6657);
            ParamBase ptTimer = blockdate5.Params.FirstOrDefault(x => x.Id == 6659);
            ParamBase dynamicGroups = blockdate5.Params.FirstOrDefault(x => x.Id == 6660);

            extTimingMaster.Visiable = true;

            // The retry, timer and dynamic-group parameters are optional. Each one is made visible
            // only when the lookup found it.
            if (mtRetry != null)
            {
                mtRetry.Visiable = true;
            }
            if (ptRetry != null)
            {
                ptRetry.Visiable = true;
            }
            if (mtTimer != null)
            {
                mtTimer.Visiable = true;
            }
            if (ptTimer != null)
            {
                ptTimer.Visiable = true;
            }

            if (dynamicGroups != null)
            {
                dynamicGroups.Visiable = true;
            }

            BlockData blockdate265 = BlockDataFactory.Instance.FindBlockData(807, template);
            // The same rewrite runs on every row of block 807's table: param 6446 gains option
            // "1", with a localized label, and loses option "2".
            foreach (var rowItem in blockdate265.Table.RowParams)
            {
                ParamBase param1 = rowItem.GetParamByParamId(6446);

                Dictionary<string, string> newRangeVal;
                // v1 holds the row's value before SetRange, so a row that held "2" can be detected
                // after that option is gone.
                string v1 = param1.Value;

                newRangeVal = new Dictionary<string, string>(param1.CollectionRange.Values);
                if (!newRangeVal.ContainsKey("1"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        newRangeVal.Add("1", "数字");
                    }
                    else
                    {
                        newRangeVal.Add("1", "Digital");
                    }
                }

                newRangeVal = newRangeVal.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);//数值排序
                if (newRangeVal.ContainsKey("2"))
                {
                    newRangeVal.Remove("2");
                }

                param1.SetRange(newRangeVal);
                if (v1 == "2")
                {
                    param1.Value = "0";
                    // The link service receives the row, the parameter id and the old value "2".
                    // Any linked rules for that row can then react to the change to "0".
                    ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(rowItem, param1.Id, v1));
                }
            }

            BlockData blockdate266 = BlockDataFactory.Instance.FindBlockData(619, template);
            // Each table entry's AttachedData list is collected, and AttachDataTemplate is
            // appended, so the template list gets the same edits as the existing entries.
            List<List<ParamBase>> notAttachedData = new List<List<ParamBase>>(blockdate266.Table2D.TableParams.Select(x => x.AttachedData));
            notAttachedData.Add(blockdate266.Table2D.AttachDataTemplate);
            foreach (List<ParamBase> notAttachedDatum in notAttachedData)
            {
                // Param 1191 gains option "0" and loses option "1". A value of "1" is then
                // replaced by "0", and the change is passed to the link service.
                ParamBase param2 = notAttachedDatum.FirstOrDefault(x => x.Id == 1191);//低速亚音选择
                string v2 = param2.Value;

                Dictionary<string, string> newRangeVal;
                newRangeVal = new Dictionary<string, string>(param2.CollectionRange.Values);
                if (!newRangeVal.ContainsKey("0"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        newRangeVal.Add("0", "数字");
                    }
                    else
                    {
                        newRangeVal.Add("0", "Digital");
                    }
                }

                newRangeVal = newRangeVal.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);//数值排序
                if (newRangeVal.ContainsKey("1"))
                {
                    newRangeVal.Remove("1");
                }

                param2.SetRange(newRangeVal);
                if (v2 == "1")
                {
                    param2.Value = "0";
                    // ValueChangedArgs carries the parameter and its previous value "1". This form
                    // is used here because these lists come from the 2D table, not from table rows
                    // as in block 807.
                    ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(param2, "1"));
                }

                // Param 1187 gains options "1" and "2" if they are missing, then is forced to "0"
                // and hidden whatever its earlier value was. No link call is made for this change.
                ParamBase param3 = notAttachedDatum.FirstOrDefault(x => x.Id == 1187);//低速亚音设置方式

                newRangeVal = new Dictionary<string, string>(param3.CollectionRange.Values);
                if (!newRangeVal.ContainsKey("1"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        newRangeVal.Add("1", "非优先信道检测亚音");
                    }
                    else
                    {
                        newRangeVal.Add("1", "Non-Priority Channel");
                    }
                }

                if (!newRangeVal.ContainsKey("2"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        newRangeVal.Add("2", "优先信道检测亚音");
                    }
                    else
                    {
                        newRangeVal.Add("2", "Priority Channel");
                    }
                }

                // This uses the same numeric key ordering as the other rewrites, so option "0"
                // comes before "1" and "2" whatever order the original collection had.
                newRangeVal = newRangeVal.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                param3.SetRange(newRangeVal);
                param3.Value = "0";
                param3.Visiable = false;
            }

            // SettingZone is called only after all ranges, values and visibility flags above are
            // in place. Reaching it means the block 1 check passed, so the method reports success.
            SettingZone(template, "1", "0");
            return true;
        }

    }
}
