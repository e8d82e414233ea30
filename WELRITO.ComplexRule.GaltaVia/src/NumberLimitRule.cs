/*
 * Sets number-entry rules on parameters: those that are initiative parameters of the relation and
 * also appear among the passivity parameters get the NUMBEREX UI type, a pattern allowing only
 * digits, *, # and +, and a fixed input method. CalculateRulePattern runs per value change and
 * selects RaiseControlChanged when the new value differs from the stored one, and in that case
 * AppliedPassivityParamRule makes no change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;


namespace WELRITO.ComplexRule
{
	[Serializable]
	public class NumberLimitRule : ComlpexRuleBase
	{
		/// <summary>
		/// Anchored pattern of one or more characters from 0-9, *, # and +, so an empty value does
		/// not match.
		/// </summary>
		private const string _regexString = "^[0-9*#+]+$";

		private const bool _canChangeInputMethod = false;

		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.FMCS;
		}

		public override int GetLinkType()
		{
			return 4012;
		}

		public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
		{
			RulePattern = ComlpexRuleBase.ScenesType.ALL;
			// The pattern is reset to ALL on each call and changes only when the changed parameter
			// is one of this relation's initiative parameters.
			if (relation == null || e == null || relation.InitiativeParamCollection.Where((InitiativeParam x) => x.ParamId == e.CurrentParamBase.Id).FirstOrDefault() == null)
			{
				return;
			}
			ParamBase pb = e.CurrentParamBase;
			if (!e.ChangedValue.Equals(pb.Value))
			{
				RulePattern = ComlpexRuleBase.ScenesType.RaiseControlChanged;
			}
		}

		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
			{
				return null;
			}
			if (RulePattern == ComlpexRuleBase.ScenesType.RaiseControlChanged)
			{
				return null;
			}
			List<int> tempIds = (from x in relation.InitiativeParamCollection
				select x.ParamId).ToList();
			if (tempIds == null)
			{
				return null;
			}
			List<ParamBase> newUiParams = (from x in passivityParamBases
				where tempIds.Contains(x.Id)
				select x).Distinct().ToList();
			if (newUiParams == null)
			{
				return null;
			}
			newUiParams.ForEach(delegate(ParamBase x)
			{
				x.SetUiType(ParamUiType.NUMBEREX);
				x.RegexString = "^[0-9*#+]+$";
				x.CanChangeInputMethod = false;
			});
			return passivityParamBases;
		}
	}
}
