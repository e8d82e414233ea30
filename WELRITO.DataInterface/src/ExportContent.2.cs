/*
 * Holds the parameter pages and tables chosen for export; both start as empty lists so they can be
 * enumerated without null checks.
 */
using System.Collections.Generic;

namespace WELRITO.DataInterface
{
    public class ExportContent
    {
        private List<ParamPageContent> _paramPages;
        private List<TableContent> _tables;

        public ExportContent()
        {
            _tables = new List<TableContent>();
            _paramPages = new List<ParamPageContent>();
        }
        public List<ParamPageContent> ParamPages
        {
            get
            {
                return _paramPages;
            }
            // Accepts any list, including null, which GetParamGroupsInformation rejects with
            // ArgumentNullException.
            set
            {
                _paramPages = value;
            }
        }
        public List<TableContent> Tables
        {
            get
            {
                return _tables;
            }
            set
            {
                _tables = value;
            }
        }
    }
}
