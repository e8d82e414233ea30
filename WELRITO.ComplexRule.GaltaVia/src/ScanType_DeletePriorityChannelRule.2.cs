/*
 * Removes channel rows from one scan list table after a user edits its scan type or its
 * designatedCHChTypeId parameter, then rebuilds the choice lists of that table's two priority
 * channel selectors from the rows that remain. When called without change arguments, it only sets
 * the Enable flags of those selectors across the tables of the block, through
 * SetPriorityChannelEnable. Every parameter id is found by its Index in the relation's initiative
 * and passivity collections, and all three methods use the same index meanings.
 * AppliedPassivityParamRule returns null on every path; its effect is the change made to the
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.ComplexRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Relation indexes used here: initiative 0 is the scan type and initiative 1 is
    /// designatedCHChTypeId. Passivity 0 and 1 give the per-row channel type and channel list ids,
    /// and passivity 0 also names the block. Passivity 2 and 3 are the two priority selectors
    /// attached to each table.
    /// </summary>
    public class ScanType_DeletePriorityChannelRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase 成员

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        /// <summary>
        /// 获取Link类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2060;
        }

         /// <summary>
        /// 应用被动参数的互斥规则  
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                             ICollection<ParamBase> passivityParamBases,
                                                             ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input returns null before any table is read.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false
                || relation.PassivityParamCollection == null || relation.PassivityParamCollection.Any() == false)
            { return null; }

            // Each id is found by its Index in the relation, not by its position in the
            // collection.
            int ScanTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int designatedCHChTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId; 
            int ChannelTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int ChannelListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            // Passivity index 0 is used twice: its ParamId gives ChannelTypeId, and its BlockId
            // gives the block that holds the scan list tables.
            PassivityParam PriorityChannelTableConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            // 获取优先通道表
            BlockData priorityCHTable = BlockDataFactory.Instance.FindBlockData(PriorityChannelTableConfig.BlockId, template, false);
            // Each TableParam is one scan list. AttachedData holds its per-list parameters and the
            // two selectors, and RowParams holds its channel rows.
            List<TableParam> PriorityChannels = priorityCHTable.Table2D.TableParams.ToList();
            bool HasRemove = false;
            //如果值变化参数为空的话
            if (args == null)
            {//关联通道状态
                // Without change arguments no rows or values change and no event is raised; only
                // the selectors' Enable flags are set.
                SetPriorityChannelEnable(relation, args, template, PriorityChannels);
               return null;
            }
            else
            { //如果变化的不是用户交互的话
                // Only user edits lead to row removal; other sources return with nothing changed.
                if (args.Source != UpdateSource.User)
                { return null; }

                ValueChangedArgs ValueArg = args as ValueChangedArgs;
                if (ValueArg.CurrentParamBase.Id != ScanTypeId
                       && ValueArg.CurrentParamBase.Id != designatedCHChTypeId)
                { return null; }

                // The same parameter Id can appear in several tables, so matching UniqueId picks
                // the table that was actually edited.
                TableParam CurrSacnTable = PriorityChannels.FirstOrDefault(x =>
                x.AttachedData.FirstOrDefault(u => u.Id == ValueArg.CurrentParamBase.Id).UniqueId == ValueArg.CurrentParamBase.UniqueId);

                if(CurrSacnTable == null)
                    return null;

                HasRemove = false;

                ParamBase ScanTypeParam = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == ScanTypeId);
                ParamBase ELMCParam = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == designatedCHChTypeId);
                // （1）：如果设置的是all None 
                if (ScanTypeParam.Value.Equals("1"))
                {
                    // HasRemove is set before filtering, so it is true even when no row matches.
                    HasRemove = true;
                    // Scan type "1" removes the rows of channel type "0", except rows whose
                    // channel list value is "65535". ToList takes a snapshot first, so rows are
                    // removed from RowParams without iterating that same collection.
                    var RmNones = CurrSacnTable.RowParams.Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("0")
                               && !x.GetParamByParamId(ChannelListId).Value.Equals("65535")).ToList(); 
                    for (var i = 0; i < RmNones.Count; i++)
                    {
                        var RmNone = RmNones.ElementAt(i);
                        // 移除此行
                        CurrSacnTable.RowParams.Remove(RmNone);
                    }
                }
                    // （2）：如果设置的是all normal 
                else if (ScanTypeParam.Value.Equals("2"))
                {
                    HasRemove = true;

                    // Scan type "2" mirrors the first branch for channel type "1". Both branches
                    // fall through to the update and event after the else block.
                    var RmNormals = CurrSacnTable.RowParams.ToList().Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("1")
                                                                          && !x.GetParamByParamId(ChannelListId).Value.Equals("65535")).ToList();
                    // 移除此行
                    for (var i = 0; i < RmNormals.Count; i++)
                    {
                        var RmNormal = RmNormals.ElementAt(i);
                        // 移除此行
                        CurrSacnTable.RowParams.Remove(RmNormal);
                    }
                }
                else
                {
                    // For any other scan type, ELMCParam decides which channel type is removed.
                    // With "0", rows of type "1" go.
                    if (ELMCParam.Value == "0")
                    {
                        HasRemove = true;
                        var RmNormals = CurrSacnTable.RowParams.Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("1")
                                                                     && !x.GetParamByParamId(ChannelListId).Value.Equals("65535")).ToList();
                        // The first type "1" row at "65535" escapes removal and is switched to
                        // type "0", so the kept "65535" row ends up with the type that is kept.
                        var None = CurrSacnTable.RowParams.Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("1")
                                                                     && x.GetParamByParamId(ChannelListId).Value.Equals("65535")).FirstOrDefault();
                        if (None != null)
                        {
                            None.GetParamByParamId(ChannelTypeId).Value = "0";
                        }

                        if (RmNormals != null)
                        {
                            for (var i = 0; i < RmNormals.Count; i++)
                            {
                                var RmNormal = RmNormals.ElementAt(i);
                                // 移除此行
                                CurrSacnTable.RowParams.Remove(RmNormal);
                            }
                        }
                    }
                    else
                    {
                        // Any other ELMC value is the reverse case. For example, rows given as
                        // (type, list) (0,5), (0,65535), (1,7) become (1,65535), (1,7).
                        HasRemove = true;
                        var RmNones = CurrSacnTable.RowParams.Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("0")
                                                                      && !x.GetParamByParamId(ChannelListId).Value.Equals("65535")).ToList();
                        var Normal = CurrSacnTable.RowParams.Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("0")
                                                                     && x.GetParamByParamId(ChannelListId).Value.Equals("65535")).FirstOrDefault();
                        if (Normal != null)
                        {
                            Normal.GetParamByParamId(ChannelTypeId).Value = "1";
                        }

                        if (RmNones != null)
                        {
                            for (var i = 0; i < RmNones.Count; i++)
                            {
                                var RmNone = RmNones.ElementAt(i);
                                // 移除此行
                                CurrSacnTable.RowParams.Remove(RmNone);
                            }
                        }
                    }

                    // The update must run before the selectors are re-enabled below, because
                    // updatePriorityChannel disables both selectors and resets them to "0".
                    if (HasRemove)
                    {
                        //更新优第一优先级列表
                        updatePriorityChannel(passivityParamBases, CurrSacnTable, relation, ValueArg, template);
                    }

                    // For these scan types both selectors end up enabled. This matches what
                    // SetPriorityChannelEnable sets for values other than "1" and "2".
                    ParamBase ListInterval1Param = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
                    ParamBase ListInterval2Param = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);
                    if (ListInterval1Param != null && ListInterval2Param != null)
                    {
                        ListInterval1Param.Enable = true;
                        ListInterval2Param.Enable = true;
                    }

                    //关联通道状态
                    EventHelper.EventHandler(HasRemove);
                    // This branch returns by itself, so the update and event that follow the else
                    // block run only for scan types "1" and "2".
                    return null;
                }

                // After this update the selectors stay disabled for scan types "1" and "2", as
                // SetPriorityChannelEnable also leaves them.
                if (HasRemove)
                {
                    //更新优第一优先级列表
                    updatePriorityChannel(passivityParamBases, CurrSacnTable, relation, ValueArg, template);
                }
            }

            //关联通道状态
            EventHelper.EventHandler(HasRemove);
            return null;
        }

        /// <summary>
        /// 设置优先级通道表参数Enable属性
        /// </summary>
        private void SetPriorityChannelEnable(ComplexLink relation, BaseSourceArgs args, TemplateBase template, List<TableParam> ScanListTables)
        {
            // Reads values and sets only Enable flags; rows and values are left as they are.
            if (ScanListTables == null)
                return;
            PassivityParam PriorityChannel1Config = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2);
            PassivityParam PriorityChannel2Config = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3);
            InitiativeParam ScanTypeIdCongfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            foreach (var item in ScanListTables)
            {
                ParamBase CurrPriorityTable1Param = item.AttachedData.FirstOrDefault(x => x.Id == PriorityChannel1Config.ParamId);
                ParamBase CurrPriorityTable2Param = item.AttachedData.FirstOrDefault(x => x.Id == PriorityChannel2Config.ParamId);
                ParamBase ScanTypeParam = item.AttachedData.FirstOrDefault(x => x.Id == ScanTypeIdCongfig.ParamId);
                // A table lacking any of the three attached parameters is skipped unchanged.
                if (CurrPriorityTable1Param != null && CurrPriorityTable2Param != null && ScanTypeParam != null)
                {
                    // Scan type "1" or "2" disables both selectors, and any other value enables
                    // them; for example, "3" gives Enable = true for both.
                    if (ScanTypeParam.Value.Equals("1") || ScanTypeParam.Value.Equals("2"))
                    {
                        CurrPriorityTable1Param.Enable = false;
                        CurrPriorityTable2Param.Enable = false;
                    }
                    else
                    {
                        CurrPriorityTable1Param.Enable = true;
                        CurrPriorityTable2Param.Enable = true;
                    }
                }
            }

        }
        /// <summary>
        /// /更新优先级列表
        /// </summary>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        private void updatePriorityChannel(ICollection<ParamBase> passivityParamBases, TableParam CurrSacnTable, ComplexLink relation, ValueChangedArgs ValueArg, TemplateBase template = null)
        {
            // TypeId comes from passivity index 1 and ListId from index 0, the reverse of how the
            // caller names ChannelTypeId and ChannelListId.
            int TypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int ListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            if (CurrSacnTable == null || ValueArg == null)
                return;

            ParamBase PriorityTable1Param = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
            ParamBase PriorityTable2Param = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

            if (PriorityTable1Param == null || PriorityTable2Param == null)
                return;

            // Both selectors are disabled and their RAM value is reset to "0" before their choices
            // are replaced. The rebuilt range maps "0" to the localized None text.
            PriorityTable1Param.Enable = false;
            PriorityTable1Param.SetRamValue("0", false);
            PriorityTable2Param.Enable = false;
            PriorityTable2Param.SetRamValue("0", false);


            // Display texts for the fixed keys "0" and "65535" come from the language package.
            string NoneValue = LanguagePackage.FindKey("None");
            string CurrChanelValue = LanguagePackage.FindKey("CurrentChanel");

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("0", NoneValue);
            dic.Add("65535", CurrChanelValue);

            // Keys "0" and "65535" are added first, so a row index that collides with either never
            // overwrites them. Keys are one-based row numbers. With four rows, keys "1" to "4"
            // take the first virtual value of rows 0 to 3.
            for (int i = 1; i <= CurrSacnTable.RowParams.Count; i++)
            {
                ParamBase chparam = CurrSacnTable.RowParams[i - 1].GetParamByParamId(TypeId);
                // A row whose first virtual parameter has a null Value gets no entry, while later
                // rows keep their own numbers; for example, rows A, null, C give keys "1" and "3".
                string CurrRowSetItem = CurrSacnTable.RowParams[i - 1].GetVirtualParamList().FirstOrDefault().Value;
                if (!dic.ContainsKey(i.ToString()) && CurrRowSetItem != null)
                    dic.Add(i.ToString(), CurrRowSetItem);
            }

            // Both selectors receive the same choice map.
            PriorityTable1Param.SetRange(dic, true);
            PriorityTable2Param.SetRange(dic, true);
        }


        #endregion
    }
}
