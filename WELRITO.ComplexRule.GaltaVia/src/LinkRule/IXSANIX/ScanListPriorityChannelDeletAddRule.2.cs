/*
 * Keeps the two priority-channel choices of every scan-list table in step with that table's own
 * rows, for one linkage rule of the IXSANIX product. AppliedPassivityBlockRule picks a path from
 * the update source: initialization when args is null, row or table deletion, row or batch-row
 * addition, a new table, or a manual change to a priority channel. Each path calls one helper per
 * affected table. Every helper builds the same option list: fixed keys "0" and "65535", then keys
 * "1", "2", … for that table's rows. It then removes from each channel whatever the other channel
 * holds, and hands the lists to the params with SetRange. The entry method returns null on every
 * path, and all changes are made in place on the params.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService.PVTableInfo;
using WELRITO.Special.IXSANIX;
using NPOI.SS.Formula.Functions;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 扫描列表内信道对比优先信道逻辑
    /// 
    /// 主动：
    ///     扫描列表（RptChanList）
    /// 被动：
    ///     优先信道1（PriorityChannel1）
    ///     优先信道2（PriorityChannel2）
    /// </summary>
    [Export(typeof(ComlpexRuleBase))]
    public class ScanListPriorityChannelDeletAddRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取产品类型。具体看<see cref="LinkProductType"/>
        /// 
        /// 其中：
        /// NO 代表 不区分产品
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 获取联动类型。
        /// 
        /// 范围： 2000-3000
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2034;
        }

        /// <summary>
        /// 当主动方有更新时，需要对被动方进行规则判断及执行的代码。
        /// 具体实现即可。函数返回一组(0个或多个)被影响的域集合。
        /// </summary>
        /// <param name="initiativeParamBases">产发动方参数集，即主动参数集</param>
        /// <param name="passivityBlockDatas">被动方域集合，如业务逻辑操作，则被动方为0或1个域；如联动规则执行到此，则为所有联动相关的被动方的域</param>
        /// <param name="relation">联动规则，由界面传入</param>
        /// <param name="args">主动方参数集改变的参数，在业务逻辑中执行的相关操作,具体见：<see cref="BaseSourceArgs"/></param>
        /// <param name="template">整个当前修改模版</param>
        /// <returns>被影响的域集合</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // template defaults to null, so a call that passes no template does nothing at all.
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || template == null)
            {
                return null;
            }

            // A null args is let through on purpose, because the initialization branch below is
            // chosen by args being null. Any source outside these six ends the rule here.
            if (args != null && args.Source != UpdateSource.AddRow
                && args.Source != UpdateSource.DeleteRow
                && args.Source != UpdateSource.BatchAddRow
                && args.Source != UpdateSource.BatchDeleteRow
                && args.Source != UpdateSource.AddTable
                && args.Source != UpdateSource.ValueChanged)
            {
                return null;
            }

            // Params are found by their Index in the relation, not by id. The two initiative
            // params give the channel-list and contact-list block ids, used only to filter
            // deletions. passparam1 gives the block id of the scan-list block whose tables carry
            // the priority params.
            var initparam1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListChannelNameBlockId);
            var initparam2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListContactNameBlockId);
            var passparam1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListName);

            // Each entry of Table2D.TableParams is one scan-list table, and its two priority
            // channel params live in that table's AttachedData.
            var block = BlockDataFactory.Instance.FindBlockData(passparam1.BlockId, template, false);
            var tables = block.Table2D.TableParams.ToList();
            var pp4 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1CurrentScanList);
            var pp5 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2CurrentScanList);
            // These texts are shown for the fixed keys "0" and "65535" in every option list this
            // rule builds.
            string noneKey = LanguagePackage.FindKey("None");
            string currentKey = LanguagePackage.FindKey("CurrentChanel");

            if (tables == null)
            {
                return null;
            }

            // 初始化时的处理
            if (args == null)
            {
                // The block's attached-data template is given only the two fixed options. Each
                // existing table then gets a list built from its own rows in InitialSetRange.
                var tablePriorityChannel1dic = new Dictionary<string, string>();
                var tablePriorityChannel2dic = new Dictionary<string, string>();
                tablePriorityChannel1dic.Add("0", noneKey);
                tablePriorityChannel2dic.Add("0", noneKey);
                tablePriorityChannel1dic.Add("65535", currentKey);
                tablePriorityChannel2dic.Add("65535", currentKey);

                var param1Init = block.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int) ScanListCommon.PassivityParamIndex.PriorityChannel1).ParamId);
                var param2Init = block.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int) ScanListCommon.PassivityParamIndex.PriorityChannel2).ParamId);

                param1Init.SetRange(tablePriorityChannel1dic, true);
                param2Init.SetRange(tablePriorityChannel2dic, true);
                // New dictionaries are made for each table because every helper starts with
                // Add("0") and Add("65535"). Passing a filled dictionary a second time would throw
                // on the duplicate key.
                foreach (var table in tables)
                {
                    var PriorityChannel1dic = new Dictionary<string, string>();
                    var PriorityChannel2dic = new Dictionary<string, string>();
                    InitialSetRange(table, PriorityChannel1dic, PriorityChannel2dic, relation, template);
                }
                return null;
            }

            // 删除行或批量删除行
            if (args.Source == UpdateSource.DeleteRow
                || args.Source == UpdateSource.BatchDeleteRow)
            {
                // A deletion in the channel-list block, the contact-list block or the scan-list
                // block itself is enough to recheck the priorities. A deletion anywhere else ends
                // the rule.
                if (args.Source == UpdateSource.DeleteRow)
                {
                    var temp = args as DeleteRowArgs;
                    if (temp.GetBlockId() != initparam1.BlockId && temp.GetBlockId() != initparam2.BlockId && temp.GetBlockId() != passparam1.BlockId)
                    {
                        return null;
                    }
                }
                if (args.Source == UpdateSource.BatchDeleteRow)
                {
                    var temp = args as BatchDeleteRowArgs;
                    if (temp.CurrentTable.BlockID != initparam1.BlockId && temp.CurrentTable.BlockID != initparam2.BlockId && temp.CurrentTable.BlockID != passparam1.BlockId)
                    {
                        return null;
                    }
                }

                // All tables are rechecked, not just one. Option keys are row positions, so
                // removing a row moves the keys of the rows after it, and DeleteSetPriorityRange
                // finds each stored choice again by its display text.
                foreach (var table in tables)
                {
                    var tablePriorityChannel1dic = new Dictionary<string, string>();
                    var tablePriorityChannel2dic = new Dictionary<string, string>();
                    DeleteSetPriorityRange(table, tablePriorityChannel1dic, tablePriorityChannel2dic, relation, template);
                }
            }
            else if (args.Source == UpdateSource.AddRow
                     || args.Source == UpdateSource.BatchAddRow)
            {
                var tablePriorityChannel1dic = new Dictionary<string, string>();
                var tablePriorityChannel2dic = new Dictionary<string, string>();

                // Additions count only when they land in the scan-list block, and only the table
                // that received the row is rebuilt.
                if (args.Source == UpdateSource.AddRow)
                {
                    var temp = args as AddRowArgs;
                    if (temp == null || temp.GetBlockId() != passparam1.BlockId)
                    {
                        return null;
                    }
                    AddSetPriorityRange(temp.CurrentTable, tablePriorityChannel1dic, tablePriorityChannel2dic, relation, template);
                }
                else if (args.Source == UpdateSource.BatchAddRow)
                {
                    var temp = args as BatchAddRowArgs;
                    if (temp == null || temp.GetBlockId() != passparam1.BlockId)
                    {
                        return null;
                    }
                    AddSetPriorityRange(temp.CurrentTable, tablePriorityChannel1dic, tablePriorityChannel2dic, relation, template);
                }
            }
            else if (args.Source == UpdateSource.AddTable)
            {
                // A new table starts with both priorities at "0", and CanUpdateRow is set to
                // false. With both values at "0", AddSetPriorityRange skips its realignment steps
                // and only builds the two option lists.
                var temp = args as AddTableArgs;

                if (temp == null || temp.GetBlockId() != passparam1.BlockId)
                {
                    return null;
                }
                var tablePriorityChannel1dic = new Dictionary<string, string>();
                var tablePriorityChannel2dic = new Dictionary<string, string>();

                // 新增使用0，不允许更改
                var param1 = temp.AddTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1).ParamId);
                var param2 = temp.AddTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2).ParamId);
                param1.Value = "0";
                param2.Value = "0";
                temp.AddTable.CanUpdateRow = false;
                AddSetPriorityRange(temp.AddTable, tablePriorityChannel1dic, tablePriorityChannel2dic, relation, template);
            }
            else if (args.Source == UpdateSource.ValueChanged)
            {
                // The dictionaries are made once outside the loop. This works because the break
                // below ensures ChangeSetRange fills them at most once.
                var changedArgs = args as ValueChangedArgs;
                if (null == changedArgs)
                    return null;

                var tablePriorityChannel1dic = new Dictionary<string, string>();
                var tablePriorityChannel2dic = new Dictionary<string, string>();

                foreach (var table in tables)
                {
                    var param1List = table.AttachedData;
                    var pb = param1List.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1).ParamId);
                    var param2List = table.AttachedData;
                    var pb1 = param2List.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2).ParamId);

                    // The Id comes from the relation's ParamId, so it matches the priority param
                    // in every table. The UniqueId check is what picks the one table whose param
                    // was actually edited.
                    if (changedArgs.CurrentParamBase.Id == pb.Id && pb.UniqueId == changedArgs.CurrentParamBase.UniqueId)
                    {
                        ChangeSetRange(changedArgs, table, tablePriorityChannel1dic, tablePriorityChannel2dic, relation, template);
                        break;
                    }
                    else if (changedArgs.CurrentParamBase.Id == pb1.Id && pb1.UniqueId == changedArgs.CurrentParamBase.UniqueId)
                    {
                        ChangeSetRange(changedArgs, table, tablePriorityChannel1dic, tablePriorityChannel2dic, relation, template);
                        break;
                    }
                }
                // A change to any param other than a priority channel finds no match in the loop
                // and leaves everything as it was.
                return null;
            }

            // Deletions and additions also end here, so the collection of affected blocks that
            // goes back to the caller is null in every case.
            return null;
        }
        /// <summary>
        /// 初始化设置被动域的规则
        /// </summary>
        private void InitialSetRange(TableParam table,Dictionary<string,string> PriorityChannel1dic,Dictionary<string,string> PriorityChannel2dic,ComplexLink relation,TemplateBase template)
        {
            // InitialSetRange, like AddTable, marks the table with CanUpdateRow set to false
            // before its ranges are built.
            table.CanUpdateRow = false;
            string noneKey = LanguagePackage.FindKey("None");
            string currentKey = LanguagePackage.FindKey("CurrentChanel");
            // Both channels begin with the same two fixed entries. The per-row entries are added
            // after them with keys starting at "1".
            PriorityChannel1dic.Add("0", noneKey);
            PriorityChannel2dic.Add("0", noneKey);
            PriorityChannel1dic.Add("65535", currentKey);
            PriorityChannel2dic.Add("65535", currentKey);

            var pp4 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1CurrentScanList);
            var pp5 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2CurrentScanList);
            var param1Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1).ParamId);
            var param2Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2).ParamId);

            // i counts only the rows that are listed, so a key is a row's position among the
            // listed rows, not its row index. For example, with rows A, B and C where B's
            // scan-list-name value is "65535", the keys are "1" for A and "2" for C.
            int i = 1;
            var pb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListName);
            var pb1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListContactName);
            var rows = table.RowParams.ToList();

            var initiativeParamItem = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListChannelNameBlockId);
            var initiativeBlockDatas = BlockDataFactory.Instance.FindBlockData(initiativeParamItem.BlockId, template, false);
            var rowItem1 = initiativeBlockDatas.Table.RowParams.ToList();
            var initiativeParamItem1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListContactNameBlockId);
            var initiativeBlockDatas1 = BlockDataFactory.Instance.FindBlockData(initiativeParamItem1.BlockId, template, false);
            var rowItem2 = initiativeBlockDatas1.Table.RowParams.ToList();

            foreach (var row in rows)
            {
                // Only InitialSetRange checks VirtualParams before this. The text of the first
                // virtual param is what the user sees for the row, and rows without one get no
                // key.
                if (row.VirtualParams.Any())
                {
                    var List = row.GetVirtualParamList().FirstOrDefault().Value;
                    if (List != null)
                    {
                        var pb3 = row.GetParamByParamId(pb.ParamId);
                        var pb4 = row.GetParamByParamId(pb1.ParamId);
                        // A row whose scan-list-name value is "65535" is skipped and does not use
                        // up a number, so the rows after it keep consecutive keys.
                        if (pb3.Value.Equals("65535"))
                        {
                            continue;
                        }

                        // The two channels get identical keys and texts here. The two lists only
                        // differ after the exclusion steps below.
                        PriorityChannel1dic.Add(i.ToString(), List);
                        PriorityChannel2dic.Add(i.ToString(), List);
                        i++;
                    }
                }
            }

            // Each channel loses the entry the other channel holds, so the two can never pick the
            // same entry. "0" is the only exception. For example, if channel 2 holds "3", key "3"
            // is removed from channel 1's list. If channel 2 holds "65535", channel 1 loses the
            // "65535" entry.
            if (param2Pb.Value != "0")
            {
                PriorityChannel1dic.Remove(param2Pb.Value);
            }
            if (param1Pb.Value != "0")
            {
                PriorityChannel2dic.Remove(param1Pb.Value);
            }
            // The finished dictionaries replace the options of this table's two params. The stored
            // values are not rechecked here, so they are expected to fit the new lists.
            param1Pb.SetRange(PriorityChannel1dic, true);
            param2Pb.SetRange(PriorityChannel2dic, true);
        }
        /// <summary>
        /// 当人为改变优先信道的时候，重新设置两个优先信道的可选范围
        /// </summary>
        private void ChangeSetRange(ValueChangedArgs valueArgs,TableParam table, Dictionary<string, string> PriorityChannel1dic, Dictionary<string, string> PriorityChannel2dic, ComplexLink relation, TemplateBase template)
        {
            // ChangeSetRange rebuilds both lists for the one table whose priority was edited. It
            // uses the same key numbering as InitialSetRange, but without the VirtualParams check.
            string noneKey = LanguagePackage.FindKey("None");
            string currentKey = LanguagePackage.FindKey("CurrentChanel");
            PriorityChannel1dic.Add("0", noneKey);
            PriorityChannel2dic.Add("0", noneKey);
            PriorityChannel1dic.Add("65535", currentKey);
            PriorityChannel2dic.Add("65535", currentKey);

            var param1Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1).ParamId);
            var param2Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2).ParamId);
            var pp4 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1CurrentScanList);
            var pp5 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2CurrentScanList);

            int i = 1;
            var pb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListName);
            var pb1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListContactName);
            var rows = table.RowParams.ToList();
            var initiativeParamItem = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListChannelNameBlockId);
            var initiativeBlockDatas = BlockDataFactory.Instance.FindBlockData(initiativeParamItem.BlockId, template, false);
            var rowItem1 = initiativeBlockDatas.Table.RowParams.ToList();
            var initiativeParamItem1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListContactNameBlockId);
            var initiativeBlockDatas1 = BlockDataFactory.Instance.FindBlockData(initiativeParamItem1.BlockId, template, false);
            var rowItem2 = initiativeBlockDatas1.Table.RowParams.ToList();

            foreach (var row in rows)
            {
                var List = row.GetVirtualParamList().FirstOrDefault().Value;
                if (List != null)
                {
                    var pb3 = row.GetParamByParamId(pb.ParamId);
                    var pb4 = row.GetParamByParamId(pb1.ParamId);
                    if (pb3.Value.Equals("65535"))
                    {
                        continue;
                    }

                    PriorityChannel1dic.Add(i.ToString(), List);
                    PriorityChannel2dic.Add(i.ToString(), List);
                    i++;
                }
            }

            // The edited channel's new value comes from the args, and the other channel's value is
            // read from its param. Either way, each list ends up without the entry chosen by the
            // opposite channel.
            if (valueArgs.CurrentParamBase.Id == param1Pb.Id)
            {
                if (valueArgs.CurrentParamBase.Value != "0")
                {
                    PriorityChannel2dic.Remove(valueArgs.CurrentParamBase.Value);
                }
                if (param2Pb.Value != "0")
                {
                    PriorityChannel1dic.Remove(param2Pb.Value);
                }
            }
            else if (valueArgs.CurrentParamBase.Id == param2Pb.Id)
            {
                if (valueArgs.CurrentParamBase.Value != "0")
                {
                    PriorityChannel1dic.Remove(valueArgs.CurrentParamBase.Value);
                }
                if (param1Pb.Value != "0")
                {
                    PriorityChannel2dic.Remove(param1Pb.Value);
                }
            }
            // The ranges are replaced first, and the current values are written back afterwards
            // through SetRamValue with false.
            param1Pb.SetRange(PriorityChannel1dic, true);
            param2Pb.SetRange(PriorityChannel2dic, true);

            // 不能让被动域的值做更改，被动域的值应该靠主动域来修改
            param1Pb.SetRamValue(param1Pb.Value, false);
            param2Pb.SetRamValue(param2Pb.Value, false);
        }
        /// <summary>
        /// 当添加行或表时，重新设置被动域的可选范围
        /// </summary>
        private void AddSetPriorityRange(TableParam table, Dictionary<string, string> PriorityChannel1dic, Dictionary<string, string> PriorityChannel2dic, ComplexLink relation, TemplateBase template)
        {
            // AddSetPriorityRange runs after rows or a table are added. Adding a row can shift the
            // keys, so the stored keys are moved to match while the lists are rebuilt.
            string noneKey = LanguagePackage.FindKey("None");
            string currentKey = LanguagePackage.FindKey("CurrentChanel");
            PriorityChannel1dic.Add("0", noneKey);
            PriorityChannel2dic.Add("0", noneKey);
            PriorityChannel1dic.Add("65535", currentKey);
            PriorityChannel2dic.Add("65535", currentKey);

            var param1Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1).ParamId);
            var param2Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2).ParamId);
            var pp4 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1CurrentScanList);
            var pp5 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2CurrentScanList);

            int i = 1;
            var pb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListName);
            var pb1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListContactName);
            var rows = table.RowParams.ToList();
            var initiativeParamItem = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListChannelNameBlockId);
            var initiativeBlockDatas = BlockDataFactory.Instance.FindBlockData(initiativeParamItem.BlockId, template, false);
            var rowItem1 = initiativeBlockDatas.Table.RowParams.ToList();
            var initiativeParamItem1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListContactNameBlockId);
            var initiativeBlockDatas1 = BlockDataFactory.Instance.FindBlockData(initiativeParamItem1.BlockId, template, false);
            var rowItem2 = initiativeBlockDatas1.Table.RowParams.ToList();
            foreach (var row in rows)
            {
                var List = row.GetVirtualParamList().FirstOrDefault().Value;
                if (List != null)
                {
                    var pb3 = row.GetParamByParamId(pb.ParamId);
                    var pb4 = row.GetParamByParamId(pb1.ParamId);
                    if (pb3.Value.Equals("65535"))
                    {
                        continue;
                    }
                    PriorityChannel1dic.Add(i.ToString(), List);
                    PriorityChannel2dic.Add(i.ToString(), List);
                    i++;
                }
            }
            // The display texts are captured before any Value is changed below. This keeps the
            // later lookups based on what each channel showed before the rebuild.
            var uiValue = param1Pb.UiValue;
            var uiValue2 = param2Pb.UiValue;

            // The other channel's shown text is looked up in the new list to find its new key. For
            // example, if channel 2 showed row C under key "2" and a row is inserted before C, C
            // is now key "3". Then "3" is removed from channel 1's list and channel 2's Value
            // becomes "3". First() throws if no entry carries that text.
            if (param2Pb.Value != "0")
            {
                var dic = PriorityChannel1dic.Where(q => q.Value.Equals(uiValue2)).Select(x => x.Key).ToList().First();
                PriorityChannel1dic.Remove(dic);
                // The stored key follows the shown channel to its new position.
                param2Pb.Value = dic;
            }
            if (param1Pb.Value != "0")
            {
                // This mirrors the step above for channel 1. Its new key is looked up in channel
                // 2's list, removed from there, and stored back into channel 1.
                var dic = PriorityChannel2dic.Where(q => q.Value.Equals(uiValue)).Select(x => x.Key).ToList().First();
                PriorityChannel2dic.Remove(dic);
                param1Pb.Value = dic;
            }

            param1Pb.SetRange(PriorityChannel1dic, true);
            param2Pb.SetRange(PriorityChannel2dic, true);
        }
        /// <summary>
        /// 当删除行或表被删除了，重新检查被动域设置的值是否合法
        /// </summary>
        private void DeleteSetPriorityRange(TableParam table, Dictionary<string, string> PriorityChannel1dic, Dictionary<string, string> PriorityChannel2dic, ComplexLink relation, TemplateBase template)
        {
            // DeleteSetPriorityRange rebuilds the lists after a deletion. It keeps each stored
            // choice only if its shown text can still be found once in the new list, and otherwise
            // falls back to "0".
            string noneKey = LanguagePackage.FindKey("None");
            string currentKey = LanguagePackage.FindKey("CurrentChanel");
            PriorityChannel1dic.Add("0", noneKey);
            PriorityChannel2dic.Add("0", noneKey);
            PriorityChannel1dic.Add("65535", currentKey);
            PriorityChannel2dic.Add("65535", currentKey);

            var PriorityChannel1Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1).ParamId);
            var PriorityChannel2Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2).ParamId);
            var pp4 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel1CurrentScanList);
            var pp5 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.PriorityChannel2CurrentScanList);

            int i = 1;
            var pb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListName);
            var pb1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.PassivityParamIndex.ScanListContactName);
            var rows = table.RowParams.ToList();
            var initiativeParamItem = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListChannelNameBlockId);
            var initiativeBlockDatas = BlockDataFactory.Instance.FindBlockData(initiativeParamItem.BlockId, template, false);
            var rowItem1 = initiativeBlockDatas.Table.RowParams.ToList();
            var initiativeParamItem1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)ScanListCommon.InitiativeParamIndex.ScanListContactNameBlockId);
            var initiativeBlockDatas1 = BlockDataFactory.Instance.FindBlockData(initiativeParamItem1.BlockId, template, false);
            var rowItem2 = initiativeBlockDatas1.Table.RowParams.ToList();
            foreach (var row in rows)
            {
                var List = row.GetVirtualParamList().FirstOrDefault().Value;
                if (List != null)
                {
                    var pb3 = row.GetParamByParamId(pb.ParamId);
                    var pb4 = row.GetParamByParamId(pb1.ParamId);
                    if (pb3.Value.Equals("65535"))
                    {
                        continue;
                    }
                    PriorityChannel1dic.Add(i.ToString(), List);
                    PriorityChannel2dic.Add(i.ToString(), List);
                    i++;
                }
            }

            // Both lookups run before either list has been trimmed, while the two lists still hold
            // the same entries. So it does not matter that each channel is looked up in the other
            // channel's list.
            var Priority1 = PriorityChannel2dic.Where(q => q.Value.Equals(PriorityChannel1Pb.UiValue)).Select(x => x.Key).ToList();
            var Priority2 = PriorityChannel1dic.Where(q => q.Value.Equals(PriorityChannel2Pb.UiValue)).Select(x => x.Key).ToList();

            // The choice is kept only when exactly one entry carries the shown text. For example,
            // if channel 1 showed row B and B was deleted, nothing matches and the value becomes
            // "0". If channel 1 showed the "None" text, key "0" matches and no entry is removed
            // from channel 2.
            if (Priority1 != null && Priority1.Count == 1)
            {
                PriorityChannel1Pb.Value = Priority1.First().ToString();
                if (!PriorityChannel1Pb.Value.Equals("0"))
                {
                    PriorityChannel2dic.Remove(PriorityChannel1Pb.Value);
                }
            }
            else
            {
                // When the shown text matches no entry, or more than one, the channel is reset to
                // "0" and channel 2 keeps all its options.
                PriorityChannel1Pb.Value = "0";
            }
            if (Priority2 != null && Priority2.Count == 1)
            {
                PriorityChannel2Pb.Value = Priority2.First().ToString();
                if (!PriorityChannel2Pb.Value.Equals("0"))
                {
                    PriorityChannel1dic.Remove(PriorityChannel2Pb.Value);
                }
            }
            else
            {
                PriorityChannel2Pb.Value = "0";
            }
            // The trimmed lists are applied after both values have been settled, so each list
            // reflects the other channel's final value.
            PriorityChannel1Pb.SetRange(PriorityChannel1dic, true);
            PriorityChannel2Pb.SetRange(PriorityChannel2dic, true);
        }
    }
}
