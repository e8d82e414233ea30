/*
 * Keeps two drop-down parameters on each row of a channel table in step with that table. One list
 * offers the rows whose GPS is off and unlocated, the other offers every row; each row appears as
 * its 1-based row number, alongside a none entry (65535) and a current-channel entry.
 * AppliedPassivityParamRule scans the rows to build both option dictionaries. SetChannelValue then
 * applies each dictionary as the allowed range of the template parameter and of every row's
 * parameter, and re-points stored row numbers after deletes or moves so they follow the same row.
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

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Registered as link type 2039 for the IXSANIX product; all work is done in place on the table
    /// by the passive-parameter hook, which returns null.
    /// </summary>
    public class RRSAndLocationInfoRevertChannelRule : ComlpexRuleBase
    {
        /// <summary>
        /// Left at its default of 0; an unparseable GPS switch value is rewritten to this and then
        /// counts as off.
        /// </summary>
        private readonly int _gpsOffValue;
        private readonly int _gpsOnValue = 1;
        /// <summary>
        /// Key of the none option, also used when a stored value cannot be parsed or the row it
        /// names has been deleted.
        /// </summary>
        private readonly int _noneValue = 65535;
        /// <summary>
        /// Defaults to 0, which cannot clash with row keys because those start at 1.
        /// </summary>
        private readonly int _currentChannelValue;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override int GetLinkType()
        {
            return 2039;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The template is required because the block holding the table is looked up in it.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            // Only edits that can change row contents, row count or row order trigger a rebuild; a
            // null args still proceeds, with no row shifting applied.
            if (args != null && args.Source != UpdateSource.ModifySingleParam && args.Source != UpdateSource.AddRow && args.Source != UpdateSource.DeleteRow 
                && args.Source != UpdateSource.DeleteRows && args.Source != UpdateSource.ClearTable && args.Source != UpdateSource.TableMoveUp
                && args.Source != UpdateSource.TableMoveDown)
            {
                return null;
            }

            // Initiative index 0 names both the block whose table is scanned and the per-row
            // channel parameter, while indexes 1 and 2 give the GPS switch and location-valid
            // parameters.
            InitiativeParam initiativeLocatePara1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var blockInfo = BlockDataFactory.Instance.FindBlockData(initiativeLocatePara1.BlockId, template, false);
            TableParam tableParam = blockInfo.Table;
            // An empty table leaves the passive parameters untouched.
            if (!tableParam.RowParams.Any())
            {
                return null;
            }

            int gpsSwitchParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int gpslocationValid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            Dictionary<string, string> gpsAbnormalSourceChannelDictionaryItem = new Dictionary<string, string>();
            Dictionary<string, string> allRrsInformationDictionary = new Dictionary<string, string>();

            var noneStr = LanguagePackage.FindKey("None");
            var currentChannelStr = LanguagePackage.FindKey("CurrentChanel");
            // Both dictionaries start with the none and current-channel entries, so these two
            // choices are offered even when no row qualifies.
            gpsAbnormalSourceChannelDictionaryItem.Add(_noneValue.ToString(), noneStr);
            gpsAbnormalSourceChannelDictionaryItem.Add(_currentChannelValue.ToString(), currentChannelStr);

            allRrsInformationDictionary.Add(_noneValue.ToString(), noneStr);
            allRrsInformationDictionary.Add(_currentChannelValue.ToString(), currentChannelStr);

            for (int i = 0; i < tableParam.RowParams.Count; i++)
            {
                var channelParam = blockInfo.Table.RowParams[i].GetParamByParamId(initiativeLocatePara1.ParamId);
                if (channelParam == null)
                {
                    continue;
                }

                // Keys follow the row position plus one, so a row without a channel parameter
                // leaves a gap in the keys.
                allRrsInformationDictionary.Add((i + 1).ToString(), channelParam.Value);
                // GPS开关,GPS有效指示,判断gps状态
                var gpsSwitchParam = blockInfo.Table.RowParams[i].GetParamByParamId(gpsSwitchParamId);
                var gpslocationValidParam = blockInfo.Table.RowParams[i].GetParamByParamId(gpslocationValid);
                if (gpsSwitchParam == null)
                {
                    continue;
                }

                var value = 0;
                // An unparseable switch value is normalised to off and written back to the row.
                if (!int.TryParse(gpsSwitchParam.Value, out value))
                {
                    value = _gpsOffValue;
                    gpsSwitchParam.Value = value.ToString();
                }

                // A row is a GPS-abnormal source only when its switch is off and its
                // location-valid value is not "1".
                if (value == _gpsOffValue && gpslocationValidParam.Value != "1")
                {
                    gpsAbnormalSourceChannelDictionaryItem.Add((i + 1).ToString(), channelParam.Value);
                }
            }

            int gpsAbnormalRevertChannelParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int allRrsInformationParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            // The abnormal list feeds passive index 0 and the full list feeds passive index 1.
            SetChannelValue(tableParam, gpsAbnormalRevertChannelParamId, gpsAbnormalSourceChannelDictionaryItem, args);
            SetChannelValue(tableParam, allRrsInformationParamId, allRrsInformationDictionary, args);

            return null;
        }
        
        private void SetChannelValue(TableParam table, int id, Dictionary<string, string> valueDic, BaseSourceArgs args)
        {
            var list = new List<int>();
            // Deleted indices are 0-based row positions, compared below against stored 1-based row
            // numbers minus one.
            if (args != null && args.Source == UpdateSource.DeleteRow)
            {
                var deleterow = args as DeleteRowArgs;
                list.Add(deleterow.DeletedIndex);
            }
            else if (args != null && args.Source == UpdateSource.DeleteRows)
            {
                var deleterows = args as BatchDeleteRowArgs;
                list = deleterows.DeletedIndexs.ToList();
            }

            // The template parameter receives the full option set, including every row's own key.
            table.DataTemplate.GetParamByParamId(id).SetRange(valueDic, true);
            for (int i = 0; i < table.RowParams.Count; i++)
            {
                RowItemParam rowparams = table.RowParams[i];
                ParamBase param = rowparams.GetParamByParamId(id);
                if (param == null)
                {
                    // A row without the parameter ends the whole pass, leaving later rows
                    // unchanged.
                    return;
                }

                // 恢复变比信道之后的每行的设置值不变
                string oldvalue = param.Value;
                string currentKey = (i + 1).ToString();
                if (!valueDic.ContainsKey(currentKey))
                {
                    param.SetRange(valueDic, true);
                }
                else
                {
                    // The row's own number is taken out of its range so it cannot select itself,
                    // then put back for the rows that follow.
                    string value = valueDic[currentKey];
                    valueDic.Remove(currentKey);
                    param.SetRange(valueDic, true);
                    valueDic.Add(currentKey, value);
                }

                int index = 0;
                if (!int.TryParse(oldvalue, out index))
                {
                    index = _noneValue;
                }

                // None and current-channel selections are kept as they are.
                if (_noneValue == index || _currentChannelValue == index)
                {
                    param.Value = index.ToString();
                    continue;
                }

                // 删除行的情况
                if (list.Any())
                {
                    // Example: with deleted positions {1, 3}, a stored 5 (position 4) becomes 5 -
                    // 2 = 3, and a stored 2 points at a deleted row and becomes none.
                    if (list.Exists(p => p == index - 1))
                    {
                        index = _noneValue;
                    }
                    else
                    {
                        index = index - list.Count(p => p < index - 1);
                    }
                }
                else if (args != null && args.Source == UpdateSource.TableMoveUp)
                {
                    var tableMoveUpArgs = args as TableMoveUpArgs;
                    // newIndex is the moved row's 1-based position after moving up, so references
                    // to it and to the row it swapped with are exchanged, e.g. row 3 moving to 2
                    // turns 2 into 3 and 3 into 2.
                    var newIndex = table.RowParams.IndexOf(tableMoveUpArgs.CurrentRow) + 1;
                    if (index == newIndex)
                    {
                        index++;
                    }
                    else if (index == newIndex + 1)
                    {
                        index--;
                    }
                }
                else if (args != null && args.Source == UpdateSource.TableMoveDown)
                {
                    var tableMoveDownArgs = args as TableMoveDownArgs;
                    // After moving down the row sits at newIndex, so stored newIndex - 1 and
                    // newIndex swap, e.g. row 2 moving to 3 turns 2 into 3 and 3 into 2.
                    var newIndex = table.RowParams.IndexOf(tableMoveDownArgs.CurrentRow) + 1;
                    if (index == newIndex - 1)
                    {
                        index++;
                    }
                    else if (index == newIndex)
                    {
                        index--;
                    }
                }

                // 变比信道恢复为未配置的情况
                if (!valueDic.ContainsKey(index.ToString()))
                {
                    // A number no longer among the options, such as a row whose GPS is now normal,
                    // falls back to the dictionary's first key; the two fixed entries keep the
                    // dictionary non-empty, so there is always a key to parse.
                    index = int.Parse(valueDic.FirstOrDefault().Key);
                }

                param.Value = index.ToString();
            }
        }
    }
}
