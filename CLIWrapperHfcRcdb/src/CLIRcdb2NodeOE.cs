/*
 * Wraps a native OE node, a row of a 2D block: the constructor has the native side create it from
 * the node type and the row index, and GetItem returns that pointer.
 */
namespace CLIWrapperHfcRcdb
{
    public class CLIRcdb2NodeOE : CLIRcdb2NodeBase
    {

        private unsafe CRCDB2NodeOE* pItemNodeOE;

        /// <summary>
        /// An OE node (a row of a 2D block) at the given index.
        /// </summary>
        public unsafe CLIRcdb2NodeOE(int index, int checkSum, NodeType type, int reserved)
        {
            // The index takes the place a block gives its id in the same native call.
            pItemNodeOE = (CRCDB2NodeOE*)Rcdb2Native.rcdb2_nb_new((int)type, index);
        }

        ~CLIRcdb2NodeOE()
        {
            Dispose(false);
        }

        public override unsafe CRCDB2NodeBase* GetItem()
        {
            // The cast to the base pointer type lets the shared native node calls in the base
            // class act on this row.
            return (CRCDB2NodeBase*) pItemNodeOE;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing != false)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }

            }
            else
                try
                {

                }
                finally
                {
                    base.Dispose(false);
                }
        }
    }
}
