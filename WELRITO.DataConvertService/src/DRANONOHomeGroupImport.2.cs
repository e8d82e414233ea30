/*
 * Imports the home folder and home group settings from a flat parameter list into select
 * parameters of the template, then sets group types in the template's group-list block.
 * SetSelectFolder keys each source folder by its position. SetDefaultGroup finds the stored folder
 * again, offers that folder's groups keyed by their position in the group-list table, and selects
 * the stored group if it is offered. Afterwards, each table of a further two-dimensional source
 * block names groups whose template rows get type "1" from the table's attached parameter or "2"
 * from each row.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.DataConvertService
{
	class DRANONOHomeGroupImport : ImportConvertBase
	{
		private readonly int _homeFolderParamId = 3798;
		private readonly int _homeGroupParamId = 3797;

		private readonly int _groupListBlockId = 12;
		private readonly int _groupNameId = 0x037D;
		
		private readonly int _folderListBlockId = 0x19;
		private readonly int _folderGroupNameId = -15;

		private readonly int _noneValue = -1;

		private readonly int _groupTypeParamId = 3446;

		private readonly int _atggrpIDParamId = -28;
		private readonly int _ntggrpIDParamId = 3450;

		private readonly int _atgBlockId=763;

		public DRANONOHomeGroupImport () : base()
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
			var sourceFolderList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);

			SetSelectFolder(businessData, template, sourceFolderList, homeFolderParamInfo);
			SetDefaultGroup(businessData, template, sourceFolderList, homeFolderParamInfo, homeGroupParamInfo);

			// Group typing runs only after both settings have been set, and only when this block
			// exists and has tables. It edits the template's group rows, not the imported data.
			var atgGroupsTable2D = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _atgBlockId);

			if (atgGroupsTable2D == null || !atgGroupsTable2D.TablesData.Any())
				return;
			foreach (var table in atgGroupsTable2D.TablesData)
			{
				// Within one table the attached parameter is applied before the rows, so a name
				// given in both ends with type "2". Across tables, the later table's writes win.
				var pis=table.AttachParams.FirstOrDefault().ParamsData;
				var ntggrpIDSpecialParam=pis.FirstOrDefault(p=>p.Id==_ntggrpIDParamId);
				// pi may be null if the parameter is absent; ChangeGroupType then changes nothing.
				ChangeGroupType(ntggrpIDSpecialParam,"1",template);
				foreach (var row in table.TableData)
				{
					var pi=row.ParamsData;
					var atggrpIDSpecialParam=pi.FirstOrDefault(p=>p.Id==_atggrpIDParamId);
					ChangeGroupType(atggrpIDSpecialParam,"2",template);
				}
			}
		}
		/// <summary>
		/// Sets the type to the given value on every group-list row whose name equals pi.Value.
		/// Matching is by name, so all rows that share the name are changed. A null pi changes
		/// nothing.
		/// </summary>
		private void ChangeGroupType(ParamInformation pi, string type, TemplateBase template)
		{
			if (pi == null)
				return;
			// The rows changed belong to the template's group-list block, which is found through
			// BlockDataFactory, and not to the imported data.
			var groupTable = BlockDataFactory.Instance.FindBlockData(_groupListBlockId, template);
			groupTable.Table.RowParams.ToList().ForEach(row =>
				{
					var atgGroupValue = row.GetParamByParamId(_groupNameId);
					if (atgGroupValue != null && atgGroupValue.Value == pi.Value)
					{
						var groupTypeParam = row.GetParamByParamId(_groupTypeParamId);
						if (groupTypeParam != null)
						{
							groupTypeParam.SetRamValue(type);
						}
					}
				});
		}


		private void SetSelectFolder(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceHomeFolderParam)
		{
			var folderParamBase = template.GetParamBase(_homeFolderParamId, false);
			if (folderParamBase == null)
				return;
			var none = LanguagePackage.FindKey("None");
			// Besides missing input, a stored value equal to the localized None text selects None
			// without building the folder range.
			if (sourceFolderList == null || !sourceFolderList.TablesData.Any() || sourceHomeFolderParam == null || sourceHomeFolderParam.Value.Equals(none))
			{
				SetParamValueToNone(folderParamBase);
				return;
			}
			// Keys are folder positions, so duplicate names keep separate keys and IndexOf selects
			// the first of them. E.g. folders ["A","B"] give {"-1": None, "0": "A", "1": "B"}; a
			// stored "B" selects "1", and an unknown name selects "-1".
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
			// The folder is found again by name, so this method reaches the same folder as
			// SetSelectFolder without relying on its result. An unknown name gives None.
			var folderIndex = sourceHomeFolderParam == null ? -1 : folderAliases.IndexOf(sourceHomeFolderParam.Value);
			if (folderIndex < 0)
			{
				SetParamValueToNone(groupParamBase);
				return;
			}

			var sourceFolderTable = sourceFolderList.TablesData[folderIndex];

			// The folder's rows give the group names it lists; the group-list table gives all
			// names, and their positions become the keys. E.g. a group list ["G1","G2","G3"] and
			// folder groups ["G3","G1"] give {"-1": None, "2": "G3", "0": "G1"}; a stored "G2"
			// then gives None.
			var folderGroupAliases = GetAliases(sourceFolderTable, _folderGroupNameId);
			var groupAliases = GetAliases(groupListTable, _groupNameId);

			// An empty list, for example when the name column is missing from a table's first row,
			// ends in None.
			if (!folderGroupAliases.Any() || !groupAliases.Any())
			{
				SetParamValueToNone(groupParamBase);
				return;
			}

			// As in the direct version, keys are positions in the full group list, and a folder
			// group name that appears twice is kept once.
			var range = new Dictionary<string, string>() { { _noneValue.ToString(), none } };
			foreach (var alias in folderGroupAliases)
			{
				var index = groupAliases.IndexOf(alias);
				if (index >= 0)
					range[index.ToString()] = alias;
			}

			groupParamBase.SetUiType(Data.BusinessData.ParamUiType.Select);
			groupParamBase.SetRange(range);

			// The selected key is the position in the full group list. A group the folder does not
			// list is absent from the range and becomes None.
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
		/// Finds the column's position once in the first row by parameter id and reads that same
		/// position from every row, so all rows are expected to share the first row's layout. An
		/// empty table, or a first row without the parameter, gives an empty list. Null slots are
		/// skipped.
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
		/// exit still leaves a selected value within its range.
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
