/*
 * A named 2D table assembled from an ordered list of tables. It starts with an empty name and an
 * empty list, and the setters can replace either one.
 */
using System;
using System.Collections.Generic;

namespace WELRITO.InterActionData
{
    public class Table2DInformation
    {
        private String _name;
        private List<TableInformation> _tablesData;

        public Table2DInformation()
        {
            _name = String.Empty;
            _tablesData = new List<TableInformation>();
        }

        #region 公共属性

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<TableInformation> TablesData
        {
            get { return _tablesData; }
            set { _tablesData = value; }
        }

        #endregion
    }


    
}
