/*
 * Keeps target rows consistent when a contact row changes (link 2057). It compares the type
 * parameter (initiative index 1) of the row before and after the change. If the old type was "1"
 * or "8" and the new type is neither, every row in the target 2D block (passivity index 1) whose
 * target parameter equals the old id (initiative index 2) is removed. If the type stays "1" or
 * "8", those rows take the new id. Changes are applied in place, and null is always returned.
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
	public class XPTContact_RxGroupListRule : ComlpexRuleBase
	{
		public override int GetLinkType()
		{
			return 2057;
		}

		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.IXSANIX;
		}

		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (args == null || initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
			{
				return null;
			}
			// Only row-change events carry both the source row and the current row needed for the
			// comparison.
			RowChangedArgs rowChangedArgs = args as RowChangedArgs;
			if (rowChangedArgs == null)
			{
				return null;
			}
			int sourceIdParamId = relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam x) => x.Index == 2).ParamId;
			int sourceTypeParamId = relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam x) => x.Index == 1).ParamId;
			// Passivity index 1 gives both the target parameter id here and the target block id
			// below.
			int AimPb_ParamId = relation.PassivityBlockCollection.FirstOrDefault((PassivityBlock x) => x.Index == 1).ParamId;
			ParamBase currentTypePb = rowChangedArgs.CurrentRow.GetParamByParamId(sourceTypeParamId);
			ParamBase oldTypePb = rowChangedArgs.SourceRow.GetParamByParamId(sourceTypeParamId);
			ParamBase CurrentSourcePb_Id = rowChangedArgs.CurrentRow.GetParamByParamId(sourceIdParamId);
			ParamBase OldsourcePb_Id = rowChangedArgs.SourceRow.GetParamByParamId(sourceIdParamId);
			int blockId = relation.PassivityBlockCollection.FirstOrDefault((PassivityBlock x) => x.Index == 1).BlockId;
			BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
			if (oldTypePb == null || currentTypePb == null || OldsourcePb_Id == null)
			{
				return null;
			}
			// Rows whose previous type was not "1" or "8" cannot be referenced by target rows, so
			// nothing happens.
			if (oldTypePb.Value.Equals("1") || oldTypePb.Value.Equals("8"))
			{
				if (!currentTypePb.Value.Equals("1") && !currentTypePb.Value.Equals("8"))
				{
					foreach (TableParam AimTable in blockData.Table2D.TableParams)
					{
						// Rows are removed from AimTable.RowParams while looping over a ToList
						// copy, so the removal does not disturb the loop.
						AimTable.RowParams.ToList().ForEach(delegate(RowItemParam x)
						{
							ParamBase aimParam = x.GetParamByParamId(AimPb_ParamId);
							if (aimParam != null && aimParam.Value.Equals(OldsourcePb_Id.Value))
							{
								AimTable.RowParams.Remove(x);
							}
						});
					}
				}
				else if (currentTypePb.Value.Equals("1") || currentTypePb.Value.Equals("8"))
				{
					(from x in blockData.Table2D.TableParams.SelectMany((TableParam x) => x.RowParams)
					 where x.GetParamByParamId(AimPb_ParamId).Value.Equals(OldsourcePb_Id.Value)
					 select x).ToList().ForEach(delegate(RowItemParam x)
					{
						// Example: old id "5" and new id "7" turns every target value "5" into "7"
						// across all tables of the block.
						ParamBase aimParam = x.GetParamByParamId(AimPb_ParamId);
						if (aimParam != null)
						{
							aimParam.SetRamValue(CurrentSourcePb_Id.Value);
						}
					});
				}
			}
			return null;
		}
	}
}
