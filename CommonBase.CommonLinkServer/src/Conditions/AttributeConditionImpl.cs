/*
 * Defines a condition that compares one named property, Property, of two params by its string
 * form, using the comparison kind held in CmpType, and reports its XML type name as
 * AttributeCondition; subclasses choose which two params are compared.
 */
using CommonBase.LinkBase;
using Sharp.Common;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using CommonBase.CommonLinkServer.BaseImplement;

namespace CommonBase.CommonLinkServer.Conditions
{
    public class AttributeConditionImpl : BaseConditionImplement
    {
        public AttributeConditionImpl() : base() { }
        public AttributeConditionImpl(TriggerType type) : base(type) { }
        public string CmpType { get; set; }
        public int InfoType
        {
            get
            {
                return 0;
            }
        }
        public string Comment { get; set; }
        /// <summary>
        /// Reads Property from each param through ClassHelper, then lets CompareHelper.CompareValue
        /// decide with CmpType; a null property value is passed on as null, not as an empty string.
        /// </summary>
        protected bool ParamCompare(ParamBase pa1, ParamBase pa2)
        {
            object obj1 = InstanceBase<ClassHelper>.Instance.GetPropertyValue<ParamBase>(pa1, Property);
            object obj2 = InstanceBase<ClassHelper>.Instance.GetPropertyValue<ParamBase>(pa2, Property);
            // Both values are compared as strings; a property that is not a string compares by its
            // string form.
            return CompareHelper.CompareValue(obj1 == null ? null : obj1.ToString(), obj2 == null ? null : obj2.ToString(), CmpType);
        }

        protected virtual bool IsTriggerParam(int id)
        {
            return false;
        }

        public override string GetXmlTypeName()
        {
            return "AttributeCondition";
        }

    }
}
