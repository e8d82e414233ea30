/*
 * Propagates an edit of one table row to the matching rows of a two-dimensional table block. The
 * row's id, type and number parameters are located by the initiative relation entries at index 0,
 * 1 and 2. They are read twice: from the edited row for the new values, and from
 * RowChangedArgs.SourceRow for the values to match. Every row of the passivity block whose three
 * corresponding parameters equal the matched values is updated with the new ones, for each
 * parameter it holds. It returns null on invalid input, an empty list when the block is not a 2-D
 * table, and otherwise the base rule's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Special.SpecialAddOn;
using DBService.Common.EnumsDefine;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class PrivateCallChangedRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 3022;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        public override ICollection<ParamBase> AppliedRule(TemplateBase template, RowItemParam row, ComplexLink relation,
            BaseSourceArgs args)
        {
            ICollection<ParamBase> returnValue = new List<ParamBase>();

            // Args must be RowChangedArgs because the values to match come only from its
            // SourceRow.
            if (template == null || row == null || relation == null || relation.LinkType != GetLinkType() ||
                !relation.IsAppiled || args == null || !(args is RowChangedArgs))
            {
                return null;
            }

            // The target block comes from the first passivity block entry; the ParamId values at
            // index 0, 1 and 2 name the target columns.
            var id = relation.PassivityBlockCollection.Select(x => x.BlockId).FirstOrDefault();

            var privateCallId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var privateCalltype = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var privateCallNum = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            var paramIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var paramTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var paramCallConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            var blockItem = BlockDataFactory.Instance.FindBlockData(id, template);
            if (blockItem.BlockType != BlockType.BlockType_2dtable || blockItem.Table2D == null)
            {
                return returnValue;
            }

            var paramIdvalue = row.GetParamByParamId(paramIdConfig);
            var paramtypevalue = row.GetParamByParamId(paramTypeConfig);
            var paramCallvalue = row.GetParamByParamId(paramCallConfig);

            var changedRow = (args as RowChangedArgs).SourceRow;
            var oldPrivateCallvalue = changedRow.GetParamByParamId(paramIdConfig);
            var oldParamtypevalue = changedRow.GetParamByParamId(paramTypeConfig);
            var oldParamNumvalue = changedRow.GetParamByParamId(paramCallConfig);

            foreach (var tableParam in blockItem.Table2D.TableParams)
            {
                var rowParams = tableParam.RowParams;
                // All three must match: the id column is compared by UiValue, and the type and
                // number columns by Value.
                var matchRows = rowParams.Where(x => x.GetParamByParamId(privateCallId).UiValue == oldPrivateCallvalue.UiValue &&
                                                     x.GetParamByParamId(privateCalltype).Value == oldParamtypevalue.Value &&
                                                     x.GetParamByParamId(privateCallNum).Value == oldParamNumvalue.Value);
                if (matchRows.Any())
                {
                    // ToList fixes the set of matched rows before writing, since the writes change
                    // the very values the Where clause tests.
                    matchRows.ToList().ForEach(x =>
                                        {
                                            var paramType = x.GetParamByParamId(privateCalltype);
                                            if (paramType != null)
                                            {
                                                // Type and number are written with SetRamValue and
                                                // the id with SetUIValue, mirroring how each was
                                                // compared.
                                                paramType.SetRamValue(paramtypevalue.Value);
                                            }
                                            var paramNums = x.GetParamByParamId(privateCallNum);
                                            if (paramNums != null)
                                            {
                                                paramNums.SetRamValue(paramCallvalue.Value);
                                            }
                                            var paramIds = x.GetParamByParamId(privateCallId);
                                            if (paramIds != null)
                                            {
                                                paramIds.SetUIValue(paramIdvalue.UiValue);
                                            }
                                        }
                        );
                }
            }

            // The base rule still runs after the copies, and its result is returned instead of
            // returnValue.
            return base.AppliedRule(template, row, relation, args);
        }
    }
}
