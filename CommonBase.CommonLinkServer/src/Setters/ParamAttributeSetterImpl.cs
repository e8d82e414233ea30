/*
 * Sets one property of a block parameter to a configured or copied value. ApplySetter runs the
 * base step and then DoNormalSetter. DoNormalSetter can refresh Value from another parameter's
 * property before handing the write to the base DoCommonSetter. During init, DoInitSetter does the
 * same work only when the init condition holds.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLinkServer.BaseImplement;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using Sharp.Common;

namespace CommonBase.CommonLinkServer.Setters
{
    /// <summary>
    /// Block参数属性设置
    /// </summary>
    public class ParamAttributeSetterImpl : BaseSetterImplement
    {
        public int SourceParamId
        {
            get;
            set;   
        }

        public string SourceProperty
        {
            get;
            set;
        }

        public override void ApplySetter(TemplateBase template, BaseSourceArgs args)
        {
            base.ApplySetter(template, args);
            // Without args the setter acts only during init.
            if (args == null && IsInit == false)
            {
                return;
            }
            DoNormalSetter(template);
        }

        #region 私有方法

        protected void DoNormalSetter(TemplateBase template)
        {
            if (string.IsNullOrEmpty(SourceProperty) == false)
            {
                ParamBase source = new ParamBase();
                // SourceParamId 0 means the value is copied from the target parameter itself,
                // ParamId.
                if (SourceParamId != 0)
                {
                    source = template.GetParamBase(SourceParamId);
                }
                else
                {
                    source = template.GetParamBase(this.ParamId);
                }
                // If GetPropertyValue returns null, Value becomes null.
                this.Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue(source, SourceProperty)?.ToString();
            }
            // All three callbacks do the same write, so whichever case the base DoCommonSetter
            // takes, the parameter it passes gets Property set to Value.
            DoCommonSetter(template, (pb) =>
            {
                InstanceBase<ClassHelper>.Instance.SetPropertyValue(pb, this.Property, this.Value); 
            }, (pb) =>
                {
                    InstanceBase<ClassHelper>.Instance.SetPropertyValue(pb, this.Property, this.Value);
                }, (pb) => {
                    InstanceBase<ClassHelper>.Instance.SetPropertyValue(pb, this.Property, this.Value);
                    });
        }

        protected override void DoInitSetter(WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (GetInitConditionResult(template) == true)
            {
                DoNormalSetter(template);
            }
        }
        #endregion
    }
}
