/*
 * Holds a named table tied to one integer block id and a list of integer parameter ids.
 */
using System.Collections.Generic;
using WELRITO.InterActionData;

namespace WELRITO.DataInterface
{
    public class TableContent
    {
        private string _name = string.Empty;
        private int _blockId = 0;
        private List<int> _paramIds;

        public TableContent(string name, int blockId, List<int> paramters) 
        {
            _name = name;
            _blockId = blockId;

            // The caller's list is stored by reference, not copied, so later changes to it show up
            // in ParamIds.
            ParamIds = paramters;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int BlockId
        {
            get { return _blockId; }
            set { _blockId = value; }
        }

        public List<int> ParamIds
        {
            get { return _paramIds; }
            set { _paramIds = value; }
        }
    }
}
