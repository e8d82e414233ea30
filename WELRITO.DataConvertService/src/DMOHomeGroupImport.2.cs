/*
 * Imports the home folder and home group settings from a flat parameter list and turns each into a
 * select parameter in the template. SetSelectFolder offers None plus every source folder, keyed by
 * its position, and selects the stored folder's position. SetDefaultGroup finds that folder again
 * by name and offers only the groups it lists, keyed by their position in the separate group-list
 * table. It then selects the stored group if that group is offered. Any missing input makes the
 * parameter a select that holds only None.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.DataConvertService
{
	class DMOHomeGroupImport : ImportConvertBase
	{
		private readonly int _homeFolderParamId = 3796;
		private readonly int _homeGroupParamId = 3795;

		private readonly int _groupListBlockId = 561;
		private readonly int _groupNameId = 0xAD;
		
		private readonly int _folderListBlockId = 0x18;
		private readonly int _folderGroupNameId = -13;

		private readonly int _noneValue = -1;


		public DMOHomeGroupImport():base()
		{
			ParamIds.Add(_homeFolderParamId);
			ParamIds.Add(_homeGroupParamId);

			DependencyItems.Add(new DependencyItem(_groupListBlockId, null));
			DependencyItems.Add(new DependencyItem(_folderListBlockId, null));
		}

		public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
		{
			if (sourceData == null || businessData == null || template == null)
				return;

			if (!(sourceData is IEnumerable<ParamInformation>))
				return;

			var paramInfos = sourceData as IEnumerable<ParamInformation>;
			if (!paramInfos.Any())
				return;

			var homeFolderParamInfo = paramInfos.FirstOrDefault(p => p.Id == _homeFolderParamId);
			var homeGroupParamInfo = paramInfos.FirstOrDefault(p => p.Id == _homeGroupParamId);
			// Both setters use the same folder list. SetDefaultGroup repeats the folder lookup
			// itself, so it does not depend on what SetSelectFolder stored.
			var sourceFolderList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);
			
			SetSelectFolder(businessData, template, sourceFolderList, homeFolderParamInfo);
			SetDefaultGroup(businessData, template, sourceFolderList, homeFolderParamInfo, homeGroupParamInfo);
		}


		private void SetSelectFolder(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceHomeFolderParam)
		{
			var folderParamBase = template.GetParamBase(_homeFolderParamId, false);
			if (folderParamBase == null)
				return;
			var none = LanguagePackage.FindKey("None");
			// A stored value equal to the localized None text selects None without building the
			// folder range.
			if (sourceFolderList == null || !sourceFolderList.TablesData.Any() || sourceHomeFolderParam == null || sourceHomeFolderParam.Value.Equals(none))
			{
				SetParamValueToNone(folderParamBase);
				return;
			}
			// Keys are positions in the folder list, so two folders with the same name get
			// separate keys, and IndexOf selects the first of them. E.g. folders ["A","B"] give
			// {"-1": None, "0": "A", "1": "B"}; a stored "B" selects "1", and an unknown name
			// selects "-1".
			var aliases = sourceFolderList.TablesData.Select(p => p.Name).ToList();
			var range = new Dictionary<string, string> { { _noneValue.ToString(), none } };
			for (int i = 0; i < aliases.Count; i++)
			{
				range.Add(i.ToString(), aliases[i]);
			}
			folderParamBase.SetUiType(Data.BusinessData.ParamUiType.Select);
			folderParamBase.SetRange(range);

			var valueIndex = aliases.IndexOf(sourceHomeFolderParam.Value);
			if (valueIndex < 0)
			{
				folderParamBase.SetRamValue(_noneValue.ToString());
			}
			else
			{
				folderParamBase.SetRamValue(valueIndex.ToString());
			}
		}

		private void SetDefaultGroup(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceHomeFolderParam, ParamInformation sourceHomeGroupParam)
		{
			var groupParamBase = template.GetParamBase(_homeGroupParamId, false);
			if (groupParamBase == null)
				return;
			var none = LanguagePackage.FindKey("None");
			if (sourceHomeGroupParam == null || sourceHomeGroupParam.Value.Equals(none))
			{
				SetParamValueToNone(groupParamBase);
				return;
			}

			var groupListTable = businessData.TablesData.FirstOrDefault(p => p.BlockId == _groupListBlockId);
			if (groupListTable == null || !groupListTable.TableData.Any() || sourceFolderList == null || !sourceFolderList.TablesData.Any() || sourceHomeGroupParam == null || sourceHomeGroupParam.Value.Equals(none))
			{
				SetParamValueToNone(groupParamBase);
				return;
			}

			var folderAliases = sourceFolderList.TablesData.Select(p => p.Name).ToList();
			var folderIndex = sourceHomeFolderParam == null ? -1 : folderAliases.IndexOf(sourceHomeFolderParam.Value);
			if (folderIndex < 0)
			{
				SetParamValueToNone(groupParamBase);
				return;
			}

			// folderIndex was taken from this same TablesData list, so it addresses the folder
			// whose name was stored.
			var sourceFolderTable = sourceFolderList.TablesData[folderIndex];
			
			var folderGroupAliases = GetAliases(sourceFolderTable, _folderGroupNameId);
			var groupAliases = GetAliases(groupListTable, _groupNameId);

			if (!folderGroupAliases.Any() || !groupAliases.Any())
			{
				SetParamValueToNone(groupParamBase);
				return;
			}

			// E.g. a group list ["G1","G2","G3"] and folder groups ["G3","G1"] give {"-1": None,
			// "2": "G3", "0": "G1"}. A stored "G3" then selects "2", and a stored "G2" gives None.
			var range = new Dictionary<string, string>() { { _noneValue.ToString(), none } };
			foreach (var alias in folderGroupAliases)
			{
				var index = groupAliases.IndexOf(alias);
				// Folder groups missing from the group list are left out. A name repeated in the
				// folder list maps to the same key and is kept once.
				if (index >= 0)
					range[index.ToString()] = alias;
			}

			groupParamBase.SetUiType(Data.BusinessData.ParamUiType.Select);
			groupParamBase.SetRange(range);

			// The stored group is looked up in the full group list. A group that is absent from
			// the range built above becomes None.
			var groupIndex = groupAliases.IndexOf(sourceHomeGroupParam.Value);
			if (groupIndex < 0 || !range.ContainsKey(groupIndex.ToString()))
			{
				groupParamBase.SetRamValue(_noneValue.ToString());
			}
			else
			{
				groupParamBase.SetRamValue(groupIndex.ToString());
			}
		}

		/// <summary>
		/// Reads one column from every row. The column's position is found once, by parameter id,
		/// in the first row and then reused, so all rows are expected to share the first row's
		/// layout. An empty table, or a first row without the parameter, gives an empty list, which
		/// the caller turns into None. Null slots are skipped.
		/// </summary>
		private List<string> GetAliases(TableInformation table, int aliasId)
		{
			var list = new List<string>();
			if (table == null || !table.TableData.Any())
				return list;

			var groupParams = table.TableData.FirstOrDefault();
			var aliasParamInfo = groupParams.GetParamInformation(aliasId);
			if (aliasParamInfo == null)
				return list;

			var index = groupParams.ParamsData.IndexOf(aliasParamInfo);

			foreach (var groupParam in table.TableData)
			{
				aliasParamInfo = groupParam.ParamsData[index];
				if (aliasParamInfo != null)
					list.Add(aliasParamInfo.Value);
			}
			return list;
		}

		/// <summary>
		/// Makes the parameter a select whose only choice is None and selects it, so each early
		/// exit still leaves a selected value that lies within the range.
		/// </summary>
		private void SetParamValueToNone(ParamBase param)
		{
			var range = new Dictionary<string, string>();
			range.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
			param.SetUiType(Data.BusinessData.ParamUiType.Select);
			param.SetRange(range);
			param.SetRamValue(_noneValue.ToString());
		}
	}
}
