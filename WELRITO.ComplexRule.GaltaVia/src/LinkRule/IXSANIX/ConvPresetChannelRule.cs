/*
 * Keeps the selectable lists and stored numbers of a preset-zone table in step with the zone,
 * folder and channel tables they point to. AppliedPassivityParamRule is the entry point. With null
 * args it does a first fill; otherwise it looks at the event type and the block or param it
 * touched, then calls UpdatePresetZoneParam and then UpdatePresetChannelParam, because the channel
 * step reads the zone number the zone step settles. Selections are string keys that place a
 * category in bands of 10000, and "65535" means no selection. Params are found by their Index in
 * the relation's initiative and passive collections, so those indexes are the contract with the
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class ConvPresetChannelRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DTC100;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.PresetZoneToPresetChannel;
        }

        public override void SetSerialNumber()
        {
            this.SerialNumber = 0;
        }

        /// <summary>
        /// Compared as strings ("0" or "1") against the zone-type param of each preset-zone row.
        /// </summary>
        private enum ZoneOrFolderType
        {
            Zone = 0,
            FavouriteFolder,
        }

        /// <summary>
        /// Numeric codes of the channel-type param. A digital channel adds no band offset, an
        /// analog one adds one band, XPT adds two, and any other code adds three. 255 is also the
        /// code written back for the fourth band by UpdatePresetIndexAndType.
        /// </summary>
        private enum ChannelType
        {
            Digital = 0,
            Analog = 1,
            XPT = 2,
            None = 255,

        }

        /// <summary>
        /// Key of the "None" entry in every range built here, and the value written to a selection
        /// or stored number that no longer resolves.
        /// </summary>
        private readonly string _noneValue = "65535";
        /// <summary>
        /// Width of one key band. Zone keys stay below it, and folder keys are their table position
        /// plus it. Channel keys add 0, 1, 2 or 3 times it by channel type.
        /// </summary>
        private readonly int _indexNumber = 10000;

        /// <summary>
        /// Returns null without touching anything if either collection is null or empty, or if the
        /// relation or template is null. On the initial call (args null) it returns the passive
        /// collection after filling it. On the event path it updates params in place and returns
        /// null.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || initiativeParamBases.Any() == false || passivityParamBases == null || passivityParamBases.Any() == false || relation == null || template == null) {
                return null;
            }

            // Only the initial path sets this. Every event branch passes false, so the update
            // methods read the current selection instead of rebuilding it from stored numbers.
            var isInit = false;
            if (args == null) {
                //如果参数=null，初始化展示界面时，执行下面语句
                isInit = true;
                //设置值初始化
                this.UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit);
                // Runs after the zone fill because it reads the zone number that
                // UpdatePresetZoneParam has just written into passive index 1.
                this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit);
                return passivityParamBases;
            }

            var isNeedModify = false;

            // 更改预置区电平的时候
            if (args is ValueChangedArgs)
            {
                var valueParam = args as ValueChangedArgs;
                // A change to initiative param 6, 12 or 13 changes which zones or folders can be
                // offered. So the zone lists are rebuilt, without the rename search.
                if (valueParam.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId) ||
                    valueParam.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 12 == x.Index).ParamId) ||
                    valueParam.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 13 == x.Index).ParamId))
                {
                    this.UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit);
                    // Param 6 is the switch that UpdatePresetZoneParam reads before adding folder
                    // entries. Turning it to "0" removes those entries, so the channel lists are
                    // rebuilt as well.
                    if (valueParam.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId)
                        && valueParam.CurrentParamBase.Value == "0")
                    {
                        this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit);
                    }

                }
            }

            //更改预置区电平的某行
            else if (args is RowChangedArgs)
            {
                var rowNo = args as RowChangedArgs;
                // Rows changed in blocks 0, 1 or 14 only trigger a channel rebuild. These are the
                // blocks GetChannelName picks for digital, analog and XPT names.
                if (rowNo.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                    || rowNo.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId)
                    || rowNo.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 14 == x.Index).BlockId))
                {
                    this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit);

                }
            }

            // 增加预置区上通道的时候
            else if (args is AddRowArgs)
            {
                var addRowArgs = args as AddRowArgs;
                // Adding rows to the channel tables (block 5) or folder tables (block 8) only
                // extends the lists. So existing keys are re-applied without the name search.
                if (addRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).BlockId) ||
                    addRowArgs.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId))
                {
                    this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit);
                }
            }

            // 批量增加预置区上通道的时候
            else if (args is BatchAddRowArgs)
            {
                var batchAddRowArgs = args as BatchAddRowArgs;
                if (batchAddRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).BlockId) ||
                    batchAddRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId))
                {
                    this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit);
                }
            }

            else if (args is RowValueChangedArgs)
            {
                var rowValueChanged = args as RowValueChangedArgs;
                // The row's zone selection changed. UpdateZoneIndexValue first splits the chosen
                // key into stored number and type, and only then can the channel rebuild find the
                // chosen zone's table.
                if (rowValueChanged.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => 9 == x.Index).ParamId)
                {
                    this.UpdateZoneIndexValue(initiativeParamBases, passivityParamBases, relation, template);
                    this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit);
                }
                else if (rowValueChanged.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => 10 == x.Index).ParamId)
                {
                    // The row's channel selection changed. Only this row is decoded into channel
                    // type and raw number; no list is rebuilt.
                    this.UpdatePresetIndexAndType(initiativeParamBases, passivityParamBases, relation, template, rowValueChanged.CurrentRow);
                }
            }

            // 删除预置区通道的时候
            else if (args is DeleteRowArgs)
            {
                var deleteRowArgs = args as DeleteRowArgs;
                // Deleting rows can shift table or row positions. The channel rebuild therefore
                // runs with isChangeIndex true, so selections are found again by their shown name.
                if (deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId) ||
                    deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).BlockId) ||
                    deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId) ||
                    deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 14 == x.Index).BlockId))
                {
                    // A folder is offered only while one of its rows passes the row check in
                    // UpdatePresetZoneParam. Deleting folder rows can therefore remove it from the
                    // zone lists, so those lists are rebuilt first.
                    if (deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId)
                       )
                    {
                        this.UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                    }
                    this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                }

            }

            // 批量删除预置区通道的时候
            else if (args is BatchDeleteRowArgs)
            {
                var batchDeleteRowArgs = args as BatchDeleteRowArgs;
                if (batchDeleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId) ||
                    batchDeleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    batchDeleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).BlockId) ||
                    batchDeleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId) ||
                    batchDeleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 14 == x.Index).BlockId)
                    )
                {
                    if (batchDeleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId))
                    {
                        this.UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                    }
                    this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                }

            }

            else if (args is AddTableArgs)
            {

                var addTableArgs = args as AddTableArgs;
                // Adding a zone table (block 4) or folder table (block 8) adds an entry to the
                // zone lists. Only those are rebuilt here, without the rename search.
                if (addTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).BlockId) ||
                    addTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId))
                {

                    this.UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit);
                }
            }

            else if (args is DeleteTableArgs)
            {
                var delTableArgs = args as DeleteTableArgs;
                if (delTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).BlockId) ||
                    delTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId))
                {
                    // Deleting, batch-deleting or moving tables in blocks 4 or 8, or moving tables
                    // in blocks 0, 1 or 14, renumbers positions. These cases are collected here
                    // and handled once below.
                    isNeedModify = true;
                }
            }

            else if (args is BatchDeleteTableArgs)
            {
                var batchDeleteTableArgs = args as BatchDeleteTableArgs;
                if (batchDeleteTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).BlockId) ||
                    batchDeleteTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId))
                {
                    isNeedModify = true;
                }
            }


            else if (args is Table2DMoveArgs)
            {
                var table2DMoveArgs = args as Table2DMoveArgs;
                if (table2DMoveArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).BlockId)
                    || table2DMoveArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).BlockId))
                {
                    isNeedModify = true;
                }
            }

            else if (args is TableMoveUpArgs)
            {
                var tableMoveUpArgs = args as TableMoveUpArgs;
                if (tableMoveUpArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId
                    || tableMoveUpArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId
                    || tableMoveUpArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => 14 == x.Index).BlockId)
                {
                    isNeedModify = true;
                }
            }
            else if (args is TableMoveDownArgs)
            {
                var tableMoveDownArgs = args as TableMoveDownArgs;
                if (tableMoveDownArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId
                    || tableMoveDownArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId
                    || tableMoveDownArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => 14 == x.Index).BlockId)
                {
                    isNeedModify = true;
                }
            }

            // Both lists are rebuilt with isChangeIndex true, zone first, so that keys shifted by
            // the move or delete are matched again by name.
            if (isNeedModify)
            {
                this.UpdatePresetZoneParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
                this.UpdatePresetChannelParam(initiativeParamBases, passivityParamBases, relation, template, isInit, true);
            }


            // The event path reports nothing back. Its effects are the SetRange, SetRamValue and
            // Value writes on the preset-zone rows.
            return null;
        }

        //***********************************************INIT DATASTRUCTURE*************************************START
        private void UpdatePresetZoneParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases
            , ComplexLink relation, TemplateBase template, bool isInit, bool isChangeIndex = false)
        {
            #region Support keyVerbParam

            // Passive index 0 is the selectable zone param, index 1 holds the stored zone or
            // folder number, and index 4 holds the zone-or-folder type.
            var zoneranneCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var zoneTypeCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            var zoneLevelCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            #endregion

            // Tables of initiative block 4 supply the zone names. Block 9 is the preset-zone table
            // whose rows are updated.
            var presetChannel = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault
                (e => 4 == e.Index).BlockId, template).Table2D;
            var zonePar = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault
                (e => 9 == e.Index).BlockId, template);

            // Rebuilt on each call and shared by all rows. Every row therefore gets the same zone
            // and folder list.
            var range = new Dictionary<string, string>();

            range.Add(_noneValue, LanguagePackage.FindKey("None"));

            //给区域的号码赋值
            for (int i = 0; i < presetChannel.TableParams.Count; i++)
            {
                // Zone keys are the table positions "0", "1" and so on, so a later reorder changes
                // which name a stored key resolves to.
                if (!range.ContainsKey(i.ToString()))
                {
                    range.Add(i.ToString(), presetChannel.TableParams[i].Name);
                }
            }

            // Folder entries are offered only when initiative param 6 exists and its value in
            // initiativeParamBases is "1".
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 6);

            if (favouriteswitch != null)
            {
                var favouriteswitchValue = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
                if (favouriteswitchValue != null && favouriteswitchValue.Value == "1")
                {
                    var favouritefolder = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 8).BlockId, template);
                    // A folder at position i is listed as key 10000+i only if its name is
                    // non-empty and at least one of its rows has initiative param 11 set to "1".
                    // For example, a qualifying folder at position 2 becomes "10002".
                    for (int i = 0; i < favouritefolder.Table2D.TableParams.Count; i++)
                    {
                        var favouritefoldername = favouritefolder.Table2D.TableParams[i].Name;
                        if (!string.IsNullOrEmpty(favouritefoldername))
                        {
                            var isVaild = false;
                            foreach (var childrenFavouriteFolder in favouritefolder.Table2D.TableParams[i].RowParams)
                            {
                                if (childrenFavouriteFolder.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 11).ParamId).Value == "1")
                                {
                                    isVaild = true;
                                }
                            }
                            if (!range.ContainsKey((_indexNumber + i).ToString()))
                            {
                                if (isVaild)
                                {
                                    range.Add((_indexNumber + i).ToString(), favouritefoldername);
                                }
                            }

                        }
                    }

                }
            }

            foreach (var presetZone in zonePar.Table.RowParams)
            {
                var index = presetZone.GetParamByParamId(zoneLevelCfgId);
                var cache = presetZone.GetParamByParamId(zoneranneCfgId);
                var type = presetZone.GetParamByParamId(zoneTypeCfgId);

                // Taken before SetRange, so the name check below compares against the value shown
                // before the new range was applied.
                var currentKeyIndex = string.Copy(index.UiValue);

                var indexOld = string.Copy(index.Value);

                // From here on, index offers only the keys in the freshly built range.
                index.SetRange(range, true);

                if (isInit)
                {
                    // On the first fill the selection is rebuilt from the stored number rather
                    // than from the selectable param.
                    indexOld = string.Copy(cache.Value);
                    // 新增加的数据，如果预置区不可用，预置区模式是有线，给序号赋缺省值
                    if (type.Value == ((int)ZoneOrFolderType.Zone).ToString() || indexOld == _noneValue)
                    {
                        // A zone number that has no entry (for example "7" with three zone tables)
                        // is reset to "65535" in both the selection and the stored number.
                        if (!range.ContainsKey(indexOld))
                        {
                            indexOld = _noneValue;
                        }
                        index.SetRamValue(indexOld.ToString(), false);
                        cache.SetRamValue(indexOld.ToString(), false);

                    }

                    // 新增加的数据，无线预置
                    else if (type.Value == ((int)ZoneOrFolderType.FavouriteFolder).ToString())
                    {
                        // A folder's stored number is shifted into the folder band without a range
                        // check; for example, "3" becomes "10003". Convert.ToInt32 throws on a
                        // non-numeric string.
                        index.SetRamValue((Convert.ToInt32(indexOld) + this._indexNumber).ToString(), false);

                    }

                }
                else
                {
                    // Outside the first fill the current selection key is checked. A key that
                    // vanished resets both the stored number and the selection to "65535".
                    if (!range.ContainsKey(indexOld))
                    {
                        cache.Value = _noneValue.ToString();
                        index.SetRamValue(_noneValue.ToString(), false);
                    }
                    else
                    {
                        var isFind = false;

                        // 当工作区预置区的时候，根据预置区的名称，设置预置区的序号
                        if (range[indexOld] != currentKeyIndex && isChangeIndex == true)
                        {
                            foreach (KeyValuePair<string, string> pair in range)
                            {
                                // 在所有工作区预置区通道工作区域中找到与旧值相同的预制区名称
                                if (pair.Value == currentKeyIndex
                                    && (Convert.ToInt32(pair.Key) < _indexNumber) == (Convert.ToInt32(type.Value) == (int)ZoneOrFolderType.Zone))
                                {
                                    // 如果是有线预置区域，就设置喂预置区的序号
                                    if (Convert.ToInt32(type.Value) == (int)ZoneOrFolderType.Zone)
                                    {
                                        // The loop does not stop at a match, so if two entries in
                                        // the band share the name, the last one enumerated wins.
                                        cache.SetRamValue(pair.Key.ToString(), false);
                                    }
                                    // 如果是无线预置区域，就设置喂序号-1万
                                    else
                                    {
                                        // Folder rows store the position without the band offset;
                                        // for example, key "10001" stores "1".
                                        cache.SetRamValue((Convert.ToInt32(pair.Key) - _indexNumber).ToString(), false);
                                    }

                                    isFind = true;
                                    index.SetRamValue(pair.Key.ToString(), false);
                                }
                            }
                            // If no entry carries the old name, the row falls back to no
                            // selection.
                            if (isFind == false)
                            {
                                index.SetRamValue(_noneValue.ToString(), false);
                                cache.Value = _noneValue.ToString();
                            }
                        }
                        else
                        {

                            // Names still match, or no renumbering happened: the previous key is
                            // re-applied under the new range.
                            index.SetRamValue(indexOld.ToString(), false);
                        }
                    }
                }
            }
        }

        private void UpdatePresetChannelParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases
            , ComplexLink relation, TemplateBase template, bool isInit, bool isChangeIndex = false)
        {
            #region Support keyVerbParam

            // Here passive index 1 is read as the zone number written by UpdatePresetZoneParam.
            // Index 2 is the selectable channel param, index 3 holds the channel's raw number, and
            // index 5 holds its channel type.
            var zoneTypeCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            var zoneLevelCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var zoneChannelCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            var tbName = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var channelTypeCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;

            #endregion

            // The tables of initiative block 5 hold each zone's channels. The stored zone number
            // is used as a position into them, so they must line up with the zone tables of block
            // 4.
            var presetChannel = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault
                (e => 5 == e.Index).BlockId, template).Table2D;
            var presetZone = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault
                (e => 9 == e.Index).BlockId, template);

            // Each row gets its own range, because the channels offered depend on the zone chosen
            // in that row.
            foreach (var presetZoneChannels in presetZone.Table.RowParams)
            {
                //创建每行的对象
                var range = new Dictionary<string, string>();
                range.Add(_noneValue, LanguagePackage.FindKey("None"));

                var zoneName = presetZoneChannels.GetParamByParamId(tbName);

                //预置区的序号
                var currentKeyIndex = presetZoneChannels.GetParamByParamId(zoneLevelCfgId);

                //预置区的通道序号
                var channelIndexInZone = presetZoneChannels.GetParamByParamId(zoneChannelCfgId);

                //预置区的类型
                var channelTypeInZone = presetZoneChannels.GetParamByParamId(zoneTypeCfgId);

                //通道类型
                var channelType = presetZoneChannels.GetParamByParamId(channelTypeCfgId);

                // Shown channel name before the range is replaced, kept for the name search below.
                var currentChannelValue = string.Copy(channelIndexInZone.UiValue);

                var indexOfChannel = Convert.ToInt32(channelIndexInZone.Value);

                if (isInit)
                {
                    // On the first fill the working number is the raw channel number from passive
                    // index 3, not the selection key.
                    indexOfChannel = Convert.ToInt32(currentKeyIndex.Value);
                }

                // With no zone chosen, the only channel option is None and both channel values are
                // reset.
                if (zoneName.Value == _noneValue.ToString())
                {
                    channelIndexInZone.SetRange(range, true);
                    channelIndexInZone.SetRamValue(_noneValue.ToString(), false);
                    currentKeyIndex.SetRamValue(_noneValue.ToString(), false);
                }
                else
                {
                    // Only zone-type rows collect channels. For a folder-type row the range stays
                    // None only, so any other selection resolves to none below.
                    if (channelTypeInZone.Value == ((int)ZoneOrFolderType.Zone).ToString())
                    {
                        var currentZoneChannels = presetChannel.TableParams[Convert.ToInt32(zoneName.Value)];
                        for (var k = 0; k < currentZoneChannels.RowParams.Count; k++)
                        {
                            // For each channel row, initiative param 5 decides the band and
                            // initiative param 4 gives the number. For example, type "1" with
                            // number "4" yields key "10004".
                            var inputInZone = (currentZoneChannels.RowParams[k].GetParamByParamId(
                                relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId));

                            var outputInZone = (currentZoneChannels.RowParams[k].GetParamByParamId(
                                relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId));

                            // Each channel's list text is the value of the row's first virtual
                            // param.
                            var alias = (currentZoneChannels.RowParams[k].VirtualParams.FirstOrDefault()).Value;
                            SetChannelCollectionByType(ref range, outputInZone, inputInZone, alias);
                        }

                    }
                    channelIndexInZone.SetRange(range, true);
                    if (isInit)
                    {
                        // The raw number is encoded with the row's channel type, for example
                        // analog 5 becomes 10005. If that key is in the zone's channel list it is
                        // selected; otherwise the row falls back to none.
                        var channelIndexValue = SetInitIndexOfChannel(channelType, indexOfChannel);
                        if (range.ContainsKey(channelIndexValue.ToString()))
                        {
                            channelIndexInZone.SetRamValue(channelIndexValue.ToString(), false);
                        }
                        else
                        {
                            currentKeyIndex.Value = _noneValue.ToString();
                            channelIndexInZone.SetRamValue(currentKeyIndex.Value, false);
                        }
                    }
                    else
                    {
                        // Outside the first fill, indexOfChannel is the current selection key. If
                        // it is no longer offered, it resets to none.
                        if (!range.ContainsKey(indexOfChannel.ToString()))
                        {
                            currentKeyIndex.Value = _noneValue.ToString();
                            channelIndexInZone.SetRamValue(currentKeyIndex.Value, false);
                        }

                        else
                        {
                            var isFind = false;

                            // 当工作区预置区的时候，根据预置区的名称，设置预置区的序号
                            if (range[indexOfChannel.ToString()] != currentChannelValue && isChangeIndex == true)
                            {
                                foreach (KeyValuePair<string, string> pair in range)
                                {
                                    // 在所有工作区预置区通道工作区域中找到与旧值相同的预制区名称
                                    if (pair.Value == currentChannelValue)
                                    {
                                        // The matching key is decoded back to a raw number using
                                        // the row's channel-type param, not the key's band. The
                                        // loop keeps going, so the last entry with that name wins.
                                        string channelIndexValue = GetChannelIndexInRange(channelType, pair.Key);
                                        currentKeyIndex.SetRamValue(channelIndexValue, false);
                                        isFind = true;
                                        channelIndexInZone.SetRamValue(pair.Key.ToString(), false);
                                    }
                                }
                                if (isFind == false)
                                {
                                    channelIndexInZone.SetRamValue(_noneValue.ToString(), false);
                                    currentKeyIndex.Value = _noneValue.ToString();
                                }
                            }
                            else
                            {
                                // Name unchanged, or no renumbering happened: the existing key is
                                // re-applied under the new range.
                                channelIndexInZone.SetRamValue(indexOfChannel.ToString(), false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits each row's zone selection key into the stored number and the zone-or-folder type
        /// that UpdatePresetZoneParam reads back. For example, "10002" gives number "2" and type
        /// FavouriteFolder, and "4" gives "4" and Zone.
        /// </summary>
        private void UpdateZoneIndexValue(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases
            , ComplexLink relation, TemplateBase template)
        {
            #region Support keyVerbParam

            var zoneTypeCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            var zoneLevelCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var zoneChannellCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            #endregion

            var zonePar = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault
                (e => 9 == e.Index).BlockId, template);

            foreach (var presetZoneChannels in zonePar.Table.RowParams)
            {
                var channelIndexInZone = presetZoneChannels.GetParamByParamId(zoneChannellCfgId);

                var zoneLevel = presetZoneChannels.GetParamByParamId(zoneLevelCfgId);

                var zoneType = presetZoneChannels.GetParamByParamId(zoneTypeCfgId);
                // Convert.ToInt32 throws on a non-numeric selection value.
                var indexOfChannel = Convert.ToInt32(channelIndexInZone.Value);

                //如果预置区序号时65535
                if (indexOfChannel.ToString() == _noneValue)
                {
                    //预置区的键序值 = 65535
                    zoneLevel.Value = _noneValue.ToString();
                }
                //如果预置区不为65535
                else
                {
                    //预置区的值>=10000
                    if (indexOfChannel >= this._indexNumber)
                    {
                        //设置并应用值
                        zoneLevel.Value = (indexOfChannel - _indexNumber).ToString();
                        // A key of 10000 or more is read as a folder; its band offset is removed
                        // for storage.
                        zoneType.Value = ((int)ZoneOrFolderType.FavouriteFolder).ToString();
                    }
                    //预置区的值<10000
                    else
                    {
                        zoneLevel.Value = indexOfChannel.ToString();
                        zoneType.Value = ((int)ZoneOrFolderType.Zone).ToString();
                    }
                }
            }

        }

        /// <summary>
        /// Works on one row only. It decodes the channel key at passive index 2 into a type code
        /// (written to passive index 5) and a raw number (written to passive index 3).
        /// </summary>
        private void UpdatePresetIndexAndType(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases
            , ComplexLink relation, TemplateBase template, RowItemParam CurrentRow)
        {
            #region Support keyVerbParam

            var zoneTypeCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var zoneLevelCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            var zoneChannelCfgId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            #endregion

            //预置区的通道的信息
            var channelIndexInZone = CurrentRow.GetParamByParamId(zoneChannelCfgId);

            var zoneLevel = CurrentRow.GetParamByParamId(zoneLevelCfgId);

            var zoneType = CurrentRow.GetParamByParamId(zoneTypeCfgId);

            //预置区的子通道键序值
            var indexOfChannel = Convert.ToInt32(channelIndexInZone.Value);

            // Each band of 10000 maps to one type code; for example, 20007 gives code "2" and
            // number "7". The none key 65535 falls in the last branch and yields code "255" and
            // number "35535".
            if (indexOfChannel < this._indexNumber)
            {
                zoneLevel.SetRamValue(0.ToString(), false);
                zoneType.SetRamValue(indexOfChannel.ToString(), false);
                return;
            }

            if (indexOfChannel >= this._indexNumber && indexOfChannel < 2 * this._indexNumber)
            {
                zoneLevel.SetRamValue(1.ToString(), false);
                zoneType.SetRamValue((indexOfChannel - 1 * this._indexNumber).ToString(), false);
                return;
            }

            if (indexOfChannel >= 2 * this._indexNumber && indexOfChannel < 3 * this._indexNumber)
            {
                zoneLevel.SetRamValue(2.ToString(), false);
                zoneType.SetRamValue((indexOfChannel - 2 * this._indexNumber).ToString(), false);
                return;
            }

            if (indexOfChannel >= 3 * this._indexNumber)
            {
                zoneLevel.SetRamValue(255.ToString(), false);
                zoneType.SetRamValue((indexOfChannel - 3 * this._indexNumber).ToString(), false);

            }
        }
        //***********************************************INIT DATASTRUCTURE*************************************END

        private string GetChannelName(ComplexLink relation, TemplateBase template, ParamBase channelIndex, ParamBase channelType)
        {
            // Picks which initiative entry holds the names for the channel type: 0 for digital, 1
            // for analog, 14 for XPT. Any other code keeps 0.
            var nameIdIndexOfConfig = 0;
            if (Convert.ToInt32(channelType.Value) == (int)ChannelType.Digital) {
                nameIdIndexOfConfig = 0;
            }
            else if (Convert.ToInt32(channelType.Value) == (int)ChannelType.Analog) {
                nameIdIndexOfConfig = 1;
            }
            else if (Convert.ToInt32(channelType.Value) == (int)ChannelType.XPT) {
                nameIdIndexOfConfig = 14;
            }

            var channelNameCfgId = relation.InitiativeParamCollection.FirstOrDefault(x => nameIdIndexOfConfig == x.Index).ParamId;
            var currentKeyIndex = Convert.ToInt32(channelIndex.Value);

            // The raw channel number is used as a row position in that entry's block table. The
            // name is read from that row.
            return BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => nameIdIndexOfConfig == x.Index).BlockId, template).Table.RowParams[currentKeyIndex].GetParamByParamId(channelNameCfgId).Value;
        }

        /// <summary>
        /// Encodes a raw channel number into its band by channel type; for example, XPT 3 gives
        /// 20003. The starting 65535 is always replaced, since the final else covers every other
        /// code.
        /// </summary>
        private int SetInitIndexOfChannel(ParamBase _currentchannelType, int _currentKeyIndex)
        {
            var indexOfChannel = 65535;
            if (Convert.ToInt32(_currentchannelType.Value) == (int)ChannelType.Digital) {
                indexOfChannel = _currentKeyIndex;
            }
            else if (Convert.ToInt32(_currentchannelType.Value) == (int)ChannelType.Analog) {
                indexOfChannel = _currentKeyIndex + this._indexNumber;
            }
            else if (Convert.ToInt32(_currentchannelType.Value) == (int)ChannelType.XPT) {
                indexOfChannel = _currentKeyIndex + 2 * this._indexNumber;
            }
            else {
                indexOfChannel = _currentKeyIndex + 3 * this._indexNumber;
            }
            return indexOfChannel;
        }

        /// <summary>
        /// Adds one channel to the list under its banded key. If a key is already present, the
        /// first alias stays and later duplicates are skipped. Digital keys use the number string
        /// exactly as stored.
        /// </summary>
        void SetChannelCollectionByType(ref Dictionary<string, string> values, ParamBase _channelTypeInZone, ParamBase _channelIndexInZone, String alias)
        {
            if (Convert.ToInt32(_channelTypeInZone.Value) == (int)ChannelType.Digital) {
                if (!values.ContainsKey(_channelIndexInZone.Value))
                    values.Add(_channelIndexInZone.Value, alias);
            }
            else if (Convert.ToInt32(_channelTypeInZone.Value) == (int)ChannelType.Analog) {
                var index = Convert.ToInt32(_channelIndexInZone.Value) + this._indexNumber;
                if (!values.ContainsKey(index.ToString()))
                    values.Add(index.ToString(), alias);
            }
            else if (Convert.ToInt32(_channelTypeInZone.Value) == (int)ChannelType.XPT) {
                var index = Convert.ToInt32(_channelIndexInZone.Value) + 2 * this._indexNumber;
                if (!values.ContainsKey(index.ToString()))
                    values.Add(index.ToString(), alias);
            }
            else {
                var index = Convert.ToInt32(_channelIndexInZone.Value) + 3 * this._indexNumber;
                if (!values.ContainsKey(index.ToString()))
                    values.Add(index.ToString(), alias);
            }
        }
        /// <summary>
        /// Inverse of SetInitIndexOfChannel: it removes the band offset chosen by the type param;
        /// for example, analog "10004" gives "4". The result does not depend on which band the key
        /// itself sits in.
        /// </summary>
        string GetChannelIndexInRange(ParamBase _currentchannelType, string pairKey)
        {
            string currentKeyIndex = _noneValue.ToString();
            if (Convert.ToInt32(_currentchannelType.Value) == (int)ChannelType.Digital) {
                currentKeyIndex = pairKey.ToString();
            }
            else if (Convert.ToInt32(_currentchannelType.Value) == (int)ChannelType.Analog) {
                currentKeyIndex = (Convert.ToInt32(pairKey) - this._indexNumber).ToString();
            }
            else if (Convert.ToInt32(_currentchannelType.Value) == (int)ChannelType.XPT) {
                currentKeyIndex = (Convert.ToInt32(pairKey) - 2 * this._indexNumber).ToString();
            }
            else {
                currentKeyIndex = (Convert.ToInt32(pairKey) - 3 * this._indexNumber).ToString();
            }
            return currentKeyIndex;

        }
    }
}
