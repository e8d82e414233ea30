/*
 * Rebuilds the imported selected folder (527) and default group (528) parameters so their stored
 * values become positions in the current folder and group lists, not the names carried in the
 * source. ImportConvert takes both parameters from the source list and the folder list table
 * (block 24) from the business data. It then calls SetSelectFolder before SetDefaultGroup; both
 * read the same source objects, and the second finds the folder by name again instead of reading
 * what the first wrote. Each setter turns its parameter into an integer-keyed combo box where -1
 * means None, and falls back to SetParamValueToNone when data is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using DBService;
using WELRITO.ErrorService;

namespace WELRITO.DataConvertService
{

    /// <summary>
    /// 解决classic中，direct  mode operation 的子项 Default Group ，集合中的值发生改变导致导入文件失败。
    /// </summary>
    class DMODefaultGroupImport : ImportConvertBase
    {
        private readonly int _selectedFolderParamId = 527;
        private readonly int _defaultGroupParamId = 528;
        private readonly int _groupListBlockId = 561;
        private readonly int _groupNameId = 173;
        private readonly int _folderListBlockId = 24;
        private readonly int _folderGroupNameId = -13;
        /// <summary>
        /// -1 is the combo key for None in every range built here, always paired with the localized
        /// "None" text.
        /// </summary>
        private readonly int _noneValue = -1;

        /// <summary>
        /// Registers the two parameter ids this converter handles and declares that it needs the
        /// group list (561) and folder list (24) blocks, which the setters later read from the
        /// business data.
        /// </summary>
        public DMODefaultGroupImport()
        {
            ParamIds.Add(_selectedFolderParamId);
            ParamIds.Add(_defaultGroupParamId);

            DependencyItems.Add(new DependencyItem(_groupListBlockId));
            DependencyItems.Add(new DependencyItem(_folderListBlockId));
        }

        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {

            if (sourceData == null || businessData == null || template == null)
                return;

            if (!(sourceData is IEnumerable<ParamInformation>))
                return;

            // Input that is not a parameter sequence is ignored, and an empty sequence ends the
            // import without touching the template.
            IEnumerable<ParamInformation> paramsInfo = sourceData as IEnumerable<ParamInformation>;
            if (!paramsInfo.Any())
                return;

            // Either lookup yields null when the source lacks that parameter, and the setters
            // treat null as None.
            ParamInformation infoSelectedFolderParam = paramsInfo.FirstOrDefault(p => p.Id == _selectedFolderParamId);
            ParamInformation infoDefaultGroupParam = paramsInfo.FirstOrDefault(p => p.Id == _defaultGroupParamId);

            // The folder list is a 2D table whose TablesData entries are the folders, each with a
            // Name and its own rows of member groups.
            Table2DInformation infoFolderList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);

            //先处理selected folder参数
            SetSelectFolder(businessData, template, infoFolderList, infoSelectedFolderParam);

            //再处理default group参数
            SetDefaultGroup(businessData, template, infoFolderList, infoSelectedFolderParam, infoDefaultGroupParam);
        }

        /// <summary>
        /// 处理selected folder参数
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="template"></param>
        /// <param name="sourceFolderList">导入文件中的Folder List的参数信息</param>
        /// <param name="sourceSelectFolderParam">导入文件中的Selected Folder参数信息</param>
        private void SetSelectFolder(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceSelectFolderParam)
        {
            ParamBase destSelectFolderParam = template.GetParamBase(_selectedFolderParamId);
            if (destSelectFolderParam == null)
                return;

            string noneName = LanguagePackage.FindKey("None");

            // A source value equal to the localized None text, or no folders at all, leaves the
            // parameter as a combo that holds only None.
            if (sourceFolderList == null || !sourceFolderList.TablesData.Any() || sourceSelectFolderParam == null
                || sourceSelectFolderParam.Value.Equals(noneName))
            {
                SetParamValueToNone(destSelectFolderParam);
                return;
            }

            List<string> folderNames = sourceFolderList.TablesData.Select(p => p.Name).ToList();

            // Keys are folder positions as strings, so folders [F1, F2] give {-1: None, 0: F1, 1:
            // F2}.
            Dictionary<string, string> dicNames = new Dictionary<string, string>();
            dicNames.Add(_noneValue.ToString(), noneName); 
            for (int i = 0; i < folderNames.Count; i++)
            {
                dicNames.Add(i.ToString(), folderNames[i]);
            }

            destSelectFolderParam.SetUiType(ParamUiType.UiIntRangesComboxType);
            destSelectFolderParam.SetRange(dicNames);

            // Matching is by folder name, and with duplicate names IndexOf picks the first; a name
            // not in the list stores -1 but keeps the full range.
            int index = folderNames.IndexOf(sourceSelectFolderParam.Value);
            if (index < 0)
            {
				destSelectFolderParam.SetRamValue(_noneValue.ToString());
				return;
			}

			destSelectFolderParam.SetRamValue(index.ToString());
		}

		/// <summary>
		/// 处理default group参数。
		/// </summary>
		/// <param name="businessData"></param>
		/// <param name="template"></param>
		/// <param name="sourceFolderList"></param>
		/// <param name="sourceSelectFolderParam"></param>
		/// <param name="sourceDefaultGroupParam"></param>
		private void SetDefaultGroup(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceSelectFolderParam, ParamInformation sourceDefaultGroupParam)
        {
            ParamBase destDefaultGroupParam = template.GetParamBase(_defaultGroupParamId);
            if (destDefaultGroupParam == null)
                return;


            string noneName = LanguagePackage.FindKey("None");

            if (sourceDefaultGroupParam == null || sourceDefaultGroupParam.Value.Equals(noneName))
            {
                SetParamValueToNone(destDefaultGroupParam);
                return;
            }

            // The group list is read from the imported business data (block 561), not from the
            // template.
            TableInformation tabelDestGroupList = businessData.TablesData.FirstOrDefault(p => p.BlockId == _groupListBlockId);

            if (tabelDestGroupList == null || !tabelDestGroupList.TableData.Any() || sourceFolderList == null
                || !sourceFolderList.TablesData.Any() || sourceSelectFolderParam == null
                || sourceSelectFolderParam.Value.Equals(noneName))
            {
                SetParamValueToNone(destDefaultGroupParam);
                return;
            }

            //获取选择的folder的idnex
            List<string> folders = sourceFolderList.TablesData.Select(p => p.Name).ToList();
            int folderIndex = folders.IndexOf(sourceSelectFolderParam.Value);
            if (folderIndex < 0)
            {
                SetParamValueToNone(destDefaultGroupParam);
                return;
            }

            TableInformation selectedfolder = sourceFolderList.TablesData[folderIndex];


            // Folder rows hold group names in column -13 and group list rows hold them in column
            // 173, and the two lists are compared by that text.
            List<string> folderAlias = GetAliases(selectedfolder, _folderGroupNameId);
            List<string> groupAliass = GetAliases(tabelDestGroupList, _groupNameId);

            if (!folderAlias.Any() || !groupAliass.Any())
            {
                SetParamValueToNone(destDefaultGroupParam);
                return;
            }

            // Only groups that belong to the selected folder enter the range, each keyed by its
            // position in the whole group list. For example, groups [A, B, C] and folder members
            // [C, A] give {-1: None, 2: C, 0: A}. A member missing from the group list is skipped,
            // and a repeated member overwrites the same key.
            Dictionary<string, string> dicNames = new Dictionary<string, string>();
            dicNames.Add(_noneValue.ToString(), noneName);
            foreach (var alias in folderAlias)
            {
                int index = groupAliass.IndexOf(alias);
                if (index < 0) 
                    continue;

                dicNames[index.ToString()] = alias;
            }

            destDefaultGroupParam.SetUiType(ParamUiType.UiIntRangesComboxType);
            destDefaultGroupParam.SetRange(dicNames);

            // The value is the source group's position in the whole group list, so default group A
            // above is stored as "0"; an unknown name stores -1.
            int groupIndex = groupAliass.IndexOf(sourceDefaultGroupParam.Value);
            if (groupIndex < 0)
            {
                destDefaultGroupParam.SetRamValue(_noneValue.ToString());
                return;
            }

            destDefaultGroupParam.SetRamValue(groupIndex.ToString());
        }

		/// <summary>
		/// 获取指定Folder表的备注。
		/// </summary>
		/// <param name="table"></param>
		/// <param name="aliasId"></param>
		/// <returns></returns>
		/// <see cref="GetAliases"/>
		private List<string> GetAliases(TableInformation table, int aliasId)
        {
            // Returns one string per row, holding that row's value in column aliasId. A null or
            // empty table, or a first row without that column, gives an empty list.
            List<string> aliaslist = new List<string>();
            if (table == null|| !table.TableData.Any())
                return aliaslist;

            ParamGroupInformation rowInfo = table.TableData.FirstOrDefault();
            ParamInformation paramInfo = rowInfo.GetParamInformation(aliasId);
            if (paramInfo == null)
                return aliaslist;

            // The column position comes from the first row and is reused for every row, so all
            // rows must share the first row's layout. Rows whose entry at that position is null
            // are skipped, which can make the list shorter than the table.
            int index = rowInfo.ParamsData.IndexOf(paramInfo);

            foreach (var item in table.TableData)
            {
                paramInfo = item.ParamsData[index];
                if(paramInfo != null)
                    aliaslist.Add(paramInfo.Value);
            }
            return aliaslist;
        }

		/// <summary>
		/// 设置ParamValue的值为none。
		/// </summary>
		/// <param name="param"></param>
		private void SetParamValueToNone(ParamBase param)
        {
			// Every fallback uses this: the parameter becomes a combo holding only -1 → None, and
			// -1 is written as its value.
			Dictionary<string, string> dicNames = new Dictionary<string, string>();
			dicNames.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));

			param.SetUiType(ParamUiType.UiIntRangesComboxType);
			param.SetRange(dicNames);
			param.SetRamValue(_noneValue.ToString());
		}
	}
}
