/*
 * A named parameter group, tied to a page name, that holds an ordered list of parameters and finds
 * them by id or by name. Every lookup catches any exception and returns false or null, so no
 * exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.InterActionData
{
    public class ParamGroupInformation
    {
        private String _pageName;
        private String _name;
        private List<ParamInformation> _paramsData;

        public ParamGroupInformation()
        {
            _pageName = String.Empty;
            _name = String.Empty;
            _paramsData = new List<ParamInformation>();

        }

        #region 公共属性

        public String PageName
        {
            get { return _pageName; }
            set { _pageName = value; }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<ParamInformation> ParamsData
        {
            get { return _paramsData; }
            set { _paramsData = value; }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// True when any parameter has the given id. If the list was set to null, Exists throws and
        /// the catch turns that into false.
        /// </summary>
        public Boolean Exist(Int32 id)
        {
            Boolean ret = false;
            try
            {
                ret = _paramsData.Exists(p => p.Id == id);
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// The match uses String.Equals, which is case-sensitive and culture-free. Any exception
        /// raised during the search yields false.
        /// </summary>
        public Boolean Exist(String name)
        {
            Boolean ret = false;
            try
            {
                ret = _paramsData.Exists(p => p.Name.Equals(name));
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns the first parameter with the id, so duplicates resolve to the earliest. First
        /// throws when nothing matches, and the catch maps that to null.
        /// </summary>
        public ParamInformation GetParamInformation(Int32 id)
        {
            ParamInformation ret = null;
            try
            {
                ret = _paramsData.First(p => p.Id == id);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Uses the same first-match rule with an exact, case-sensitive name. No match, or any
        /// exception, gives null.
        /// </summary>
        public ParamInformation GetParamInformation(String name)
        {
            ParamInformation ret = null;
            try
            {
                ret = _paramsData.First(p => p.Name.Equals(name));
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        #endregion

    }
}
