/*
 * Keeps the zone-or-folder and channel selections stored on each row of one table (the block at
 * initiative index 9) in step with the zone, favourite-folder and channel tables those selections
 * point into. AppliedPassivityParamRule receives a change event, checks which source block or
 * parameter it touched, and calls the update methods: UpdatePresetZoneParam rebuilds each row's
 * zone drop-down and re-points its zone key, then UpdatePresetChannelParam rebuilds each row's
 * channel list from the selected zone and re-points the channel key. Every selection is a string
 * key in one integer space: a raw index plus a multiple of 10000 that names its kind, with "65535"
 * meaning None. UpdateZoneIndexValue, UpdatePresetIndexAndType and the three small helpers convert
 * between these combined keys and raw index-plus-type pairs. Where both updates run, the zone
 * update runs first, because the channel pass reads the raw zone index that the zone pass writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data.BusinessData;
using G2CPS.DataSource.ParseBlockData.TableParse;
using WELRITO.Data;
using WELRITO.Data.FunctionTable;
using G2CPS.ParseBlockData.XptTableParse;
using G2CPS.Serialization;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Each method looks up parameters through relation by their configured Index; an entry must
    /// exist at every index used, or FirstOrDefault returns null and reading ParamId or BlockId
    /// from it throws.
    /// </summary>
    public class ConvPresetChannelRule : ComlpexRuleBase
    {
        /// <summary>
        /// Key of the None entry that heads every drop-down, and the value written to both the
        /// combined key and the raw index when a selection no longer resolves. The numeric code
        /// compares it as a string, so it must stay "65535" exactly and not a padded form.
        /// </summary>
        private readonly string _noneValue = "65535";
        /// <summary>
        /// Stride that separates kinds inside one key space: zone j is key "j" and favourite folder
        /// j is "10000+j"; for channels, digital n is "n", analog n is "10000+n", XPT n is
        /// "20000+n" and any other type is "30000+n". Raw indexes must stay below 10000 or the
        /// kinds overlap.
        /// </summary>
        private readonly int _indexNumber = 10000;

        /// <summary>
        /// Reports the product family this rule belongs to; the base class reads it through this
        /// override.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ENTERPRISE_L;
        }

        /// <summary>
        /// Returns the fixed link-type number that the base class reads through this override.
        /// </summary>
        public override int GetLinkType()
        {
            return 2094;
        }

        /// <summary>
        /// Fixes SerialNumber at zero for this rule.
        /// </summary>
        public override void SetSerialNumber()
        {
            SerialNumber = 0;
        }

        /// <summary>
        /// Channel type codes as stored in the channel-type parameters; Digital, Analog and XPT
        /// pick the 0, 1 and 2 multiples of _indexNumber, and any other code, None included, takes
        /// the 3 multiple.
        /// </summary>
        private enum ChannelType
        {
            Digital = 0,
            Analog = 1,
            XPT = 2,
            /// <summary>
            /// The None code 255 is also written as a type by UpdatePresetIndexAndType for keys of
            /// 30000 and above.
            /// </summary>
            None = 255
        }

        /// <summary>
        /// Kind of a zone selection as stored in the passivity parameter at index 4;
        /// FavouriteFolder (1) is the kind whose keys carry the 10000 offset.
        /// </summary>
        private enum ZoneOrFolderType
        {
            Zone = 0,
            FavouriteFolder = 1
        }

        /// <summary>
        /// Entry point for every change event. It returns passivityParamBases only on the initial
        /// pass (args null) and null for all events, after changing the row parameters in place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any empty input collection, or a missing relation or template, ends the rule with no
            // changes.
            if ((null == initiativeParamBases
                 || !initiativeParamBases.Any())
                || (null == passivityParamBases
                    || !passivityParamBases.Any())
                || null == relation
                || null == template
            )
            {
                return null;
            }

            // isInit is true only on the initial pass; later events always pass false, so the
            // update methods trust the stored combined keys instead of rebuilding them from raw
            // indexes.
            bool isInit = false;

            //初始化
            if (null == args)
            {
                // Initial pass: zone keys are rebuilt from the stored raw zone index and kind,
                // then channel keys from the stored raw channel index and type, in that order so
                // the channel pass sees the rebuilt zone.
                isInit = true;
                UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                return passivityParamBases;
            }

            //对zone 和 NR的名称修改，需要把对应的key值改了
            bool isZoneOrNRChanged = false;
            // Each event type below is matched by its args class, and only events whose block or
            // parameter is one the relation names at certain initiative indexes trigger updates.
            if (args is ValueChangedArgs)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                // A change to the parameter at initiative index 6, 12 or 13 alters which zones or
                // favourite folders are offered, so the zone list is rebuilt without re-pointing
                // keys by name.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6).ParamId)
                    || valueChangedArgs.CurrentParamBase.Id.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 12).ParamId)
                    || valueChangedArgs.CurrentParamBase.Id.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 13).ParamId)
                    )
                {
                    UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                    // When the index 6 switch is set to "0", favourite folders drop out of the
                    // list, so channel lists are rebuilt too to follow any row whose zone just
                    // became None.
                    if (valueChangedArgs.CurrentParamBase.Id.Equals(
                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6).ParamId)
                        && valueChangedArgs.CurrentParamBase.Value == "0")
                    {
                        UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                    }
                }
            }
            else if (args is RowChangedArgs)
            {
                RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                // Editing a row in the channel blocks at initiative index 0, 1 or 14 can change
                // channel names, so only the channel lists are rebuilt.
                if (rowChangedArgs.CurrentRow.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                    || rowChangedArgs.CurrentRow.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId)
                    || rowChangedArgs.CurrentRow.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)
                    )
                {
                    UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                }
            }
            else if (args is AddRowArgs)
            {
                AddRowArgs addRowArgs = args as AddRowArgs;
                // A row added to the zone block (index 5) or the favourites block (index 8)
                // changes what a zone offers; for index 5 the table's block is tested, for index 8
                // the row's block.
                if (addRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).BlockId)
                    || addRowArgs.CurrentRow.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId)
                    )
                {
                    UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                }
            }
            else if (args is BatchAddRowArgs)
            {
                BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
                // The batch form tests the table's block for both index 5 and index 8.
                if (batchAddRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).BlockId)
                    || batchAddRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId)
                    )
                {
                    UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                }
            }
            else if (args is RowValueChangedArgs)
            {
                RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
                // A zone picked on a row (parameter at index 9) first has its combined key split
                // into raw index and kind, then that row's channel list is rebuilt from the newly
                // chosen zone.
                if (rowValueChangedArgs.ParamId ==
                    relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9).ParamId)
                {
                    UpdateZoneIndexValue(initiativeParamBases, passivityParamBases, relation, template);
                    UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                }
                else if (rowValueChangedArgs.ParamId ==
                         relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10).ParamId)
                {
                    // A channel picked on a row (parameter at index 10) only needs its combined
                    // key split into channel type and raw index for that one row.
                    UpdatePresetIndexAndType(initiativeParamBases, passivityParamBases, relation, template, rowValueChangedArgs.CurrentRow);
                }
            }
            else if (args is DeleteRowArgs)
            {
                DeleteRowArgs deleteRowArgs = args as DeleteRowArgs;
                // Row deletions can shift positions, so both updates run with isChangeIndex true
                // and re-find each selection by its displayed name; the zone pass runs only when
                // the deletion hit the favourites block (index 8).
                if (deleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                    || deleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId)
                    || deleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).BlockId)
                    || deleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId)
                    || deleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)
                    )
                {
                    if (deleteRowArgs.CurrentTable.BlockID.Equals(
                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId))
                    {
                        UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                    }
                    UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs BatchDeleteRowArgs = args as BatchDeleteRowArgs;
                // Same handling as a single row deletion, applied to a batch.
                if (BatchDeleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                    || BatchDeleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId)
                    || BatchDeleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).BlockId)
                    || BatchDeleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId)
                    || BatchDeleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)
                    )
                {
                    if (BatchDeleteRowArgs.CurrentTable.BlockID.Equals(
                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId))
                    {
                        UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                    }
                    UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                }
            }
            else if (args is AddTableArgs)
            {
                AddTableArgs addTableArgs = args as AddTableArgs;
                // A new zone or folder column adds an entry to the zone list but leaves existing
                // keys valid, so only the zone list is rebuilt, without re-pointing by name.
                if (addTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).BlockId)
                    || addTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId)
                    )
                {
                    UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, false);
                }
            }
            else if (args is DeleteTableArgs)
            {
                DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;
                // Deleting a zone or folder column shifts later column indexes, so the flag asks
                // for both passes with name-based re-pointing below.
                if (deleteTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).BlockId)
                    || deleteTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId)
                    )
                {
                    isZoneOrNRChanged = true;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                BatchDeleteTableArgs batchDeleteTableArgs = args as BatchDeleteTableArgs;
                // Batch column deletion is treated the same as a single one.
                if (batchDeleteTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).BlockId)
                    || batchDeleteTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId)
                    )
                {
                    isZoneOrNRChanged = true;
                }
            }
            else if (args is Table2DMoveArgs)
            {
                Table2DMoveArgs table2DMoveArgs = args as Table2DMoveArgs;
                // Moving a zone or folder column reorders indexes the same way a deletion does.
                if (table2DMoveArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).BlockId)
                    || table2DMoveArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).BlockId)
                    )
                {
                    isZoneOrNRChanged = true;
                }
            }
            else if (args is TableMoveUpArgs)
            {
                TableMoveUpArgs tableMoveUpArgs = args as TableMoveUpArgs;
                // Moving rows in the channel blocks at index 0, 1 or 14 also triggers both passes
                // with re-pointing.
                if (tableMoveUpArgs.GetBlockId().Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                    || tableMoveUpArgs.GetBlockId().Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId)
                    || tableMoveUpArgs.GetBlockId().Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)
                    )
                {
                    isZoneOrNRChanged = true;
                }
            }
            else if (args is TableMoveDownArgs)
            {
                TableMoveDownArgs tableMoveDownArgs = args as TableMoveDownArgs;
                if (tableMoveDownArgs.GetBlockId().Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                    || tableMoveDownArgs.GetBlockId().Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId)
                    || tableMoveDownArgs.GetBlockId().Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)
                    )
                {
                    isZoneOrNRChanged = true;
                }
            }
            // All structural changes meet here so the zone pass always runs before the channel
            // pass, which reads the raw zone index the zone pass sets.
            if (isZoneOrNRChanged)
            {
                UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
            }

            // Event-driven updates change the parameters in place and return null.
            return null;
        }
        
        /// <summary>
        /// 更新zone/nr 相关的参数
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="isInit"></param>
        /// <param name="isChangeIndex">当zone表相关信息发生增删改的时候，会影响zone/nr列表，会对应的影响高亮按键相关。  当AVUI配置里删除了某一个zone，元件内上次高亮设置的zone会发生变更，否则直接使用新的叫这个zone</param>
        private void UpdatePresetZoneParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, TemplateBase template, bool isInit, bool isChangeIndex = false)
        {
            ///对zone和NR的嵌套描述
            int zoneIndexPassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // Passivity index 0 is the combined zone key shown in the drop-down, index 1 the raw
            // zone or folder index, and index 4 the kind (0 zone, 1 favourite folder); the code
            // reads these from every row of the block at initiative index 9.
            int zoneTypePassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int zoneElementNamePassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;

            // Zone columns come from the block at initiative index 4; each column becomes one zone
            // entry whose key is its position.
            var dataZone = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 4).BlockId, template);
            Table2dParam columns = dataZone.Table2D;
            var dataNR = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).BlockId, template);

            // One list is built here and shared by every row, since the zone choices do not depend
            // on the row.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(_noneValue, LanguagePackage.FindKey("None"));
            // Example: columns "Hall", "Bar" give keys "0"→Hall and "1"→Bar after "65535"→None;
            // ContainsKey stops Dictionary.Add from throwing on a repeated key.
            for (int j = 0; j < columns.TableParams.Count; j++)
            {
                if (!values.ContainsKey(j.ToString()))
                { 
                    values.Add(j.ToString(), columns.TableParams[j].Name);
                }
            }

            //查找zone FavouriteFolder folder
            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 6);
            // Favourite folders are added only when the switch parameter at initiative index 6 is
            // present and its value is "1".
            if (null != favouriteswitch)
            {
                var falvpb = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
                if (null != falvpb && falvpb.Value == "1")
                {
                    // Folders come from the columns of the block at initiative index 8; a folder
                    // with an empty name is skipped.
                    var favourites = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 8).BlockId, template);
                    for (int j = 0; j < favourites.Table2D.TableParams.Count; j++)
                    {
                        var favouritename = favourites.Table2D.TableParams[j].Name;
                        if (!string.IsNullOrEmpty(favouritename))
                        {
                            bool ifTypeMatches = false;
                            // A folder qualifies if at least one of its rows has the parameter at
                            // initiative index 11 set to "1"; the loop keeps scanning but one
                            // match is enough.
                            foreach (RowItemParam row in favourites.Table2D.TableParams[j].RowParams)
                            {
                                var folduinametype = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 11).ParamId);
                                if (folduinametype.Value == "1")
                                {
                                    ifTypeMatches = true;
                                }
                            }
                            // Folder j gets key 10000+j, so folder 2 named "Fav" becomes
                            // "10002"→Fav.
                            if (!values.ContainsKey((_indexNumber + j).ToString()))
                            {
                                if (ifTypeMatches)
                                {
                                    values.Add((_indexNumber + j).ToString(), favouritename);
                                }
                            }
                        }
                    }
                }
            }

            // Every row of the block at initiative index 9 gets the new list and has its zone key
            // re-checked against it.
            foreach (RowItemParam row in dataNR.Table.RowParams)
            {
                var zoneindex = row.GetParamByParamId(zoneIndexPassivityId);
                var zonetype = row.GetParamByParamId(zoneTypePassivityId);
                var zoneStringName = row.GetParamByParamId(zoneElementNamePassivityId);

                // The shown text (UiValue) and the stored key (Value) are read before SetRange so
                // the checks below use the values held before the list was replaced; note the
                // variable names hold the opposite fields.
                var copyIndexParamValue = string.Copy(zoneindex.UiValue);
                var copyIndexUiValue = string.Copy(zoneindex.Value);

                zoneindex.SetRange(values, true);
                //初始化时候直接改接口索引看这次的数据集有没有修改过对应的接口，改过就取对应值否则为65535
                if (isInit)
                {
                    // On the initial pass the raw index at passivity index 1 replaces the stored
                    // key, and the combined key is rebuilt from it and the kind at index 4.
                    copyIndexUiValue = string.Copy(zonetype.Value);
                    // Zone kind, or a raw index already at None: the raw index is used unchanged
                    // as the key, dropped to "65535" if the list lacks it, and written back to
                    // both the key and the raw index.
                    if (zoneStringName.Value == 0.ToString() || copyIndexUiValue == _noneValue)
                    {
                        if (!values.ContainsKey(copyIndexUiValue))
                        {
                            copyIndexUiValue = _noneValue;
                        }
                        zoneindex.SetRamValue(copyIndexUiValue.ToString(), false);
                        zonetype.SetRamValue(copyIndexUiValue.ToString(), false);
                    }
                    else if (zoneStringName.Value == 1.ToString())
                    {
                        // Folder kind: raw index 2 becomes key "10002"; this branch writes the key
                        // without checking that the list holds it.
                        zoneindex.SetRamValue((Convert.ToInt32(copyIndexUiValue) + _indexNumber).ToString(), false);
                    }
                }
                else
                {
                    //如果重设了key和alias重设后SelectItems里不包含本来的key，取值65535
                    if (!values.ContainsKey(copyIndexUiValue))
                    {
                        zonetype.Value = _noneValue.ToString();
                        zoneindex.SetRamValue(_noneValue.ToString(), false);
                    }
                    else
                    {
                        bool ifZoneIndexChnaged = false;
                        // The key still exists but now names a different entry, and this event may
                        // have shifted positions: look for an entry whose text equals the text
                        // shown before.
                        if (values[copyIndexUiValue] != copyIndexParamValue && isChangeIndex != false)
                        {
                            foreach (KeyValuePair<string, string> pair in values)
                            {
                                // A match must be of the same kind: keys below 10000 match only
                                // rows whose kind is zone, and keys at or above 10000 only folder
                                // rows.
                                if (pair.Value == copyIndexParamValue
                                    && (Convert.ToInt32(pair.Key) < _indexNumber) == (Convert.ToInt32(zoneStringName.Value) == (Int32)ZoneOrFolderType.Zone))
                                {
                                    // The raw index is stored without the offset, so folder key
                                    // "10003" writes raw index 3 and zone key "3" writes 3; with
                                    // several matches the last one scanned wins, since the loop
                                    // does not stop.
                                    if (Convert.ToInt32(zoneStringName.Value) == (Int32)ZoneOrFolderType.Zone)
                                    {
                                        zonetype.SetRamValue(pair.Key.ToString(), false);
                                    }
                                    else
                                    {
                                        zonetype.SetRamValue((Convert.ToInt32(pair.Key) - _indexNumber).ToString(), false);
                                    }
                                    ifZoneIndexChnaged = true;
                                    zoneindex.SetRamValue(pair.Key.ToString(), false);
                                }
                            }
                            // No entry with the old text and kind remains, so the selection falls
                            // back to None.
                            if (!ifZoneIndexChnaged)
                            {
                                    zoneindex.SetRamValue(_noneValue.ToString(), false);
                                    zonetype.Value = _noneValue.ToString();
                            }
                        }
                        //重设后key和alias不变  key在SelectItems内
                        else
                        {
                            // The key still names the same text, or re-pointing was not asked for,
                            // so the key is kept and written back against the new list.
                            zoneindex.SetRamValue(copyIndexUiValue.ToString(), false);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// 更新汇流排相关内容
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="isInit"></param>
        /// <param name="isChangeIndex"></param>
        private void UpdatePresetChannelParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, TemplateBase template, bool isInit, bool isChangeIndex = false)
        {
            ///对zone和NR的嵌套描述
            int zoneChannelIndexPassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            // Passivity index 2 is the combined channel key, index 3 the raw channel index and
            // index 5 the channel type; indexes 1 and 4 are the raw zone index and kind that the
            // zone pass maintains.
            int zoneChannelTypePassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int zoneElementNamePassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
 
            int zoneIndexPassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int zoneTypePassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int zoneElementPassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;

            // Channels are taken from the columns of the block at initiative index 5, chosen by
            // the row's raw zone index.
            var dataZone = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 5).BlockId, template);
            Table2dParam columns = dataZone.Table2D;
            var dataNR = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).BlockId, template);


            int rowCount = columns.TableParams.Count;
            // Unlike the zone list, each row's channel list depends on its own zone, so a fresh
            // dictionary is built per row.
            foreach (RowItemParam row in dataNR.Table.RowParams)
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                values.Add(_noneValue, LanguagePackage.FindKey("None"));
                var zoneIndex = row.GetParamByParamId(zoneTypePassivityId);
                var zoneType = row.GetParamByParamId(zoneElementPassivityId);

                var zonechannelIndex = row.GetParamByParamId(zoneChannelIndexPassivityId);
                var zonechannelType = row.GetParamByParamId(zoneElementNamePassivityId);
                var zonechannelname = row.GetParamByParamId(zoneChannelTypePassivityId);
                var copyIndexParamValue = string.Copy(zonechannelIndex.UiValue);
                // The stored channel key must be an integer string; Convert.ToInt32 throws on any
                // other text.
                var copyIndexUiValue = Convert.ToInt32(zonechannelIndex.Value);
                //先赋值 通道index
                if (isInit)
                {
                    //上次的通道index，直接获取索引一样但类型发生了变化不予管制
                    copyIndexUiValue = Convert.ToInt32(zonechannelname.Value);
                }

                // A row with no zone gets a list of just None, and both its channel key and raw
                // channel index are set to "65535".
                if (zoneIndex.Value == _noneValue.ToString())
                {
                    zonechannelIndex.SetRange(values, true);
                    zonechannelIndex.SetRamValue(_noneValue.ToString(), false);
                    zonechannelname.SetRamValue(_noneValue.ToString(), false);
                }
                else
                {
                    // For a zone, the raw zone index picks the column directly, so it must be
                    // below the column count or the indexer throws.
                    if (zoneType.Value == ((Int32)ZoneOrFolderType.Zone).ToString())
                    {
                        // 根据zone名称，找到目标zone                    
                        TableParam channelColumns = columns.TableParams[Convert.ToInt32(zoneIndex.Value)];
                        //关聯 通道名称/索引
                        for (int j = 0; j < channelColumns.RowParams.Count; j++)
                        {
                            // The value read from initiative index 5 is passed as the type
                            // argument and the value from index 4 as the index argument; the first
                            // virtual parameter of each channel row supplies the text shown for
                            // the entry.
                            var channelName = channelColumns.RowParams[j].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                            var channelIndex = channelColumns.RowParams[j].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                            var channelAlias = ((VirtualParam)channelColumns.RowParams[j].VirtualParams.FirstOrDefault()).Value;
                            SetChannelCollectionByType(ref values, channelIndex, channelName, channelAlias);
                        }
                    }
                    else if(zoneType.Value == ((Int32)ZoneOrFolderType.FavouriteFolder).ToString())
                    {

                    }

                    // For the folder kind nothing is added, so such a row's list holds only None
                    // and any stored channel key falls back to None below.
                    zonechannelIndex.SetRange(values, true);

                    if (isInit)
                    {
                        // Raw index and channel type are combined into a key, for example analog
                        // channel 7 becomes 10007, and used only if the rebuilt list offers it.
                        var tempIndex = SetInitIndexOfChannel(zonechannelType, copyIndexUiValue); ;
                        if (values.ContainsKey(tempIndex.ToString()))
                        {
                            zonechannelIndex.SetRamValue(tempIndex.ToString(), false);
                        }
                        else
                        {
                            // Raw index and key both become None when the rebuilt key is not
                            // offered.
                            zonechannelname.Value = _noneValue.ToString();
                            zonechannelIndex.SetRamValue(zonechannelname.Value, false);
                        }
                    }
                    else if (!values.ContainsKey(copyIndexUiValue.ToString()))
                    {
                        zonechannelname.Value = _noneValue;
                        zonechannelIndex.SetRamValue(zonechannelname.Value, false);
                    }
                    else
                    {
                        //更换原index的参数以便名称显示正常
                        bool ifKeyChange = false;
                        // The same key now shows other text after a shifting change: find the
                        // entry whose text matches the text shown before and adopt its key; the
                        // last match scanned wins.
                        if (values[copyIndexUiValue.ToString()] != copyIndexParamValue && isChangeIndex != false)
                        {
                            foreach (KeyValuePair<string, string> pair in values)
                            {
                                if (pair.Value == copyIndexParamValue)
                                {
                                    // The matched key is turned back into a raw index using the
                                    // row's channel type, for example key 20004 with type XPT
                                    // gives 4.
                                    string tempChannelId = GetChannelIndexInRange(zonechannelType, pair.Key);
                                    zonechannelname.SetRamValue(tempChannelId, false);
                                    ifKeyChange = true;
                                    zonechannelIndex.SetRamValue(pair.Key.ToString(), false);
                                }
                            }
                            // No channel with the earlier text remains, so the row falls back to
                            // None.
                            if (!ifKeyChange)
                            {
                                zonechannelIndex.SetRamValue(_noneValue.ToString(), false);
                                zonechannelname.Value = _noneValue.ToString();
                            }
                        }
                        else
                        {
                            // Text unchanged, or no re-pointing requested: the current key is
                            // written back against the new list.
                            zonechannelIndex.SetRamValue(copyIndexUiValue.ToString(), false);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 高亮显示中，如果本身显示的是zone 则对应的索引值是zone表里的索引值；如果是favouritefolder，则索引值需要+10000
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void UpdateZoneIndexValue(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, TemplateBase template)
        {
            ///对zone和NR的嵌套描述
            int zoneIndexPassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            // Reads the combined zone key at passivity index 0 and writes the raw index (index 1)
            // and kind (index 4) from it on every row; the variable names carry other index
            // meanings.
            int zoneElementNamePassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            int zoneTypePassivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            var dataZone = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 5).BlockId, template);
            Table2dParam columns = dataZone.Table2D;
            var dataZoneAll = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).BlockId, template);
            var dataFavourite = dataZoneAll.Table2D;
            var dataNR = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).BlockId, template);


            // rowCount and the shared values list are built here but not read again in this
            // method.
            int rowCount = columns.TableParams.Count;

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(_noneValue, LanguagePackage.FindKey("None"));

            foreach (RowItemParam row in dataNR.Table.RowParams)
            {
                var zoneIndex = row.GetParamByParamId(zoneTypePassivityId);
                var zonehighlightIndex = row.GetParamByParamId(zoneIndexPassivityId);
                var zonehightype = row.GetParamByParamId(zoneElementNamePassivityId);
                var copyIndexParamValue = string.Copy(zoneIndex.UiValue);
                var copyIndexUiValue = Convert.ToInt32(zoneIndex.Value);
                // "65535" sets the raw index to None and leaves the kind as it was.
                if (copyIndexUiValue.ToString() == _noneValue)
                {
                    zonehighlightIndex.Value = _noneValue.ToString();
                    continue;
                }
                else if(copyIndexUiValue >= _indexNumber)
                {
                    // Keys from 10000 are folders: key 10002 gives raw index 2 and kind 1.
                    zonehighlightIndex.Value = (copyIndexUiValue - _indexNumber).ToString();
                    zonehightype.Value = 1.ToString();
                }
                else
                {
                    // Smaller keys are zones: key 3 gives raw index 3 and kind 0.
                    zonehighlightIndex.Value = copyIndexUiValue.ToString();
                    zonehightype.Value = 0.ToString();
                }
            }
        }


        /// <summary>
        /// Splits the combined channel key at passivity index 2 of one row into kind (index 5) and
        /// raw index (index 3) by its 10000 band; the enum value names differ from the channel type
        /// names used elsewhere, but the numbers written are 0, 1, 2 or 255.
        /// </summary>
        private void UpdatePresetIndexAndType(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
    ComplexLink relation, TemplateBase template, RowItemParam CurrentRow)
        {
            ParamBase presetParamBase = CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            ParamBase zoneIndexParamBase = CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            ParamBase zoneTypeParamBase = CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            // The key must be an integer string, and keys below zero take the first branch
            // unchanged.
            Int32 presetValue = Convert.ToInt32(presetParamBase.Value);

            if (presetValue < _indexNumber)
            {
                zoneIndexParamBase.SetRamValue(((Int32)ZoneOrFolderType.Zone).ToString(), false);
                zoneTypeParamBase.SetRamValue(presetValue.ToString(), false);
            }
            else if (presetValue >= _indexNumber && presetValue < 2 * _indexNumber)
            {
                zoneIndexParamBase.SetRamValue(((Int32)ZoneOrFolderType.FavouriteFolder).ToString(), false);
                zoneTypeParamBase.SetRamValue((presetValue - _indexNumber).ToString(), false);
            }
            else if (presetValue >= 2 * _indexNumber && presetValue < 3 * _indexNumber)
            {
                zoneIndexParamBase.SetRamValue(((Int32)ChannelType.XPT).ToString(), false);
                zoneTypeParamBase.SetRamValue((presetValue - 2 * _indexNumber).ToString(), false);
            }
            else if (presetValue >= 3 * _indexNumber)
            {
                zoneIndexParamBase.SetRamValue(((Int32)ChannelType.None).ToString(), false);
                zoneTypeParamBase.SetRamValue((presetValue - 3 * _indexNumber).ToString(), false);
             }

            return;
        }

        /// <summary>
        /// 根据汇流排的类型和汇流排的index 获取对应的汇流排名称 alias
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="channelIndex"></param>
        /// <param name="channelType"></param>
        /// <returns></returns>
        private string GetChannelName(ComplexLink relation, TemplateBase template, ParamBase channelIndex, ParamBase channelType)
        {
            int nameIdIndexOfConfig = 0;
            if (Convert.ToInt32(channelType.Value) == (Int32)ChannelType.Digital)
            {
                nameIdIndexOfConfig = (Int32)ChannelType.Digital;
            }
            else if (Convert.ToInt32(channelType.Value) == (Int32)ChannelType.Analog)
            {
                nameIdIndexOfConfig = (Int32)ChannelType.Analog;
            }
            else if (Convert.ToInt32(channelType.Value) == (Int32)ChannelType.XPT)
            {
                nameIdIndexOfConfig = 14;
            }
            int channelnameid = relation.InitiativeParamCollection.FirstOrDefault(x => nameIdIndexOfConfig == x.Index).ParamId;
            var row = Convert.ToInt32(channelIndex.Value);
            var channelblock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => nameIdIndexOfConfig == x.Index).BlockId, template);
            // The channel index must be a valid row position in that table, or the indexer throws.
            var channel = channelblock.Table.RowParams[row];
            var channelname = channel.GetParamByParamId(channelnameid);
            return channelname.Value;
        }

        /// <summary>
        /// Builds a combined channel key from a type and raw index: digital 5 gives 5, analog 5
        /// gives 10005, XPT 5 gives 20005, any other type 30005; the starting 65535 is replaced in
        /// every branch.
        /// </summary>
        private int SetInitIndexOfChannel(ParamBase _currentchannelType, int _currentKeyIndex)
        {
            int keyValueOfIndexzeroOperation = 65535;
            if (Convert.ToInt32(_currentchannelType.Value) == (Int32)ChannelType.Digital)
            {
                keyValueOfIndexzeroOperation = _currentKeyIndex;
            }
            else if (Convert.ToInt32(_currentchannelType.Value) == (Int32)ChannelType.Analog)
            {
                keyValueOfIndexzeroOperation = _currentKeyIndex + _indexNumber;
            }
            else if (Convert.ToInt32(_currentchannelType.Value) == (Int32)ChannelType.XPT)
            {
                keyValueOfIndexzeroOperation = _currentKeyIndex + 2 * _indexNumber;
            }
            else
            {
                keyValueOfIndexzeroOperation = _currentKeyIndex + 3 * _indexNumber;
            }
            return keyValueOfIndexzeroOperation;
        }

        /// <summary>
        /// Adds one channel to the caller's list under its combined key (raw index plus 0, 10000,
        /// 20000 or 30000 by type); if the key is already present the first text added is kept.
        /// </summary>
        private void SetChannelCollectionByType(ref Dictionary<string, string> values, ParamBase _channelTypeInZone, ParamBase _channelIndexInZone, string alias)
        {
            
            // Both the type and index parameter values must parse as integers, since each branch
            // converts them with Convert.ToInt32.
            if (Convert.ToInt32(_channelTypeInZone.Value) == (Int32)ChannelType.Digital)
            {
                if (!values.ContainsKey(_channelIndexInZone.Value))
                {
                    values.Add(_channelIndexInZone.Value, alias);
                }
            }
            else if (Convert.ToInt32(_channelTypeInZone.Value) == (Int32)ChannelType.Analog)
            {
                var tempchannelKey = Convert.ToInt32(_channelIndexInZone.Value) + _indexNumber;
                if (!values.ContainsKey(tempchannelKey.ToString()))
                {
                    values.Add(tempchannelKey.ToString(), alias);
                }
            }
            else if (Convert.ToInt32(_channelTypeInZone.Value) == (Int32)ChannelType.XPT)
            {
                var tempchannelKey = Convert.ToInt32(_channelIndexInZone.Value) + 2 * _indexNumber;
                if (!values.ContainsKey(tempchannelKey.ToString()))
                {
                    values.Add(tempchannelKey.ToString(), alias);
                }
            }
            else
            {
                var tempchannelKey = Convert.ToInt32(_channelIndexInZone.Value) + 3 * _indexNumber;
                if (!values.ContainsKey(tempchannelKey.ToString()))
                {
                    values.Add(tempchannelKey.ToString(), alias);
                }
            }
        }

        /// <summary>
        /// Inverse of the key encoding: strips the offset chosen by the channel type, so key 10007
        /// with type analog gives "7" and key 30002 with an unlisted type gives "2". The None
        /// default is replaced in every branch, and the key must parse as an integer.
        /// </summary>
        private string GetChannelIndexInRange(ParamBase _currentchannelType, string pairKey)
        {
            string result = _noneValue.ToString();
            if (Convert.ToInt32(_currentchannelType.Value) == (Int32)ChannelType.Digital)
            {
                result = pairKey.ToString();
            }
            else if (Convert.ToInt32(_currentchannelType.Value) == (Int32)ChannelType.Analog)
            {
                var tempchannelKey = Convert.ToInt32(pairKey) - _indexNumber;
                result = tempchannelKey.ToString();
            }
            else if (Convert.ToInt32(_currentchannelType.Value) == (Int32)ChannelType.XPT)
            {
                var tempchannelKey = Convert.ToInt32(pairKey) - 2 * _indexNumber;
                result = tempchannelKey.ToString();
            }
            else
            {
                result = (Convert.ToInt32(pairKey) - 3 * _indexNumber).ToString();
            }
            return result;
        }


    }
}
