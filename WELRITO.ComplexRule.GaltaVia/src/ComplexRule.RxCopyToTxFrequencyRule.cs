/*
 * Copies a value to a paired parameter in the same row when a row edit arrives whose current
 * parameter is tagged "CopyValue". Initiative entries at Index 0 and 1 pair with passive entries
 * at Index 0 and 1: an edit of the first source writes the first target, and an edit of the second
 * writes the second. After each copy the tag is cleared, so a later edit of that parameter is
 * copied only if it is tagged again. The changed target is returned as a one-item list.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ComplexRule
{
    public class RxCopyToTxFrequencyRule : ComlpexRuleBase
    {
        #region GetLinkType
        public override int GetLinkType()
        {
            return 20122;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Authorized;
        }
        #endregion

        #region AppliedPassivityParamRule
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                           ICollection<ParamBase> passivityParamBases,
                                                                           ComplexLink relation,
                                                                           BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, meaning no change, when inputs are missing, empty, or the call carries
            // no args.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any() ||
                args == null)
                return null;

            // Only row edits qualify; any other args type returns null.
            RowValueChangedArgs rowArgs = args as RowValueChangedArgs;
            if (rowArgs == null)
                return null;

            // Untagged edits pass through without copying.
            if (Convert.ToString(rowArgs.CurrentParamBase.Tag) != "CopyValue")
            {
                return null;
            }

            //下面的取Id参数顺序有严格要求。
            var m1 = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            var m2 = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            var p1 = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            // All four relation entries must exist; a missing Index makes the ParamId access
            // throw.
            var p2 = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;

            // Edits to any other parameter in the row are ignored.
            if (rowArgs.ParamId != m1 && rowArgs.ParamId != m2)
                return null;

            var target = new List<ParamBase>();

            if (rowArgs.ParamId == m1)
            {
                var param = rowArgs.CurrentRow.GetParamByParamId(p1);

                // A disabled target is left unchanged and the source keeps its tag.
                if(!param.Enable)
                {
                    return null;
                }

                // The raw Value string is copied as is, with no conversion between the two
                // parameters.
                param.Value = rowArgs.CurrentParamBase.Value;

                rowArgs.CurrentParamBase.Tag = null;

                target.Add(param);
                return target;
            }
            
            if (rowArgs.ParamId == m2)
            {
                var param = rowArgs.CurrentRow.GetParamByParamId(p2);

                if (!param.Enable)
                {
                    return null;
                }

                // Same steps as the first pair, applied to the second target.
                param.Value = rowArgs.CurrentParamBase.Value;

                rowArgs.CurrentParamBase.Tag = null;

                target.Add(param);
                return target;
            }

            target.ForEach(pb =>
                ComplexLinkService.Instance.TryAppliedLink(template,
                    new RowValueChangedArgs(rowArgs.CurrentRow, pb.Id, pb.Value, rowArgs.CurrentTable)));
            return target;
        }
       
       
        #endregion
    }
}
