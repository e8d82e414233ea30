/*
 * Defines a complex link rule, with link type 2074 for the PM product, whose passive parameter
 * handling is handed entirely to a folder-name duplicate relation rule. Two helpers work on a
 * block's 2D table: one checks whether any table parameter has a given name, and the other
 * restores a named parameter's previous name.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.LinkRule.Common;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
	public class TableNameDuplicationLimit : ComlpexRuleBase
	{
		private FolderNameDupicateRelationRule relationrule = new FolderNameDupicateRelationRule();

		public override int GetLinkType()
		{
			return 2074;
		}

		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.PM;
		}

		private bool HasExistName(BlockData blockdata, string name)
		{
			// A block with no 2D table counts as having no matching name.
			if (blockdata.Table2D == null)
			{
				return false;
			}
			foreach (TableParam tableParam in blockdata.Table2D.TableParams)
			{
				if (tableParam.Name == name)
				{
					return true;
				}
			}
			return false;
		}

		private void ResetTableName(BlockData bd, string aftername)
		{
			if (bd != null && bd.Table2D.TableParams.Any())
			{
				// Only the first parameter with the given name is reverted to its previous name.
				TableParam tp = bd.Table2D.TableParams.FirstOrDefault((TableParam tb) => tb.Name == aftername);
				if (tp != null)
				{
					tp.Name = tp.PrevName;
				}
			}
		}

		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, global::WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			// The rule instance itself is passed along with the caller's arguments.
			return relationrule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template, this);
		}
	}
}
