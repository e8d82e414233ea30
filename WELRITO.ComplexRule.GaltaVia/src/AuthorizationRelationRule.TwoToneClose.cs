/*
 * Applies the TwoToneClose adjustments to a template's parameter blocks, driven by whether
 * pureAnalog holds "1". Each block is fetched from BlockDataFactory by number, and its parameters
 * are looked up by id. Option ranges are cut down, and values that fall outside the new range are
 * reset to "0". Some parameters are hidden, disabled or forced to fixed values. Changes to row
 * parameters 6446 and 6343 are passed to ComplexLinkService, so that rules linked to those
 * parameters run after the new value is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using BusinessData = WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Config;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public partial class AuthorizationRelationRule : ComlpexRuleBase
    {

        private void TwoToneClose(TemplateBase template, ParamBase pureAnalog)
        {
            BlockData paramSetBlockData = BlockDataFactory.Instance.FindBlockData(50, template, false);
            int[] keys = new int[] { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };
            // The Where query is lazy, so Count() and the foreach each run the id filter again
            // over block 50's parameters.
            var analogs = paramSetBlockData.Params.Where(x => keys.Contains(x.Id));
            if (analogs != null && analogs.Count() > 0)
            {
                foreach (var parm in analogs)
                {
                    // Parameters with a null or empty option range are skipped, and their values
                    // stay as they are.
                    if (parm.CollectionRange != null && parm.CollectionRange.Values != null&& parm.CollectionRange.Values.Count!=0)
                    {
                        // The range is edited in a new dictionary and handed back whole through
                        // SetRange.
                        Dictionary<string, string> values = new Dictionary<string, string>(parm.CollectionRange.Values);
                        string value = parm.Value;

                        // Only in pure analog mode are keys "39" to "43" removed. A current value
                        // that matches one of them drops to "0": for example, "41" loses its
                        // option and becomes "0".
                        if (pureAnalog.Value == "1")
                        {
                            for (int i = 39; i <= 43; i++)
                            {
                                if (values.ContainsKey(i.ToString()))
                                {
                                    values.Remove(i.ToString());
                                }

                                if (value == i.ToString())
                                {
                                    parm.Value = "0";
                                }
                            }
                        }

                        // Keys are sorted as numbers, not as strings, so "2" comes before "10".
                        // Convert.ToInt32 throws on any key that isn't numeric.
                        values = values.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                        parm.SetRange(values, true);
                    }
                }
            }

            BlockData finalBlockDataCross = BlockDataFactory.Instance.FindBlockData(633, template, false);
            // These four lookups are used without a null check, so ids 6500, 6501, 6248 and 6258
            // must exist in block 633.
            BusinessData.ParamBase param136 = finalBlockDataCross.Params.FirstOrDefault(x => x.Id == 6500);
            BusinessData.ParamBase param137 = finalBlockDataCross.Params.FirstOrDefault(x => x.Id == 6501);
            BusinessData.ParamBase param138 = finalBlockDataCross.Params.FirstOrDefault(x => x.Id == 6248);
            BusinessData.ParamBase param139 = finalBlockDataCross.Params.FirstOrDefault(x => x.Id == 6258);

            param136.Value = "0";
            param137.Value = "0";
            // Parameters 6500 and 6501 are zeroed and hidden in every mode. Parameter 6248 is
            // zeroed and hidden, and 6258 hidden, only in pure analog mode.
            if (pureAnalog.Value == "1")
            {
                param138.Value = "0";
                param138.Visiable = false;
                param139.Visiable = false;
            }

            param136.Visiable = false;
            param137.Visiable = false;

            BlockData finalBlockDataArc = BlockDataFactory.Instance.FindBlockData(904, template, false);
            // Parameter 6615 is used without a null check, unlike 6665 and 6659, which are tested
            // before they are hidden.
            BusinessData.ParamBase param910 = finalBlockDataArc.Params.FirstOrDefault(x => x.Id == 6615);
            BusinessData.ParamBase param912 = finalBlockDataArc.Params.FirstOrDefault(x => x.Id == 6665);
            BusinessData.ParamBase param916 = finalBlockDataArc.Params.FirstOrDefault(x => x.Id == 6659);

            if (pureAnalog.Value == "1")
            {
                param910.Visiable = false;
            }

            if (param912 != null)
            {
                param912.Visiable = false;
            }

            if (pureAnalog.Value == "1" && param916 != null)
            {
                param916.Visiable = false;
            }

            BlockData sendingPointDirBlockData = BlockDataFactory.Instance.FindBlockData(807, template, false);
            foreach (var item in sendingPointDirBlockData.Table.RowParams)
            {
                // In each row of block 807, option "2" is taken out of parameter 6446. The old
                // value is read before SetRange, so a row that held "2" can still be found and
                // reset.
                var param918 = item.GetParamByParamId(6446);
                var range = param918.CollectionRange.Values;
                string oldValue = param918.Value;
                if (range.ContainsKey("2"))
                {
                    range.Remove("2");
                }

                param918.SetRange(range, true);
                if (oldValue == "2")
                {
                    param918.Value = "0";
                    // The change event carries the row, the parameter id and the old value, so
                    // linked rules can react to the reset.
                    ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(item, param918.Id, oldValue, null));
                }
            }

            BlockData sendingPointIndBlockData = BlockDataFactory.Instance.FindBlockData(4, template, false);
            // The rows are copied into a new list, and the table's DataTemplate is added to it, so
            // the template row gets the same changes as the existing rows.
            List<RowItemParam> sendingPointIndList = new List<RowItemParam>(sendingPointIndBlockData.Table.RowParams);
            sendingPointIndList.Add(sendingPointIndBlockData.Table.DataTemplate);
            foreach (var item in sendingPointIndList)
            {
                BusinessData.ParamBase param935 = item.GetParamByParamId(6343);
                string oldValue935 = param935.Value;

                param935.Visiable = false;
                BusinessData.ParamBase param938 = item.GetParamByParamId(6348);
                param938.Visiable = false;
                BusinessData.ParamBase param936 = item.GetParamByParamId(6345);
                param936.Visiable = false;
                // The link is applied only when 6343 actually changes, that is, when it held
                // something other than "0".
                if (oldValue935 != "0")
                {
                    param935.Value = "0";
                    ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(item, param935.Id, oldValue935, null));
                }

                BusinessData.ParamBase param917 = item.GetParamByParamId(92);
                string oldValue917 = param917.Value;
                // Options "2", "3" and "4" are removed from parameter 92, leaving values "0" and
                // "1" valid where present. An old value such as "3" is reset to "0", and no link
                // is applied for this change.
                var values = new Dictionary<string, string>(param917.CollectionRange.Values);
                if (values.ContainsKey("2"))
                {
                    values.Remove("2");
                }

                if (values.ContainsKey("3"))
                {
                    values.Remove("3");
                }

                if (values.ContainsKey("4"))
                {
                    values.Remove("4");
                }

                values = values.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                param917.SetRange(values, true);
                if (oldValue917 != "0" && oldValue917 != "1")
                {
                    param917.Value = "0";
                }

                BusinessData.ParamBase param919 = item.GetParamByParamId(102);
                // Parameters 102, 103, 6346 and 6491 are set to fixed values and hidden. Parameter
                // 103 is also disabled, so its "10" cannot be edited.
                param919.Value = "00";
                param919.Visiable = false;
                BusinessData.ParamBase param920 = item.GetParamByParamId(103);
                param920.Value = "10";
                param920.Enable = false;
                param920.Visiable = false;
                BusinessData.ParamBase param921 = item.GetParamByParamId(6346);
                param921.Value = "0";
                param921.Visiable = false;
                BusinessData.ParamBase param922 = item.GetParamByParamId(6491);
                param922.Value = "0";
                param922.Visiable = false;
            }
        }
    }
}
