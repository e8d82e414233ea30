/*
 * When a row's private call Id, type and number change, finds every row in a 2D table block that
 * holds the old triple and writes the new values into it. It overrides AppliedRule itself. It
 * reads the table block Id and column ParamIds from PassivityBlockCollection, and the changed
 * row's ParamIds from InitiativeParamCollection. Old values come from RowChangedArgs.SourceRow and
 * new ones from the row passed in. After updating the table, it hands on to the base AppliedRule
 * and returns that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using static DBService.Common.EnumsDefine;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 私有关联码改变联动规则
    /// </summary>
    public class PrivateCallChangedRule:ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkType.PrivateCallIdChangedSyncRule; 
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AirTChannel;
        }

        public override ICollection<ParamBase> AppliedRule(TemplateBase template, RowItemParam row, Config.ComplexLink relation,
            BaseSourceArgs args)
        {
            // The rule runs only for a link of its own type that is marked applied and for
            // RowChangedArgs; in every other case it returns null.
            if (template == null ||
              row == null ||
              relation == null ||
              relation.LinkType != GetLinkType() ||
              relation.IsAppiled == false ||
              args == null ||
              !(args is RowChangedArgs))
            {
                return null;
            }

            ICollection<ParamBase> result = new List<ParamBase>();

            // The block Id comes from the first PassivityBlockCollection entry, while the three
            // column ParamIds come from its Index 0, 1 and 2 entries.
            var blockId = relation.PassivityBlockCollection.Select(x => x.BlockId).FirstOrDefault();
            var privateCallIdParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var privateCallTypeParamId =  relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var privateCallNumParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            var privateCallIdConfigParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var privateCallTypeConfigParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var privateCallNumConfigParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            var airChanelBlockData = DataManager.BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            // A block that is not a Table2D, or has no table, yields the empty result list rather
            // than null, and the base rule is not called.
            if (airChanelBlockData.BlockType != BlockType.Table2D ||
                airChanelBlockData.Table2D == null)
            {
                return result;
            }

            // New values are read from the changed row and old values from SourceRow, both by the
            // same initiative ParamIds.
            var paramIdvalue = row.GetParamByParamId(privateCallIdConfigParamId);
            var paramtypevalue = row.GetParamByParamId(privateCallTypeConfigParamId);
            var paramCallvalue = row.GetParamByParamId(privateCallNumConfigParamId);

            var rowchangedArgs = args as RowChangedArgs;
            var sourceRow = rowchangedArgs.SourceRow;

            var oldPrivateCallvalue = sourceRow.GetParamByParamId(privateCallIdConfigParamId);
            var oldParamtypevalue = sourceRow.GetParamByParamId(privateCallTypeConfigParamId);
            var oldParamNumvalue = sourceRow.GetParamByParamId(privateCallNumConfigParamId);

            foreach (var tableParam in airChanelBlockData.Table2D.TableParams)
            {
                // A table row matches only when all three columns equal the old values; the Id is
                // compared by UiValue, and the type and number by Value. Example: an old Id shown
                // as 5 with type 1 and number 20 matches only rows holding exactly those three.
                var matchedRows = tableParam.RowParams.Where(x => x.GetParamByParamId(privateCallIdParamId).UiValue
                                                           == oldPrivateCallvalue.UiValue
                                                           && x.GetParamByParamId(privateCallTypeParamId).Value
                                                           == oldParamtypevalue.Value
                                                           && x.GetParamByParamId(privateCallNumParamId).Value
                                                           == oldParamNumvalue.Value
                                         );
                if (matchedRows.Any())
                {
                    // Type and number are written with SetRamValue and the Id with SetUIValue, the
                    // same properties used for matching; columns missing from a row are skipped.
                    matchedRows.ToList().ForEach(x =>
                    {

                        var currenttypeparam = x.GetParamByParamId(privateCallTypeParamId);
                        if (currenttypeparam != null)
                        {
                            currenttypeparam.SetRamValue(paramtypevalue.Value, false);
                        }

                        var currentCallparam = x.GetParamByParamId(privateCallNumParamId);
                        if (currentCallparam != null)
                        {
                            currentCallparam.SetRamValue(paramCallvalue.Value, false);
                        }

                        var currentIdparam = x.GetParamByParamId(privateCallIdParamId);
                        if(currentIdparam != null)
                        {
                            currentIdparam.SetUIValue(paramIdvalue.UiValue, false);
                        }
                    });
                }

            }

            // The local result list is not returned on this path; the base AppliedRule result is
            // returned instead.
            return base.AppliedRule(template, row, relation, args);
        }
        
    }
}
