/*
 * Applies FCC restrictions to alarm-related passive parameters of the IXSANIX product, but only
 * when the rule is called without event args and CustomService.Instance.IsFcc is set. Each passive
 * slot, picked by its Index in the relation, has its value pulled back into an allowed set. Its
 * range is then narrowed, either to a single "0" entry or to a numeric range built by
 * GetRangeString and applied through SetParamBaseRangeService. Where a slot lives in a block
 * table, each row gets the same treatment, and some cases reset the table to one default row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Special;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// FCC Alarm 关联规则
    /// </summary>
    public class FCCRule : ComlpexRuleBase
    {
        /// <summary>
        /// 产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }
        /// <summary>
        /// 关联类型
        /// </summary>
        public override int GetLinkType()
        {
            return 2097;
        }
        /// <summary>
        /// 设置Range
        /// </summary>
        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            // Null parameters or ranges are ignored, so callers can pass row lookups without
            // checking them first.
            if (paramBase == null || range == null)
            {
                return;
            }
            paramBase.SetRange(range);
        }

        /// <summary>
        /// 获取Range范围
        /// </summary>
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            // Both UI bounds are needed to override the UI part; with only one given, the RAM
            // bounds are reused. For example, (1, 12, "5", "18.75") gives
            // "RAM:[1,12],UI:[5,18.75],Step:1", and (1, 12) gives "RAM:[1,12],UI:[1,12],Step:1".
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            else
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
            }
        }

        /// <summary>
        /// 被动方规则
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs, or a missing template, return null because the block tables
            // below are found through the template.
            if (initiativeParamBases == null || initiativeParamBases.Any() == false || passivityParamBases == null || passivityParamBases.Any() == false ||
                relation == null || template == null)
            {
                return null;
            }

            // With args present, or without the FCC setting, nothing is touched and the passive
            // list is returned as it came in.
            if (args == null && CustomService.Instance.IsFcc)
            {
                // Slot 0 is forced to "0" and its range cut down to that one key, keeping the
                // label already stored for "0"; every row of its block gets the same value and
                // range.
                var pb0 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                if (pb0 != null)
                {
                    pb0.Value = "0";

                    pb0.SetRange(new Dictionary<string, string> { { "0", pb0.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value } });
                    var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
                    var block = BlockDataFactory.Instance.FindBlockData(blockId, template);

                    if (block != null)
                    {
                        foreach (var valuetable in block.Table.RowParams)
                        {
                            var paramBase = valuetable.GetParamByParamId(pb0.Id);
                            paramBase.Value = "0";
                            paramBase.SetRange(new Dictionary<string, string> { { "0", paramBase.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value } });
                        }
                    }
                }

                // 3.2 Terminate Alarm
                var pb1 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                // Slots 1 and 2 are handled only when both are found in the passive list.
                var pb2 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                if (pb1 != null && pb2 != null)
                {
                    // Option "3" is removed from slot 1's range, so a current "3" is first moved
                    // to "1".
                    if (pb1.Value == "3")
                    {
                        pb1.Value = "1";
                    }

                    // The range is copied into a new dictionary before "3" is removed, so the
                    // parameter's existing CollectionRange is not edited in place.
                    var  pb1Range = new Dictionary<string, string>(pb1.CollectionRange.Values);

                    pb1Range.Remove("3");
                    pb1.SetRange(pb1Range);
                    // Slot 2 keeps only the "0" option; if it held "2", it becomes "0" and its
                    // block table is emptied and given one default row.
                    pb2.SetRange(new Dictionary<string, string> { { "0", pb2.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value } });
                    if (pb2.Value == "2")
                    {
                        pb2.Value = "0";
                        var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;
                        var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
                        if (block != null)
                        {
                            block.Table.RowParams.Clear();
                            block.Table.AddDefaultRow();
                        }
                    }
                }

                //3.3 Fire Level Alarm Sensitivity
                //3.4 Weather Level Alarm Sensitivity
                //3.5 Temp Level Alarm Sensitivity
                var pb3 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                var pb4 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                if (pb3 != null && pb4 != null)
                {
                    // Sensitivity values are read with int.Parse, so each must hold an integer
                    // string; 13 or more falls back to "7" (15 becomes "7", 12 stays), and the
                    // range becomes RAM 1 to 12 shown as 5 to 18.75.
                    if (int.Parse(pb3.Value) >= 13)
                    {
                        pb3.Value = "7";
                    }
                    SetParamBaseRangeService(pb3, GetRangeString(1, 12, "5", "18.75"));
                    // The companion slot keeps only the "0" option, and a value of "1" is changed
                    // to "0"; at this level that alone does not reset the block table.
                    pb4.SetRange(new Dictionary<string, string> { { "0", pb4.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value } });
                    if (pb4.Value == "1")
                    {
                        pb4.Value = "0";
                    }
                    var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).BlockId;
                    var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
                    if (block != null)
                    {
                        // deleteRow gathers across all rows and the table is reset after the loop,
                        // so the row collection is not changed while it is being enumerated; any
                        // row whose companion held "1" triggers the reset.
                        bool deleteRow = false;
                        foreach (var valuetable in block.Table.RowParams)
                        {
                            var paramBase1 = valuetable.GetParamByParamId(pb3.Id);
                            var paramBase2 = valuetable.GetParamByParamId(pb4.Id);
                            if (int.Parse(paramBase1.Value) >= 13) { paramBase1.Value = "7"; }
                            SetParamBaseRangeService(paramBase1, GetRangeString(1, 12, "5", "18.75"));
                            paramBase2.SetRange(new Dictionary<string, string> { { "0", paramBase2.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value } });
                            if (paramBase2.Value == "1")
                            {
                                paramBase2.Value = "0";
                                deleteRow = true;
                            }
                        }
                        if (deleteRow)
                        {
                            block.Table.RowParams.Clear();
                            block.Table.AddDefaultRow();
                        }
                    }
                }

                // Slots 5 and 6 repeat the steps used for slots 3 and 4, with their own block
                // table.
                var pb5 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                var pb6 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
                if (pb5 != null && pb6 != null)
                {
                    if (int.Parse(pb5.Value) >= 13)
                    {
                        pb5.Value = "7";
                    }
                    SetParamBaseRangeService(pb5, GetRangeString(1, 12, "5", "18.75"));
                    pb6.SetRange(new Dictionary<string, string> { { "0", pb6.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value } });
                    if (pb6.Value == "1")
                    {
                        pb6.Value = "0";
                    }
                    var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).BlockId;
                    var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
                    if (block != null)
                    {
                        bool deleteRow = false;
                        foreach (var valuetable in block.Table.RowParams)
                        {
                            var paramBase1 = valuetable.GetParamByParamId(pb5.Id);
                            var paramBase2 = valuetable.GetParamByParamId(pb6.Id);
                            if (int.Parse(paramBase1.Value) >= 13) { paramBase1.Value = "7"; }
                            SetParamBaseRangeService(paramBase1, GetRangeString(1, 12, "5", "18.75"));
                            paramBase2.SetRange(new Dictionary<string, string> { { "0", paramBase2.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value } });
                            if (paramBase2.Value == "1")
                            {
                                paramBase2.Value = "0";
                                deleteRow = true;
                            }
                        }
                        if (deleteRow)
                        {
                            block.Table.RowParams.Clear();
                            block.Table.AddDefaultRow();
                        }
                    }
                }

            }
            // The same passive collection instance is returned, changed in place or not.
            return passivityParamBases;
        }
    }
}
