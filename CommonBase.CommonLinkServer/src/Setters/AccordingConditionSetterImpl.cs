/*
 * Copies a property value of one of two compared parameters into that parameter's UI value,
 * picking the side by which parameter changed. It finds its own configured link through LinkIndex
 * and takes the first condition that currently passes. It acts only when that condition is a
 * CommonParamEqualCondition.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLinkServer.BaseImplement;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using Sharp.Common;
using CommonBase.CommonLinkServer.Conditions;

namespace CommonBase.CommonLinkServer.Setters
{
    /// <summary>
    /// 通用设置属性
    /// </summary>
    public class AccordingConditionSetterImpl : BaseSetterImplement
    {
        public int CmpParamId
        {
            get;
            set;
        }

        public string CmpProperty
        {
            get;
            set;
        }

        public override void ApplySetter(TemplateBase template, BaseSourceArgs args)
        {
            // Init calls with null args still stop at the next check, because null is not
            // IAffectedParamBase.
            if (args == null && IsInit == false)
            {
                return;
            }
            if (args is IAffectedParamBase == false)
            {
                return;
            }
            ParamBase curParam = (args as IAffectedParamBase).CurrentParamBase;
            int curParamId = 0;
            string curProperty = string.Empty;
            // Only top-level configured items are searched, matched by the LinkIndex that
            // CommonLinkBase stamped onto this setter; the first condition whose CheckCondition
            // passes decides.
            var cond = Config.CommonLinkItems.Find(x => x.LinkId == LinkIndex).MultiConditions.MultiConditions.Find(x => x.CheckCondition(template, args));
            if (cond is CommonParamEqualCondition)
            {
                var equalCondition = cond as CommonParamEqualCondition;
                // If the changed parameter matches neither side, nothing is set.
                if (equalCondition.ParamId == curParam.Id)
                {
                    curParamId = ParamId;
                    curProperty = Property;
                }
                else if (equalCondition.CmpParamId == curParam.Id)
                {
                    // Example: with condition ParamId 10 and CmpParamId 20, a change on parameter
                    // 20 reads CmpProperty from the setter's CmpParamId instead of Property from
                    // its ParamId.
                    curParamId = CmpParamId;
                    curProperty = CmpProperty;
                }
                else
                {
                    return;
                }
                ParamBase sourceParam = template.GetParamBase(curParamId);
                // The property value is read, stored as a string in Value and written back as the
                // UI value of the same parameter it came from.
                Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue(sourceParam, curProperty).ToString();
                sourceParam.SetUIValue(Value);
            }
        }
    }
}
