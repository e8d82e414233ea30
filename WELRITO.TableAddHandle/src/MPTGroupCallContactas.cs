/*
 * Fills in group call IDs for rows being added to block 724 when ID parameter 2974 uses the
 * MPT1343 dial rule; under any other rule the rows stay as the base class built them. Parameter
 * 2994 selects the mode. "1" numbers rows one after another from the template's own ID through
 * MPTCallHelp, and any other value asks QueryMPT1343Scheme for IDs inside the configured scheme.
 * Both modes collect the IDs already in the table plus the template's ID, start assigning at row
 * 1, and add each new ID to that list so that no two new rows share an ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data.DialService;
using WELRITO.Special;

namespace WELRITO.TableAddHandle
{
    class MPTGroupCallContactas : TableRowAddHandleBase
    {
        /// <summary>
        /// 组呼ID 参数标识
        /// </summary>
        private const int GroupCallId = 2974;

        /// <summary>
        /// 是否忽略1327规则 参数标识
        /// </summary>
        private const int _ignoreSchemeParamId = 2994;

        /// <summary>
        /// 组呼块ID
        /// </summary>
        private const int GroupCallBlockId = 724;

        /// <summary>
        /// 组呼相关表格自动生成流水号策略
        /// </summary>
        public MPTGroupCallContactas()
        {
            BlockId = GroupCallBlockId;
        }

        /// <summary>
        /// 重写参数赋值规则
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override List<RowItemParam> GetNewTableRowData(TemplateBase template, int blockId, int count)
        {
            // The base rows are built first. The dial rule is then read from the ID parameter of
            // the block table's data template, not from the new rows.
            var newRows = base.GetNewTableRowData(template, blockId, count);
            var _dialRule = DialBaseHelper.GetDialBase(BlockDataFactory.Instance.FindBlockData(GroupCallBlockId, template).Table.DataTemplate.GetParamByParamId(GroupCallId).DialRuleType);

            if (_dialRule is CPSXDial)
            {
                return newRows;
            }
            else if (_dialRule is MPT1343Dial)
            {
                CreatMPT1343Rows(newRows, template, count);
            }

            return newRows;
        }

        private void CreatMPT1343Rows(List<RowItemParam> GroupRows, TemplateBase template, int count)
        {
            // Only the exact string "1" selects sequential numbering; any other value, including
            // an empty one, keeps the scheme.
            if (template.GetParamBase(_ignoreSchemeParamId).Value.Equals("1"))
            {
                IgnoreScheme(GroupRows, template, count);
            }
            else
            {
                InitiatesScheme(GroupRows, template, count);
            }
        }

        #region  
        /// <summary>
        /// 保留1343 调度机规则
        /// </summary>
        /// <param name="AddRows"></param>
        /// <param name="template"></param>
        /// <param name="count"></param>
        private void InitiatesScheme(List<RowItemParam> AddRows, TemplateBase template, int count)
        {
            var blockData = BlockDataFactory.Instance.FindBlockData(GroupCallBlockId, template);
            // Returns without changes when the block or its table is missing, leaving the base
            // rows as built.
            if (blockData == null || blockData.Table == null) return;

            List<string> existedCollection;
            var firstID = BlockDataFactory.Instance.FindBlockData(GroupCallBlockId, template).Table.DataTemplate.GetParamByParamId(GroupCallId);

            // The existing IDs plus the template's ID form the used set. It grows with each ID
            // handed out, so later rows skip those IDs.
            existedCollection = blockData.Table.RowParams.Select(x => x.GetParamByParamId(GroupCallId).UiValue).ToList();
            existedCollection.Add(firstID.UiValue);

            // nps and schemeRows are fetched once for the template's type and value, then passed
            // unchanged to every search below.
            List<string> nps = QueryMPT1343Scheme.Instance.GetNps(firstID.DialIdType, firstID.UiValue);

            Dictionary<string, string> schemeRows = QueryMPT1343Scheme.Instance.GetSchemeRowFns(firstID.DialIdType, firstID.UiValue);

            // npIndex points into nps at the prefix of the last ID handed out, beginning at the
            // first entry, so each search continues from where the previous one ended.
            var npIndex = 0;
            // Row 0 is not touched in this mode and keeps its base value.
            for (int i = 1; i < AddRows.Count; i++)
            {
                var newUIvalue = string.Empty;
                var item = AddRows[i].GetParamByParamId(GroupCallId);

                newUIvalue = QueryMPT1343Scheme.Instance.GetUsableID_In1343scheme(existedCollection, firstID.UiValue, npIndex, item.DialIdType, nps, schemeRows);

                // When the scheme has no free ID, the row keeps its base value and nothing is
                // added to the used set.
                if (!string.IsNullOrEmpty(newUIvalue))
                {

                    // The new ID's first three characters locate its NP in nps for the next row's
                    // search.
                    npIndex = nps.IndexOf(newUIvalue.Substring(0, 3));
                    item.SetUIValue(newUIvalue);
                    existedCollection.Add(newUIvalue);
                }
            }
        }

        /// <summary>
        /// 忽略1343规则
        /// </summary>
        /// <param name="PrivateRows"></param>
        /// <param name="template"></param>
        /// <param name="count"></param>
        private void IgnoreScheme(List<RowItemParam> PrivateRows, TemplateBase template, int count)
        {
            var table = BlockDataFactory.Instance.FindBlockData(GroupCallBlockId, template).Table;
            var firstID = table.DataTemplate.GetParamByParamId(GroupCallId);

            var existedCollection = table.RowParams.Select(x => x.GetParamByParamId(GroupCallId).UiValue).ToList();

            existedCollection.Add(firstID.UiValue);
            // Row 0 gets the template's ID whenever at least one row was requested.
            if (count >= 1)
            {
                PrivateRows[0].GetParamByParamId(GroupCallId).SetUIValue(firstID.UiValue);

            }
            //存在第一行
            if (firstID.UiValue.Length == 9)
            {
                int currentFn = int.Parse(firstID.UiValue.Substring(3, 4));
                int endFN = 6050;

                var currentGn = int.Parse(firstID.UiValue.Substring(7, 2));
                int endGN = 99;

                for (int i = 1; i < PrivateRows.Count; i++)
                {
                    var item = PrivateRows[i].GetParamByParamId(GroupCallId);

                    var newUiValue = MPTCallHelp.Instance.FindAvaliableID1343(firstID,
                                                                              currentFn,
                                                                              currentGn,
                                                                              endFN,
                                                                              endGN,
                                                                              existedCollection);
                    // Each new ID becomes the next start, so the search resumes just after it
                    // instead of rescanning from the template. If no free ID is found, the empty
                    // result makes Substring throw here.
                    currentFn = int.Parse(newUiValue.Substring(3, 4));
                    currentGn = int.Parse(newUiValue.Substring(7, 2));

                    existedCollection.Add(newUiValue);

                    item.SetUIValue(newUiValue);
                }
            }
            else if (firstID.UiValue.Length == 10)
            {
                int currentFn = int.Parse(firstID.UiValue.Substring(3, 4));
                int endFN = 6050;


                var currentGn = int.Parse(firstID.UiValue.Substring(7, 3));
                int endGN = 999;

                for (int i = 1; i < PrivateRows.Count; i++)
                {
                    var item = PrivateRows[i].GetParamByParamId(GroupCallId);

                    var newUiValue = MPTCallHelp.Instance.FindAvaliableID1343(firstID,
                                                                              currentFn,
                                                                              currentGn,
                                                                              endFN,
                                                                              endGN,
                                                                              existedCollection);

                    currentFn = int.Parse(newUiValue.Substring(3, 4));
                    currentGn = int.Parse(newUiValue.Substring(7, 3));
                    existedCollection.Add(newUiValue);

                    item.SetUIValue(newUiValue);
                }
            }
            else if (firstID.UiValue.Length == 7)
            {
                int currentNP = int.Parse(firstID.UiValue.Substring(0, 3));
                int currentUN = int.Parse(firstID.UiValue.Substring(3, 4));
                for (int i = 1; i < PrivateRows.Count; i++)
                {
                    var item = PrivateRows[i].GetParamByParamId(GroupCallId);

                    var newUiValue = MPTCallHelp.Instance.FindAvaliableID1327(currentNP, currentUN, existedCollection);
                    currentNP = int.Parse(newUiValue.Substring(0, 3));
                    currentUN = int.Parse(newUiValue.Substring(3, 4));
                    existedCollection.Add(newUiValue);

                    item.SetUIValue(newUiValue);
                }
            }
        }

        /// <summary>
        /// 得到调度机呼叫号码
        /// </summary>
        /// <param name="Existed_DispatchingIDs"></param>
        /// <param name="startNP"></param>
        /// <returns></returns>
        private string GetAvailableDispatchingID(List<string> Existed_DispatchingIDs, int startNP = 0)
        {
            if (startNP == 0)
            {
                startNP = 200;
            }
            int startUN = 8170;

            var id = string.Empty;
            for (int np = startNP; np <= 327; np++)
            {
                for (int un = startUN; un <= 8180; un++)
                {
                    var candidate = np.ToString().PadLeft(3, '0') + un.ToString().PadLeft(4, '0');

                    if (!Existed_DispatchingIDs.Contains(candidate))
                    {
                        id = candidate;
                        return id;
                    }
                }
            }
            if (string.IsNullOrEmpty(id))
            {
                for (int np = 200; np <= 327; np++)
                {
                    for (int un = 8170; un <= 8180; un++)
                    {
                        var candidate = np.ToString().PadLeft(3, '0') + un.ToString().PadLeft(4, '0');

                        if (!Existed_DispatchingIDs.Contains(candidate))
                        {
                            return candidate;
                        }
                    }
                }
            }
            return id;
        }
        #endregion
    }
}
