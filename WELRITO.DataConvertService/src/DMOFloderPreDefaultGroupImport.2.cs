/*
 * Rebuilds the pre-default group choice on each page of the template's two-dimensional block from
 * the imported table of the same block. ImportConvert first makes the template's page count match
 * the source. It then, page by page, turns the stored group name into a select whose keys are
 * group ids that GetAliases reads from that page's own rows. A name that matches no group leaves
 * the page at the None key.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using DotNet.Language;

namespace WELRITO.DataConvertService
{
	class DMOFloderPreDefaultGroupImport : ImportConvertBase
	{
		private readonly int _preDefaultGroupParamId = 0x97;
		private readonly int _groupIdParamId = 0x8E;
		private readonly int _groupNameParamId = -13;

		private readonly int _noneValue = -1;


		public DMOFloderPreDefaultGroupImport()
			: base()
		{
			BlockId = 0x18;
			ParamIds.Add(_preDefaultGroupParamId);

			DependencyItems.Add(new DependencyItem(BlockId, _groupNameParamId));
			DependencyItems.Add(new DependencyItem(BlockId, _groupIdParamId));
		}

		public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
		{
			if (sourceData == null || businessData == null || template == null)
				return;

			if (!(sourceData is Table2DInformation))
				return;

			var sourceTable2D = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
			if (sourceTable2D == null || sourceTable2D.TablesData == null || !sourceTable2D.TablesData.Any())
				return;

			var blockData = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template);
			if (blockData == null || blockData.Table2D == null || !blockData.Table2D.TableParams.Any())
				return;

			// Trailing pages beyond the source count are removed here; any pages the template
			// lacks are added in the loop below.
			while (blockData.Table2D.TableParams.Count > sourceTable2D.TablesData.Count)
			{
				blockData.Table2D.TableParams.RemoveAt(blockData.Table2D.TableParams.Count - 1);
			}

			for (int i = 0; i < sourceTable2D.TablesData.Count; i++)
			{
				var row = sourceTable2D.TablesData[i];
				TableParam table = null;
				if (i >= blockData.Table2D.TableParams.Count)
				{
					table = blockData.Table2D.AddPage(true);
				}
				else
				{
					table = blockData.Table2D.TableParams[i];
				}

				// A page that lacks this parameter in the source or in the template keeps its
				// current value.
				var sourcePreDefaultGroupParam = row.AttachParamInformations.FirstOrDefault(p => p.Id == _preDefaultGroupParamId);
				if (sourcePreDefaultGroupParam == null)
					continue;

				var preDefaultGroupParam = table.AttachedData.FirstOrDefault(p => p.Id == _preDefaultGroupParamId);
				if (preDefaultGroupParam == null)
					continue;

				var range = GetAliases(table);
				preDefaultGroupParam.SetRange(range);

				// The source holds a group name, which is matched against the names in the range.
				// With no match, FirstOrDefault yields a default pair whose Value is null, so the
				// None key is written. E.g. with range {"-1": None, "3": "A", "7": "B"}, "B" gives
				// "7" and "C" gives "-1".
				var item = range.FirstOrDefault(p => p.Value == sourcePreDefaultGroupParam.Value);
				if (string.IsNullOrEmpty(item.Value))
				{
					preDefaultGroupParam.Value = _noneValue.ToString();
				}
				else
				{
					preDefaultGroupParam.Value = item.Key.ToString();
				}
			}
		}

		private Dictionary<string, string> GetAliases(TableParam table)
		{
			var dict = new Dictionary<string, string>();
			dict.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
			if (table == null || !table.RowParams.Any())
				return dict;

			foreach (var sourceParam in table.RowParams)
			{
				var groupId = sourceParam.GetParamByParamId(_groupIdParamId);
				var groupName = sourceParam.GetParamByParamId(_groupNameParamId);
				// Rows that lack the id or the name, or whose id does not parse as an integer, add
				// nothing. Parsing normalises the key, so an id of "007" is stored as "7".
				if (groupId != null && groupName != null)
				{
					int value = 0;
					// A second row with the same id, or a row whose id is -1, is left out, since
					// that key is already present.
					if (int.TryParse(groupId.Value, out value) && !dict.ContainsKey(value.ToString()))
					{
						dict.Add(value.ToString(), groupName.UiValue);
					}
				}
			}

			return dict;
		}
	}
}
