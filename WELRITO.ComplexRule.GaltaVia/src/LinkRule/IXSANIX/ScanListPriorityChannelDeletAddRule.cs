/*
 * Keeps the choice lists of two priority-channel parameters, attached to each table of a scan-list
 * block, in step with that table's rows and with each other. AppliedPassivityBlockRule picks a
 * path by update source: a null args seeds every table, row deletions rebuild every table, row or
 * table additions rebuild only the affected table, and a value change rebuilds the table that owns
 * the edited parameter. Each path ends in one of four helpers that share one core. Both lists
 * start with key "0" (None) and "65535" (current channel), then each listed row is numbered 1, 2,
 * 3 ... under its display label, and each list drops the entry the other parameter holds so the
 * two cannot pick the same row. The helpers differ in how they carry the stored selections across
 * the rebuild, and the entry method returns null on every path, so all its effects land on the
 * parameters it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Parameter roles come from the relation by Index. Initiative 0 and 2 name two more blocks
    /// whose row deletions also count. Passive 0 names the scan-list block and the row parameter
    /// checked against "65535". Passive 2 and 3 are the two priority-channel parameters attached to
    /// each table.
    /// </summary>
    public class ScanListPriorityChannelDeletAddRule : ComlpexRuleBase
    {
        #region 规则实现类型

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.EN;
        }

        public override int GetLinkType()
        {
            return 2034;
        }

        #endregion

        #region 被动块主入口规则

        /// <summary>
        /// 被动块规则
        /// 添加/删除扫描信道时更新扫描优先级接收/发射信道的可供选择值列表
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing template also exits here, since every block lookup below resolves through
            // it.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null|| template == null)
            {
                return null;
            }

           //参数判断验证            
            if (args != null)
            {
                // A null args is the initialization call and passes through. Any non-null source
                // other than row or table add, row delete or value change leaves the lists
                // untouched.
                if (args.Source != UpdateSource.DeleteRow && args.Source != UpdateSource.BatchDeleteRow
             && args.Source != UpdateSource.AddRow && args.Source != UpdateSource.BatchAddRow && args.Source != UpdateSource.AddTable && args.Source != UpdateSource.ValueChanged)
                {
                    return null;
                }
            }

            // Initiative params 0 and 2 are read only for their block ids, which filter the delete
            // events below.
            var initScanListBankNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            var initScanListNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            // passScanListDataPrio is a block id compared with the block of each incoming event.
            // FirstOrDefault(...).BlockId expects the relation to define passive index 0.
            var passScanListDataPrio = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(passScanListDataPrio, template, false);

            // Each entry of Table2D.TableParams is one table with its own pair of priority-channel
            // params, so most paths work table by table.
            var table = blockData.Table2D.TableParams.ToList();

            var ListParamBases = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);

            var ListBanksParamBases = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5);

            // Localized labels of the two fixed entries that every list starts with.
            var noneString = LanguagePackage.FindKey("None");

            var currentChanelStr = LanguagePackage.FindKey("CurrentChanel");

            if (table == null)
            {
                return null;
            }
            
            //初始化

            if (args == null)
            {
               
                var PriorityChannel1dic = new Dictionary<string, string>();

                var PriorityChannel2dic = new Dictionary<string, string>();

                PriorityChannel1dic.Add("0", noneString);

                PriorityChannel2dic.Add("0", noneString);

                PriorityChannel1dic.Add("65535", currentChanelStr);

                PriorityChannel2dic.Add("65535", currentChanelStr);

                // The block-level AttachDataTemplate params get only the two fixed entries. The
                // per-table lists are filled separately in the loop below.
                var muningPcSetPb = blockData.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);

                var muningPsSetPb = blockData.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

                muningPcSetPb.SetRange(PriorityChannel1dic, true);

                muningPsSetPb.SetRange(PriorityChannel2dic, true);

                foreach (var tb in table)
                {    
                    // Fresh dictionaries are needed for each table because the helpers insert with
                    // Dictionary.Add, which throws on a duplicate key such as "0" or "65535".
                    PriorityChannel1dic = new Dictionary<string, string>();

                    PriorityChannel2dic = new Dictionary<string, string>();

                    InitialSetRange(tb, PriorityChannel1dic, PriorityChannel2dic, relation, template);
                }

                return null;
            }

            //删除扫描信道
            if (args.Source == UpdateSource.DeleteRow || args.Source == UpdateSource.BatchDeleteRow)
            {
                if (args.Source == UpdateSource.DeleteRow)
                {
                    DeleteRowArgs deleteArgs = args as DeleteRowArgs;
                    // A deletion in any of the three blocks rebuilds every table's lists, while
                    // the additions below rebuild only the table that received the row.
                    if (deleteArgs.GetBlockId() != initScanListBankNumPram.BlockId && deleteArgs.GetBlockId() != initScanListNumPram.BlockId && deleteArgs.GetBlockId() != passScanListDataPrio)
                    {
                        return null;
                    }
                }
                if (args.Source == UpdateSource.BatchDeleteRow)
                {
                    BatchDeleteRowArgs deleteArgs = args as BatchDeleteRowArgs;
                    if (deleteArgs.CurrentTable.BlockID != initScanListBankNumPram.BlockId && deleteArgs.CurrentTable.BlockID != initScanListNumPram.BlockId && deleteArgs.CurrentTable.BlockID != passScanListDataPrio)
                    {
                        return null;
                    }
                }
                
                // DeleteSetPriorityRange finds each stored selection again by its label, so a
                // selection whose row was deleted falls back to "0".
                foreach (var tb in table)
                {
                    var PriorityChannel1dic = new Dictionary<string, string>();

                    var PriorityChannel2dic = new Dictionary<string, string>();
                    
                    DeleteSetPriorityRange(tb, PriorityChannel1dic, PriorityChannel2dic, relation, template);

                }

            }

            //添加扫描信道
            else if (args.Source == UpdateSource.AddRow || args.Source == UpdateSource.BatchAddRow)
            {
                var PriorityChannel1dic = new Dictionary<string, string>();

                var PriorityChannel2dic = new Dictionary<string, string>();

                if (args.Source == UpdateSource.AddRow)
                {
                    AddRowArgs addArgs = args as AddRowArgs;

                    // Additions are handled only for the scan-list block itself, and only the
                    // table that got the new row is rebuilt.
                    if (addArgs == null || addArgs.GetBlockId() != passScanListDataPrio)
                    {
                        return null;
                    }

                    var currTable = addArgs.CurrentTable;

                    AddSetPriorityRange(currTable, PriorityChannel1dic, PriorityChannel2dic, relation, template);
                }
                else if (args.Source == UpdateSource.BatchAddRow)
                {
                    BatchAddRowArgs addArgs = args as BatchAddRowArgs;

                    if (addArgs == null || addArgs.GetBlockId() != passScanListDataPrio)
                    {
                        return null;
                    }

                    var currTable = addArgs.CurrentTable;

                    AddSetPriorityRange(currTable, PriorityChannel1dic, PriorityChannel2dic, relation, template);
                }

            }

            else if (args.Source == UpdateSource.AddTable)
            {
                 AddTableArgs addArgs = args as AddTableArgs;

                 // Only a table added to the scan-list block is handled. Any other AddTableArgs or
                 // a failed cast is ignored.
                 if (addArgs == null || addArgs.GetBlockId() != passScanListDataPrio)
                 {
                     return null;
                 }

                 var PriorityChannel1dic = new Dictionary<string, string>();

                 var PriorityChannel2dic = new Dictionary<string, string>();

                 var muningPc = addArgs.AddTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);

                 var muningPs = addArgs.AddTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

                 // A new table starts with both priority channels at "0" (None), so
                 // AddSetPriorityRange skips its relabel step for this table.
                 muningPc.Value = "0";
                 
                 muningPs.Value = "0";

                 // The new table gets CanUpdateRow = false, as InitialSetRange sets for existing
                 // tables.
                 addArgs.AddTable.CanUpdateRow = false;

                AddSetPriorityRange(addArgs.AddTable, PriorityChannel1dic, PriorityChannel2dic, relation, template);
            }

            else if (args.Source == UpdateSource.ValueChanged)
            {
                ValueChangedArgs parArgs = args as ValueChangedArgs;

                // An event with this source whose args are not ValueChangedArgs is ignored.
                if (parArgs == null)
                {
                    return null;
                }

                var PriorityChannel1dic = new Dictionary<string, string>();

                var PriorityChannel2dic = new Dictionary<string, string>();

                //根据修改的ID找到table,再查找两个优先发信道参数，然后重新排列两个发信道下拉框值
                foreach (var tb in table)
                {
                    // The lookup is repeated per table because each table holds its own instances
                    // of the two priority params.
                    var muningPcSetPb = tb.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
                    var muningPsSetPb = tb.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

                    // Every table's params share the same template Id, so UniqueId decides which
                    // table's instance was edited. The loop stops at the first match.
                    if (parArgs.CurrentParamBase.Id == muningPcSetPb.Id && muningPcSetPb.UniqueId == parArgs.CurrentParamBase.UniqueId)
                    {
                        // Only the owning table is rebuilt. An edit to any other param matches no
                        // table and changes nothing.
                        ChangeSetRange(parArgs, tb, PriorityChannel1dic, PriorityChannel2dic, relation, template);
                        break;
                    }
                    else if (parArgs.CurrentParamBase.Id == muningPsSetPb.Id && muningPsSetPb.UniqueId == parArgs.CurrentParamBase.UniqueId)
                    {
                        ChangeSetRange(parArgs, tb, PriorityChannel1dic, PriorityChannel2dic, relation, template);
                        break;
                    }
                }
                
            }

            // Every path returns null. The rule works only through the Value and range changes it
            // makes on the params.
            return null;



        }
        #endregion

        #region 被动块逻辑辅助类      
        /// <summary>
        /// Builds one table's lists on initialization, taking the stored Values of both params as
        /// they are, and marks the table with CanUpdateRow = false.
        /// </summary>
        private void InitialSetRange(TableParam table, Dictionary<string, string> PriorityChannel1dic, Dictionary<string, string> PriorityChannel2dic,ComplexLink relation,TemplateBase template)
        {
            var noneString = LanguagePackage.FindKey("None");

            var currentChanelStr = LanguagePackage.FindKey("CurrentChanel");

            table.CanUpdateRow = false;

            PriorityChannel1dic.Add("0", noneString);

            PriorityChannel2dic.Add("0", noneString);

            // Numbered row entries start at key 1, so they never collide with the fixed "0" key.
            PriorityChannel1dic.Add("65535", currentChanelStr);

            PriorityChannel2dic.Add("65535", currentChanelStr);

           

            var muningPcSetPb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);

            var muningPsSetPb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

            // Keys count only listed rows, so they are positions among listed rows, not row
            // indexes. For example, rows A, B, C with B's index-0 value "65535" give 1 → A and 2 →
            // C.
            var currentNum = 1;

            var PosMuningNum = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            var PosMuningValue = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            var rowList = table.RowParams.ToList();

            var initScanListBankNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            var initScanListNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(initScanListBankNumPram, template, false);

            var herBankList = blockData.Table.RowParams.ToList();

            blockData = BlockDataFactory.Instance.FindBlockData(initScanListNumPram, template, false);

            var herNumList = blockData.Table.RowParams.ToList();

            foreach (var ps in rowList)
            {
                // Only this helper checks VirtualParams.Any() before reading a row's first virtual
                // param.
                if (ps.VirtualParams.Any())
                {
                    // The first virtual param's Value is the label shown in the list. A null label
                    // leaves the row out and does not advance the numbering.
                    var userStr = ps.GetVirtualParamList().FirstOrDefault().Value;

                    if (userStr != null)
                    {
                        var value = ps.GetParamByParamId(PosMuningValue);

                        var isMuning = ps.GetParamByParamId(PosMuningNum);

                        // Rows whose index-0 param holds "65535" get no key.
                        if (!value.Value.Equals("65535"))
                        {
                            PriorityChannel1dic.Add(currentNum.ToString(), userStr);

                            PriorityChannel2dic.Add(currentNum.ToString(), userStr);

                            currentNum++;

                            bool isEqual = userStr.Equals(muningPcSetPb.UiValue);

                            bool isEqual2 = userStr.Equals(muningPsSetPb.UiValue);
                        }
                    }
                }
            }

            // List 1 drops the key channel 2 holds, and list 2 drops the key channel 1 holds. "0"
            // is never removed, so None stays in both, while a held "65535" removes the
            // current-channel entry from the other list. Example: channel 2 at "2" removes 2 → C
            // from channel 1's choices.
            if (muningPsSetPb.Value != "0")
            {
                PriorityChannel1dic.Remove(muningPsSetPb.Value);
            }

            if (muningPcSetPb.Value != "0")
            {
                PriorityChannel2dic.Remove(muningPcSetPb.Value);
            }

            // SetRange receives each dictionary only after both removals are done.
            muningPcSetPb.SetRange(PriorityChannel1dic, true);

            muningPsSetPb.SetRange(PriorityChannel2dic, true);


        }
        /// <summary>
        /// Rebuilds the lists of the table whose priority param was just edited. The edited side's
        /// exclusion uses the new value from the event, and the other side uses the other param's
        /// stored Value.
        /// </summary>
        private void ChangeSetRange(ValueChangedArgs valueArgs, TableParam table, Dictionary<string, string> PriorityChannel1dic, Dictionary<string, string> PriorityChannel2dic, ComplexLink relation, TemplateBase template)
        {
            var noneString = LanguagePackage.FindKey("None");

            var currentChanelStr = LanguagePackage.FindKey("CurrentChanel");

            PriorityChannel1dic.Add("0", noneString);

            PriorityChannel2dic.Add("0", noneString);

            PriorityChannel1dic.Add("65535", currentChanelStr);

            PriorityChannel2dic.Add("65535", currentChanelStr);
        
            var muningPcSetPb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);

            var muningPsSetPb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

            var currentNum = 1;

            var PosMuningNum = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            var PosMuningValue = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            var rowList = table.RowParams.ToList();

            var initScanListBankNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            var initScanListNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(initScanListBankNumPram, template, false);

            var herBankList = blockData.Table.RowParams.ToList();

            blockData = BlockDataFactory.Instance.FindBlockData(initScanListNumPram, template, false);

            var herNumList = blockData.Table.RowParams.ToList();

            foreach (var ps in rowList)
            {
     
                    // Rows are expected to carry at least one virtual param, as this helper has no
                    // VirtualParams.Any() check before reading the first one.
                    var userStr = ps.GetVirtualParamList().FirstOrDefault().Value;

                    if (userStr != null)
                    {
                        var value = ps.GetParamByParamId(PosMuningValue);

                        var isMuning = ps.GetParamByParamId(PosMuningNum);

                        bool isEqual = userStr.Equals(muningPcSetPb.UiValue);

                        bool isEqual2 = userStr.Equals(muningPsSetPb.UiValue);

                        // Same rule as initialization: rows at "65535" are left out and do not
                        // advance the numbering.
                        if (!value.Value.Equals("65535"))
                        {
                            PriorityChannel1dic.Add(currentNum.ToString(), userStr);

                            PriorityChannel2dic.Add(currentNum.ToString(), userStr);

                            currentNum++;
                        }    
                    
                }
            }


            // The branch is chosen by Id alone because the caller has already matched UniqueId.
            // Example: setting channel 1 to "3" removes key 3 from channel 2's list and keeps
            // channel 2's own key out of channel 1's list.
            if (valueArgs.CurrentParamBase.Id == muningPcSetPb.Id)
            {
                if (valueArgs.CurrentParamBase.Value != "0")
                {
                    PriorityChannel2dic.Remove(valueArgs.CurrentParamBase.Value);
                }

                if (muningPsSetPb.Value != "0")
                {
                    PriorityChannel1dic.Remove(muningPsSetPb.Value);
                }
            }

            else if (valueArgs.CurrentParamBase.Id == muningPsSetPb.Id)
            {
                if (valueArgs.CurrentParamBase.Value != "0")
                {
                    PriorityChannel1dic.Remove(valueArgs.CurrentParamBase.Value);
                }

                if (muningPcSetPb.Value != "0")
                {
                    PriorityChannel2dic.Remove(muningPcSetPb.Value);
                }
            }

            // Each list is replaced only after the rebuild and both exclusions are finished.
            muningPcSetPb.SetRange(PriorityChannel1dic, true);

            muningPsSetPb.SetRange(PriorityChannel2dic, true);

            // After the ranges are replaced, each param's own Value is passed back through
            // SetRamValue so it is applied against the new range.
            muningPcSetPb.SetRamValue(muningPcSetPb.Value, false);

            muningPsSetPb.SetRamValue(muningPsSetPb.Value, false);

        }

        /// <summary>
        /// Rebuilds a table after rows are added. Because the numbering shifts, each non-None
        /// selection is found again by its displayed label and its stored key is updated.
        /// </summary>
        private void AddSetPriorityRange(TableParam table, Dictionary<string, string> PriorityChannel1dic, Dictionary<string, string> PriorityChannel2dic, ComplexLink relation, TemplateBase template)
        {
            var noneString = LanguagePackage.FindKey("None");

            var currentChanelStr = LanguagePackage.FindKey("CurrentChanel");

            PriorityChannel1dic.Add("0", noneString);

            PriorityChannel2dic.Add("0", noneString);

            PriorityChannel1dic.Add("65535", currentChanelStr);

            PriorityChannel2dic.Add("65535", currentChanelStr);

            var muningPcSetPb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);

            var muningPsSetPb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

            var currentNum = 1;

            var PosMuningNum = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            var PosMuningValue = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            var rowList = table.RowParams.ToList();

            var initScanListBankNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            var initScanListNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(initScanListBankNumPram, template, false);

            var herBankList = blockData.Table.RowParams.ToList();

            blockData = BlockDataFactory.Instance.FindBlockData(initScanListNumPram, template, false);

            var herNumList = blockData.Table.RowParams.ToList();

            // As in ChangeSetRange, every row is assumed to have a first virtual param supplying
            // its label.
            foreach (var ps in rowList)
            {
                var userStr = ps.GetVirtualParamList().FirstOrDefault().Value;

                if (userStr != null)
                {
                    var value = ps.GetParamByParamId(PosMuningValue);

                    var isMuning = ps.GetParamByParamId(PosMuningNum);

                    if (!value.Value.Equals("65535"))
                    {
                        PriorityChannel1dic.Add(currentNum.ToString(), userStr);

                        PriorityChannel2dic.Add(currentNum.ToString(), userStr);

                        currentNum++;
                    }
                }
            }

            // Both labels are read before either Value is reassigned below.
            var currentMuningPcValue = muningPcSetPb.UiValue;
            var currentMuningPsValue = muningPsSetPb.UiValue;

            if (muningPsSetPb.Value != "0")
            {
                // Example: channel 2 showed "C" under key "3". After a row is inserted ahead of
                // it, C is numbered 4, so key "4" leaves channel 1's list. First() throws when no
                // entry carries the label, so the displayed label must still exist after the
                // rebuild.
                var removeKey1 = PriorityChannel1dic.Where(q => q.Value.Equals(currentMuningPsValue)).Select(x => x.Key).ToList().First();

                PriorityChannel1dic.Remove(removeKey1);
                // The stored key follows the shown channel to its new position.
                muningPsSetPb.Value = removeKey1;
            }

            if (muningPcSetPb.Value != "0")
            {
                // Same relabel for channel 1, whose new key is removed from channel 2's list.
                var removeKey2 = PriorityChannel2dic.Where(q => q.Value.Equals(currentMuningPcValue)).Select(x => x.Key).ToList().First();

                PriorityChannel2dic.Remove(removeKey2);
                muningPcSetPb.Value = removeKey2;
            }

            muningPcSetPb.SetRange(PriorityChannel1dic, true);

            muningPsSetPb.SetRange(PriorityChannel2dic, true);

        }

        /// <summary>
        /// Rebuilds a table after rows are deleted. Each selection is located by its label in the
        /// rebuilt list and reset to "0" when that cannot be done unambiguously.
        /// </summary>
        private void DeleteSetPriorityRange(TableParam table, Dictionary<string, string> PriorityChannel1dic, Dictionary<string, string> PriorityChannel2dic, ComplexLink relation, TemplateBase template)
        {
            var noneString = LanguagePackage.FindKey("None");

            var currentChanelStr = LanguagePackage.FindKey("CurrentChanel");

            PriorityChannel1dic.Add("0", noneString);

            PriorityChannel2dic.Add("0", noneString);

            PriorityChannel1dic.Add("65535", currentChanelStr);

            PriorityChannel2dic.Add("65535", currentChanelStr);
           
            var PriorityChannel1Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);

            var PriorityChannel2Pb = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

            var currentNum = 1;

            var PosMuningNum = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            var PosMuningValue = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            var rowList = table.RowParams.ToList();

            var initScanListBankNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            var initScanListNumPram = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(initScanListBankNumPram, template, false);

            var herBankList = blockData.Table.RowParams.ToList();

            blockData = BlockDataFactory.Instance.FindBlockData(initScanListNumPram, template, false);

            var herNumList = blockData.Table.RowParams.ToList();

            foreach (var ps in rowList)
            {
                var userStr = ps.GetVirtualParamList().FirstOrDefault().Value;

                if (userStr != null)
                {
                    var value = ps.GetParamByParamId(PosMuningValue);

                    var isMuning = ps.GetParamByParamId(PosMuningNum);

                    if (!value.Value.Equals("65535"))
                    {
                        PriorityChannel1dic.Add(currentNum.ToString(), userStr);

                        PriorityChannel2dic.Add(currentNum.ToString(), userStr);

                        currentNum++;
                    }
                }
            }

            // Both dictionaries hold identical keys at this point, so searching list 2 for channel
            // 1's label yields the same keys list 1 would. Both searches run before any removal.
            var removeList1 = PriorityChannel2dic.Where(q => q.Value.Equals(PriorityChannel1Pb.UiValue)).Select(x => x.Key).ToList();

            var removeList2 = PriorityChannel1dic.Where(q => q.Value.Equals(PriorityChannel2Pb.UiValue)).Select(x => x.Key).ToList();

            // Zero matches means the selected row is gone, and more than one means its label is
            // duplicated. Either way channel 1 falls back to None and nothing is removed from list
            // 2.
            if (removeList1 == null || removeList1.Count != 1)
            {
                PriorityChannel1Pb.Value = "0";
            }
            else
            {
                // A channel showing None matches key "0" exactly once, so it takes "0" back,
                // removes nothing, and None stays in both lists.
                PriorityChannel1Pb.Value = removeList1.First().ToString();

                if (!PriorityChannel1Pb.Value.Equals("0"))
                {
                    PriorityChannel2dic.Remove(PriorityChannel1Pb.Value);
                }
            }

            // Mirrors the channel 1 case, with channel 2's key removed from list 1.
            if (removeList2 == null || removeList2.Count != 1)
            {
                PriorityChannel2Pb.Value = "0";
            }
            else
            {
                PriorityChannel2Pb.Value = removeList2.First().ToString();

                if (!PriorityChannel2Pb.Value.Equals("0"))
                {
                    PriorityChannel1dic.Remove(PriorityChannel2Pb.Value);
                }
            }

            // Each param gets its list only after both selections are settled, so neither list
            // offers the key the other channel now holds.
            PriorityChannel1Pb.SetRange(PriorityChannel1dic, true);

            PriorityChannel2Pb.SetRange(PriorityChannel2dic, true);

        }
        #endregion

    }
}
