/*
 * A named group of parameter ids on an export page. The converter looks up each id in the template
 * and keeps only visible parameters, in template order.
 */
using System.Collections.Generic;

namespace WELRITO.DataInterface
{
    /// <summary>
    /// 参数组
    /// </summary>
    public class ParamGroupContent
    {
        string _name = string.Empty;
        public ParamGroupContent(string name)
        {
            this._name = name;
            this._params = new List<int>();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private List<int> _params;
        public List<int> Params
        {
            get { return _params; }
            set { _params = value; }
        }
    }
}
