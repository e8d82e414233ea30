/*
 * Keeps the one-call table's folder, group-call index and message-type params consistent with the
 * template's folder and group blocks. For each one-call row, the folder param's choice range is
 * built from visible folders whose ancestors are also visible, plus favourite folders when the
 * favourite switch reads "1". The group-call index range is then built from the groups listed in
 * the selected folder, named through the mode's group block or the DGNA group block, or from
 * favourite AP rows when no regular folder matches. Every range starts with key "-1" shown as the
 * localized "None", and a selection missing from a rebuilt range falls back to "-1". DealEnable
 * then sets enabled states down the chain: work mode, then folder, then group index, then message
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.DataManager;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Config;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public static class OneCallHelper
    {
        /// <summary>
        /// Block ids passed to BlockDataFactory.FindBlockData; for the group and folder blocks, the
        /// DMO or DRANONO variant is chosen by mode.
        /// </summary>
        public enum BlockId:int
        {
            OneCall = 810,
            DRANONOGroup = 12,
            DMOGroup = 561,
            DMOFolder = 24,
            DRANONOFolder = 25,
            FavouriteFolder = 843,
            FavouriteSwitchSetting = 844,
            TMODGNAGroup = 761,
        }

        /// <summary>
        /// These values are param ids inside those blocks. The DRANONO group name and group id share
        /// one value.
        /// </summary>
        private enum ParamId : int
        {
            /// <summary>
            /// Params of each one-call table row, read through RowItemParam.GetParamByParamId.
            /// </summary>
            OneCallWorkMode = 4234,
            OneCallPredefinedGroupFolder = 4209,
            OneCallGroupCallIndex = 4214,
            OneCallMessageType = 4219,
            OneCallDestinationAddressType = 4194,

            DRANONOGroupNameParamId = 893,
            DRANONOGroupIdParamId = 893,
            DRANONOGroupIndexOfFolder = 234,


            DMOGroupNameParamId = 173,
            DMOGroupIdParamId = 172,
            DMOGroupIndexOfFolder = 142,

            /// <summary>
            /// Match keys: GetGroupAlias finds group rows by static group id, and folder rows are
            /// found by folder id in CheckParentVisibility and used as folder range keys.
            /// </summary>
            DRANONOStaticGroupID = 4567,
            DMOStaticGroupID = 4571,

            DRANONOStaticFolderID = 4513,
            DMOStaticFolderID = 4508,

            DRANONOStaticFolderVisibilityID = 154,
            DMOStaticFolderVisibilityID = 500,

            DRANONOStaticFolderParentID = 4516,
            DMOStaticFolderParentID = 4511,

            /// <summary>
            /// 4660 is read from the FavouriteSwitchSetting block's Params; the other favourite ids
            /// sit on favourite folder tables and their rows.
            /// </summary>
            FavouriteSwitchID = 4660,
            FavouriteFolderVisibility = 4656,
            FavouriteFolderID = 4649,
            FavouriteFolderRowID = 4652,
            FavouriteFolderGroupVisibility = 4653,
            FavouriteFolderNumberType = 4650,
            FavouriteFolderAPID = 4651,
            TMODGNAGroupID = 4581,
            TMODGNAGroupName = 3441
        }

        /// <summary>
        /// -1 is the "None" key placed first in every folder and group-index range, and the
        /// fallback whenever a kept selection is missing from a rebuilt range.
        /// </summary>
        private static int PredefinedGroupFolderDefaultValue = -1;
        private static int GroupCallIndexDefaultValue = -1;
        /// <summary>
        /// A work mode of 255 makes DealEnable disable the folder param, and the message type is
        /// forced to 255 whenever the folder or group index is at its -1 default.
        /// </summary>
        private static int WorkModeDefaultValue = 255;
        private static int MsgTypeDefaultValue = 255;

        private static int GetBlockId(BlockId blockId)
        {
            return (int)blockId;
        }
        private static int GetParamId(ParamId paramId)
        {
            return (int)paramId;
        }
        
        /// <summary>
        /// Each of these Get… methods picks the DMO param id in DMO mode and the DRANONO one for any
        /// other mode.
        /// </summary>
        private static int GetGroupNameParamId(Mode mode)
        {
            return GetParamId(mode == Mode.DMO ? ParamId.DMOGroupNameParamId : ParamId.DRANONOGroupNameParamId);
        }
        private static int GetGroupIdParamId(Mode mode)
        {
            return GetParamId(mode == Mode.DMO ? ParamId.DMOGroupIdParamId : ParamId.DRANONOGroupIdParamId);
        }
        private static int GetGroupIndexOfFolder(Mode mode)
        {
            return GetParamId(mode == Mode.DMO ? ParamId.DMOGroupIndexOfFolder : ParamId.DRANONOGroupIndexOfFolder);
        }
        private static int GetStaticGroupParamId(Mode mode)
        {
            return GetParamId(mode == Mode.DMO ? ParamId.DMOStaticGroupID : ParamId.DRANONOStaticGroupID);
        }

        private static int GetStaticFolderParamId(Mode mode)
        {
            return GetParamId(mode == Mode.DMO ? ParamId.DMOStaticFolderID : ParamId.DRANONOStaticFolderID);
        }
        private static int GetStaticFolderVisibilityParamId(Mode mode)
        {
            return GetParamId(mode == Mode.DMO ? ParamId.DMOStaticFolderVisibilityID : ParamId.DRANONOStaticFolderVisibilityID);
        }
        private static int GetStaticFolderParentParamId(Mode mode)
        {
            return GetParamId(mode == Mode.DMO ? ParamId.DMOStaticFolderParentID : ParamId.DRANONOStaticFolderParentID);
        }

        /// <summary>
        /// Looks the block up by its numeric id in the given template; every lookup in this class
        /// passes false as the third argument.
        /// </summary>
        private static BlockData GetBlock(TemplateBase template,BlockId blockId)
        {
            return BlockDataFactory.Instance.FindBlockData((int)blockId, template, false);
        }

        /// <summary>
        /// Returns DMOGroup in DMO mode and DRANONOGroup for any other mode.
        /// </summary>
        private static BlockData GetGroupBlock(TemplateBase template, Mode mode)
        {
            BlockId groupBlockId = mode == Mode.DMO ? BlockId.DMOGroup : BlockId.DRANONOGroup;
            return GetBlock(template, groupBlockId);
        }
        /// <summary>
        /// Returns DMOFolder in DMO mode and DRANONOFolder for any other mode.
        /// </summary>
        private static BlockData GetFolderBlock(TemplateBase template, Mode mode)
        {
            BlockId folderBlockId = mode == Mode.DMO ? BlockId.DMOFolder : BlockId.DRANONOFolder;
            return GetBlock(template, folderBlockId);
        }

        /// <summary>
        /// Finds the first group-table row whose static-group-id param Value equals index, and
        /// returns that row's alias param UiValue, which is its display text. It returns an empty
        /// string when the block, table or rows are null, when no row matches, or when the row
        /// lacks the alias param; callers treat an empty string as "not found". Example: index "7"
        /// matches the row whose static group id is "7", and that row's name param UiValue is
        /// returned.
        /// </summary>
        private static string GetGroupAlias(BlockData _groupBlock, string index, int aliasParamId,int StaticGroupIDParamId)
        {
            string list = string.Empty;
            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return list;
            }

            RowItemParam a = _groupBlock.Table.RowParams.FirstOrDefault(row =>
            {
                ParamBase pBase = row.GetParamByParamId(StaticGroupIDParamId);
                return pBase != null && pBase.Value == index;
            }
            );

            if (a == null)
            {
                return list;
            }

            ParamBase p = a.GetParamByParamId(aliasParamId);
            if (p != null)
            {
                list = p.UiValue;
            }

            return list;
        }

        /// <summary>
        /// Same lookup as GetGroupAlias, run against the DGNA group block: rows are matched by
        /// TMODGNAGroupID and named by TMODGNAGroupName. It returns an empty string when the block
        /// is not found.
        /// </summary>
        private static string GetDGNAGroupAlias(TemplateBase template, string index)
        {
            BlockData _groupBlock = BlockDataFactory.Instance.FindBlockData((int)BlockId.TMODGNAGroup, template, false);
            if (_groupBlock == null)
            {
                return string.Empty;
            }
            return GetGroupAlias(_groupBlock, index, (int)ParamId.TMODGNAGroupName, (int)ParamId.TMODGNAGroupID);
        }

        /// <summary>
        /// Returns true when every folder from FatherID up to a root is visible. A parent value of
        /// "-1" means there is no parent. Otherwise the folder whose folder-id attached param
        /// equals the parent value is found; a visibility of "0" gives false, and any other
        /// visibility recurses with that folder's own parent id. Example: folder C has parent B, B
        /// is visible with parent A, and A has visibility "0", so the result is false.
        /// </summary>
        private static bool CheckParentVisibility(Mode mode, BlockData folderBlock, ParamBase FatherID)
        {
            if (FatherID.Value == "-1")
            {
                return true;
            }

            int visibility = GetStaticFolderVisibilityParamId(mode); //ID
            int parentfolderid = GetStaticFolderParentParamId(mode);   //父ID
            int  folderid = GetStaticFolderParamId(mode);   //ID
            foreach (TableParam item in folderBlock.Table2D.TableParams)
            {
                // The first folder with a matching id decides the result; later rows with the same
                // id are not examined.
                if (item.AttachedData.FirstOrDefault(x => x.Id == folderid).Value == FatherID.Value)
                {
                    //返回显示属性：显示 或 隐藏
                    if (item.AttachedData.FirstOrDefault(x => x.Id == visibility).Value == "0")
                    {
                        return false;
                    }
                    else
                    {
                        //对自己的父ID在进行判断一次visibility属性，为的是往上判断直到顶层。
                        return CheckParentVisibility(mode, folderBlock, item.AttachedData.FirstOrDefault(x => x.Id == parentfolderid));
                    }
                }
            }
            // No folder carries this parent id, so the chain counts as visible.
            return true;
        }


        /// <summary>
        /// Rebuilds the choice range of a row's predefined-group-folder param, with folder ids as
        /// keys and folder names as values, then re-selects a value. For Add or Delete, the old
        /// selection is found again by its display text, so a folder whose id shifts but whose name
        /// stays remains selected. For Update, the stored Value is kept only while it is still a
        /// key of the new range.
        /// </summary>
        public static void SetOneCallPredefinedGroupFolder(TemplateBase template, ParamBase predefinedGroupFolderParamBase, Mode mode, OperatType type = OperatType.Update)
        {
            BlockData folderBlock = GetFolderBlock(template, mode);
            Dictionary<string, string> dicRange = new Dictionary<string, string>();

            // Added first, so "-1"/"None" is the first entry of the range whatever the folder
            // block holds.
            dicRange.Add(PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None"));

            // Only named folders are offered, and only when their own visibility is not "0" and
            // their ancestors pass CheckParentVisibility. The first folder with a given id wins,
            // and later duplicates are dropped.
            for (int i = 0; i < folderBlock.Table2D.TableParams.Count; i++)
            {
                string folderName = folderBlock.Table2D.TableParams[i].Name;

                if (string.IsNullOrEmpty(folderName) == false)
                {
                    ParamBase visibility = folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == GetStaticFolderVisibilityParamId(mode));
                    if (visibility != null && !visibility.Value.Equals("0"))
                    {
                        ParamBase parentfolderid = folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == GetStaticFolderParentParamId(mode));
                        if (CheckParentVisibility(mode, folderBlock, parentfolderid))
                        {
                            ParamBase refrenceTable = folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == GetStaticFolderParamId(mode));
                            if (refrenceTable != null && !dicRange.ContainsKey(refrenceTable.Value))
                            {
                                dicRange.Add(refrenceTable.Value, folderName);
                            }
                        }
                    }
                }
            }

            //加载新建织组的数据
            ParamBase paramEnableRecentCallListBlock = BlockDataFactory.Instance.FindBlockData(844, template, false).Params.FirstOrDefault(x => x.Id == 4660);
            // Block 844 and param 4660 are the FavouriteSwitchSetting and FavouriteSwitchID
            // values; only when the switch reads "1" are favourite folders from block 843
            // (FavouriteFolder) added.
            if (paramEnableRecentCallListBlock.Value == "1")
            {
                BlockData folderBlock1 = BlockDataFactory.Instance.FindBlockData(843, template, false);

                for (int i = 0; i < folderBlock1.Table2D.TableParams.Count; i++)
                {
                    string folderName = folderBlock1.Table2D.TableParams[i].Name;

                    if (string.IsNullOrEmpty(folderName) == false)
                    {
                        // 4656 is FavouriteFolderVisibility and 4649 is FavouriteFolderID; the
                        // folder's 4649 value becomes its range key.
                        ParamBase visibility = folderBlock1.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == 4656);
                        if (visibility != null && !visibility.Value.Equals("0"))
                        {
                            ParamBase parentfolderid = folderBlock1.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == 4649);
                            // A favourite folder without param 4649 gets key "-1", which is
                            // already present, so that folder is not added. Example: a visible
                            // favourite folder named "Ops" with 4649 value "30" adds "30" → "Ops",
                            // unless a regular folder already used "30".
                            string sParentfolderid = parentfolderid == null ? PredefinedGroupFolderDefaultValue.ToString() : parentfolderid.Value;
                            if (!dicRange.ContainsKey(sParentfolderid))
                            {
                                dicRange.Add(sParentfolderid, folderName);
                            }
                        }
                    }
                }
            }

            // Captured before SetRange so the Add/Delete branch can look up the old selection by
            // name in the new range.
            string preUiValue = predefinedGroupFolderParamBase.UiValue;
            predefinedGroupFolderParamBase.SetRange(dicRange, true);

            if (type == OperatType.Add || type == OperatType.Delete)
            {
                // Example: the old selection showed "B" under key "5"; after a delete the range
                // holds "4" → "B", so the value becomes "4". If no entry shows "B", the value
                // becomes "-1". When names repeat, the first key wins.
                var oldIndex = (!dicRange.ContainsValue(preUiValue) ? PredefinedGroupFolderDefaultValue.ToString() : dicRange.FirstOrDefault(x => x.Value == preUiValue).Key.ToString());
                predefinedGroupFolderParamBase.SetRamValue(oldIndex, false);
            }
            else
            {
                // The stored Value is kept when it is still a key of the rebuilt range and is
                // otherwise reset to "-1". Since "-1" is always a key, a "-1" selection stays.
                string groupFolder = predefinedGroupFolderParamBase.Value == PredefinedGroupFolderDefaultValue.ToString() ? PredefinedGroupFolderDefaultValue.ToString() : predefinedGroupFolderParamBase.Value;
                if (!dicRange.ContainsKey(groupFolder))
                {
                    predefinedGroupFolderParamBase.SetRamValue(PredefinedGroupFolderDefaultValue.ToString(), false);
                }
                else
                {
                    predefinedGroupFolderParamBase.SetRamValue(groupFolder.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Refreshes the group-call index of every one-call row whose work-mode Value equals the
        /// numeric value of mode. For Update and Add, the row-based SetOneCallGroupCallIndex
        /// rebuilds the range and restores the selection. For any other operation,
        /// IsNeedOneCallGroupCallIndex rebuilds the range, and when the chosen group's name is
        /// gone, the whole row goes to RevertRowValue.
        /// </summary>
        public static void SetOneCallGroupCallIndexInTable(TemplateBase template, Mode mode, OperatType type = OperatType.Update)
        {
            BlockData folderBlock = GetFolderBlock(template, mode);
            BlockData groupBlock = GetGroupBlock(template, mode);
            int groupNameParamId = GetGroupNameParamId(mode);
            int groupIndexOfFolder = GetGroupIndexOfFolder(mode);
            int groupStaticGroupIDParamId = GetStaticGroupParamId(mode);

            BlockData onecallBlock = GetBlock(template, BlockId.OneCall);
            int oneCallPredefinedGroupFolderParamId = GetParamId(ParamId.OneCallPredefinedGroupFolder);
            int oneCallGroupCallIndexParamId = GetParamId(ParamId.OneCallGroupCallIndex);
            int oneCallWorkModeParamId = GetParamId(ParamId.OneCallWorkMode);

            foreach (RowItemParam rowIndex in onecallBlock.Table.RowParams)
            {
                // Rows in another mode are skipped, because their folder and group blocks are
                // those of the other mode.
                if (rowIndex.GetParamByParamId(oneCallWorkModeParamId).Value != ((int)mode).ToString())
                {
                    continue;
                }

                ParamBase paramSelectedFolderIndexBase = rowIndex.GetParamByParamId(oneCallPredefinedGroupFolderParamId);
                ParamBase paramDefaultGroupIndexBase = rowIndex.GetParamByParamId(oneCallGroupCallIndexParamId);

                if (type == OperatType.Update || type == OperatType.Add)
                {
                    SetOneCallGroupCallIndex(type, template, rowIndex, mode);
                }
                else
                {
                    if (IsNeedOneCallGroupCallIndex(folderBlock,
                        groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticGroupIDParamId,
                        paramSelectedFolderIndexBase, paramDefaultGroupIndexBase, template))
                    {
                        UpdateRowValueHelper.Instance.RevertRowValue(template, rowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the group-index range for the selected folder with the template passed along, so
        /// names from the DGNA group block are included as well as names from the mode's group
        /// block.
        /// </summary>
        private static bool IsNeedOneCallGroupCallIndex(BlockData folderBlock, BlockData groupBlock, int groupNameParamId, int groupIndexOfFolder, int groupStaticIdParamId,
            ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex, TemplateBase template)
        {
            TableParam currentTable;
            Dictionary<string, string> dicRange = GetOneCallGroupCallIndexList(folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticIdParamId, paramSelectedFolderIndex, paramDefaultGroupIndex, out currentTable, template);
            // True means the selected group's display name is no longer offered and the caller
            // reverts the row. When the name is still offered, the range is refreshed and the
            // index is re-selected by that name before returning.
            if (!dicRange.ContainsValue(paramDefaultGroupIndex.UiValue))
            {
                return true;
            }

            string preUiValue = paramDefaultGroupIndex.UiValue;
            paramDefaultGroupIndex.SetRange(dicRange, true);
            // The key is found again by the earlier display text, and the first matching key wins
            // when names repeat. The following check confirms the param now shows a name that is
            // in the range.
            paramDefaultGroupIndex.SetRamValue(dicRange.FirstOrDefault(x => x.Value == preUiValue).Key, false);
            if (dicRange.ContainsValue(paramDefaultGroupIndex.UiValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Block-based variant. It builds the range without a template and changes the param only
        /// when the selected folder name matches a folder table. For Delete, the selection is found
        /// again by display text; otherwise the stored key is kept if present, else "-1" is used.
        /// </summary>
        private static void SetOneCallGroupCallIndex(OperatType type, BlockData folderBlock, BlockData groupBlock, int groupNameParamId, int groupIndexOfFolder, int groupStaticIdParamId,
            ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex)
        {
            TableParam currentTable;
            Dictionary<string, string> dicRange = GetOneCallGroupCallIndexList(folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticIdParamId, paramSelectedFolderIndex, paramDefaultGroupIndex, out currentTable, null);

            if (currentTable != null)
            {
                paramDefaultGroupIndex.SetRange(dicRange, true);
                if (type == OperatType.Delete)
                {
                    var oldIndex = !dicRange.ContainsValue(paramDefaultGroupIndex.UiValue) ? GroupCallIndexDefaultValue.ToString() : dicRange.FirstOrDefault(x => x.Value == paramDefaultGroupIndex.UiValue).Key.ToString();
                    paramDefaultGroupIndex.SetRamValue(oldIndex, false);

                }
                else
                {
                    string groupIndex = paramDefaultGroupIndex.Value == GroupCallIndexDefaultValue.ToString() ? GroupCallIndexDefaultValue.ToString() : paramDefaultGroupIndex.Value;
                    if (!dicRange.ContainsKey(groupIndex))
                    {
                        paramDefaultGroupIndex.SetRamValue(GroupCallIndexDefaultValue.ToString(), false);
                    }
                    else
                    {
                        paramDefaultGroupIndex.SetRamValue(groupIndex.ToString(), false);
                    }
                }
                Console.WriteLine(paramDefaultGroupIndex.ToString());
            }
        }

        /// <summary>
        /// Reads the row's folder, group-index and work-mode params and builds the group-index
        /// range for the selected folder. If no regular folder has that name and the favourite
        /// switch reads "1", the range is filled from the favourite folder of that name instead.
        /// The selection is then restored in the same way as in SetOneCallPredefinedGroupFolder.
        /// </summary>
        private static void SetOneCallGroupCallIndex(OperatType type, TemplateBase template, RowItemParam row, Mode mode)
        {
            int predefinedParamId = GetParamId(ParamId.OneCallPredefinedGroupFolder);
            int callGroupCallIndexParamId = GetParamId(ParamId.OneCallGroupCallIndex);
            int workModeParamId = GetParamId(ParamId.OneCallWorkMode);

            ParamBase paramSelectedFolderIndex = row.GetParamByParamId(predefinedParamId);
            ParamBase oneCallGroupCallIndexParamBase = row.GetParamByParamId(callGroupCallIndexParamId);
            ParamBase paramWorkMode = row.GetParamByParamId(workModeParamId);

            BlockData folderBlock = GetFolderBlock(template, mode);
            BlockData groupBlock = GetGroupBlock(template, mode);
            int groupNameParamId = GetGroupNameParamId(mode);
            int groupIndexOfFolder = GetGroupIndexOfFolder(mode);
            int groupStaticIdParamId = GetStaticGroupParamId(mode);
            TableParam currentTable;
            Dictionary<string, string> dicRange = GetOneCallGroupCallIndexList(folderBlock, groupBlock, groupNameParamId, groupIndexOfFolder, groupStaticIdParamId, paramSelectedFolderIndex, oneCallGroupCallIndexParamBase, out currentTable,template);
            // Without a matched folder, dicRange holds only the "-1" entry, so the favourite
            // entries follow "None".
            if (currentTable == null)
            {
                ParamBase paramEnableRecentCallListBlock = BlockDataFactory.Instance.FindBlockData(844, template, false).Params.FirstOrDefault(x => x.Id == 4660);
                if (paramEnableRecentCallListBlock.Value == "1")
                {
                    // Favourite keys are integer row ids turned into strings. Example: favourite
                    // row id 3 adds key "3", shown as that row's AP id display text.
                    GetFavouriteAPList(template, paramSelectedFolderIndex, mode).ToList().ForEach(pair =>
                    {
                        dicRange.Add(pair.Key.ToString(), pair.Value);
                    });
                }
            }

            // The range is set before the selection is chosen, so every key chosen below is
            // validated against this new range.
            oneCallGroupCallIndexParamBase.SetRange(dicRange, true);

            if (type == OperatType.Delete)
            {
                // For Delete, the UiValue read after SetRange is matched to a key by its display
                // text; if nothing matches, "-1" is used.
                var oldIndex = !dicRange.ContainsValue(oneCallGroupCallIndexParamBase.UiValue) ? GroupCallIndexDefaultValue.ToString() : dicRange.FirstOrDefault(x => x.Value == oneCallGroupCallIndexParamBase.UiValue).Key.ToString();
                oneCallGroupCallIndexParamBase.SetRamValue(oldIndex, false);

            }
            else
            {
                // For other operations, the stored key is kept only if the rebuilt range still
                // contains it; otherwise it becomes "-1".
                string groupIndex = oneCallGroupCallIndexParamBase.Value == GroupCallIndexDefaultValue.ToString() ? GroupCallIndexDefaultValue.ToString() : oneCallGroupCallIndexParamBase.Value;
                if (!dicRange.ContainsKey(groupIndex))
                {
                    oneCallGroupCallIndexParamBase.SetRamValue(GroupCallIndexDefaultValue.ToString(), false);
                }
                else
                {
                    oneCallGroupCallIndexParamBase.SetRamValue(groupIndex.ToString(), false);
                }
            }
            Console.WriteLine(oneCallGroupCallIndexParamBase.ToString());
        }

        /// <summary>
        /// Finds the favourite folder whose name equals the selected folder's display text, and
        /// maps each of its rows' integer row ids to that row's AP id display text. An unmatched
        /// folder name yields an empty dictionary.
        /// </summary>
        private static Dictionary<int, string> GetFavouriteAPList(TemplateBase template, ParamBase paramSelectedFolderIndex, Mode mode)
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            BlockData blockData = BlockDataFactory.Instance.FindBlockData((int)BlockId.FavouriteFolder, template, false);
            TableParam tableParam = blockData.Table2D.TableParams.FirstOrDefault((TableParam x) => x.Name == paramSelectedFolderIndex.UiValue);
            if (tableParam == null)
            {
                return dictionary;
            }
            foreach (RowItemParam row in tableParam.RowParams)
            {
                ParamBase rowIdParam = row.GetParamByParamId(GetParamId(ParamId.FavouriteFolderRowID));
                int key;
                // A row is kept only when its row id parses as an int, its group-visibility Value
                // is not "2", its number-type Value equals the mode's numeric value, and the id is
                // not already used, so the first row with a given id wins. Example: mode value 1
                // with row id "12", visibility "1" and number type "1" maps 12 to that row's AP
                // UiValue.
                if (rowIdParam != null && int.TryParse(rowIdParam.Value, out key) && !row.GetParamByParamId(GetParamId(ParamId.FavouriteFolderGroupVisibility)).Value.Equals("2") && row.GetParamByParamId(GetParamId(ParamId.FavouriteFolderNumberType)).Value == ((int)mode).ToString() && !dictionary.ContainsKey(key))
                {
                    ParamBase apIdParam = row.GetParamByParamId(GetParamId(ParamId.FavouriteFolderAPID));
                    dictionary.Add(key, apIdParam.UiValue);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Starts with "-1"/"None", then finds the folder table named by the selected folder's
        /// display text and returns it through currentTable, which is null when none matches. Each
        /// group index listed in that folder is named from the mode's group block first and the
        /// DGNA group block second, and a value neither block names is left out. Example: folder
        /// rows with indexes "3" and "9", where the group block names 3 "Alpha" and the DGNA block
        /// names 9 "Beta", give {-1: None, 3: Alpha, 9: Beta}.
        /// </summary>
        private static Dictionary<string, string> GetOneCallGroupCallIndexList(BlockData folderBlock, BlockData groupBlock, int groupNameParamId, int groupIndexOfFolder, int groupStaticGroupIDParamId,
            ParamBase paramSelectedFolderIndex, ParamBase paramDefaultGroupIndex ,out TableParam currentTable,TemplateBase templatebase =null)
        {
            Dictionary<string, string> dicRange = new Dictionary<string, string>();
            dicRange.Add(GroupCallIndexDefaultValue.ToString(), LanguagePackage.FindKey("None"));

            currentTable = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == paramSelectedFolderIndex.UiValue);
            if (currentTable != null)
            {
                foreach (RowItemParam row in currentTable.RowParams)
                {
                    ParamBase paramIndexOfFolder = row.GetParamByParamId(groupIndexOfFolder);
                    // The ContainsKey check drops repeated indexes within the folder, and it also
                    // stops any index from replacing the "-1" entry.
                    if (paramIndexOfFolder != null && paramIndexOfFolder.Value != null && !dicRange.ContainsKey(paramIndexOfFolder.Value))
                    {
                        string aliasName = GetGroupAlias(groupBlock, paramIndexOfFolder.Value, groupNameParamId, groupStaticGroupIDParamId);
                        if (aliasName != string.Empty)
                        {
                            dicRange.Add(paramIndexOfFolder.Value, aliasName);
                        }
                        // The DGNA lookup runs even when the group block found a name, but its
                        // name is added only if the key is still absent, so the group block's name
                        // wins.
                        aliasName = GetDGNAGroupAlias(templatebase, paramIndexOfFolder.Value);
                        if (aliasName != string.Empty && !dicRange.ContainsKey(paramIndexOfFolder.Value))
                        {
                            dicRange.Add(paramIndexOfFolder.Value, aliasName);
                        }
                    }

                }
            }
            return dicRange;
        }

        /// <summary>
        /// Resets every one-call row: both the folder range and the group-index range become the
        /// single "-1"/"None" entry, and the group index value is set to "-1". One dictionary
        /// serves both params because both defaults are "-1".
        /// </summary>
        public static void SetOneCallFolderGroupIndexDefault(ComplexLink relation, TemplateBase template)
        {
            BlockData onecallBlock = GetBlock(template, BlockId.OneCall);
            int oneCallPredefinedGroupFolderParamId = GetParamId(ParamId.OneCallPredefinedGroupFolder);
            int oneCallGroupCallIndexParamId = GetParamId(ParamId.OneCallGroupCallIndex);
            foreach (RowItemParam rowIndex in onecallBlock.Table.RowParams)
            {
                ParamBase paramSelectedFolderIndexBase = rowIndex.GetParamByParamId(oneCallPredefinedGroupFolderParamId);
                ParamBase paramDefaultGroupIndexBase = rowIndex.GetParamByParamId(oneCallGroupCallIndexParamId);
                Dictionary<string, string> dicRange = new Dictionary<string, string>();
                dicRange.Add(PredefinedGroupFolderDefaultValue.ToString(), LanguagePackage.FindKey("None"));
                paramSelectedFolderIndexBase.SetRange(dicRange, true);
                paramDefaultGroupIndexBase.SetRange(dicRange, true);
                paramDefaultGroupIndexBase.SetRamValue(GroupCallIndexDefaultValue.ToString(), false);
            }
        }
        /// <summary>
        /// Reacts to one edited param of a one-call row. A work-mode edit rebuilds the folder and
        /// group-index ranges, then resets both selections to "-1". A folder edit rebuilds only the
        /// group-index range and resets the index. Edits to any other param skip the rebuild.
        /// Unless the destination address type is "0", DealEnable then refreshes the enabled
        /// states. Exceptions are logged with their stack trace and not rethrown, so changes made
        /// before the failure stay in place.
        /// </summary>
        public static void AppliedOnCallRowValueChangedRule(BaseSourceArgs args, TemplateBase template, Mode mode)
        {
            // Argument types other than RowValueChangedArgs are ignored.
            RowValueChangedArgs rowArgs = args as RowValueChangedArgs;
            if (rowArgs == null)
            {
                return;
            }

            try
            {
                BlockData onecallBlock = GetBlock(template, BlockId.OneCall);
                int oneCallPredefinedGroupFolderParamId = GetParamId(ParamId.OneCallPredefinedGroupFolder);
                int oneCallGroupCallIndexParamId = GetParamId(ParamId.OneCallGroupCallIndex);
                int oneCallWorkModeParamId = GetParamId(ParamId.OneCallWorkMode);
              
                int oneCallMsgTypeParamId = GetParamId(ParamId.OneCallMessageType);
                int oneCallDestinationAddressTypeParamId = GetParamId(ParamId.OneCallDestinationAddressType);

                ParamBase paramSelectedFolderIndexBase = rowArgs.CurrentRow.GetParamByParamId(oneCallPredefinedGroupFolderParamId);
                ParamBase paramDefaultGroupIndexBase = rowArgs.CurrentRow.GetParamByParamId(oneCallGroupCallIndexParamId);
                ParamBase paramWorkMode = rowArgs.CurrentRow.GetParamByParamId(oneCallWorkModeParamId);
                ParamBase onecallMsgTypeParamBase = rowArgs.CurrentRow.GetParamByParamId(oneCallMsgTypeParamId);
                ParamBase paramDestinationAddressType = rowArgs.CurrentRow.GetParamByParamId(oneCallDestinationAddressTypeParamId);

                BlockData folderBlock = GetFolderBlock(template, mode);
                BlockData groupBlock = GetGroupBlock(template, mode);
                int groupNameParamId = GetGroupNameParamId(mode);
                int groupIndexOfFolder = GetGroupIndexOfFolder(mode);
                int groupStaticGroupIDParamId = GetStaticGroupParamId(mode);
                if (rowArgs.ParamId == oneCallWorkModeParamId)
                {
                    // The folder range is rebuilt first because the group-index range is looked up
                    // from the folder's display text. The resets to "-1" come last, once both
                    // ranges hold the "-1" entry.
                    SetOneCallPredefinedGroupFolder(template, paramSelectedFolderIndexBase, mode);
                    SetOneCallGroupCallIndex(OperatType.Update, template, rowArgs.CurrentRow, mode);
                    SetOneCallPredefinedGroupFolderDefaultValue(paramSelectedFolderIndexBase);
                    SetOneCallGroupCallIndexDefaultValue(paramDefaultGroupIndexBase);
                }
                else if (rowArgs.ParamId == oneCallPredefinedGroupFolderParamId)
                {
                    SetOneCallGroupCallIndex(OperatType.Update, template, rowArgs.CurrentRow, mode);
                    SetOneCallGroupCallIndexDefaultValue(paramDefaultGroupIndexBase);
                }
                // The enabled states are refreshed after any value changes above, so they reflect
                // the reset values.
                if (paramDestinationAddressType.Value != "0")
                {
                    DealEnable(paramWorkMode, paramSelectedFolderIndexBase, paramDefaultGroupIndexBase, onecallMsgTypeParamBase);
                }
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("AppliedOnCallRowValueChangedRule:AppliedInitialRule " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Initial pass over every one-call row. Each row's mode comes from its own work-mode value
        /// rather than from _mode: "1" gives Mode value 1, and anything else, including the 255
        /// default, gives Mode value 0. For each row, the folder range is rebuilt, the row is
        /// reverted when its destination address type is not "0" but no folder is selected, the
        /// group-index range is rebuilt, and then the enabled states are refreshed.
        /// </summary>
        public static void AppliedOnCallRowInitRule(TemplateBase template, Mode _mode)
        {
            BlockData onecallBlock = GetBlock(template, BlockId.OneCall);
            int oneCallPredefinedGroupFolderParamId = GetParamId(ParamId.OneCallPredefinedGroupFolder);
            int oneCallGroupCallIndexParamId = GetParamId(ParamId.OneCallGroupCallIndex);
            int oneCallWorkModeParamId = GetParamId(ParamId.OneCallWorkMode);
            int oneCallMsgTypeParamId = GetParamId(ParamId.OneCallMessageType);

            int paramDestinationAddressType = GetParamId(ParamId.OneCallDestinationAddressType);

            foreach (RowItemParam rowIndex in onecallBlock.Table.RowParams)
            {
                ParamBase paramWorkMode = rowIndex.GetParamByParamId(oneCallWorkModeParamId);
                ParamBase paramSelectedFolderIndexBase = rowIndex.GetParamByParamId(oneCallPredefinedGroupFolderParamId);
                ParamBase paramDefaultGroupIndexBase = rowIndex.GetParamByParamId(oneCallGroupCallIndexParamId);
                ParamBase onecallMsgTypeParamBase = rowIndex.GetParamByParamId(oneCallMsgTypeParamId);
                ParamBase paramDestinationAddressTypeBase = rowIndex.GetParamByParamId(paramDestinationAddressType);

                Mode mode = (Mode)(paramWorkMode.Value == "1" ? 1 : 0);

                BlockData folderBlock = GetFolderBlock(template, mode);
                BlockData groupBlock = GetGroupBlock(template, mode);
                int groupNameParamId = GetGroupNameParamId(mode);
                int groupIndexOfFolder = GetGroupIndexOfFolder(mode);
                int groupStaticGroupIDParamId = GetStaticGroupParamId(mode);

                SetOneCallPredefinedGroupFolder(template, paramSelectedFolderIndexBase, mode);
                if (paramDestinationAddressTypeBase.Value != "0" && 
                    paramSelectedFolderIndexBase.Value == PredefinedGroupFolderDefaultValue.ToString())
                {

                    // The revert happens before the group-index rebuild, so the rebuild sees the
                    // reverted folder value.
                    UpdateRowValueHelper.Instance.RevertRowValue(template, rowIndex);
                }

                // The index range is rebuilt after the folder range, because it depends on the
                // folder's current display text.
                SetOneCallGroupCallIndex(OperatType.Update, template, rowIndex, mode);

                if (paramDestinationAddressTypeBase.Value != "0")
                {
                    DealEnable(paramWorkMode, paramSelectedFolderIndexBase, paramDefaultGroupIndexBase, onecallMsgTypeParamBase);
                }
            }
        }

        private static void SetOneCallPredefinedGroupFolderDefaultValue(ParamBase paramSelectedFolderIndex)
        {
            paramSelectedFolderIndex.SetRamValue(PredefinedGroupFolderDefaultValue.ToString(), false);
        }

        private static void SetOneCallGroupCallIndexDefaultValue(ParamBase paramDefaultGroupIndex)
        {
            paramDefaultGroupIndex.SetRamValue(GroupCallIndexDefaultValue.ToString(), false);
        }

        /// <summary>
        /// Sets enabled states down the dependency chain. The folder is disabled when the work mode
        /// is "255". The group index is disabled, and the message type forced to 255 and disabled,
        /// when the folder is "-1". The last check decides the message type from the group index
        /// alone. Example: work mode "1", folder "5" and index "-1" leave the folder and index
        /// enabled, with the message type at 255 and disabled.
        /// </summary>
        public static void DealEnable(ParamBase oneCallworkModeParamBase, ParamBase predefinedGroupFolderParamBase, ParamBase oneCallGroupCallIndexParamBase, ParamBase oneCallMsgTypeParamBase)
        {
            if (oneCallworkModeParamBase.Value == WorkModeDefaultValue.ToString())
            {
                predefinedGroupFolderParamBase.Enable = false;
            }
            else
            {
                predefinedGroupFolderParamBase.Enable = true;
            }

            // With no folder chosen, no group index can be picked, so the message type falls back
            // to 255.
            if (predefinedGroupFolderParamBase.Value == PredefinedGroupFolderDefaultValue.ToString())
            {
                oneCallGroupCallIndexParamBase.Enable = false;
                oneCallMsgTypeParamBase.Value = MsgTypeDefaultValue.ToString();
                oneCallMsgTypeParamBase.Enable = false;
            }
            else
            {
                oneCallGroupCallIndexParamBase.Enable = true;
            }

            // This check runs after the folder check and sets the message type's final enabled
            // state from the group index.
            if (oneCallGroupCallIndexParamBase.Value == GroupCallIndexDefaultValue.ToString())
            {
                oneCallMsgTypeParamBase.Value = MsgTypeDefaultValue.ToString();
                oneCallMsgTypeParamBase.Enable = false;
            }
            else
            {
                oneCallMsgTypeParamBase.Enable =  true;
            }
        }
    }
}
