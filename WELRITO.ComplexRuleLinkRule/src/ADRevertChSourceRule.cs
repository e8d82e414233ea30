/*
 * Builds the choice list of one passive parameter from the rows of the block named by the first
 * initiative setting. A row qualifies when its column for the third setting is "0". If the fourth
 * and fifth settings exist, its fourth-setting column must also be "1" and its fifth-setting
 * column must not be "0". Each qualifying row adds an entry keyed by its second-setting value and
 * shown as its first-setting value. The result is installed with SetRange, and the current value
 * is moved to a listed key when it falls outside the new range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule
{
public class ADRevertChSourceRule : ComlpexRuleBase
{
	public override int GetLinkType()
    {
		return 9018;
	}

    public override LinkProductType GetProdcutType()
    {
		return LinkProductType.AD;
	}

    protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
    {
		if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
        {
			return null;
		}

		InitiativeParam ChAliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
		InitiativeParam DChAliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
		InitiativeParam ChRXOnlyConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
		InitiativeParam DChCallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
		InitiativeParam DChCallIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
		PassivityParam RevertChConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

		ParamBase passivityParam = passivityParamBases.FirstOrDefault(x => x.Id == RevertChConfig.ParamId);

		if (ChAliasConfig == null || DChAliasConfig == null || ChRXOnlyConfig == null || RevertChConfig == null || passivityParam == null)
        {
			return null;
		}

		BlockData blockData = BlockDataFactory.Instance.FindBlockData(ChAliasConfig.BlockId, template, false);

		if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null)
        {
			return null;
		}

		Dictionary<string, string> dic = new Dictionary<string, string>();
		var nonePackage = LanguagePackage.FindKey("None");

		// This is a deferred query, so each Count() below and the foreach loop evaluate the filter
		// again over the current rows.
		var rowItemParamList = blockData.Table.RowParams.Where(x => x.GetParamByParamId(ChRXOnlyConfig.ParamId).Value == "0");

		if (DChCallTypeConfig != null && DChCallIdConfig != null)
        {
			rowItemParamList = rowItemParamList.Where(x => x.GetParamByParamId(DChCallTypeConfig.ParamId).Value == "1" && x.GetParamByParamId(DChCallIdConfig.ParamId).Value != "0");
		}

		// With no qualifying rows, the range shrinks to one "None" entry under key "0" and the
		// value is forced to that key.
		if (rowItemParamList.Count() == 0)
        {
			dic.Add("0", nonePackage);
			passivityParam.SetRange(dic, true);
			passivityParam.Value = "0";
			return passivityParamBases;
		}

		// The "current channel" entry is added only when every row qualifies. Its key is
		// int.MaxValue as text ("2147483647"), which the fallback below skips.
		if (rowItemParamList.Count() == blockData.Table.RowParams.Count())
        {
			var currentChPackage = LanguagePackage.FindKey("CurrentChanel");
			dic.Add(int.MaxValue.ToString(), currentChPackage);
		}

		foreach (var rowItemParam in rowItemParamList)
        {
            var DChParam = rowItemParam.GetParamByParamId(DChAliasConfig.ParamId);
			var ChParam = rowItemParam.GetParamByParamId(ChAliasConfig.ParamId);
			// Dictionary.Add throws if two qualifying rows share the same second-setting value, so
			// those values must be distinct.
			dic.Add(DChParam.Value, ChParam.Value);
		}

		passivityParam.SetRange(dic, true);
		
		// Example: with keys {"2147483647","3","5"} and a stored value of "9", the value becomes
		// "3", the first key that is not the int.MaxValue key.
		if (!dic.ContainsKey(passivityParam.Value))
        {
			passivityParam.Value = dic.Keys.FirstOrDefault(x => x != int.MaxValue.ToString()).ToString();
		}

		return passivityParamBases;
	}
}
}
