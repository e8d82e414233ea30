/*
 * Wraps a native region node: GetItem gives its pointer, cast to the base type, to the base
 * methods that call GetItem, and disposal passes its flag on to the base class.
 */
namespace CLIWrapperHfcRcdb
{
    public class CLIRcdb2NodeRegion : CLIRcdb2NodeBase
    {

        private unsafe CRCDB2NodeRegion* pItemNodeRegion;

        ~CLIRcdb2NodeRegion()
        {
            Dispose(false);
        }

        public override unsafe CRCDB2NodeBase* GetItem()
        {
            return (CRCDB2NodeBase*) pItemNodeRegion;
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
                    // Both branches forward the same flag, and the base call sits in finally so it
                    // still runs if the try part throws.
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
