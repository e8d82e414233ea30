/*
 * Copies one parameter's value onto another when the link fires. The initiative parameter named by
 * the relation's index-0 initiative entry is looked up, and so is the passive parameter named by
 * its index-0 passive entry. The passive one then takes the initiative value, and the passive
 * collection is returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
  [Export(typeof(IComplexRule))]
  public class LanguageSynchronizationRule : ComlpexRuleBase
  {
    /// <see cref="IComplexRule.GetLinkType()" />
    public override int GetLinkType()
    {
      return 1002;
    }

    public override LinkProductType GetProdcutType()
    {
      return LinkProductType.小屏手机;
    }

    protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
    {
      if (null == initiativeParamBases || null == passivityParamBases || null == relation || !initiativeParamBases.Any() || !passivityParamBases.Any())
      {
        return null;
      }

      if (null == template)
      {
        return null;
      }

      // Both lookups need an index-0 entry in each relation collection, because ParamId is read on
      // the FirstOrDefault result. If either parameter is absent from its collection, nothing is
      // copied.
      var linkTable = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
      var lanuchTable = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
      if (null != linkTable && null != lanuchTable)
      {
        lanuchTable.Value = linkTable.Value;
      }

      return passivityParamBases;
    }
  }
}
