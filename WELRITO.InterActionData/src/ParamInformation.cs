/*
 * A single parameter made of a numeric id, a name and a value, with the value kept as text. The
 * defaults are id 0 and empty strings, so a new instance has non-null Name and Value.
 */
using System;

namespace WELRITO.InterActionData
{
    public class ParamInformation
    {
        private Int32 _id;
        private String _name;
        private String _value;

        public ParamInformation()
        {
            _id = 0;
            _name = String.Empty;
            _value = String.Empty;
        }

        #region 公共属性

        public Int32 Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public String Value
        {
            get { return _value; }
            set { _value = value; }
        }
        #endregion

    }
}
