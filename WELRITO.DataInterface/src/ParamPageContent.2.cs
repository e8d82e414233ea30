/*
 * Models a two-level tree of named containers: a page holds groups, and each group holds a plain
 * list of integers. Both constructors start with an empty list, so callers fill it by adding to
 * the list the property returns.
 */
using System.Collections.Generic;

namespace WELRITO.DataInterface
{
    public class ParamPageContent
    {
        private string _name = string.Empty;
        private List<ParamGroupContent> _paramGroups;

        public ParamPageContent(string name)
        {
            _name = name;

            // ParamGroups returns this same list instance, so groups added through it belong to
            // the page directly.
            _paramGroups = new List<ParamGroupContent>();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<ParamGroupContent> ParamGroups
        {
            get { return _paramGroups; }
            set { _paramGroups = value; }
        }
    }

    public class ParamGroupContent
    {
        private string _name = string.Empty;
        private List<int> _params;

        public ParamGroupContent(string name) 
        {
            _name = name;

            _params = new List<int>();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<int> Params
        {
            get { return _params; }
            set { _params = value; }
        }
    }
}
