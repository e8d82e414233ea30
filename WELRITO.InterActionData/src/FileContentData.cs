/*
 * Gathers the four parts of a file's content: terminal details, parameter groups, integer-keyed
 * tables and integer-keyed 2D tables. The constructor creates each part empty, so callers can read
 * them without null checks until a setter stores null or another instance. GetAllBasicParamsId
 * flattens the parameters of every group into one list of ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.InterActionData
{
    public class FileContentData
    {
        private TerminalInformation _terminalData;

        private ParamGroupsInformation _paramGroupsData;

        private TablesInformation _tablesData;

        private Table2DsInformation _table2DsData;

        public FileContentData()
        {
            _terminalData = new TerminalInformation();
            _paramGroupsData = new ParamGroupsInformation();
            _tablesData = new TablesInformation();
            _table2DsData = new Table2DsInformation();
        }

        public TerminalInformation TerminalData
        {
            get { return _terminalData; }
            set { _terminalData = value; }
        }

        public ParamGroupsInformation ParamGroupsData
        {
            get { return _paramGroupsData; }
            set { _paramGroupsData = value; }
        }

        public TablesInformation TablesData
        {
            get { return _tablesData; }
            set { _tablesData = value; }
        }

        public Table2DsInformation Table2DsData
        {
            get { return _table2DsData; }
            set { _table2DsData = value; }
        }

        public List<Int32> GetAllBasicParamsId()
        {
            List<Int32> ids = new List<Int32>();

            // The setter accepts null, so a missing group collection gives an empty list instead
            // of an exception.
            if (ParamGroupsData == null)
            {
                return ids;
            }

            // Ids come out in group order, then parameter order, and duplicates are kept. For
            // example, groups holding ids {1,2} and {2,5} give [1,2,2,5].
            List<Int32> lst = ParamGroupsData.SelectMany(x => x.ParamsData).Select(p => p.Id).ToList();

            if (lst.Any())
            {
                ids = lst;
            }
            return ids;
        }
    }

    

    
}
