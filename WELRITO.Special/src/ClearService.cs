/*
 * Routes a clear request by block ID. Block 12 is handed to ClearGCK.Clear and its result
 * returned; any other block ID returns true without changing anything.
 */
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.Special
{
    public class ClearService
    {
        private static ClearService _instance;
        internal static ClearService Instance
        {
            get
            {
                if (_instance == null) 
                    _instance = new ClearService();
                return _instance;
            }
        }

        public bool Clear(TemplateBase template, int blockId)
        {
            if (blockId == 12)
            {
                return ClearGCK.Clear(template, blockId);
            }

            return true;
        }
    }
}
