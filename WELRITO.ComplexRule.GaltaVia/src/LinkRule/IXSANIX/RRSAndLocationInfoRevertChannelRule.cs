/*
 * Rebuilds the choice lists of two channel parameters in every row of a table, and keeps each
 * row's chosen channel pointing at the same row after rows are added, copied, cut, deleted or
 * moved, or at load when no args are given. AppliedPassivityParamRule builds a list of all rows'
 * channel names and a list of only the rows that pass its filter. It hands each list to
 * SetChannelValue, which sets the range on the template and on each row, then renumbers the stored
 * 1-based row references.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// RRS（偶发事件上报）定位信息上传没足10分钟还原RRS通道的规则
    /// </summary>
    public class RRSAndLocationInfoRevertChannelRule : ComlpexRuleBase
    {
        private readonly int _gpsOnValue = 1;
        private readonly int _gpsOffValue = 0;
        /// <summary>
        /// Keys of the "None" and "CurrentChanel" entries, put first into both range dictionaries.
        /// SetChannelValue keeps a row holding either one as it is and reads any other value as a
        /// 1-based row number.
        /// </summary>
        private readonly int _noneValue = 0xFFFF;
        private readonly int _currentChannelValue = 0;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override int GetLinkType()
        {
            return 2039;
        }

        /// <summary>
        /// Returns null on every path, so the rule's whole effect is the values and ranges it
        /// writes into the table and template parameters.
        /// </summary>
        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            //如果不满足运动条件则直接返回，不执行本规则
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            // A null args means initialization, and the rule goes on. A non-null args must come
            // from a row add, copy, cut, delete, batch delete or move; any other source, such as a
            // single value edit, returns with no change.
            if (args != null && (UpdateSource.AddRowParam != args.Source &&
                UpdateSource.CopyRowParam != args.Source && UpdateSource.CutRowParam != args.Source &&
                UpdateSource.DeleteRowParam != args.Source && UpdateSource.BatchDeleteRowParam != args.Source &&
                UpdateSource.TableMoveUpParam != args.Source && UpdateSource.TableMoveDownParam != args.Source))
            {
                //如果是界面参数联动则操作不成功
                return null;
            }

            //通道名称参数
            InitiativeParam initGPSParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData currentBlockDate = BlockDataFactory.Instance.FindBlockData(initGPSParam.BlockId, template, false);
            TableParam currentTableParam = currentBlockDate.Table;
            if (!currentTableParam.RowParams.Any())
            {
                return null;
            }
            int revertTimeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int revertChannelId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            // Both dictionaries start with the None (0xFFFF) and current-channel (0) entries. Row
            // keys are 1-based, so the row at index 0 gets the key "1".
            Dictionary<string, string> notFilterDic = new Dictionary<string, string>();
            Dictionary<string, string> filterDic = new Dictionary<string, string>();
            string none = LanguagePackage.FindKey("None");
            string now = LanguagePackage.FindKey("CurrentChanel");
            notFilterDic.Add(_noneValue.ToString(), none);
            notFilterDic.Add(_currentChannelValue.ToString(), now);
            filterDic.Add(_noneValue.ToString(), none);
            filterDic.Add(_currentChannelValue.ToString(), now);
            for (int k = 0; k < currentTableParam.RowParams.Count; k++)
            {
                ParamBase channelParamBase = currentBlockDate.Table.RowParams[k].GetParamByParamId(initGPSParam.ParamId);
                if (channelParamBase != null)
                {
                    notFilterDic.Add((k + 1).ToString(), channelParamBase.Value);
                    ParamBase gpsParamBase = currentBlockDate.Table.RowParams[k].GetParamByParamId(revertTimeId);
                    ParamBase isReportGPSBase = currentBlockDate.Table.RowParams[k].GetParamByParamId(revertChannelId);
                    if (gpsParamBase != null)
                    {
                        int gpsOnOff = 0;
                        // A value that isn't an integer counts as off and is written back into the
                        // row as "0", which changes the stored value.
                        if (!int.TryParse(gpsParamBase.Value, out gpsOnOff))
                        {
                            gpsOnOff = _gpsOffValue;
                            gpsParamBase.Value = gpsOnOff.ToString();
                        }
                        // Only rows whose revertTimeId value is 0 and whose revertChannelId value
                        // isn't "1" go into filterDic. For example, rows 1 and 3 with (0, "0") and
                        // row 2 with (1, "0") give the keys 65535, 0, 1 and 3.
                        if (gpsOnOff == _gpsOffValue && isReportGPSBase.Value != "1")
                        {
                            filterDic.Add((k + 1).ToString(), channelParamBase.Value);
                        }
                    }
                }
            }

            // Passivity Index 0 receives the filtered list and Index 1 the full list. Both calls
            // get the same args, so both parameters are renumbered the same way.
            int revertChannelParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int channelParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            SetChannelValue(currentTableParam, revertChannelParamId, filterDic, args);
            SetChannelValue(currentTableParam, channelParamId, notFilterDic, args);
            return null;
        }

        /// <summary>
        /// 设置通道的值
        /// </summary>
        /// <param name="table"></param>
        /// <param name="id"></param>
        private void SetChannelValue(TableParam table, int id, Dictionary<string, string> valueDic, BaseSourceArgs args)
        {
            // DeletedIndex values are 0-based row indices. A single delete gives one index and a
            // batch delete gives a list; any other source leaves the list empty.
            List<int> deletedIndexs = new List<int>();
            if (args != null && UpdateSource.DeleteRowParam == args.Source)
            {
                DeleteRowArgs deleteArgs = args as DeleteRowArgs;
                deletedIndexs.Add(deleteArgs.DeletedIndex);
            }
            else if (args != null && UpdateSource.BatchDeleteRowParam == args.Source)
            {
                deletedIndexs = (args as BatchDeleteRowArgs).DeletedIndexs.ToList();
            }
            // The template gets the whole dictionary, including every row number.
            table.DataTemplate.GetParamByParamId(id).SetRange(valueDic, true);
            for (int j = 0; j < table.RowParams.Count; j++)
            {
                ParamBase paramBase = table.RowParams[j].GetParamByParamId(id);
                if (paramBase == null)
                {
                    // Stops at the first row that lacks the parameter, so the rows after it are
                    // left unchanged.
                    break;
                }
                string oldIndexStr = paramBase.Value;
                //当前行的通道范围中不包含本行自身
                string currentIndexStr = (j + 1).ToString();
                // A row can't pick itself. Its own key is removed while its range is set and then
                // put back, so valueDic stays whole for later rows and for the check below.
                if (!valueDic.ContainsKey(currentIndexStr))
                {
                    paramBase.SetRange(valueDic, true);
                }
                else
                {
                    string value = valueDic[currentIndexStr];
                    valueDic.Remove(currentIndexStr);
                    paramBase.SetRange(valueDic, true);
                    valueDic.Add(currentIndexStr, value);
                }
                int oldIndex = 0;
                if (!int.TryParse(oldIndexStr, out oldIndex))
                {
                    // A stored value that doesn't parse becomes None and is written back as
                    // "65535".
                    oldIndex = _noneValue;
                }
                //不改索引,如果原索引值在新字典中存在则可设置值
                if (_noneValue == oldIndex || _currentChannelValue == oldIndex)
                {
                    paramBase.Value = oldIndex.ToString();
                }
                else
                {
                    //删除行操作
                    if (deletedIndexs.Any())
                    {
                        // The deleted indices are 0-based and oldIndex is 1-based, hence oldIndex
                        // - 1. A reference to a deleted row becomes None; any other drops by the
                        // number of deleted rows before it. For example, 5 with deletions {1, 3}
                        // becomes 3, and with {4} becomes None.
                        if (deletedIndexs.Exists(p => p == oldIndex - 1))
                        {
                            oldIndex = _noneValue;
                        }
                        else
                        {
                            oldIndex -= deletedIndexs.Count(p => p < oldIndex - 1);
                        }
                    }
                    //表格上移
                    else if (args != null && UpdateSource.TableMoveUpParam == args.Source)
                    {
                        TableMoveUpArgs tableMoveUpArgs = args as TableMoveUpArgs;
                        // tableMovedIndex is the given row's 1-based position as the table now
                        // stands. References to it and to the row below swap: with the row at
                        // index 2, the values 3 and 4 trade places.
                        int tableMovedIndex = table.RowParams.IndexOf(tableMoveUpArgs.CurrentRow) + 1;
                        if (oldIndex == tableMovedIndex)
                        {
                            oldIndex = oldIndex + 1;
                        }
                        else if (oldIndex == tableMovedIndex + 1)
                        {
                            oldIndex = oldIndex - 1;
                        }
                    }
                    //表格下移
                    else if (args != null && UpdateSource.TableMoveDownParam == args.Source)
                    {
                        TableMoveDownArgs tableMoveDowmArgs = args as TableMoveDownArgs;
                        // Here the swap is with the row above: with the row at index 2,
                        // tableMovedIndex is 3, so the values 2 and 3 trade places.
                        int tableMovedIndex = table.RowParams.IndexOf(tableMoveDowmArgs.CurrentRow) + 1;
                        if (oldIndex == tableMovedIndex - 1)
                        {
                            oldIndex = oldIndex + 1;
                        }
                        else if (oldIndex == tableMovedIndex)
                        {
                            oldIndex = oldIndex - 1;
                        }
                    }
                    // A number no longer in the range, such as a row left out of filterDic or a
                    // position past the table's end, falls back to the dictionary's first key.
                    // Both dictionaries here are filled with the None entry first.
                    if (!valueDic.ContainsKey(oldIndex.ToString()))
                    {
                        oldIndex = int.Parse(valueDic.FirstOrDefault().Key);
                    }
                    paramBase.Value = oldIndex.ToString();
                }
            }
        }
    }
}
