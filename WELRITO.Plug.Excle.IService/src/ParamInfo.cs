/*
 * One named string value with an integer rule type and a string rule parameter; Group lists and
 * Table header and row arrays hold these.
 */
namespace WELRITO.Plug.Excle.IService
{
    public class ParamInfo
    {
        public virtual string Name
        {
            get;
            set;
        }
        public virtual string Value
        {
            get;
            set;
        }
        public virtual int RuleType
        {
            get;
            set;
        }
        public virtual string RuleParam
        {
            get;
            set;
        }
    }
}
