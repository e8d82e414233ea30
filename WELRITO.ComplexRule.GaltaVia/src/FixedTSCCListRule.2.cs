/*
 * Keeps three linked columns of each table row consistent: a station number, a station alias and a
 * system code. CalculateRowItemRulePattern records which cell changed, and
 * AppliedPassivityParamRule later uses that record to pick one branch: it caps how many rows may
 * share a station number or system code, writes a localized default alias, and calls a matching
 * Change method, which calls a Handle method to copy values between rows that share a key. Rows
 * sharing a station number are kept on one system code and alias, and rows sharing a system code
 * on one station number and alias. AppliedPassivityBlockRule only switches alias and system code
 * editable or not, for the data template and every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using Sharp.Common;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 固定台号列表复杂依赖规则.
    /// </summary>
    public class FixedTSCCListRule : ComlpexRuleBase
    {
        /// <summary>
        /// 值改变之前存储值变量.
        /// </summary>
        private readonly Dictionary<int, string> _backValues = new Dictionary<int, string>();

        /// <summary>
        /// 行值改变事件参数.
        /// </summary>
        private RowValueChangedArgs rowValueChanged;

        /// <summary>
        /// 获取依赖类型.
        /// </summary>
        /// <returns>依赖类型.</returns>
        public override int GetLinkType()
        {
            return 3006;
        }

        /// <summary>
        /// 获取产品类型.
        /// </summary>
        /// <returns>产品类型.</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.VTRU;
        }

        /// <summary>
        /// 复杂规则模式计算.
        /// </summary>
        /// <param name="relation">依赖参数.</param>
        /// <param name="e">表格值改变参数.</param>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            // AppliedPassivityParamRule reads these stored arguments to learn which column changed
            // and returns null while none are stored, so this call has to come before it.
            this.rowValueChanged = e;
        }

        /// <summary>
        /// 系统代号类型改变.
        /// </summary>
        /// <param name="table">模板中的表格对象.</param>
        /// <param name="sysCode">系统代号.</param>
        /// <param name="stationNum">基站序号.</param>
        /// <param name="stationAlias">基站名称.</param>
        /// <returns>是否执行成功.</returns>
        private bool SystemCodeChange(TableParam table, ParamBase sysCode, ParamBase stationNum, ParamBase stationAlias)
        {
            // Neither branch sets this to false, so the method reports success in every case.
            bool result = true;
            // A default system code skips the duplicate check and goes straight to
            // StationNumHandle, which copies it to rows on the same station number.
            if (sysCode.Value != sysCode.DefaultValue)
            {
                // The count includes the edited row, so 0 or 1 means no other row uses this code;
                // this row then becomes the source, and its code is pushed to rows sharing its
                // station number.
                if (table.RowParams.ToList().FindAll(x => x.GetParamByParamId(sysCode.Id).Value == sysCode.Value).Count() <= 1)
                {
                    this.StationNumHandle(table, stationNum, sysCode);
                }
                else
                {
                    // The code is already used elsewhere, so this row takes the station number and
                    // alias of the first other row holding it. Example: another row has code 7 on
                    // station 3; choosing 7 here also sets this row to station 3.
                    foreach (RowItemParam row in table.RowParams)
                    {
                        ParamBase newSysCode = row.GetParamByParamId(sysCode.Id);
                        // Comparing UniqueId skips the edited param itself, which is also one of
                        // the table's rows.
                        if (newSysCode.Value == sysCode.Value && newSysCode.UniqueId != sysCode.UniqueId)
                        {
                            stationNum.SetRamValue(row.GetParamByParamId(stationNum.Id).Value, true);
                            stationAlias.SetRamValue(row.GetParamByParamId(stationAlias.Id).Value, false);
                            break;
                        }
                    }
                }
            }
            else
            {
                this.StationNumHandle(table, stationNum, sysCode);
            }

            return result;
        }

        /// <summary>
        /// 基站序号值改变.
        /// </summary>
        /// <param name="table">模板中的表格对象.</param>
        /// <param name="sysCode">系统代号.</param>
        /// <param name="stationNum">基站序号.</param>
        /// <param name="stationAlias">基站名称.</param>
        /// <returns>是否执行成功.</returns>
        private bool StationNumberChange(TableParam table, ParamBase sysCode, ParamBase stationNum, ParamBase stationAlias)
        {
            bool result = true;
            // A default station number skips the duplicate check and lets SysCodeHandle spread
            // this row's values over rows with the same system code.
            if (stationNum.Value != stationNum.DefaultValue)
            {
                // A station number no other row uses makes this row the source: rows sharing its
                // system code receive this station number and alias.
                if (table.RowParams.ToList().FindAll(x => x.GetParamByParamId(stationNum.Id).Value == stationNum.Value).Count() <= 1)
                {
                    this.SysCodeHandle(table, stationNum, sysCode, stationAlias);
                }
                else
                {
                    // The station number is already taken, so this row adopts the system code and
                    // alias of the first other row on it, keeping one station's rows in agreement.
                    foreach (RowItemParam row in table.RowParams)
                    {
                        ParamBase newStationNum = row.GetParamByParamId(stationNum.Id);
                        if (newStationNum.Value == stationNum.Value && newStationNum.UniqueId != stationNum.UniqueId)
                        {
                            sysCode.SetRamValue(row.GetParamByParamId(sysCode.Id).Value, false);
                            stationAlias.SetRamValue(row.GetParamByParamId(stationAlias.Id).Value, false);
                            break;
                        }
                    }
                }
            }
            else
            {
                this.SysCodeHandle(table, stationNum, sysCode, stationAlias);
            }

            return result;
        }

        /// <summary>
        /// 基站名称值改变.
        /// </summary>
        /// <param name="table">模板中的表格对象.</param>
        /// <param name="sysCode">系统代号.</param>
        /// <param name="stationNum">基站序号.</param>
        /// <param name="stationAlias">基站名称.</param>
        /// <returns>是否执行成功.</returns>
        private bool StationAliasChange(TableParam table, ParamBase sysCode, ParamBase stationNum, ParamBase stationAlias)
        {
            bool result = true;
            // A default alias is not checked for duplicates and is spread like a unique one.
            if (stationAlias.Value != stationAlias.DefaultValue)
            {
                // With at most one row holding this alias, it is copied to the other rows on the
                // same station number.
                if (table.RowParams.ToList().FindAll(x => x.GetParamByParamId(stationAlias.Id).Value == stationAlias.Value).Count() <= 1)
                {
                    this.StationAliasHandle(table, stationNum, sysCode, stationAlias);
                }
                else
                {
                    // An alias held by more than one row is refused; AppliedPassivityParamRule
                    // then returns null.
                    return false;
                }
            }
            else
            {
                this.StationAliasHandle(table, stationNum, sysCode, stationAlias);
            }

            return result;
        }

        /// <summary>
        /// 处理基站序号改变时.
        /// </summary>
        /// <param name="table">模板中的表格对象.</param>
        /// <param name="stationNum">基站序号.</param>
        /// <param name="sysCode">系统代号.</param>
        private void StationNumHandle(TableParam table, ParamBase stationNum, ParamBase sysCode)
        {
            // A default station number copies nothing, so rows without a station are never grouped
            // by it.
            if (stationNum.Value != stationNum.DefaultValue)
            {
                int count = table.RowParams.ToList().FindAll(x => x.GetParamByParamId(stationNum.Id).Value == stationNum.Value).Count();
                // More than 1 means at least one row besides the edited one shares this station
                // number.
                if (count > 1)
                {
                    table.RowParams.ToList().ForEach(row =>
                    {
                        ParamBase newStationNum = row.GetParamByParamId(stationNum.Id);
                        // Each other row on the same station number takes this row's system code,
                        // not just the first match.
                        if (newStationNum.Value == stationNum.Value && newStationNum.UniqueId != stationNum.UniqueId)
                        {
                            ParamBase newSysCode = row.GetParamByParamId(sysCode.Id);
                            newSysCode.SetRamValue(sysCode.Value, false);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 处理系统代号改变时.
        /// </summary>
        /// <param name="table">模板中的表格对象.</param>
        /// <param name="stationNum">基站序号.</param>
        /// <param name="sysCode">系统代号.</param>
        /// <param name="stationAlias">基站名称.</param>
        private void SysCodeHandle(TableParam table, ParamBase stationNum, ParamBase sysCode, ParamBase stationAlias)
        {
            // A default system code copies nothing, so rows without a code are never grouped by
            // it.
            if (sysCode.Value != sysCode.DefaultValue)
            {
                int count = table.RowParams.ToList().FindAll(x => x.GetParamByParamId(sysCode.Id).Value == sysCode.Value).Count();
                if (count > 1)
                {
                    table.RowParams.ToList().ForEach(row =>
                    {
                        ParamBase newSysCode = row.GetParamByParamId(sysCode.Id);
                        // Each other row with the same system code receives this row's station
                        // number and alias.
                        if (newSysCode.Value == sysCode.Value && newSysCode.UniqueId != sysCode.UniqueId)
                        {
                            ParamBase newStationNum = row.GetParamByParamId(stationNum.Id);
                            ParamBase newStationAlias = row.GetParamByParamId(stationAlias.Id);
                            newStationNum.SetRamValue(stationNum.Value, false);
                            newStationAlias.SetRamValue(stationAlias.Value, false);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 处理基站名称改变时.
        /// </summary>
        /// <param name="table">模板中的表格对象.</param>
        /// <param name="stationNum">基站序号.</param>
        /// <param name="sysCode">系统代号.</param>
        /// <param name="stationAlias">基站名称.</param>
        private void StationAliasHandle(TableParam table, ParamBase stationNum, ParamBase sysCode, ParamBase stationAlias)
        {
            // Unlike the other two handlers there is no default check here, so rows whose station
            // number equals this one, even when it is the default, all receive this alias.
            int count = table.RowParams.ToList().FindAll(x => x.GetParamByParamId(stationNum.Id).Value == stationNum.Value).Count();
            if (count > 1)
            {
                table.RowParams.ToList().ForEach(row =>
                {
                    ParamBase newStationNum = row.GetParamByParamId(stationNum.Id);
                    if (newStationNum.Value == stationNum.Value && newStationNum.UniqueId != stationNum.UniqueId)
                    {
                        ParamBase newStationAlias = row.GetParamByParamId(stationAlias.Id);
                        newStationAlias.SetRamValue(stationAlias.Value, false);
                    }
                });
            }
        }

        /// <summary>
        /// 获取新增台站的序号.
        /// </summary>
        /// <param name="values">台站序号列表.</param>
        /// <param name="startIndex">初始起始序号.</param>
        /// <param name="AllowCount">允许数量.</param>
        /// <returns>返回一个台站号.</returns>
        private int GetNewIndexValue(List<string> values, int startIndex, int AllowCount = 4)
        {
            int v = startIndex;
            // Entries that do not parse as an int are dropped before counting; the query is lazy
            // and is re-run on each loop pass.
            IEnumerable<int> parentCount = values.Where(x =>
            {
                int tmp = default(int);
                return int.TryParse(x, out tmp);
            }).Select(x => int.Parse(x));
            // Returns the first number from startIndex upward used by fewer than AllowCount
            // entries. Example: values 1,1,1,1,1,2 with start 1 and limit 4: 1 appears five times
            // so v becomes 2, which appears once and is returned. The loop ends because a finite
            // list cannot fill every number.
            while (true)
            {
                if (parentCount.Where(x => x == v).Count() >= AllowCount)
                {
                    v++;
                }
                else
                {
                    return v;
                }
            }
        }

        /// <summary>
        /// 复杂依赖（被动参数）.
        /// </summary>
        /// <param name="initiativeParamBases">主动参数，现场项参数.</param>
        /// <param name="passivityParamBases">被动参数.</param>
        /// <param name="relation">依赖参数.</param>
        /// <param name="args">传递值改变事件.</param>
        /// <param name="template">模板接口.</param>
        /// <returns>返回主动或被动参数.</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null when any input is missing or empty, or when no row change has been
            // recorded yet.
            if (initiativeParamBases == null
               || passivityParamBases == null
               || relation == null
               || !initiativeParamBases.Any()
               || !passivityParamBases.Any()
               || this.rowValueChanged == null)
            {
                return null;
            }

            // 拿到影响模块.
            var blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            // The table is located through the block of the first initiative param; without a
            // table or rows nothing is done.
            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null)
            {
                return null;
            }

            List<ParamBase> sourcesParams = initiativeParamBases.ToList();
            // The three params are matched by position in InitiativeParamCollection: 0 station
            // number, 1 alias, 2 system code, and all three are expected in initiativeParamBases.
            ParamBase stationNumPB = sourcesParams.FirstOrDefault(e => e.Id == relation.InitiativeParamCollection[0].ParamId);
            ParamBase stationAliasPB = sourcesParams.FirstOrDefault(e => e.Id == relation.InitiativeParamCollection[1].ParamId);
           
            ParamBase sysCodePB = sourcesParams.FirstOrDefault(e => e.Id == relation.InitiativeParamCollection[2].ParamId);
            // Alias and system code are editable only once a station number is set; a default
            // station number disables both and resets them before any branch below runs.
            if (stationNumPB.Value == stationNumPB.DefaultValue)
            {
                stationAliasPB.Enable = false;
                stationAliasPB.SetRamValue(stationAliasPB.DefaultValue, false);
                sysCodePB.Enable = false;
                sysCodePB.SetRamValue(sysCodePB.DefaultValue, false);
            }
            else
            {
                stationAliasPB.Enable = true;
                sysCodePB.Enable = true;
            }

            // Only the column named in the recorded change is processed, found by each entry's
            // Index; a change to any other param falls through to the final return.
            if (this.rowValueChanged.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId)
            {
                // A station number of "0" skips the default alias and the row limit but is still
                // grouped by StationNumberChange.
                if (stationNumPB.Value != "0")
                {
                    string msgstr = LanguagePackage.FindKey("Station");
                    // For en-US a space separates the label from the number; other languages join
                    // them directly.
                    string msgValue = (LanguagePackage.CurrentLanguageType == "en-US") ? (msgstr + " ") : msgstr;
                    // A default name is written only for positive numbers and overwrites any name
                    // the user typed before. A value that is not an integer gets no name.
                    int stationNo;
                    if (int.TryParse(stationNumPB.Value, out stationNo) && stationNo > 0)
                    {
                        stationAliasPB.SetRamValue(msgValue + stationNumPB.Value, false);
                    }

                    // More than 4 rows on this number, edited row included, breaks the limit of 4.
                    // The row moves to the lowest number from 1 with fewer than 4 rows, its alias
                    // is rebuilt for that number, a warning is raised and grouping is skipped for
                    // this change.
                    if (blockData.Table.RowParams.ToList().FindAll(x => x.GetParamByParamId(stationNumPB.Id).Value == stationNumPB.Value).Count() > 4)
                    {
                        List<string> listValue = blockData.Table.RowParams.ToList().Select(x => x.GetParamByParamId(stationNumPB.Id).Value).ToList();
                        int videValue = GetNewIndexValue(listValue, 1, 4);
                        var value = videValue.ToString();
                        stationNumPB.SetRamValue(value, false);
                        stationAliasPB.SetRamValue(msgValue + value, false);
                        base.OnMessageHandler(new MessageEventArgs(LanguagePackage.FindKey("BaseStationNumberExist"), MessageTypeEnum.Warning));
                        return initiativeParamBases;
                    }
                }

                // Within the limit, rows sharing this station number or this row's system code are
                // brought into line.
                if (!this.StationNumberChange(blockData.Table, sysCodePB, stationNumPB, stationAliasPB))
                {
                    return null;
                }
            }
            else if (this.rowValueChanged.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId)
            {
                // A default alias needs no limit check and goes straight to StationAliasChange.
                if (stationAliasPB.Value != stationAliasPB.DefaultValue)
                {
                    // A named alias on a station already used by more than 4 rows only flags the
                    // station number with a warning and stops; otherwise any earlier flag is
                    // cleared.
                    if (blockData.Table.RowParams.ToList().FindAll(x => x.GetParamByParamId(stationNumPB.Id).Value == stationNumPB.Value).Count() > 4)
                    {
                        stationNumPB.UIValidateResult.ErrorType = ErrorTypeEnum.Warning;
                        return initiativeParamBases;
                    }
                    else
                    {
                        stationNumPB.UIValidateResult.ErrorType = ErrorTypeEnum.None;
                    }
                }

                // A duplicate alias makes StationAliasChange return false, and null is returned.
                if (!this.StationAliasChange(blockData.Table, sysCodePB, stationNumPB, stationAliasPB))
                {
                    return null;
                }
            }
            else if (this.rowValueChanged.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId)
            {
                // A system code of "0" bypasses the limit; otherwise more than 4 rows on this code
                // resets the edited code to its default, warns and skips grouping.
                if (sysCodePB.Value != "0")
                {
                    if (blockData.Table.RowParams.ToList().FindAll(x => x.GetParamByParamId(sysCodePB.Id).Value == sysCodePB.Value).Count() > 4)
                    {
                        sysCodePB.SetRamValue(sysCodePB.DefaultValue, false);
                        base.OnMessageHandler(new MessageEventArgs(LanguagePackage.FindKey("CodeExist"), MessageTypeEnum.Warning));
                        return initiativeParamBases;
                    }
                }

                // Within the limit, SystemCodeChange either adopts another row's station number
                // and alias for a shared code or pushes a new code to rows on the same station.
                if (!this.SystemCodeChange(blockData.Table, sysCodePB, stationNumPB, stationAliasPB))
                {
                    return null;
                }
            }

            // passivityParamBases comes back as received; every edit above was made on the
            // initiative params and the table rows.
            return passivityParamBases;
        }

        /// <summary>
        /// 复杂依赖（被动块）.
        /// </summary>
        /// <param name="initiativeParamBases">主动参数，现场项参数.</param>
        /// <param name="passivityBlockDatas">被动块数据.</param>
        /// <param name="relation">依赖参数.</param>
        /// <param name="args">传递值改变事件.</param>
        /// <param name="template">模板接口.</param>
        /// <returns>返回被动BlockData.</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null when any input is missing or empty; only the first passive block is
            // used.
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            BlockData blockData = passivityBlockDatas.FirstOrDefault();
            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null)
            {
                return null;
            }

            List<RowItemParam> rowParams = new List<RowItemParam>();
            // The table's DataTemplate row is processed ahead of the data rows so it carries the
            // same enable state.
            rowParams.Add(blockData.Table.DataTemplate);
            rowParams.AddRange(blockData.Table.RowParams);

            foreach (RowItemParam rowItem in rowParams)
            {
                // Params are looked up by each PassivityBlockCollection entry's Index: 0 station
                // number, 1 alias, 2 system code.
                ParamBase stationNumPB = rowItem.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase stationAliasPB = rowItem.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                ParamBase sysCodePB = rowItem.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 2).ParamId);
                // The same rule as in AppliedPassivityParamRule, applied row by row: a default
                // station number disables and resets that row's alias and system code.
                if (stationNumPB.Value == stationNumPB.DefaultValue)
                {
                    stationAliasPB.Enable = false;
                    stationAliasPB.SetRamValue(stationAliasPB.DefaultValue, false);
                    sysCodePB.Enable = false;
                    sysCodePB.SetRamValue(sysCodePB.DefaultValue, false);
                }
                else
                {
                    stationAliasPB.Enable = true;
                    sysCodePB.Enable = true;
                }
            }

            return passivityBlockDatas;
        }
    }
}
