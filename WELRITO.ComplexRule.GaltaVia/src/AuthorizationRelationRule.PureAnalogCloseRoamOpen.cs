/*
 * Extends parameter metadata in a template's blocks so that more options and fields show up.
 * PureAnalogClose and RoamOpen look up blocks by numeric id through BlockDataFactory and pick
 * parameters by id. They then either set Visiable to true or enlarge a parameter's option list. An
 * option list is enlarged by copying CollectionRange.Values, adding any missing key with a Chinese
 * or English label chosen by LanguagePackage.CurrentLanguageType, sorting by the key's integer
 * value and passing the result to SetRange. Both methods change the template's parameters in place
 * and share nothing besides the template, and a key already present keeps its existing label.
 */
using CommonBase;
using DotNet.Language;
using DotNet.Log4Net;
using DotNet.Utility;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using NPOI.HSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public partial class AuthorizationRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Handles five blocks in turn: adds keys 13 and 14 to option lists in block 50, sets fixed
        /// parameters visible in blocks 633, 903 and 904, adds key 1 to parameter 6446 in block 807
        /// rows, and adds keys to parameters 1191 and 1187 in block 619's 2D table.
        /// </summary>
        private void PureAnalogClose(TemplateBase template, ParamBase twoTone)
        {
            WELRITO.Data.BlockData currentBlock = BlockDataFactory.Instance.FindBlockData(50, template, false);
            int[] pkeys = new int[] { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };
            IEnumerable<ParamBase> pr = currentBlock.Params.Where(x => pkeys.Contains(x.Id));
            // ToLower makes the product test case-insensitive, so a product starting with "BP51"
            // is skipped too. Count() runs the lazy Where filter, and any one listed id being
            // present is enough to enter the loop.
            if (!template.Product.ToLower().StartsWith("bp51") && pr != null && pr.Count() > 0)
            {
                foreach (ParamBase pb in pr)
                {
                    // Parameters without a range, or with an empty one, get no extra entries.
                    if (pb.CollectionRange != null && pb.CollectionRange.Values != null && pb.CollectionRange.Values.Count > 0)
                    {
                        // The copy receives the additions, and only the finished dictionary is
                        // handed to SetRange.
                        Dictionary<string, string> kv = new Dictionary<string, string>(pb.CollectionRange.Values);
                        string cnValue = pb.Value;
                        // Keys are added only when missing, so an existing entry 13 or 14 keeps
                        // whatever label it already had.
                        if (!kv.ContainsKey("13"))
                        {
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                kv.Add("13", "呼叫记录");
                            }
                            else
                            {
                                kv.Add("13", "Call Log");
                            }
                        }
                        if (!kv.ContainsKey("14"))
                        {
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                kv.Add("14", "联系人");
                            }
                            else
                            {
                                kv.Add("14", "Contact");
                            }
                        }

                        // Keys are numeric strings and are ordered by their integer value, so keys
                        // 0, 2, 13, 14 stay in that order rather than the string order 0, 13, 14,
                        // 2. Every key must parse as an integer, or Convert.ToInt32 throws a
                        // FormatException.
                        kv = kv.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                        pb.SetRange(kv, true);
                    }


                }
            }

            // All ten parameters are made visible without any condition once at least one listed
            // id exists in block 633.
            currentBlock = BlockDataFactory.Instance.FindBlockData(633, template, false);
            pkeys = new int[] { 6244, 6254, 6245, 6255, 6246, 6256, 6248, 6258, 6249, 6259 };
            pr = currentBlock.Params.Where(x => pkeys.Contains(x.Id));
            if (pr != null && pr.Count() > 0)
            {
                ParamBase QISSNarrowband = pr.FirstOrDefault(x => x.Id == 6244);
                ParamBase QISSwideband = pr.FirstOrDefault(x => x.Id == 6254);
                ParamBase QisaNarrowband = pr.FirstOrDefault(x => x.Id == 6245);
                ParamBase QisaWideband = pr.FirstOrDefault(x => x.Id == 6255);
                ParamBase HdpQISSNarrowband = pr.FirstOrDefault(x => x.Id == 6246);
                ParamBase HdpQISSwideband = pr.FirstOrDefault(x => x.Id == 6256);
                ParamBase HdpQisaNarrowband = pr.FirstOrDefault(x => x.Id == 6248);
                ParamBase HdpQisaWideband = pr.FirstOrDefault(x => x.Id == 6258);
                ParamBase tetraQISSNarrowband = pr.FirstOrDefault(x => x.Id == 6249);
                ParamBase tetraQISSwideband = pr.FirstOrDefault(x => x.Id == 6259);
                QISSNarrowband.Visiable = true;
                QISSwideband.Visiable = true;
                QisaNarrowband.Visiable = true;
                QisaWideband.Visiable = true;
                HdpQISSNarrowband.Visiable = true;
                HdpQISSwideband.Visiable = true;
                HdpQisaNarrowband.Visiable = true;
                HdpQisaWideband.Visiable = true;
                tetraQISSNarrowband.Visiable = true;
                tetraQISSwideband.Visiable = true;
            }




            // Same pattern as block 633, for four parameters.
            currentBlock = BlockDataFactory.Instance.FindBlockData(903, template, false);
            pkeys = new int[] { 6169, 6170, 6171, 6172 };
            pr = currentBlock.Params.Where(x => pkeys.Contains(x.Id));
            if (pr != null && pr.Count() > 0)
            {
                ParamBase Narrowband = pr.FirstOrDefault(x => x.Id == 6169);
                ParamBase NarrowbandDMO = pr.FirstOrDefault(x => x.Id == 6170);
                ParamBase Widebandt = pr.FirstOrDefault(x => x.Id == 6171);
                ParamBase WidebandDMO = pr.FirstOrDefault(x => x.Id == 6172);

                Narrowband.Visiable = true;
                NarrowbandDMO.Visiable = true;
                Widebandt.Visiable = true;
                WidebandDMO.Visiable = true;
            }


            // Here the parameters are looked up and made visible directly, without a count check
            // first.
            currentBlock = BlockDataFactory.Instance.FindBlockData(904, template, false);
            ParamBase myParam2 = currentBlock.Params.FirstOrDefault(x => x.Id == 6615);
            myParam2.Visiable = true;
            ParamBase param6655 = currentBlock.Params.FirstOrDefault(x => x.Id == 6655);
            ParamBase param6656 = currentBlock.Params.FirstOrDefault(x => x.Id == 6656);
            ParamBase param6657 = currentBlock.Params.FirstOrDefault(x => x.Id == 6657);
            ParamBase param6659 = currentBlock.Params.FirstOrDefault(x => x.Id == 6659);
            ParamBase param6660 = currentBlock.Params.FirstOrDefault(x => x.Id == 6660);

            param6655.Visiable = true;
            param6656.Visiable = true;
            param6657.Visiable = true;
            param6659.Visiable = true;
            param6660.Visiable = true;

            // In every row of this block's table, parameter 6446 gains option key 1 if it lacks
            // one.
            currentBlock = BlockDataFactory.Instance.FindBlockData(807, template, false);
            foreach (RowItemParam row in currentBlock.Table.RowParams)
            {
                ParamBase current6446 = row.GetParamByParamId(6446);
                Dictionary<string, string> projKv = new Dictionary<string, string>(current6446.CollectionRange.Values);
                string IdValue = current6446.Value;

                if (!projKv.ContainsKey("1"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        projKv.Add("1", "数字");
                    }
                    else
                    {
                        projKv.Add("1", "Digital");
                    }
                    // Unlike block 50, sorting and SetRange run only when the key was just added,
                    // so a range that already had key 1 is left untouched.
                    projKv = projKv.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                    current6446.SetRange(projKv, true);
                }
            }

            currentBlock = BlockDataFactory.Instance.FindBlockData(619, template, false);
            // Collects each table entry's AttachedData list and adds AttachDataTemplate to them,
            // so the template list gets the same changes as the existing entries.
            List<List<ParamBase>> ParamBaseList = new List<List<ParamBase>>(currentBlock.Table2D.TableParams.Select(x => x.AttachedData));
            ParamBaseList.Add(currentBlock.Table2D.AttachDataTemplate);
            foreach (List<ParamBase> list in ParamBaseList)
            {
                ParamBase current1191 = list.FirstOrDefault(x => x.Id == 1191);
                string IdValue = current1191.Value;
                Dictionary<string, string> projKv = new Dictionary<string, string>(current1191.CollectionRange.Values);
                // Parameter 1191 gains key 0, which sorts first because 0 is the lowest integer
                // key.
                if (!projKv.ContainsKey("0"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        projKv.Add("0", "数字");
                    }
                    else
                    {
                        projKv.Add("0", "Digital");
                    }
                    projKv = projKv.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                    current1191.SetRange(projKv, true);
                }

                // Parameter 1187 is made visible in every list, whether or not its range changes.
                ParamBase current1187 = list.FirstOrDefault(x => x.Id == 1187);
                current1187.Visiable = true;
                string value = current1187.Value;
                Dictionary<string, string> dic = new Dictionary<string, string>(current1187.CollectionRange.Values);
                if (!dic.ContainsKey("1"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        dic.Add("1", "非优先信道检测亚音");
                    }
                    else
                    {
                        dic.Add("1", "Non-Priority Channel");
                    }
                }
                if (!dic.ContainsKey("2"))
                {
                    if (LanguagePackage.CurrentLanguageType == "zh-CN")
                    {
                        dic.Add("2", "优先信道检测亚音");
                    }
                    else
                    {
                        dic.Add("2", "Priority Channel");
                    }
                }
                // Sorting and SetRange run even when keys 1 and 2 were already present. For
                // example, a range holding only key 0 comes out as 0, 1, 2.
                dic = dic.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                current1187.SetRange(dic, true);
            }



        }

        /// <summary>
        /// Adds key 33 to the same block 50 parameters as PureAnalogClose, without a product check.
        /// It then makes parameters 6456 in block 904 and 850 in block 579 visible and renames scan
        /// fields in the rows of block 1. In those rows, key 2 is added to parameter 29's options
        /// only when parameter 6186 allows it.
        /// </summary>
        private void RoamOpen(TemplateBase template)
        {
            WELRITO.Data.BlockData currentBlock = BlockDataFactory.Instance.FindBlockData(50, template, false);
            int[] pkeys = new int[] { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };
            IEnumerable<ParamBase> pr = currentBlock.Params.Where(x => pkeys.Contains(x.Id));
            if (pr != null && pr.Count() > 0)
            {
                foreach (ParamBase pb in pr)
                {
                    if (pb.CollectionRange != null && pb.CollectionRange.Values != null && pb.CollectionRange.Values.Count > 0)
                    {
                        Dictionary<string, string> kv = new Dictionary<string, string>(pb.CollectionRange.Values);
                        string cnValue = pb.Value;
                        // Key 33 keeps any label already present and is otherwise added with a
                        // language-dependent label.
                        if (!kv.ContainsKey("33"))
                        {
                            if (LanguagePackage.CurrentLanguageType == "zh-CN")
                            {
                                kv.Add("33", "漫游");
                            }
                            else
                            {
                                kv.Add("33", "Roam");
                            }
                        }

                        // A list with keys 0, 1 and 33 keeps that order, because sorting is by
                        // integer value.
                        kv = kv.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                        pb.SetRange(kv, true);
                    }
                }
            }


            currentBlock = BlockDataFactory.Instance.FindBlockData(904, template, false);
            ParamBase paramRoam = currentBlock.Params.FirstOrDefault(x => x.Id == 6456);
            paramRoam.Visiable = true;



            currentBlock = BlockDataFactory.Instance.FindBlockData(579, template, false);
            ParamBase paramUse_Scan_Roam_List = currentBlock.Params.FirstOrDefault(x => x.Id == 850);
            paramUse_Scan_Roam_List.Visiable = true;

            currentBlock = BlockDataFactory.Instance.FindBlockData(1, template, false);
            // DataTemplate is added after the existing rows, so the template row is renamed and
            // extended the same way.
            List<RowItemParam> rowParamList = new List<RowItemParam>(currentBlock.Table.RowParams);
            rowParamList.Add(currentBlock.Table.DataTemplate);
            foreach (RowItemParam row in rowParamList)
            {                            //使用扫描/漫游功能列表loadlist

                ParamBase paramHome = row.GetParamByParamId(29);
                ParamBase paramAuto_Start_Scan_Roam = row.GetParamByParamId(20);
                ParamBase paramScan_List_Roam_List = row.GetParamByParamId(19);
                ParamBase paramRoam_List = row.GetParamByParamId(6186);   ///根据设置的漫游列表是否显示，如果漫游列表不显示，则不显示漫游选项

                // Both aliases of the three parameters are overwritten on every row, whatever they
                // held before.
                paramHome.AliasCn = "使用扫描/漫游";
                paramHome.AliasEn = "Use Scan or Roam List";
                paramAuto_Start_Scan_Roam.AliasCn = "自动扫描/漫游";
                paramAuto_Start_Scan_Roam.AliasEn = "Auto Start Scan Roam";
                paramScan_List_Roam_List.AliasCn = "扫描/漫游列表";
                paramScan_List_Roam_List.AliasEn = "Scan List Roam List";

                // Parameter 6186 is made visible before its value is read, on every row.
                paramRoam_List.Visiable = true;

                // The option is added only when 6186 holds "1" and is enabled; otherwise parameter
                // 29's range is not changed, and an existing key 2 is not removed.
                if (paramRoam_List.Value == "1" && paramRoam_List.Enable)
                {
                    Dictionary<string, string> homeKv = new Dictionary<string, string>(paramHome.CollectionRange.Values);
                    if (!homeKv.ContainsKey("2"))
                    {
                        if (LanguagePackage.CurrentLanguageType == "zh-CN")
                        {
                            homeKv.Add("2", "漫游");
                        }
                        else
                        {
                            homeKv.Add("2", "Roam");
                        }
                    }
                    // Inside the condition, sorting and SetRange run even if key 2 was already in
                    // the range.
                    homeKv = homeKv.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                    paramHome.SetRange(homeKv, true);  //使用扫描/漫游功能列表
                }

            }


        }
    }
}
