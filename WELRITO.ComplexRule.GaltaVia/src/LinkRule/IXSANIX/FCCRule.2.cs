/*
 * Runs only when FCC mode is on and the call carries no source args. It narrows the allowed values
 * of the passivity parameters at indices 0 to 6, and repeats the same narrowing on each row of the
 * tables that hold those parameters. Index 0 is pinned to "0". Index 1 loses option "3". Index 2
 * is limited to "0". Indices 3 and 5 are capped to 1..12, while their partners at 4 and 6 are
 * limited to "0". Some steps also reset a table to one default row. The parameters are changed in
 * place, and the same collection is returned.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class FCCRule : WELRITO.ComplexRule.ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        public override int GetLinkType() { return 2097;}
        /// <summary>
        /// Ignores a null parameter or a null range. Otherwise it applies the range text with the
        /// flag set to true.
        /// </summary>
        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null)
                return;

            paramBase.SetRange(range, true);
        }

        /// <summary>
        /// UI bounds are used only when both are given; otherwise the UI part repeats the RAM
        /// bounds. For example, (1, 12, "5", "18.75") gives "RAM:[1,12],UI:[5,18.75],Step:1", while
        /// (1, 12) gives "RAM:[1,12],UI:[1,12],Step:1".
        /// </summary>
        private string GetRangeString  (int min, int max, string uiMin = null, string uiMax = null)
        {
            if (uiMin == null || uiMax == null)
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            else
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
        }
		
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases
            , ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing or empty input yields null instead of the collection.
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
                return null;

            // When args is given or FCC mode is off, nothing below runs and the collection comes
            // back unchanged.
            if (args == null
                && WELRITO.Special.CustomService.Instance.IsFcc)
            {
                // Despite its name, this is looked up in the passivity collection, using the
                // ParamId at passivity index 0.
                var InitiativeParamBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                if (InitiativeParamBase != null)
                {
                    // The value is set to "0" before the range is cut down to the single key "0".
                    // That key keeps the display text it had in the old range, so the value stays
                    // inside the new range.
                    InitiativeParamBase.Value = "0";

                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("0", InitiativeParamBase.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value);
                    InitiativeParamBase.SetRange(dictionary, true);

                    // Table rows hold their own copies of the parameter, found by its Id. Each
                    // copy is pinned to "0" the same way, so the rows agree with the top-level
                    // parameter.
                    var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
                    var bd0 = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

                    if (bd0 != null)
                    {
                        foreach (var item in bd0.Table.RowParams)
                        {
                            var p = item.GetParamByParamId(InitiativeParamBase.Id);
                            p.Value = "0";

                            dictionary = new Dictionary<string, string>();
                            dictionary.Add("0", p.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value);
                            p.SetRange(dictionary, true);
                        }
                    }
                }

                // Indices 1 and 2 are handled as a pair, and only when both are found.
                var PassivityParam1 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                var PassivityParam2 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

                if (PassivityParam1 != null && PassivityParam2 != null)
                {
                    // "3" is moved to "1" before "3" leaves the range, so the value is never left
                    // outside its allowed set.
                    if (PassivityParam1.Value == "3")
                    {
                        PassivityParam1.Value = "1";
                    }
                    // Copies the current choices into a new dictionary, so removing "3" does not
                    // touch CollectionRange.Values itself.
                    var values = new Dictionary<string, string>(PassivityParam1.CollectionRange.Values);
                    values.Remove("3");
                    PassivityParam1.SetRange(values, true);

                    var dictionary = new Dictionary<string, string>();
                    dictionary.Add("0", PassivityParam2.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value);
                    PassivityParam2.SetRange(dictionary, true);
                    // If index 2 held "2", it now reads "0". Its block's table is then emptied and
                    // given one default row.
                    if (PassivityParam2.Value == "2")
                    {
                        PassivityParam2.Value = "0";
                        var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;
                        var bd0 = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                        if (bd0 != null)
                        {
                            bd0.Table.RowParams.Clear();
                            bd0.Table.AddDefaultRow(true, (Dictionary<int, int>)null);
                        }
                    }
                }

                // Indices 3 and 4 form the next pair. The top-level values are adjusted first, and
                // then every row in the block mapped at index 4.
                var PassivityParam3 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                var PassivityParam4 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);

                if (PassivityParam3 != null && PassivityParam4 != null)
                {
                    // Values of 13 or more drop to "7" before the range becomes 1..12 with UI
                    // bounds 5..18.75. For example, "15" becomes "7", while "12" stays.
                    if (int.Parse(PassivityParam3.Value) >= 13)
                    {
                        PassivityParam3.Value = "7";
                    }
                    SetParamBaseRangeService(PassivityParam3, GetRangeString(1, 12, "5", "18.75"));

                    var dictionary = new Dictionary<string, string>();
                    dictionary.Add("0", PassivityParam4.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value);
                    PassivityParam4.SetRange(dictionary, true);
                    // The partner is limited to "0", and a value of "1" is turned into "0".
                    if (PassivityParam4.Value == "1")
                    {
                        PassivityParam4.Value = "0";
                    }

                    var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).BlockId;
                    var bd0 = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                    if (bd0 != null)
                    {
                        // Records whether any row's partner held "1". The reset waits until every
                        // row has been processed, and then the table is emptied and given a single
                        // default row.
                        var isResetAddDefaultRow = false;

                        foreach (var item in bd0.Table.RowParams)
                        {
                            var p1 = item.GetParamByParamId(PassivityParam3.Id);
                            var p2 = item.GetParamByParamId(PassivityParam4.Id);

                            // The same cap of 13 or more down to "7", and the same 1..12 range,
                            // are applied to each row's copy, found by the top-level parameter's
                            // Id.
                            if (int.Parse(p1.Value) >= 13)
                            {
                                p1.Value = "7";
                            }
                            SetParamBaseRangeService(p1, GetRangeString(1, 12, "5", "18.75"));

                            dictionary = new Dictionary<string, string>();
                            dictionary.Add("0", p2.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value);
                            p2.SetRange(dictionary, true);
                            if (p2.Value == "1")
                            {
                                p2.Value = "0";
                                isResetAddDefaultRow = true;
                            }
                        }

                        if (isResetAddDefaultRow)
                        {
                            bd0.Table.RowParams.Clear();
                            bd0.Table.AddDefaultRow(true, (Dictionary<int, int>)null);
                        }
                    }
                }

                // Indices 5 and 6 repeat the steps used for 3 and 4, on the block mapped at index
                // 6.
                var PassivityParam5 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                var PassivityParam6 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);

                if (PassivityParam5 != null && PassivityParam6 != null)
                {
                    if (int.Parse(PassivityParam5.Value) >= 13)
                    {
                        PassivityParam5.Value = "7";
                    }
                    SetParamBaseRangeService(PassivityParam5, GetRangeString(1, 12, "5", "18.75"));

                    var dictionary = new Dictionary<string, string>();
                    dictionary.Add("0", PassivityParam6.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value);
                    PassivityParam6.SetRange(dictionary, true);
                    if (PassivityParam6.Value == "1")
                    {
                        PassivityParam6.Value = "0";
                    }

                    var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).BlockId;
                    var bd0 = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
                    if (bd0 != null)
                    {
                        var isResetAddDefaultRow = false;

                        foreach (var item in bd0.Table.RowParams)
                        {
                            var p1 = item.GetParamByParamId(PassivityParam5.Id);
                            var p2 = item.GetParamByParamId(PassivityParam6.Id);

                            // Each row's copy of index 5 gets the same cap to "7" and the same
                            // 1..12 range as the top-level parameter.
                            if (int.Parse(p1.Value) >= 13)
                            {
                                p1.Value = "7";
                            }
                            SetParamBaseRangeService(p1, GetRangeString(1, 12, "5", "18.75"));

                            dictionary = new Dictionary<string, string>();
                            dictionary.Add("0", p2.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value);
                            p2.SetRange(dictionary, true);
                            if (p2.Value == "1")
                            {
                                p2.Value = "0";
                                isResetAddDefaultRow = true;
                            }
                        }

                        // As with the earlier pair, the reset runs only after the loop, and only
                        // if some row's index-6 parameter held "1".
                        if (isResetAddDefaultRow)
                        {
                            bd0.Table.RowParams.Clear();
                            bd0.Table.AddDefaultRow(true, (Dictionary<int, int>)null);
                        }
                    }
                }
            }

            // Returns the same collection that was passed in, changed in place. When the FCC
            // branch is skipped, it is returned unchanged.
            return passivityParamBases;
        }
    }
}
