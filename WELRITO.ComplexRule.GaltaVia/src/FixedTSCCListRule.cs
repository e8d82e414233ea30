/*
 * Keeps a station table consistent, where each row holds a station number, a station alias and a
 * system code. Rows that share a station number or a system code are made to share the other
 * values, and more than four rows on one station number or one system code trips that column's
 * limit check. CalculateRowItemRulePattern must run first, since AppliedPassivityParamRule reads
 * the stored row-change arguments to tell which column was edited and returns null without them.
 * The param rule enables or clears alias and code from the station number, checks the limit, then
 * calls a per-column change method that copies values from or to matching rows through the three
 * handle methods. The block rule applies the same enable-and-clear step to every row of the
 * passive table, including its template row.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class FixedTSCCListRule : ComlpexRuleBase
    {
        private Dictionary<int, string> _backValues = new Dictionary<int, string>();

        /// <summary>
        /// Set by CalculateRowItemRulePattern and read by AppliedPassivityParamRule, whose ParamId
        /// picks the edited column; it keeps the last arguments until the next call replaces them.
        /// </summary>
        private RowValueChangedArgs rowValueChanged;

        public override int GetLinkType()
        {
            return 3006;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PartMaterial;
        }

        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            this.rowValueChanged = e;
        }

        /// <summary>
        /// Runs after a row's system code changed. If the code is not default and another row
        /// already holds it, the edited row takes station number and alias from that row; in every
        /// other case StationNumHandle pushes this code to rows sharing the station number. Returns
        /// true on every path.
        /// </summary>
        private bool SystemCodeChange(TableParam table, ParamBase sysCode, ParamBase stationNum, ParamBase stationAlias)
        {
            if (sysCode.Value != sysCode.DefaultValue)
            {
                if ((from x in table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(sysCode.Id).Value == sysCode.Value)
                     select x).Count<RowItemParam>() > 1)
                {
                    foreach (RowItemParam rowItem in table.RowParams)
                    {
                        ParamBase rowSysCode = rowItem.GetParamByParamId(sysCode.Id);
                        // The UniqueId test skips the edited param itself, and the break means the
                        // first other matching row in RowParams decides the copied values.
                        if (rowSysCode.Value == sysCode.Value && rowSysCode.UniqueId != sysCode.UniqueId)
                        {
                            stationNum.SetRamValue(rowItem.GetParamByParamId(stationNum.Id).Value, true);
                            stationAlias.SetRamValue(rowItem.GetParamByParamId(stationAlias.Id).Value, false);
                            break;
                        }
                    }
                    return true;
                }
                this.StationNumHandle(table, stationNum, sysCode);
                return true;
            }
            this.StationNumHandle(table, stationNum, sysCode);
            return true;
        }

        /// <summary>
        /// Mirror of SystemCodeChange for an edited station number: a station number shared with
        /// another row pulls system code and alias from the first such row, otherwise SysCodeHandle
        /// spreads this row's values to rows with the same code. Returns true on every path.
        /// </summary>
        private bool StationNumberChange(TableParam table, ParamBase sysCode, ParamBase stationNum, ParamBase stationAlias)
        {
            if (stationNum.Value != stationNum.DefaultValue)
            {
                if ((from x in table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(stationNum.Id).Value == stationNum.Value)
                     select x).Count<RowItemParam>() > 1)
                {
                    foreach (RowItemParam rowItem in table.RowParams)
                    {
                        ParamBase rowStationNum = rowItem.GetParamByParamId(stationNum.Id);
                        if (rowStationNum.Value == stationNum.Value && rowStationNum.UniqueId != stationNum.UniqueId)
                        {
                            sysCode.SetRamValue(rowItem.GetParamByParamId(sysCode.Id).Value, false);
                            stationAlias.SetRamValue(rowItem.GetParamByParamId(stationAlias.Id).Value, false);
                            break;
                        }
                    }
                    return true;
                }
                this.SysCodeHandle(table, stationNum, sysCode, stationAlias);
                return true;
            }
            this.SysCodeHandle(table, stationNum, sysCode, stationAlias);
            return true;
        }

        /// <summary>
        /// The only change method that can return false: a non-default alias held by more than one
        /// row makes the caller return null. In all other cases StationAliasHandle spreads the
        /// alias, whether it is default or not.
        /// </summary>
        private bool StationAliasChange(TableParam table, ParamBase sysCode, ParamBase stationNum, ParamBase stationAlias)
        {
            if (stationAlias.Value != stationAlias.DefaultValue)
            {
                if ((from x in table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(stationAlias.Id).Value == stationAlias.Value)
                     select x).Count<RowItemParam>() > 1)
                {
                    return false;
                }
                this.StationAliasHandle(table, stationNum, sysCode, stationAlias);
            }
            else
            {
                this.StationAliasHandle(table, stationNum, sysCode, stationAlias);
            }
            return true;
        }

        /// <summary>
        /// Copies the edited row's system code to every other row with the same non-default station
        /// number; a default or unique station number leaves the table unchanged.
        /// </summary>
        private void StationNumHandle(TableParam table, ParamBase stationNum, ParamBase sysCode)
        {
            if (stationNum.Value != stationNum.DefaultValue && (from x in table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(stationNum.Id).Value == stationNum.Value)
                                                                select x).Count<RowItemParam>() > 1)
            {
                // ToList gives a separate list to iterate, while SetRamValue still acts on the
                // params held by the table rows.
                table.RowParams.ToList<RowItemParam>().ForEach(delegate (RowItemParam row)
                {
                    ParamBase rowStationNum = row.GetParamByParamId(stationNum.Id);
                    if (rowStationNum.Value == stationNum.Value && rowStationNum.UniqueId != stationNum.UniqueId)
                    {
                        row.GetParamByParamId(sysCode.Id).SetRamValue(sysCode.Value, false);
                    }
                });
            }
        }

        /// <summary>
        /// Copies the edited row's station number and alias to every other row holding the same
        /// non-default system code; nothing happens for a default or unique code.
        /// </summary>
        private void SysCodeHandle(TableParam table, ParamBase stationNum, ParamBase sysCode, ParamBase stationAlias)
        {
            if (sysCode.Value != sysCode.DefaultValue && (from x in table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(sysCode.Id).Value == sysCode.Value)
                                                          select x).Count<RowItemParam>() > 1)
            {
                table.RowParams.ToList<RowItemParam>().ForEach(delegate (RowItemParam row)
                {
                    ParamBase rowSysCode = row.GetParamByParamId(sysCode.Id);
                    if (rowSysCode.Value == sysCode.Value && rowSysCode.UniqueId != sysCode.UniqueId)
                    {
                        ParamBase rowStationNum = row.GetParamByParamId(stationNum.Id);
                        ParamBase rowStationAlias = row.GetParamByParamId(stationAlias.Id);
                        rowStationNum.SetRamValue(stationNum.Value, false);
                        rowStationAlias.SetRamValue(stationAlias.Value, false);
                    }
                });
            }
        }

        /// <summary>
        /// Copies the alias to every other row with the same station number. Unlike the other
        /// handlers it does not check for a default station number, so rows sharing the default
        /// number also receive the alias.
        /// </summary>
        private void StationAliasHandle(TableParam table, ParamBase stationNum, ParamBase sysCode, ParamBase stationAlias)
        {
            if ((from x in table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(stationNum.Id).Value == stationNum.Value)
                 select x).Count<RowItemParam>() > 1)
            {
                table.RowParams.ToList<RowItemParam>().ForEach(delegate (RowItemParam row)
                {
                    ParamBase rowStationNum = row.GetParamByParamId(stationNum.Id);
                    if (rowStationNum.Value == stationNum.Value && rowStationNum.UniqueId != stationNum.UniqueId)
                    {
                        row.GetParamByParamId(stationAlias.Id).SetRamValue(stationAlias.Value, false);
                    }
                });
            }
        }

        /// <summary>
        /// Returns the smallest integer from startIndex upward that fewer than AllowCount entries
        /// of values hold. Example: values 1,1,1,1,2,x with startIndex 1 and AllowCount 4 count 1
        /// four times, so 1 is rejected, and 2, held once, is returned; x is ignored.
        /// </summary>
        private int GetNewIndexValue(List<string> values, int startIndex, int AllowCount = 4)
        {
            int parsed = 1;
            int candidate = startIndex;
            // Entries that do not parse as int are dropped. The query is deferred, so each loop
            // pass enumerates values again.
            IEnumerable<int> source = from x in (from x in values
                                                 where int.TryParse(x, out parsed)
                                                 select x).Select(delegate (string x)
                                                 {
                                                     return int.Parse(x);
                                                 })
                                      select x;
            // Ends because only a finite number of values can reach AllowCount; a candidate above
            // every stored value has a count of zero.
            while (true)
            {
                if ((from x in source
                     where x == candidate
                     select x).Count<int>() < AllowCount)
                {
                    break;
                }
                candidate++;
            }
            return candidate;
        }

        /// <summary>
        /// Returns null for missing inputs, absent row-change arguments, an unknown block or a
        /// duplicate alias; returns initiativeParamBases when a value was replaced or rejected by
        /// the four-row limit, and passivityParamBases after a normal change.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any<ParamBase>() || !passivityParamBases.Any<ParamBase>() || this.rowValueChanged == null)
            {
                return null;
            }
            // The table is found from the first initiative param's BlockId, so all three columns
            // are read from that one block.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null)
            {
                return null;
            }
            List<ParamBase> initiativeParams = initiativeParamBases.ToList<ParamBase>();
            // Positions 0, 1 and 2 of InitiativeParamCollection are taken as station number, alias
            // and system code; each must be found in initiativeParamBases, as the results are used
            // below without a null check.
            ParamBase stationNumPB = initiativeParams.FirstOrDefault(delegate (ParamBase e)
            {
                return e.Id == relation.InitiativeParamCollection[0].ParamId;
            });
            ParamBase stationAliasPB = initiativeParams.FirstOrDefault(delegate (ParamBase e)
            {
                return e.Id == relation.InitiativeParamCollection[1].ParamId;
            });
            ParamBase sysCodePB = initiativeParams.FirstOrDefault(delegate (ParamBase e)
            {
                return e.Id == relation.InitiativeParamCollection[2].ParamId;
            });
            // A station number at its default disables alias and system code and resets both to
            // default, so no row keeps an alias or code without a station; any other number
            // enables both.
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
            // The edited column is found by each InitiativeParam's Index field, not by its
            // position in the collection.
            if (this.rowValueChanged.ParamId == relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam x) => x.Index == 0).ParamId)
            {
                // A station number of "0" skips alias generation and the limit check but still
                // goes on to StationNumberChange.
                if (stationNumPB.Value != "0")
                {
                    string stationText = LanguagePackage.FindKey("Station");
                    // The localized word for the key Station is followed by a space only in en-US;
                    // other languages join word and number directly.
                    string stationPrefix = (LanguagePackage.CurrentLanguageType == "en-US") ? (stationText + " ") : stationText;
                    // A value that is not an integer gets no alias.
                    int stationNo;
                    // Only a positive integer rebuilds the alias, so any other value keeps the
                    // alias as it was.
                    if (int.TryParse(stationNumPB.Value, out stationNo) && stationNo > 0)
                    {
                        stationAliasPB.SetRamValue(stationPrefix + stationNumPB.Value, false);
                    }
                    // More than four rows on this station number breaks the limit: the number
                    // becomes the lowest from 1 held by fewer than four rows, the alias is rebuilt
                    // from it, an alert is raised and the early return skips propagation. Example:
                    // with stations 1 and 2 each on four rows, 3 is chosen.
                    if ((from x in blockData.Table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(stationNumPB.Id).Value == stationNumPB.Value)
                         select x).Count<RowItemParam>() > 4)
                    {
                        string value = this.GetNewIndexValue((from x in blockData.Table.RowParams.ToList<RowItemParam>()
                                                              select x.GetParamByParamId(stationNumPB.Id).Value).ToList<string>(), 1, 4).ToString();
                        stationNumPB.SetRamValue(value, false);
                        stationAliasPB.SetRamValue(stationPrefix + value, false);
                        base.OnMessageHandler(new MessageEventArgs(LanguagePackage.FindKey("BaseStationNumberExist"), MessageTypeEnum.Alert));
                        return initiativeParamBases;
                    }
                }
                if (!this.StationNumberChange(blockData.Table, sysCodePB, stationNumPB, stationAliasPB))
                {
                    return null;
                }
            }
            else if (this.rowValueChanged.ParamId == relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam x) => x.Index == 1).ParamId)
            {
                // A non-default alias on a station number used by more than four rows marks the
                // station number with OverMaxLength and returns before any propagation; otherwise
                // that error is reset to Success.
                if (stationAliasPB.Value != stationAliasPB.DefaultValue)
                {
                    if ((from x in blockData.Table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(stationNumPB.Id).Value == stationNumPB.Value)
                         select x).Count<RowItemParam>() > 4)
                    {
                        this.GetNewIndexValue((from x in blockData.Table.RowParams.ToList<RowItemParam>()
                                               select x.GetParamByParamId(stationNumPB.Id).Value).ToList<string>(), 1, 4).ToString();
                        stationNumPB.UIValidateResult.ErrorType = ErrorTypeEnum.OverMaxLength;
                        return initiativeParamBases;
                    }
                    stationNumPB.UIValidateResult.ErrorType = ErrorTypeEnum.Success;
                }
                // A null result here means another row already holds the same non-default alias.
                if (!this.StationAliasChange(blockData.Table, sysCodePB, stationNumPB, stationAliasPB))
                {
                    return null;
                }
            }
            else if (this.rowValueChanged.ParamId == relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam x) => x.Index == 2).ParamId)
            {
                // A system code other than "0" that more than four rows hold is reset to its
                // default with an alert, and the early return skips propagation.
                if (sysCodePB.Value != "0" && (from x in blockData.Table.RowParams.ToList<RowItemParam>().FindAll((RowItemParam x) => x.GetParamByParamId(sysCodePB.Id).Value == sysCodePB.Value)
                                               select x).Count<RowItemParam>() > 4)
                {
                    sysCodePB.SetRamValue(sysCodePB.DefaultValue, false);
                    base.OnMessageHandler(new MessageEventArgs(LanguagePackage.FindKey("CodeExist"), MessageTypeEnum.Alert));
                    return initiativeParamBases;
                }
                if (!this.SystemCodeChange(blockData.Table, sysCodePB, stationNumPB, stationAliasPB))
                {
                    return null;
                }
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Applies the default-station enable-and-clear step to the table of the first passive
        /// block. Returns null on missing input or a block without a table or rows, otherwise the
        /// given collection unchanged.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any<ParamBase>() || !passivityBlockDatas.Any<BlockData>())
            {
                return null;
            }
            BlockData blockData = passivityBlockDatas.FirstOrDefault<BlockData>();
            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null)
            {
                return null;
            }
            // The DataTemplate row is processed together with the data rows, so it gets the same
            // enabled state and defaults.
            List<RowItemParam> rows = new List<RowItemParam>();
            rows.Add(blockData.Table.DataTemplate);
            rows.AddRange(blockData.Table.RowParams);
            foreach (RowItemParam rowItemParam in rows)
            {
                // Columns are found by the Index field of PassivityBlockCollection; entries for
                // Index 0, 1 and 2 must exist and every row must hold those params, since the
                // results are used without checks.
                ParamBase stationNumParam = rowItemParam.GetParamByParamId((from y in relation.PassivityBlockCollection
                                                                           where y.Index == 0
                                                                           select y).FirstOrDefault<PassivityBlock>().ParamId);
                ParamBase stationAliasParam = rowItemParam.GetParamByParamId((from y in relation.PassivityBlockCollection
                                                                            where y.Index == 1
                                                                            select y).FirstOrDefault<PassivityBlock>().ParamId);
                ParamBase sysCodeParam = rowItemParam.GetParamByParamId((from y in relation.PassivityBlockCollection
                                                                            where y.Index == 2
                                                                            select y).FirstOrDefault<PassivityBlock>().ParamId);
                if (stationNumParam.Value == stationNumParam.DefaultValue)
                {
                    stationAliasParam.Enable = false;
                    stationAliasParam.SetRamValue(stationAliasParam.DefaultValue, false);
                    sysCodeParam.Enable = false;
                    sysCodeParam.SetRamValue(sysCodeParam.DefaultValue, false);
                }
                else
                {
                    stationAliasParam.Enable = true;
                    sysCodeParam.Enable = true;
                }
            }
            return passivityBlockDatas;
        }
    }
}
