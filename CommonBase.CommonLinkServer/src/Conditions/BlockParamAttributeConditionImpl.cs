/*
 * Checks a table property change: the param whose value changed in the current row is compared, on
 * the inherited Property and CmpType, against the template param with ParamId.
 */
using CommonBase.LinkBase;
using Sharp.Common;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;

namespace CommonBase.CommonLinkServer.Conditions
{
    public class BlockParamAttributeConditionImpl : AttributeConditionImpl
    {
        public BlockParamAttributeConditionImpl() : base(TriggerType.TablePropertyChange)
        {
        }
        public override bool CheckCondition(TemplateBase template,
            BaseSourceArgs args = null)
        {
            // Only RowValueChangedArgs carry the row and the param id read below; any other args
            // make valArgs null.
            RowValueChangedArgs valArgs = args as RowValueChangedArgs;
            ParamBase sourceParam = valArgs.CurrentRow.GetParamByParamId(valArgs.ParamId);
            if (InfoType == 0)
            {
                // With InfoType 0 the source is compared with the single template param found by
                // ParamId, and the result of that one comparison is returned.
                ParamBase targetParam = template.GetParamBase(ParamId, false);
                return ParamCompare(sourceParam, targetParam);
            }
            else if (InfoType == 1)
            {
                TableParam tpData = WELRITO.Data.TemplateHelper.Instance.GetTable(template, BlockId);
                foreach (var row in tpData.RowParams)
                {
                    ParamBase targetParam = row.GetParamByParamId(ParamId);
                    if (!ParamCompare(sourceParam, targetParam))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

    }
}
