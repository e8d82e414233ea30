/*
 * Keeps the choice lists and values of the predefined-group-folder and group-call-index parameters
 * on each row of the temporary group call block. It also enables or disables those parameters and
 * the message type. Folder choices come from the mode's static folder table and, when the
 * favourite switch is "1", from favourite folders. Group choices come from the folder whose name
 * matches the selected folder's display text, named from the mode's group table and then the DGNA
 * table. Each list starts with "-1" mapped to the localized "None", and a selection missing from a
 * rebuilt list falls back to "-1".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Config;
using WELRITO.DataBaseService;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// All members are static. The only shared state is the four default-value fields, which the
    /// code here reads but never reassigns.
    /// </summary>
    public static class OneCallHelper
    {
        /// <summary>
        /// Block ids are passed as ints to BlockDataFactory.FindBlockData. OneCall holds the rows
        /// this helper edits, the group and folder pairs are chosen by mode, and the favourite and
        /// DGNA blocks supply extra choices.
        /// </summary>
        public enum BlockId
        {
            /// <summary>
            /// 临时分组呼叫
            /// </summary>
            OneCall = 810,
            /// <summary>
            /// TMO分组信息
            /// </summary>
            DRANONOGroup = 12,
            /// <summary>
            /// DMO分组信息
            /// </summary>
            DMOGroup = 561,
            /// <summary>
            /// DMO文件夹
            /// </summary>
            DMOFolder = 24,
            /// <summary>
            /// TMO文件夹
            /// </summary>
            DRANONOFolder = 25,
            /// <summary>
            /// 收藏夹
            /// </summary>
            FavouriteFolder = 843,
            /// <summary>
            /// 收藏夹开关
            /// </summary>
            FavouriteSwitchSetting = 844,
            /// <summary>
            /// 静态分组GNA表
            /// </summary>
            TMODGNAGroup = 761,
        }


        /// <summary>
        /// Parameter ids are looked up in rows, in table attached data or in block parameters, and
        /// each is cast to int first. The DMO/DRANONO pairs are chosen by the mode selectors below.
        /// </summary>
        private enum ParamId
        {
            #region 临时分组呼叫

            /// <summary>
            /// 工作模式
            /// </summary>
            OneCallWorkMode = 4234,

            /// <summary>
            /// 预定义分组文件夹
            /// </summary>
            OneCallPredefinedGroupFolder = 4209,

            /// <summary>
            /// 组呼索引
            /// </summary>
            OneCallGroupCallIndex = 4214,

            /// <summary>
            /// 消息类型
            /// </summary>
            OneCallMessageType = 4219,

            /// <summary>
            /// 目标地址类型
            /// </summary>
            OneCallDestinationAddressType = 4194,

            #endregion

            #region DRANONO
            /// <summary>
            /// TMO组名称id
            /// </summary>
            DRANONOGroupNameParamId = 893,

            /// <summary>
            /// TMO组ID id
            /// </summary>
            DRANONOGroupIdParamId = 893,

            /// <summary>
            /// TMO组索引所在文件夹标识：文件夹索引
            /// </summary>
            DRANONOGroupIndexOfFolder = 234,
            #endregion

            #region DMO
            /// <summary>
            /// DMO组名称id
            /// </summary>
            DMOGroupNameParamId = 173,
            /// <summary>
            /// DMO组ID id
            /// </summary>
            DMOGroupIdParamId = 172,
            /// <summary>
            /// DMO组索引所在文件夹标识：文件夹索引
            /// </summary>
            DMOGroupIndexOfFolder = 142,
            #endregion
            #region DRANONO_DMO
            /// <summary>
            /// TMO静态组ID
            /// </summary>
            DRANONOStaticGroupID = 4567,
            /// <summary>
            /// DMO静态组ID
            /// </summary>
            DMOStaticGroupID = 4571,
            /// <summary>
            /// TMO静态文件夹ID
            /// </summary>
            DRANONOStaticFolderID = 4513,
            /// <summary>
            /// DMO静态文件夹ID
            /// </summary>
            DMOStaticFolderID = 4508,
            /// <summary>
            /// TMO静态文件夹可见性ID
            /// </summary>
            DRANONOStaticFolderVisibilityID = 154,
            /// <summary>
            /// DMO静态文件夹可见性ID
            /// </summary>
            DMOStaticFolderVisibilityID = 500,
            /// <summary>
            /// TMO静态文件夹附属ID
            /// </summary>
            DRANONOStaticFolderParentID = 4516,
            /// <summary>
            /// DMO静态文件夹附属ID
            /// </summary>
            DMOStaticFolderParentID = 4511,
            #endregion

            #region Favourite

            /// <summary>
            /// This is read from the FavouriteSwitchSetting block. Only the value "1" adds
            /// favourite folders to the folder list and favourite entries to the group list.
            /// </summary>
            FavouriteSwitchID = 4660,
            /// <summary>
            /// These are per-folder attached data in the favourite folder block. A visibility of
            /// "0" hides the folder, and FavouriteFolderID gives its key in the folder list, or
            /// "-1" when absent.
            /// </summary>
            FavouriteFolderVisibility = 4656,
            FavouriteFolderID = 4649,
            /// <summary>
            /// This is row data inside a favourite folder, and it must parse as an int to become a
            /// group-list key.
            /// </summary>
            FavouriteFolderRowID = 4652,
            /// <summary>
            /// 群组可见性
            /// </summary>
            FavouriteFolderGroupVisibility = 4653,
            /// <summary>
            /// A row is listed only when its number type equals the current mode's integer as text.
            /// The UiValue of its APID parameter is the name shown.
            /// </summary>
            FavouriteFolderNumberType = 4650,
            FavouriteFolderAPID = 4651,

            #endregion

            #region DGNA表
            /// <summary>
            /// The DGNA table is searched by TMODGNAGroupID for a group index, and TMODGNAGroupName
            /// gives the fallback name.
            /// </summary>
            TMODGNAGroupID = 4581,
            TMODGNAGroupName = 3441,
            #endregion
        }

        /// <summary>
        /// Both converters only cast the enum to int, so the numbers above are used exactly as
        /// written.
        /// </summary>
        private static int GetBlockId(BlockId blockId) { return (int)blockId; }
        private static int GetParamId(ParamId paramId) { return (int)paramId; }
        /// <summary>
        /// DMO selects the DMO parameter id, and every other mode selects the DRANONO one.
        /// </summary>
        private static int GetGroupNameParamId(Mode mode) { return GetParamId(mode == Mode.DMO ? ParamId.DMOGroupNameParamId : ParamId.DRANONOGroupNameParamId); }
        /// <summary>
        /// The group id, folder index, static group, static folder, visibility and parent selectors
        /// follow the same rule, so any mode other than DMO reads the DRANONO ids.
        /// </summary>
        private static int GetGroupIdParamId(Mode mode) { return GetParamId(mode == Mode.DMO ? ParamId.DMOGroupIdParamId : ParamId.DRANONOGroupIdParamId); }
        private static int GetGroupIndexOfFolder(Mode mode) { return GetParamId(mode == Mode.DMO ? ParamId.DMOGroupIndexOfFolder : ParamId.DRANONOGroupIndexOfFolder); }
        private static int GetStaticGroupParamId(Mode mode) { return GetParamId(mode == Mode.DMO ? ParamId.DMOStaticGroupID : ParamId.DRANONOStaticGroupID); }
        private static int GetStaticFolderParamId(Mode mode) { return GetParamId(mode == Mode.DMO ? ParamId.DMOStaticFolderID : ParamId.DRANONOStaticFolderID); }
        private static int GetStaticFolderVisibilityParamId(Mode mode) { return GetParamId(mode == Mode.DMO ? ParamId.DMOStaticFolderVisibilityID : ParamId.DRANONOStaticFolderVisibilityID); }
        private static int GetStaticFolderParentParamId(Mode mode) { return GetParamId(mode == Mode.DMO ? ParamId.DMOStaticFolderParentID : ParamId.DRANONOStaticFolderParentID); }


        /// <summary>
        /// "-1" is the key of the "None" entry at the head of both lists. It is also the value
        /// either parameter falls back to when its selection leaves the list.
        /// </summary>
        private static int PredefinedGroupFolderDefaultValue = -1;
        private static int GroupCallIndexDefaultValue = -1;

        /// <summary>
        /// This is compared as the text "255". A work mode of "255" disables the folder parameter,
        /// and a disabled message type is forced to "255".
        /// </summary>
        private static int WorkModeDefaultValue = 0xFF;
        private static int MsgTypeDefaultValue = 0xFF;
        #region Util方法
        /// <summary>
        /// FindBlockData results are used directly everywhere except in GetGroupAlias and
        /// GetDGNAGroupAlias, which return an empty name for a null block.
        /// </summary>
        private static BlockData GetBlock(TemplateBase template, BlockId blockId)
        {
            return BlockDataFactory.Instance.FindBlockData((int)blockId, template, false);
        }
        /// <summary>
        /// Mode chooses between the DMO and DRANONO tables, and any non-DMO mode uses DRANONO.
        /// </summary>
        private static BlockData GetGroupBlock(TemplateBase template, Mode mode)
        {
            BlockId blockId = mode == Mode.DMO ? BlockId.DMOGroup : BlockId.DRANONOGroup;
            return GetBlock(template, blockId);
        }
        private static BlockData GetFolderBlock(TemplateBase template, Mode mode)
        {
            BlockId blockId = mode == Mode.DMO ? BlockId.DMOFolder : BlockId.DRANONOFolder;
            return GetBlock(template, blockId);
        }
        /// <summary>
        /// 获取组别名
        /// </summary>
        private static string GetGroupAlias(BlockData _groupBlock, string index, int aliasParamId, int StaticGroupIDParamId)
        {
            // The result is empty when the block, table or rows are null, when no row's static
            // group id equals index exactly as text, or when the matching row lacks the name
            // parameter. Callers treat empty as "no such group" and leave the index out.
            string alias = string.Empty;
            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return alias;
            }
            // The first matching row wins, so duplicate static ids resolve to the earliest row's
            // name.
            var groupRow = _groupBlock.Table.RowParams.FirstOrDefault(row =>
              {
                  var p = row.GetParamByParamId(StaticGroupIDParamId);
                  return p != null && p.Value == index;
              });
            if (groupRow == null)
            {
                return alias;
            }
            var param = groupRow.GetParamByParamId(aliasParamId);
            if (param != null)
            {
                alias = param.UiValue;
            }
            return alias;
        }
        private static string GetDGNAGroupAlias(TemplateBase template, string index)
        {
            // DGNA aliases come from the DRANONO DGNA table whatever the mode. A missing block yields
            // an empty alias.
            var _groupBlock = BlockDataFactory.Instance.FindBlockData((int)BlockId.TMODGNAGroup, template, false);
            if (_groupBlock == null)
            {
                return string.Empty;
            }
            return GetGroupAlias(_groupBlock, index, (int)ParamId.TMODGNAGroupName, (int)ParamId.TMODGNAGroupID);
        }


        /// <summary>
        /// 验证父文件夹是否可见
        /// </summary>
        private static bool CheckParentVisibility(Mode mode, BlockData folderBlock, ParamBase FatherID)
        {
            // "-1" marks a top-level folder and ends the climb as visible.
            if (FatherID.Value == "-1")
            {
                return true;
            }
            var visibility = (int)GetStaticFolderVisibilityParamId(mode);
            var parentfolderid = (int)GetStaticFolderParentParamId(mode);
            var folderid = (int)GetStaticFolderParamId(mode);
            // Each folder table carries its id, visibility and parent id as attached data. The
            // loop finds the folder whose id equals the parent id being checked.
            foreach (var table in folderBlock.Table2D.TableParams)
            {
                var folderidParam = table.AttachedData.FirstOrDefault(x => x.Id == folderid);
                if (folderidParam.Value == FatherID.Value)
                {
                    var visibilityParam = table.AttachedData.FirstOrDefault(x => x.Id == visibility);
                    if (visibilityParam.Value == "0")
                        return false;
                    var fatherParam = table.AttachedData.FirstOrDefault(x => x.Id == parentfolderid);
                    // Recursing on the found folder's own parent hides a folder if any ancestor is
                    // hidden. Example: a folder with parent "2", folder 2 visible with parent "1",
                    // and folder 1 with visibility "0". The second call returns false, and so does
                    // the first.
                    return CheckParentVisibility(mode, folderBlock, fatherParam);
                }
            }
            // A parent id that matches no folder counts as visible.
            return true;
        }
        #endregion


        public static void SetOneCallPredefinedGroupFolder(TemplateBase template, ParamBase predefinedGroupFolderParamBase, Mode mode, OperatType type = OperatType.Update)
        {
            // The folder parameter's range is rebuilt and its value re-pointed. For Add and Delete
            // the old selection is kept by display name, so a folder whose index changed stays
            // selected. Other types keep the stored key if it is still listed. In both cases a
            // vanished selection becomes "-1".
            var folderBlock = GetFolderBlock(template, mode);
            var dicNew = new Dictionary<string, string>();

            // "None" goes in first under "-1", so a later entry whose key is "-1" is skipped as a
            // duplicate.
            dicNew.Add(PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None"));
            // A static folder is listed only if it is named, visible, has every ancestor visible,
            // has an index, and that index is not already taken. The first folder with a given
            // index keeps it.
            for (int i = 0; i < folderBlock.Table2D.TableParams.Count; i++)
            {
                var folderName = folderBlock.Table2D.TableParams[i].Name;
                if (string.IsNullOrEmpty(folderName))
                {
                    continue;
                }
                var attachedDataList = folderBlock.Table2D.TableParams[i].AttachedData;
                var visibility = attachedDataList.FirstOrDefault(x => x.Id == GetStaticFolderVisibilityParamId(mode));
                if (visibility == null || visibility.Value.Equals("0"))//不可见
                {
                    continue;
                }

                var parentfolder = attachedDataList.FirstOrDefault(x => x.Id == GetStaticFolderParentParamId(mode));
                if (!CheckParentVisibility(mode, folderBlock, parentfolder))
                {
                    continue;
                }

                var folderindex = attachedDataList.FirstOrDefault(x => x.Id == GetStaticFolderParamId(mode));
                if (folderindex == null || dicNew.ContainsKey(folderindex.Value))
                {
                    continue;
                }
                dicNew.Add(folderindex.Value, folderName);
            }
            // Favourite folders are added after the static ones, so a favourite whose id equals a
            // static folder index is dropped. One without an id maps to "-1" and is dropped as
            // well.
            var textAPSetting = BlockDataFactory.Instance.FindBlockData((int)BlockId.FavouriteSwitchSetting, template, false);
            var textAPSettingParam = textAPSetting.Params.FirstOrDefault(x => x.Id == (int)ParamId.FavouriteSwitchID);
            if (textAPSettingParam.Value == "1")
            {
                var favouriteFolderBlock = BlockDataFactory.Instance.FindBlockData((int)BlockId.FavouriteFolder, template, false);
                for (int i = 0; i < favouriteFolderBlock.Table2D.TableParams.Count; i++)
                {
                    var folderName = favouriteFolderBlock.Table2D.TableParams[i].Name;
                    if (string.IsNullOrEmpty(folderName))
                    {
                        continue;
                    }
                    var visibility = favouriteFolderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == (int)ParamId.FavouriteFolderVisibility);
                    if (visibility != null && !visibility.Value.Equals("0"))
                    {
                        var folderindex = favouriteFolderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == (int)ParamId.FavouriteFolderID);
                        var folderindexValue = folderindex == null ? PredefinedGroupFolderDefaultValue.ToString() : folderindex.Value;
                        if (dicNew.ContainsKey(folderindexValue))
                        {
                            continue;
                        }
                        dicNew.Add(folderindexValue, folderName);
                    }
                }
            }
            {
                // The display text is captured before SetRange so the old selection can be found
                // by name in the new list.
                var preUiValue = predefinedGroupFolderParamBase.UiValue;
                predefinedGroupFolderParamBase.SetRange(dicNew, true);
                if (type == OperatType.Add || type == OperatType.Delete)
                {
                    // Example: old text "Patrol" and a new list {"-1":None, "3":"Patrol"} set the
                    // value to "3". If "Patrol" is no longer listed, the value becomes "-1".
                    var paramValue = dicNew.ContainsValue(preUiValue) ?
                        dicNew.FirstOrDefault(x => x.Value == preUiValue).Key.ToString() :
                        PredefinedGroupFolderDefaultValue.ToString();
                    predefinedGroupFolderParamBase.SetRamValue(paramValue, false);
                    return;
                }
            }
            var selectedValue = predefinedGroupFolderParamBase.Value == PredefinedGroupFolderDefaultValue.ToString() ?
                PredefinedGroupFolderDefaultValue.ToString() : predefinedGroupFolderParamBase.Value;
            // Example: an Update with stored value "5" and list keys "-1" and "3" writes "-1",
            // while a stored "3" is kept.
            if (!dicNew.ContainsKey(selectedValue))
            {
                predefinedGroupFolderParamBase.SetRamValue(PredefinedGroupFolderDefaultValue.ToString(), false);
            }
            else
            {
                predefinedGroupFolderParamBase.SetRamValue(selectedValue.ToString(), false);
            }
        }

        /// <summary>
        /// 表中的组呼索引值处理
        /// </summary>
        public static void SetOneCallGroupCallIndexInTable(TemplateBase template, Mode mode, OperatType type = OperatType.Update)
        {
            // The folder and group blocks and ids are resolved once for the whole table and reused
            // for every matching row.
            var folderBlock = GetFolderBlock(template, mode);
            var groupBlock = GetGroupBlock(template, mode);
            var groupNameParamId = GetGroupNameParamId(mode);
            var groupIndexOfFolder = GetGroupIndexOfFolder(mode);
            var groupStaticIdParamId = GetStaticGroupParamId(mode);


            var _oneCallBlock = GetBlock(template, BlockId.OneCall);
            var predefinedGroupFolderID = GetParamId(ParamId.OneCallPredefinedGroupFolder);
            var groupCallIndexID = GetParamId(ParamId.OneCallGroupCallIndex);
            var workModeID = GetParamId(ParamId.OneCallWorkMode);
            foreach (var _rowItem in _oneCallBlock.Table.RowParams)
            {
                var paramWorkMode = _rowItem.GetParamByParamId(workModeID);
                // Only rows whose work mode equals the given mode's integer as text are touched,
                // and the other rows are left unchanged.
                if (paramWorkMode.Value != ((int)mode).ToString())
                {
                    continue;
                }
                var paramSelectedFolderIndex = _rowItem.GetParamByParamId(predefinedGroupFolderID);
                var paramDefaultGroupIndex = _rowItem.GetParamByParamId(groupCallIndexID);
                // Init and Add rebuild each row's group list directly. Other types check the row
                // first and revert the whole row through UpdateRowValueHelper when its selected
                // group name has gone from the rebuilt list.
                if ((int)type == (int)OperatType.Init || type == OperatType.Add)
                {
                    SetOneCallGroupCallIndex(type, template, _rowItem, mode);
                }
                else
                {
                    var isNeedChange = IsNeedOneCallGroupCallIndex(folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticIdParamId, paramSelectedFolderIndex, paramDefaultGroupIndex, template);
                    if (isNeedChange)
                    {
                        UpdateRowValueHelper.Instance.RevertRowValue(template, _rowItem);
                    }
                }
            }
        }


        /// <summary>
        /// 判断是否要做更新
        /// </summary>
        private static bool IsNeedOneCallGroupCallIndex(BlockData folderBlock, BlockData groupBlock, int groupNameParamId, int groupIndexOfFolder, int groupStaticIdParamId, ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, TemplateBase template)
        {
            // currentTable is only an out slot here and is not inspected afterwards.
            TableParam currentTable = null;

            var dicNew = GetOneCallGroupCallIndexList(folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticIdParamId, paramSelectedFolderIndex, paramDefaultGroupIndex, out currentTable, template);
            //如果当前值  在新集合里 无法找到,进行下一步处理.
            if (!dicNew.ContainsValue(paramDefaultGroupIndex.UiValue))
            {
                return true;
            }
            // Despite its name this check also rewrites the parameter: the range is replaced and
            // the value moves to whichever key now carries the same name. Example: "Fire" was key
            // "4" and is now "6", so the value becomes "6" and no revert happens.
            var preUiValue = paramDefaultGroupIndex.UiValue;
            paramDefaultGroupIndex.SetRange(dicNew, true);
            paramDefaultGroupIndex.SetRamValue(dicNew.FirstOrDefault(x => x.Value == preUiValue).Key, false);
            if (dicNew.ContainsValue(paramDefaultGroupIndex.UiValue))
            {
                return false;
            }
            return true;
        }


        private static void SetOneCallGroupCallIndex(OperatType type, BlockData folderBlock, BlockData groupBlock, int groupNameParamId, int groupIndexOfFolder, int groupStaticIdParamId, ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex)
        {
            // This overload works on blocks and ids from the caller and passes no template to the
            // list builder. It leaves the parameter untouched when no static folder matches the
            // selected folder name.
            TableParam currentTable = null;

            var dicNew = GetOneCallGroupCallIndexList(folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticIdParamId, paramSelectedFolderIndex, paramDefaultGroupIndex, out currentTable);
            if (currentTable == null)
            {
                return;
            }
            paramDefaultGroupIndex.SetRange(dicNew, true);
            string paramValue = string.Empty;
            // Delete keeps the selection by its displayed name, other types keep it by key, and
            // both fall back to "-1" when it is gone.
            if (type == OperatType.Delete) //优化删除操作
            {
                paramValue = dicNew.ContainsValue(paramDefaultGroupIndex.UiValue) ?
                        dicNew.FirstOrDefault(x => x.Value == paramDefaultGroupIndex.UiValue).Key.ToString() :
                        GroupCallIndexDefaultValue.ToString();
                paramDefaultGroupIndex.SetRamValue(paramValue, false);
                return;
            }
            var selectedValue = paramDefaultGroupIndex.Value == GroupCallIndexDefaultValue.ToString() ?
                GroupCallIndexDefaultValue.ToString() : paramDefaultGroupIndex.Value;
            if (!dicNew.ContainsKey(selectedValue))
            {
                paramDefaultGroupIndex.SetRamValue(GroupCallIndexDefaultValue.ToString(), false);
            }
            else
            {
                paramDefaultGroupIndex.SetRamValue(selectedValue.ToString(), false);
            }
            // This prints the parameter's ToString text to standard output.
            Console.WriteLine(paramDefaultGroupIndex);
        }
        private static void SetOneCallGroupCallIndex(OperatType type, TemplateBase template, RowItemParam row, Mode mode)
        {
            // This overload resolves the row's parameters and the mode's blocks and ids itself, so
            // callers pass only the template, row and mode.
            var predefinedGroupFolderID = GetParamId(ParamId.OneCallPredefinedGroupFolder);
            var groupCallIndexID = GetParamId(ParamId.OneCallGroupCallIndex);
            var workModeID = GetParamId(ParamId.OneCallWorkMode);
            var paramSelectedFolderIndex = row.GetParamByParamId(predefinedGroupFolderID);
            var paramDefaultGroupIndex = row.GetParamByParamId(groupCallIndexID);
            var paramWorkMode = row.GetParamByParamId(workModeID);
            var folderBlock = GetFolderBlock(template, mode);
            var groupBlock = GetGroupBlock(template, mode);
            var groupNameParamId = GetGroupNameParamId(mode);
            var groupIndexOfFolder = GetGroupIndexOfFolder(mode);
            var groupStaticIdParamId = GetStaticGroupParamId(mode);

            TableParam currentTable = null;

            var dicNew = GetOneCallGroupCallIndexList(folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticIdParamId, paramSelectedFolderIndex, paramDefaultGroupIndex, out currentTable, template);
            // A null table means the selected folder name matched no static folder. If the
            // favourite switch is "1", the favourite folder of that name supplies the entries
            // instead. Example: favourite "Team" with rows 2 "Alpha" and 5 "Bravo" gives
            // {"-1":None, "2":"Alpha", "5":"Bravo"}.
            if (currentTable == null)
            {
                var block = BlockDataFactory.Instance.FindBlockData((int)BlockId.FavouriteSwitchSetting, template, false);
                var param = block.Params.FirstOrDefault(x => x.Id == (int)ParamId.FavouriteSwitchID);
                if (param.Value == "1")
                {
                    var dicList = GetFavouriteAPList(template, paramSelectedFolderIndex, mode).ToList();
                    dicList.ForEach(pair =>
                        {
                            dicNew.Add(pair.Key.ToString(), pair.Value);
                        });
                }
            }
            paramDefaultGroupIndex.SetRange(dicNew, true);
            string paramValue = string.Empty;
            // Delete keeps the selection by its displayed name, other types keep the stored key,
            // and either falls back to "-1" when absent.
            if (type == OperatType.Delete) //优化删除操作
            {
                paramValue = dicNew.ContainsValue(paramDefaultGroupIndex.UiValue) ?
                        dicNew.FirstOrDefault(x => x.Value == paramDefaultGroupIndex.UiValue).Key.ToString() :
                        GroupCallIndexDefaultValue.ToString();
                paramDefaultGroupIndex.SetRamValue(paramValue, false);
                return;
            }
            var selectedValue = paramDefaultGroupIndex.Value == GroupCallIndexDefaultValue.ToString() ?
                GroupCallIndexDefaultValue.ToString() : paramDefaultGroupIndex.Value;
            if (!dicNew.ContainsKey(selectedValue))
            {
                paramDefaultGroupIndex.SetRamValue(GroupCallIndexDefaultValue.ToString(), false);
            }
            else
            {
                paramDefaultGroupIndex.SetRamValue(selectedValue.ToString(), false);
            }
            Console.WriteLine(paramDefaultGroupIndex);
        }

        private static Dictionary<int, string> GetFavouriteAPList(TemplateBase template, ParamBase paramSelectedFolderIndex, Mode mode)
        {

            // The favourite folder is matched by name against the selected folder's display text.
            // The result maps row id to shown name and is empty when no folder has that name.
            var dic = new Dictionary<int, string>();
            var block = BlockDataFactory.Instance.FindBlockData((int)BlockId.FavouriteFolder, template, false);
            var table = block.Table2D.TableParams.FirstOrDefault(x => x.Name == paramSelectedFolderIndex.UiValue);
            if (table == null)
            {
                return dic;
            }
            foreach (var group in table.RowParams)
            {
                var paramRowID = group.GetParamByParamId((int)ParamId.FavouriteFolderRowID);
                int result = 0;
                // Rows whose id is missing or does not parse as an int are skipped.
                if (paramRowID != null && int.TryParse(paramRowID.Value, out result))
                {
                    var paramGroupVisibility = group.GetParamByParamId((int)ParamId.FavouriteFolderGroupVisibility);
                    //0:DRANONO+DMO;1.DRANONO;2.DMO
                    if (!paramGroupVisibility.Value.Equals("2"))
                    {
                        // Rows with visibility "2" are skipped whatever the mode. The rest are
                        // kept only when their number type equals the mode's integer as text.
                        var paramWorkMode = group.GetParamByParamId((int)ParamId.FavouriteFolderNumberType);
                        if (paramWorkMode.Value != ((int)mode).ToString())
                        {
                            continue;
                        }
                        // The first row with a given id wins, and later duplicates are ignored.
                        if (!dic.ContainsKey(result))
                        {
                            var paramAliasID = group.GetParamByParamId((int)ParamId.FavouriteFolderAPID);
                            dic.Add(result, paramAliasID.UiValue);
                        }
                    }
                }

            }
            return dic;
        }

        /// <summary>
        /// 获取组呼索引列表
        /// </summary>
        private static Dictionary<string, string> GetOneCallGroupCallIndexList(BlockData folderBlock, BlockData groupBlock, int groupNameParamId, int groupIndexOfFolder, int groupStaticGroupIDParamId, ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, out TableParam currentTable, TemplateBase templatebase = null)
        {
            // The map goes from group index to shown name, with "-1": None first. The matched
            // folder comes back through currentTable, or null when no folder name equals the
            // selected folder's display text. The folder is matched by name, not by its index
            // value.
            var dicNew = new Dictionary<string, string>();
            dicNew.Add(GroupCallIndexDefaultValue.ToString(), LanguagePackage.FindKey("None"));

            currentTable = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == paramSelectedFolderIndex.UiValue);
            if (currentTable != null)
            {
                foreach (var rowTemp in currentTable.RowParams)
                {
                    // The row's group index is read through the mode's folder-index parameter id,
                    // and rows without it are skipped.
                    var groupind = rowTemp.GetParamByParamId(groupIndexOfFolder);
                    if (groupind == null || groupind.Value == null)
                    {
                        continue;
                    }
                    // A name from the mode's group table takes precedence, then the DGNA table
                    // fills in, and an index with neither is left out. Example: index "4" named
                    // "Fire" in the group table gives "4":"Fire". With only a DGNA name "Ops" it
                    // gives "4":"Ops", and with neither "4" is omitted.
                    if (!dicNew.ContainsKey(groupind.Value))
                    {
                        var alias = GetGroupAlias(groupBlock, groupind.Value, groupNameParamId, groupStaticGroupIDParamId);
                        {
                            if (alias != string.Empty)//屏蔽名字为空值
                            {
                                dicNew.Add(groupind.Value, alias);
                            }
                        }
                        alias = GetDGNAGroupAlias(templatebase, groupind.Value);
                        {
                            if (alias != string.Empty && !dicNew.ContainsKey(groupind.Value))//屏蔽名字为空值
                            {
                                dicNew.Add(groupind.Value, alias);
                            }
                        }
                    }
                }
            }
            return dicNew;
        }
        /// <summary>
        /// 设置默认值
        /// </summary>
        public static void SetOneCallFolderGroupIndexDefault(ComplexLink relation, TemplateBase template)
        {
            // On every row, both ranges are cut down to the single "-1": None entry and the group
            // index is set to "-1". The folder value itself is not written here.
            var _oneCallBlock = GetBlock(template, BlockId.OneCall);
            var predefinedGroupFolderID = GetParamId(ParamId.OneCallPredefinedGroupFolder);
            var groupCallIndexID = GetParamId(ParamId.OneCallGroupCallIndex);

            foreach (var item in _oneCallBlock.Table.RowParams)
            {
                var paramSelectedFolderIndex = item.GetParamByParamId(predefinedGroupFolderID);
                var paramDefaultGroupIndex = item.GetParamByParamId(groupCallIndexID);
                //更新文件夹备选值
                var dicNew = new Dictionary<string, string>() { { PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None") } };
                paramSelectedFolderIndex.SetRange(dicNew, true);

                //更新组呼索引备选值
                paramDefaultGroupIndex.SetRange(dicNew, true);

                paramDefaultGroupIndex.SetRamValue(GroupCallIndexDefaultValue.ToString(), false);
            }
        }

        /// <summary>
        /// 已上线临时分组的行值逻辑
        /// </summary>
        public static void AppliedOnCallRowValueChangedRule(BaseSourceArgs args, TemplateBase template, Mode mode)
        {
            // Only RowValueChangedArgs are handled, and other argument types return without
            // changes.
            var arg = args as RowValueChangedArgs;
            if (arg == null)
            {
                return;
            }
            try
            {
                var _oneCallBlock = GetBlock(template, BlockId.OneCall);
                var predefinedGroupFolderID = GetParamId(ParamId.OneCallPredefinedGroupFolder);
                var groupCallIndexID = GetParamId(ParamId.OneCallGroupCallIndex);
                var workModeID = GetParamId(ParamId.OneCallWorkMode);
                var messageModeID = GetParamId(ParamId.OneCallMessageType);
                var DestinationAddressTypeID = GetParamId(ParamId.OneCallDestinationAddressType);
                var predefinedGroupFolderParam = arg.CurrentRow.GetParamByParamId(predefinedGroupFolderID);
                var groupCallParam = arg.CurrentRow.GetParamByParamId(groupCallIndexID);
                var workModeParam = arg.CurrentRow.GetParamByParamId(workModeID);
                var messageTypeParam = arg.CurrentRow.GetParamByParamId(messageModeID);
                var destinationAddressTypeParam = arg.CurrentRow.GetParamByParamId(DestinationAddressTypeID);

                var folderBlock = GetFolderBlock(template, mode);
                var groupBlock = GetGroupBlock(template, mode);
                var groupNameParamId = GetGroupNameParamId(mode);
                var groupIndexOfFolder = GetGroupIndexOfFolder(mode);
                var groupStaticIdParamId = GetStaticGroupParamId(mode);
                // A work mode change rebuilds the folder list, then the group list from the
                // still-selected folder, and then resets both to "-1". A folder change rebuilds
                // the group list and resets only the group index. Other parameters skip both and
                // only refresh enablement.
                if (arg.ParamId == workModeID)
                {
                    SetOneCallPredefinedGroupFolder(template, predefinedGroupFolderParam, mode);
                    SetOneCallGroupCallIndex(OperatType.Update, template, arg.CurrentRow, mode);
                    SetOneCallPredefinedGroupFolderDefaultValue(predefinedGroupFolderParam);
                    SetOneCallGroupCallIndexDefaultValue(groupCallParam);
                }
                else if (arg.ParamId == predefinedGroupFolderID)
                {
                    SetOneCallGroupCallIndex(OperatType.Update, template, arg.CurrentRow, mode);
                    SetOneCallGroupCallIndexDefaultValue(groupCallParam);
                }

                // Enablement is refreshed only when the destination address type is not "0". At
                // "0" the Enable flags are left as they were.
                if (destinationAddressTypeParam.Value != "0")
                {
                    DealEnable(workModeParam, predefinedGroupFolderParam, groupCallParam, messageTypeParam);
                }
            }
            catch (Exception e)
            {
                // Any exception is swallowed after logging only its stack trace, so a failure
                // partway through can leave the row partly updated.
                LogBuilder.Logger.Error("AppliedOnCallRowValueChangedRule:AppliedInitialRule " + e.StackTrace);
            }
        }

        /// <summary>
        /// 已上线临时分组的Init规则
        /// </summary>
        public static void AppliedOnCallRowInitRule(TemplateBase template, Mode _mode)
        {
            var _oneCallBlock = GetBlock(template, BlockId.OneCall);
            var predefinedGroupFolderID = GetParamId(ParamId.OneCallPredefinedGroupFolder);
            var groupCallIndexID = GetParamId(ParamId.OneCallGroupCallIndex);
            var workModeID = GetParamId(ParamId.OneCallWorkMode);
            var messageModeID = GetParamId(ParamId.OneCallMessageType);
            var DestinationAddressTypeID = GetParamId(ParamId.OneCallDestinationAddressType);
            foreach (var _rowItem in _oneCallBlock.Table.RowParams)
            {
                //处理工作模式带来的X 跳Y的工作
                var paramWorkMode = _rowItem.GetParamByParamId(workModeID);
                var paramSelectedFolderIndex = _rowItem.GetParamByParamId(predefinedGroupFolderID);
                var paramDefaultGroupIndex = _rowItem.GetParamByParamId(groupCallIndexID);
                var paramMessageType = _rowItem.GetParamByParamId(messageModeID);
                var paramDestinationAddressType = _rowItem.GetParamByParamId(DestinationAddressTypeID);
                // The mode comes from each row's work mode: "1" gives (Mode)1 and anything else
                // gives (Mode)0, independent of the _mode argument.
                var mode = (Mode)(paramWorkMode.Value == "1" ? 1 : 0);
                var folderBlock = GetFolderBlock(template, mode);
                var groupBlock = GetGroupBlock(template, mode);
                var groupNameParamId = GetGroupNameParamId(mode);
                var groupIndexOfFolder = GetGroupIndexOfFolder(mode);
                var groupStaticIdParamId = GetStaticGroupParamId(mode);

                // The folder list is rebuilt first, so the "-1" test below sees a selection that
                // survived the rebuild. A row with a nonzero destination type and no folder is
                // then reverted before its group list is built.
                SetOneCallPredefinedGroupFolder(template, paramSelectedFolderIndex, mode);
                if (paramDestinationAddressType.Value != "0" && paramSelectedFolderIndex.Value == PredefinedGroupFolderDefaultValue.ToString())
                {
                    UpdateRowValueHelper.Instance.RevertRowValue(template, _rowItem);
                }
                SetOneCallGroupCallIndex(OperatType.Update, template, _rowItem, mode);

                // Like the row-changed rule, enablement is refreshed only for a nonzero
                // destination address type.
                if (paramDestinationAddressType.Value != "0")
                {
                    DealEnable(paramWorkMode, paramSelectedFolderIndex, paramDefaultGroupIndex, paramMessageType);
                }
            }
        }

        #region private method



        /// <summary>
        /// 设置预定义分组文件夹默认值
        /// </summary>
        private static void SetOneCallPredefinedGroupFolderDefaultValue(ParamBase paramSelectedFolderIndex)
        {
            paramSelectedFolderIndex.SetRamValue(PredefinedGroupFolderDefaultValue.ToString(), false);
        }
        /// <summary>
        /// 设置组呼索引默认值
        /// </summary>
        private static void SetOneCallGroupCallIndexDefaultValue(ParamBase paramDefaultGroupIndex)
        {
            paramDefaultGroupIndex.SetRamValue(GroupCallIndexDefaultValue.ToString(), false);
        }
        /// <summary>
        /// 根据预定义分文件夹，组呼索引和消息类型参数值进行显示隐藏
        /// </summary>
        /// <param name="predefinedGroupFolderParamBase">预定义分组文件夹参数</param>
        /// <param name="oneCallGroupCallIndexParamBase">组呼索引参数</param>
        /// <param name="oneCallMsgTypeParamBase">消息类型参数</param>
        public static void DealEnable(ParamBase oneCallworkModeParamBase,ParamBase predefinedGroupFolderParamBase, ParamBase oneCallGroupCallIndexParamBase, ParamBase oneCallMsgTypeParamBase)
        {
            // There are three cascading checks. Work mode "255" disables the folder. Folder "-1"
            // disables the group index and forces the message type to "255" and disabled. Group
            // index "-1" also forces the message type to "255" and disabled, and otherwise enables
            // it. Example: mode "1", folder "3", group "-1" leaves folder and group enabled and
            // the message type at "255", disabled.
            if (oneCallworkModeParamBase.Value == WorkModeDefaultValue.ToString())
            {
                //预定义分组文件夹
                predefinedGroupFolderParamBase.Enable = false;
            }
            else
            {
                predefinedGroupFolderParamBase.Enable = true;
            }
            // This test reads the folder's value, not its Enable flag, so a disabled folder that
            // still holds a real index enables the group index.
            if (predefinedGroupFolderParamBase.Value == PredefinedGroupFolderDefaultValue.ToString())
            {
                //组呼索引
                oneCallGroupCallIndexParamBase.Enable = false;
                //消息类型
                oneCallMsgTypeParamBase.Value = MsgTypeDefaultValue.ToString();
                oneCallMsgTypeParamBase.Enable = false;
            }
            else
            {
                oneCallGroupCallIndexParamBase.Enable = true;
            }
            if (oneCallGroupCallIndexParamBase.Value == GroupCallIndexDefaultValue.ToString())
            {
                //消息类型
                oneCallMsgTypeParamBase.Value = MsgTypeDefaultValue.ToString();
                oneCallMsgTypeParamBase.Enable = false;
                return;
            }
            oneCallMsgTypeParamBase.Enable = true;
        }
        #endregion
    }
}
