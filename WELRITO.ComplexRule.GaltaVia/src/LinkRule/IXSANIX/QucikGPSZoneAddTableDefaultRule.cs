/*
 * Fills in a default for one parameter of a newly added table row. It acts only when the update
 * source is AddTable, the added table belongs to the block of the passivity parameter at index 0,
 * and the model is not S35. The default is that parameter's Min in the first added row, shifted
 * for block 7 by the first row's position in the initiative block's table. The value is written
 * straight into the row, so the method always returns null.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
	internal class QucikGPSZoneAddTableDefaultRule : ComlpexRuleBase
	{
		public override int GetLinkType()
		{
			return 2044;
		}

		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.AnalogRadio;
		}

		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			// Any missing or empty input yields null, meaning no passivity parameters are reported
			// as changed.
			if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
			{
				return null;
			}
			if (args.Source != UpdateSource.AddTable)
			{
				return null;
			}
			// Only AddTableArgs carries the added table and its block id, which the following
			// steps read.
			AddTableArgs addTableArgs = args as AddTableArgs;
			if (addTableArgs == null)
			{
				return null;
			}
			// The passivity entry at index 0 names both the block to watch and the parameter to
			// default.
			PassivityParam passivityParam = relation.PassivityParamCollection.FirstOrDefault((PassivityParam x) => x.Index == 0);
			// Rows added to any other block's table are ignored.
			if (addTableArgs.GetBlockId() != passivityParam.BlockId)
			{
				return null;
			}
			if (ModelNumberHelper.IsS35(template.ModelNumber))
			{
				return null;
			}
			// The row's own minimum becomes the starting value, for example a Min of "1" gives
			// minIndex 1.
			int minIndex = Convert.ToInt32(addTableArgs.AddTable.RowParams[0].GetParamByParamId(passivityParam.ParamId).Min);
			string rowIndexValue = this.GetRowIndexValue(template, relation, minIndex, addTableArgs.AddTable);
			ParamBase rowIndexParam = addTableArgs.AddTable.RowParams[0].GetParamByParamId(passivityParam.ParamId);
			// The change is made in place on the added row rather than returned to the caller.
			rowIndexParam.Value = rowIndexValue;
			return null;
		}

		/// <summary>
		/// Builds the default as a string; for tables outside block 7 it is minIndex unchanged, so
		/// 1 becomes "1".
		/// </summary>
		private string GetRowIndexValue(TemplateBase template, ComplexLink relation, int minIndex, TableParam table)
		{
			InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam x) => x.Index == 0);
			string rowIndexValue = minIndex.ToString();
			// For block 7, the offset is the index of the first row in the initiative block's
			// table, added to minIndex.
			if (table.BlockID == 7)
			{
				if (ModelNumberHelper.IsS35(template.ModelNumber))
				{
					// For S35 models in block 7, the value of parameter 135 in the table's first
					// row is returned as it stands.
					return table.RowParams.First().GetParamByParamId(135).Value;
				}
				List<RowItemParam> rows = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template).Table.RowParams.ToList();
				RowItemParam firstRow = rows.FirstOrDefault();
				int offset = rows.IndexOf(firstRow);
				rowIndexValue = (minIndex + offset).ToString();
			}
			return rowIndexValue;
		}
	}
}
