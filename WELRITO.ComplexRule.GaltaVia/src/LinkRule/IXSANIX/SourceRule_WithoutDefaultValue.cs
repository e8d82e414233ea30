/*
 * Keeps two selector parameters, held in the rows of the row table, in step with a 2D table of
 * named sub-tables and with a route table. AppliedPassivityParamRule reads the update source and
 * block id from its arguments and passes the work to four private helpers. Each helper rebuilds a
 * position-to-text range, and in every row that carries the selector it writes the value and the
 * range. The area selector lists sub-table names. The home-channel selector lists route-table
 * entries named by the selected sub-table, so it depends on the area value and is rebuilt after
 * it.
 */
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Besides the product and link identifiers, only the parameter rule is overridden. Its changes
    /// are written straight into block parameters through SetRamValue and SetRange.
    /// </summary>
    public class SourceRule_WithoutDefaultValue : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override int GetLinkType()
        {
            return 2055;
        }

        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Missing or empty input returns null before any block is read.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }


            // The relation must define initiative indexes 3 and 0. Index 3's block holds both
            // selectors in its rows, and both block ids are compared with args.GetBlockId() below.
            int xpt_blockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).BlockId;
            int resource_blockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            //获取paramrange的查询范围
            var homeChannelTable_BlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault().BlockId, template);

            // Without a 2D table and its sub-table list on the first initiative entry's block
            // there is nothing to build ranges from, so the rule stops.
            if (homeChannelTable_BlockData == null
                    || homeChannelTable_BlockData.Table2D == null
                    || homeChannelTable_BlockData.Table2D.TableParams == null)
            {
                return null;
            }


            // With no arguments, both selectors are rebuilt. The area selector goes first, so the
            // home-channel ranges are built from area values that have already been corrected to
            // valid positions.
            if (args == null)//初始化
            {
                UpdateVoiceListParam(initiativeParamBases, relation, template);
                UpdateHomeChannelParam(initiativeParamBases, relation, template);
                return null;
            }

            if (args.Source == UpdateSource.PByRowIndex)
            {
                // PByRowIndex arguments are expected to be RowValueChangedArgs, which carry the
                // changed param id and the current row.
                RowValueChangedArgs _args = args as RowValueChangedArgs;

                // When a row's area selection changes, that row's home-channel value now points
                // into a different list. It is reset to its default before every home-channel
                // range is rebuilt.
                if (_args.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId)
                {
                    //钳位电压改变
                    var areaWay_pb = _args.CurrentRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    areaWay_pb.SetRamValue(areaWay_pb.DefaultValue, false);//重置大区域路数

                    UpdateHomeChannelParam(initiativeParamBases, relation, template);
                }


                else if (((BaseSourceArgs)_args).GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId)
                {

                    // Index 2's block is the route table whose entries fill the home-channel
                    // options, so a change there only needs those ranges rebuilt.
                    UpdateHomeChannelParam(initiativeParamBases, relation, template);
                }
            }
            else if (args.Source == UpdateSource.Table2D) //资源分配表修改
            {
                UpdateVoiceListParam(initiativeParamBases, relation, template);//更新区域更新 更新大区域路数                                    
                UpdateHomeChannelParam(initiativeParamBases, relation, template);
            }
            else if (args.Source == UpdateSource.Undo ||
                args.Source == UpdateSource.Redo)//Undo Redo
            {
                // On undo or redo in the row table, the area selector is checked first.
                // Home-channel ranges are rebuilt after a change in that block or in index 0's
                // block.
                if (args.GetBlockId() == xpt_blockId)
                {
                    UpdateVoiceListParam(initiativeParamBases, relation, template);
                }

                if (args.GetBlockId() == xpt_blockId ||
                    args.GetBlockId() == resource_blockId)
                {
                    UpdateHomeChannelParam(initiativeParamBases, relation, template);
                }
            }
            else if (args.Source == UpdateSource.CopyTable)
            {
                // A table copy into index 0's block refreshes only the area selector. Home-channel
                // values and ranges stay as they are.
                if (args.GetBlockId() == resource_blockId)
                {
                    UpdateVoiceListParam(initiativeParamBases, relation, template);
                }
            }
            else if (args.Source == UpdateSource.RecoveryOperateEntity ||
                args.Source == UpdateSource.RecoveryRedo)
            {
                // Recovery on any block other than the row table uses the home-channel variant
                // that matches each selection by its shown text rather than by its stored
                // position.
                if (args.GetBlockId() != xpt_blockId)
                {
                    Delete_UpdateHomeChannelParam(initiativeParamBases, relation, template);
                }
            }
            else if (args.Source == UpdateSource.DeleteTableOrSubTables || args.Source == UpdateSource.TableRowMove)//资源分配表DeleteTable
            {
                if (args.GetBlockId() == resource_blockId)
                {
                    // Deleting or moving sub-tables shifts their positions, so the area selectors
                    // are remapped by the helper that knows which operation ran.
                    DeleteOrMoveTable_UpdateVoiceListParam(initiativeParamBases, relation, template, args);
                }

            }

            else if (args.Source == UpdateSource.BatchDelete)//资源分配表DeleteTable
            {
                if (args.GetBlockId() == resource_blockId)
                {
                    // Inside the helper, neither the delete branch nor the move branch matches
                    // BatchDelete. An unmatched selection keeps its stored value, while its
                    // home-channel value is reset and the range is replaced.
                    DeleteOrMoveTable_UpdateVoiceListParam(initiativeParamBases, relation, template, args);
                }

            }
            // The passivity collection is returned as it came in. The initialization path returns
            // null even though it has updated the tables.
            return passivityParamBases;
        }

        /// <summary>
        /// 更新接口大区域路数表
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="relation"></param>
        private void DeleteOrMoveTable_UpdateVoiceListParam(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            //资源配置表
            var resourceTable_BlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template);
            //资源配置表
            var resourceTable = resourceTable_BlockData.Table2D;
            var Resource_BlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template);

            //模块选择路数
            int module_paramId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            //大区域路数ParamId
            int bigAreaWay_paramId = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            // Maps each 1-based sub-table position to its name and skips unnamed sub-tables, so
            // keys can have gaps: names A, empty, C give {1:A, 3:C}.
            Dictionary<string, string> AreaDic = new Dictionary<string, string>();
            for (int tableindex = 0; tableindex < resourceTable.TableParams.Count; tableindex++)
            {
                string AreaParamName = resourceTable_BlockData.Table2D.TableParams[tableindex].Name;

                if (!string.IsNullOrEmpty(AreaParamName))
                {
                    if (!AreaDic.ContainsKey((tableindex + 1).ToString()))
                        AreaDic.Add((tableindex + 1).ToString(), AreaParamName);

                }
            }
            //模块选择表
            var Resources_BlockData_Table = Resource_BlockData.Table;
            // The table's DataTemplate is updated the same way as each of its rows.
            List<RowItemParam> RowParams_list = new List<RowItemParam>() { Resources_BlockData_Table.DataTemplate };
            RowParams_list.AddRange(Resources_BlockData_Table.RowParams);
            foreach (var row in RowParams_list)
            {
                var VoiceListpb = row.GetParamByParamId(module_paramId);
                if (VoiceListpb != null)
                {
                    // DefaultValue must be an integer string, because int.Parse throws on anything
                    // else, even for rows whose shown name is still found.
                    int defaultValue = int.Parse(VoiceListpb.DefaultValue);

                    // A selection whose shown name still exists follows that sub-table to its new
                    // position. With A, B, C and B deleted, the map is {1:A, 2:C}, so a row
                    // showing C at value 3 gets value 2.
                    if (AreaDic.ContainsValue(VoiceListpb.UiValue))//更新大区域模块（更新数量）
                    {
                        VoiceListpb.SetRamValue(AreaDic.FirstOrDefault(x => x.Value.Equals(VoiceListpb.UiValue)).Key.ToString(), false);
                    }
                    else//重置大区域模块（更新数量）
                    {
                        //更新大区域路数为默认值
                        var pb = row.GetParamByParamId(bigAreaWay_paramId);
                        // The home-channel value in this row indexes into the selected sub-table's
                        // rows, so it goes back to its default once that sub-table is no longer
                        // found by name.
                        pb.SetRamValue(pb.DefaultValue, false);

                        // selectedIndex falls back to the default when the stored value is not an
                        // integer.
                        int selectedIndex = 0;
                        //获取原来的选择的模块值
                        if (!int.TryParse(VoiceListpb.Value, out selectedIndex))
                        {
                            selectedIndex = defaultValue;
                        }

                        // Example: with A, B, C and B deleted, a row that showed B at value 2
                        // keeps value 2, which now refers to C.
                        if (args.Source == UpdateSource.DeleteTableOrSubTables)
                        {
                            // The old position is kept unless no named area table is left there.
                            VoiceListpb.SetRamValue(AreaDic.ContainsKey(selectedIndex.ToString()) ? selectedIndex.ToString() : defaultValue.ToString(), false);
                        }
                        else if (args.Source == UpdateSource.TableRowMove)
                        {
                            var _args = args as BatchDeleteTableArgs;
                            // The arguments are expected to be BatchDeleteTableArgs. The first
                            // entry of DeletedIndexs is read as a 0-based position, so 0 gives
                            // value 1, and an empty list also gives 1. A position past the count
                            // of named sub-tables falls back to the default.
                            if ((_args.DeletedIndexs.FirstOrDefault() + 1) > AreaDic.Count)
                            {
                                VoiceListpb.SetRamValue(defaultValue.ToString(), false);
                            }
                            else
                            {
                                VoiceListpb.SetRamValue((_args.DeletedIndexs.FirstOrDefault() + 1).ToString(), false);
                            }
                        }

                    }
                    // The range is replaced after the value is written, in every row that has the
                    // selector, whichever branch ran.
                    VoiceListpb.SetRange(AreaDic);
                }

            }

        }

        /// <summary>
        /// 更新接口大区域路数表
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="relation"></param>
        private void Delete_UpdateHomeChannelParam(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            // This builds the same route-entry range as UpdateHomeChannelParam. Here, though, each
            // selection is carried over by its shown text, and the value is written before the new
            // range is applied.
            var HomeChannel_BlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template).Table2D;
            var Home_routeTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template).Table;
            int XPT_paramId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            var PBlockDateXPtzt = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template);
            int Home_paramId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            int PassivityBlockModule_ParamId = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            //XPT表
            var XPtzt = PBlockDateXPtzt.Table;
            List<RowItemParam> Table_HomeChannel = new List<RowItemParam>() { XPtzt.DataTemplate };
            Table_HomeChannel.AddRange(XPtzt.RowParams);
            foreach (var row in Table_HomeChannel)
            {
                Dictionary<string, string> Home_ranges = new Dictionary<string, string>();
                // temp is the param whose value, in each sub-table row, is a 1-based row number
                // into the route table.
                int temp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
                //通过接口类型参数查找接口大区域路数详细
                ParamBase Homel_weithmModuleParam = row.GetParamByParamId(Home_paramId);
                int Homel_width = 0;
                // The module selection is 1-based: value 2 selects TableParams[1]. Rows whose
                // selection does not parse or lies outside the tables keep their old range and value.
                if (Homel_weithmModuleParam != null && int.TryParse(Homel_weithmModuleParam.Value, out Homel_width)
                    && Homel_width >= 1 && Homel_width <= HomeChannel_BlockData.TableParams.Count)
                {
                    TableParam param_restart = HomeChannel_BlockData.TableParams[Homel_width - 1];
                    if (param_restart != null)
                    {
                        for (int i = 0; i < param_restart.RowParams.Count; i++)
                        {
                            // Example: the selected sub-table's rows hold 3 and 1 in that param,
                            // and route rows 3 and 1 hold X3 and X1, so the range becomes {1:X3,
                            // 2:X1}. A value that is not an integer or not a route row number
                            // throws.
                            RowItemParam Home_row = Home_routeTable.RowParams[int.Parse(param_restart.RowParams[i].GetParamByParamId(temp).Value) - 1];
                            if (!Home_ranges.ContainsKey((i + 1).ToString()))
                                Home_ranges.Add((i + 1).ToString(), Home_row.GetParamByParamId(XPT_paramId).Value);

                        }

                        /*更新LEN的大区域路数*/
                        var HomeChannelPb = row.GetParamByParamId(PassivityBlockModule_ParamId);
                        if (HomeChannelPb != null)
                        {

                            // Matching by shown text keeps a row on the same route entry after
                            // rows move. In the example above, a row showing X1 gets value 2, and
                            // an entry no longer listed resets to the default.
                            if (Home_ranges.ContainsValue(HomeChannelPb.UiValue))
                            {
                                HomeChannelPb.SetRamValue(Home_ranges.FirstOrDefault(x => x.Value.Equals(HomeChannelPb.UiValue)).Key.ToString(), false);
                            }
                            else
                            {

                                HomeChannelPb.SetRamValue(HomeChannelPb.DefaultValue, false);
                            }
                            HomeChannelPb.SetRange(Home_ranges);
                        }
                    }

                }

            }
        }
        /// <summary>
        /// 更新接口大区域路数表
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="relation"></param>
        private void UpdateVoiceListParam(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            //资源配置表
            var resourceTable_BlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template);
            //资源配置表
            var resourceTable = resourceTable_BlockData.Table2D;


            var Resource_BlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template);

            //模块选择路数
            int module_paramId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;


            // The map is built the same way as in DeleteOrMoveTable_UpdateVoiceListParam, but here
            // it validates stored positions rather than names.
            Dictionary<string, string> DicVoiceList = new Dictionary<string, string>();
            for (int tableindex = 0; tableindex < resourceTable.TableParams.Count; tableindex++)
            {
                string GroupChannelParamName = resourceTable_BlockData.Table2D.TableParams[tableindex].Name;

                if (!string.IsNullOrEmpty(GroupChannelParamName))
                {
                    if (!DicVoiceList.ContainsKey((tableindex + 1).ToString()))
                        DicVoiceList.Add((tableindex + 1).ToString(), GroupChannelParamName);
                }
            }

            //模块选择表
            var Resources_BlockData_Table = Resource_BlockData.Table;
            List<RowItemParam> Resources_BlockData_RowParams_list = new List<RowItemParam>() { Resources_BlockData_Table.DataTemplate };
            Resources_BlockData_RowParams_list.AddRange(Resources_BlockData_Table.RowParams);
            foreach (var row in Resources_BlockData_RowParams_list)
            {
                //模块选择param
                var VoiceListpb = row.GetParamByParamId(module_paramId);
                if (VoiceListpb != null)
                {
                    // Values are checked as keys, so a selection keeps its position even if the
                    // sub-table there was renamed. A missing value, or a position that falls in a
                    // gap, returns to the default.
                    if (VoiceListpb.Value == null || !DicVoiceList.ContainsKey(VoiceListpb.Value))
                    {
                        VoiceListpb.SetRamValue(VoiceListpb.DefaultValue, false);
                    }
                    else
                    {
                        VoiceListpb.SetRamValue(VoiceListpb.Value, false);
                    }

                    VoiceListpb.SetRange(DicVoiceList);
                }
            }


        }


        /// <summary>
        /// 更新Home路数表
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="relation"></param>
        private void UpdateHomeChannelParam(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            // Each stored value is validated as a position key against the rebuilt list, and the
            // range is applied before the value.
            var HomeChannel_BlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template).Table2D;
            var Home_routeTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template).Table;
            int XPT_paramId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;


            var L2xBlockDateXPtzt = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template);
            int Home_paramId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            int PassivityBlockModule_ParamId = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).ParamId;

            //XPT表
            var XPtzt = L2xBlockDateXPtzt.Table;
            List<RowItemParam> Table_HomeChannel = new List<RowItemParam>() { XPtzt.DataTemplate };
            Table_HomeChannel.AddRange(XPtzt.RowParams);
            foreach (var row in Table_HomeChannel)
            {
                Dictionary<string, string> Home_ranges = new Dictionary<string, string>();
                int temp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

                //通过接口类型参数查找接口大区域路数详细
                ParamBase Homel_weithmModuleParam = row.GetParamByParamId(Home_paramId);
                int Homel_width = 0;
                // Selections below 1 or above the table count are skipped, leaving that row's range
                // and value as they were.
                if (Homel_weithmModuleParam != null && int.TryParse(Homel_weithmModuleParam.Value, out Homel_width)
                    && Homel_width >= 1 && Homel_width <= HomeChannel_BlockData.TableParams.Count)
                {
                    TableParam param_restart = HomeChannel_BlockData.TableParams[Homel_width - 1];
                    if (param_restart != null)
                    {
                        for (int i = 0; i < param_restart.RowParams.Count; i++)
                        {
                            RowItemParam Home_row = Home_routeTable.RowParams[int.Parse(param_restart.RowParams[i].GetParamByParamId(temp).Value) - 1];
                            if (!Home_ranges.ContainsKey((i + 1).ToString()))
                                Home_ranges.Add((i + 1).ToString(), Home_row.GetParamByParamId(XPT_paramId).Value);

                        }

                        /*更新LEN的大区域路数*/
                        var HomeChannelPb = row.GetParamByParamId(PassivityBlockModule_ParamId);
                        if (HomeChannelPb != null)
                        {
                            HomeChannelPb.SetRange(Home_ranges);
                            var def = HomeChannelPb.DefaultValue;

                            // A stored position beyond the rebuilt list falls back to the default,
                            // for example 3 when the selected sub-table now has two rows.
                            if (HomeChannelPb.Value == null || !Home_ranges.ContainsKey(HomeChannelPb.Value))
                            {
                                HomeChannelPb.SetRamValue(def, false);
                            }
                            else
                            {

                                HomeChannelPb.SetRamValue(HomeChannelPb.Value, false);
                            }

                        }
                    }

                }

            }
        }


    }
}
