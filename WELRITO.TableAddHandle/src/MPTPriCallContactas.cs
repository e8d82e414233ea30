/*
 * Fills in private call IDs for rows being added to block 723 when ID parameter 2971 uses the
 * MPT1343 dial rule; under other rules the base rows stay unchanged. Parameter 2994 selects the
 * mode. With "0", 9- and 10-character templates get IDs from QueryMPT1343Scheme, and dispatching
 * IDs with UN 8170–8180 fill in once the scheme runs out; 7-character templates get dispatching
 * IDs only. Any other value numbers rows one after another from the template's ID through
 * MPTCallHelp. Every mode starts at row 1 and tracks used IDs (the table's plus the template's) in
 * a single list that grows with each ID handed out.
 */
using System.Collections.Generic;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using System.Linq;
using System;
using WELRITO.Data.DialService;
using WELRITO.Data;
using WELRITO.Special;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 在添加专线时为其普通呼叫设置对象
    /// </summary>
    class MPTPriCallContactas : TableRowAddHandleBase
    {
        /// <summary>
        /// 专线呼叫ID 参数标识
        /// </summary>
        private const int PrivateCallId = 2971;
        /// <summary>
        /// 是否忽略1327规则 参数标识
        /// </summary>
        private const int _ignoreSchemeParamId = 2994;

        /// <summary>
        /// 专线呼叫块ID
        /// </summary>
        private const int PrivateCallBlockId = 723;

        /// <summary>
        /// 1347专线表格自动生成流水号策略
        /// </summary>
        public MPTPriCallContactas()
        {
            BlockId = PrivateCallBlockId;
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
            // Same flow as in MPTGroupCallContactas: the rule comes from the block table's data
            // template, and only MPT1343Dial triggers renumbering.
            var newRows = base.GetNewTableRowData(template, blockId, count);
            var _dialRule = DialBaseHelper.GetDialBase(BlockDataFactory.Instance.FindBlockData(PrivateCallBlockId, template).Table.DataTemplate.GetParamByParamId(PrivateCallId).DialRuleType);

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

        private void CreatMPT1343Rows(List<RowItemParam> PrivateRows, TemplateBase template, int count)
        {
            // Here only "0" keeps the scheme and every other value selects sequential numbering.
            // This is the reverse of the group handler, which needs "1" to leave the scheme.
            if (template.GetParamBase(_ignoreSchemeParamId).Value.Equals("0"))
            {
                InitiatesScheme(PrivateRows, template, count);
            }
            else
            {
                IgnoreScheme(PrivateRows, template, count);
            }
        }

        #region  保留1327 调度机规则
        /// <summary>
        /// 忽略1327规则
        /// </summary>
        /// <param name="PrivateRows"></param>
        /// <param name="template"></param>
        /// <param name="count"></param>
        private void IgnoreScheme(List<RowItemParam> PrivateRows, TemplateBase template, int count)
        {
            var table = BlockDataFactory.Instance.FindBlockData(PrivateCallBlockId, template).Table;
            var firstID = table.DataTemplate.GetParamByParamId(PrivateCallId);

            var existedCollection = table.RowParams.Select(x => x.GetParamByParamId(PrivateCallId).UiValue).ToList();

            existedCollection.Add(firstID.UiValue);
            // Row 0 takes the template's ID when at least one row was requested.
            if (count >= 1)
            {
                PrivateRows[0].GetParamByParamId(PrivateCallId).SetUIValue(firstID.UiValue);
            }

            //存在第一行
            if (firstID.UiValue.Length == 9)
            {
                int currentFn = int.Parse(firstID.UiValue.Substring(3, 4));
                int endFN = 6050;

                var currentGn = int.Parse(firstID.UiValue.Substring(7, 2));
                int endGN = 89;

                for (int i = 1; i < PrivateRows.Count; i++)
                {
                    var item = PrivateRows[i].GetParamByParamId(PrivateCallId);

                    var newUiValue = MPTCallHelp.Instance.FindAvaliableID1343(firstID,
                                                                              currentFn,
                                                                              currentGn,
                                                                              endFN,
                                                                              endGN,
                                                                              existedCollection);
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
                int endGN = 899;

                for (int i = 1; i < PrivateRows.Count; i++)
                {
                    var item = PrivateRows[i].GetParamByParamId(PrivateCallId);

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
                if (int.Parse(firstID.UiValue.Substring(0, 3)) <= 127 && int.Parse(firstID.UiValue.Substring(0, 3)) >= 0)
                {
                    int currentNP = int.Parse(firstID.UiValue.Substring(0, 3));
                    int currentUN = int.Parse(firstID.UiValue.Substring(3, 4));
                    for (int i = 1; i < PrivateRows.Count; i++)
                    {
                        var item = PrivateRows[i].GetParamByParamId(PrivateCallId);

                        var newUiValue = MPTCallHelp.Instance.FindAvaliableID1327(currentNP, currentUN, existedCollection);
                        currentNP = int.Parse(newUiValue.Substring(0, 3));
                        currentUN = int.Parse(newUiValue.Substring(3, 4));
                        existedCollection.Add(newUiValue);

                        item.SetUIValue(newUiValue);
                    }
                }
                else if (int.Parse(firstID.UiValue.Substring(0, 3)) <= 327 && int.Parse(firstID.UiValue.Substring(0, 3)) >= 200)
                {
                    int currentNP = int.Parse(firstID.UiValue.Substring(0, 3));
                    int currentUN = int.Parse(firstID.UiValue.Substring(3, 4));
                    for (int i = 1; i < PrivateRows.Count; i++)
                    {
                        var item = PrivateRows[i].GetParamByParamId(PrivateCallId);

                        var newUiValue = GetAvailableDispatchingID(existedCollection, currentNP = 0);
                        currentNP = int.Parse(newUiValue.Substring(0, 3));
                        currentUN = int.Parse(newUiValue.Substring(3, 4));
                        existedCollection.Add(newUiValue);

                        item.SetUIValue(newUiValue);
                    }
                }
                
            }
        }

        /// <summary>
        /// 保留1347 调度机规则
        /// </summary>
        /// <param name="PrivateRows"></param>
        /// <param name="template"></param>
        /// <param name="count"></param>
        private void InitiatesScheme(List<RowItemParam> PrivateRows, TemplateBase template, int count)
        {
            var blockData = BlockDataFactory.Instance.FindBlockData(PrivateCallBlockId, template);
            // Returns without changes when the block or its table is missing.
            if (blockData == null || blockData.Table == null) return;

            List<string> existedCollection;
            var firstID = blockData.Table.DataTemplate.GetParamByParamId(PrivateCallId);

            existedCollection = blockData.Table.RowParams.Select(x => x.GetParamByParamId(PrivateCallId).UiValue).ToList();
            existedCollection.Add(firstID.UiValue);

            // 9- and 10-character templates try the scheme first.
            if (firstID.UiValue.Length == 9 || firstID.UiValue.Length == 10)
            {
                // startNP is where the dispatching fallback begins. After its first use it follows
                // the NP of the last dispatching ID handed out.
                int startNP = 200;
                List<string> nps = QueryMPT1343Scheme.Instance.GetNps(firstID.DialIdType, firstID.UiValue);

                Dictionary<string, string> schemeRows = QueryMPT1343Scheme.Instance.GetSchemeRowFns(firstID.DialIdType, firstID.UiValue);

                // boolean stays true while the scheme keeps producing IDs. The first empty result
                // sets it to false, and from then on every remaining row skips the scheme and
                // takes a dispatching ID.
                var boolean = true;
               
                var npIndex = 0;
                for (int i = 1; i < PrivateRows.Count; i++)
                {
                    var newUIvalue = string.Empty;
                    var item = PrivateRows[i].GetParamByParamId(PrivateCallId);

                    if (boolean)
                    {
                        // The type passed here is always Private rather than read from the row's
                        // parameter.
                        newUIvalue = QueryMPT1343Scheme.Instance.GetUsableID_In1343scheme(existedCollection, firstID.UiValue, npIndex, DialIdType.Private, nps, schemeRows);
                    }

                    if (!string.IsNullOrEmpty(newUIvalue))
                    {

                        // The new ID's first three characters locate its NP in nps, so the next
                        // scheme search starts there.
                        npIndex = nps.IndexOf(newUIvalue.Substring(0, 3));
                        item.SetUIValue(newUIvalue);
                        existedCollection.Add(newUIvalue);
                        boolean = true;
                    }
                    else
                    {
                        // Fallback: takes the first free UN 8170–8180 from startNP upward. For
                        // example, with "2008170" already used and startNP 200, it returns
                        // "2008171".
                        var uiValue = GetAvailableDispatchingID(existedCollection, startNP);
                        item.SetUIValue(uiValue);
                        existedCollection.Add(uiValue);
                        startNP = int.Parse(uiValue.Substring(0, 3));


                        boolean = false;
                    }
                }
            }
            else if (firstID.UiValue.Length == 7)
            {
                // Each search starts at the NP of the previous ID, beginning with the template's
                // NP.
                var currentNP = int.Parse(firstID.UiValue.Substring(0, 3));
                existedCollection.Add(firstID.UiValue);    //第一个不用修改，但是后面的需要得到这个值
                for (int i = 1; i < PrivateRows.Count; i++)
                {
                    var item = PrivateRows[i].GetParamByParamId(PrivateCallId);
                    var newUiValue = GetAvailableDispatchingID(existedCollection, currentNP);
                    item.SetUIValue(newUiValue);
                    existedCollection.Add(newUiValue);
                    currentNP = int.Parse(newUiValue.Substring(0, 3));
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
            // A startNP of 0 means no start was given, and the search begins at NP 200.
            if (startNP == 0)
            {
                startNP = 200;
            }
            int startUN = 8170;
            
            var id = string.Empty;
            // The first pass runs NP from startNP to 327 and tries UN 8170–8180 within each NP, 11
            // candidates per NP, in the 7-character form. For example, NP 210 and UN 8175 give
            // "2108175". A startNP above 327 skips this pass.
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
            // The second pass starts from NP 200 and reaches the NPs below startNP. When neither
            // pass finds a free ID, the empty string is returned.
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
