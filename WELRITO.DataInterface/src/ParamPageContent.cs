/*
 * A named export page holding its parameter groups in order. The page name is copied onto every
 * group produced from it, and the group list starts empty.
 */
using System.Collections.Generic;

namespace WELRITO.DataInterface
{
    /// <summary>
    /// 参数页
    /// </summary>
    public class ParamPageContent
    {
        string _name = string.Empty;
        public ParamPageContent(string name)
        {
            this._name = name;
            this._paramGroups = new List<ParamGroupContent>();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private List<ParamGroupContent> _paramGroups;
   
        public List<ParamGroupContent> ParamGroups
        {
            get { return _paramGroups; }
            set { _paramGroups = value; }
        }
    }
}
