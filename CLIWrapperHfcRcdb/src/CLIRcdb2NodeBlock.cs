/*
 * Wraps a native block node: the constructor has the native side create it, and GetItem hands its
 * pointer to the base methods that go through GetItem, such as SetAttribute, SetMaxCount and
 * GetMaxNodeSize.
 */
namespace CLIWrapperHfcRcdb
{
    public class CLIRcdb2NodeBlock : CLIRcdb2NodeBase
    {

        private unsafe CRCDB2NodeBlock* pItemNodeBlock;

        /// <summary>
        /// A block node: id is the block id.
        /// </summary>
        public unsafe CLIRcdb2NodeBlock(int id, int checkSum, NodeType type, int reserved)
        {
            // The node type goes over as its int value and the block id as the second argument,
            // and the returned pointer is cast to the block type.
            pItemNodeBlock = (CRCDB2NodeBlock*)Rcdb2Native.rcdb2_nb_new((int)type, id);
        }

        ~CLIRcdb2NodeBlock()
        {
            Dispose(false);
        }

        public override unsafe CRCDB2NodeBase* GetItem()
        {
            return (CRCDB2NodeBase*) pItemNodeBlock;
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
                    // The base call sits in finally so it still runs if the try part throws.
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
