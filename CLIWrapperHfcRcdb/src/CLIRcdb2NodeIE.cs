using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CLIWrapperHfcRcdb
{
    /// <summary>
    /// The CLI Rcdb Node of IE Base object.
    /// </summary>
    public unsafe class CLIRcdb2NodeIE : CLIRcdb2NodeBase
    {
        #region Member variables

        private CRCDB2NodeIE* pItemNodeIE = null;

        private byte* buffer = null;

        #endregion

        #region Private methods

        /// <summary>
        /// Initialization all member variables.
        /// </summary>
        void init_values()
        {
        }

        /// <summary>
        /// Dispose all member variables;
        /// </summary>
        void Disposevalues()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// An IE node (one record) at the given index, holding size bytes of data.
        /// </summary>
        public CLIRcdb2NodeIE(uint index, byte[] data, uint size)
        {
            this.pItemNodeIE = (CRCDB2NodeIE*)Rcdb2Native.rcdb2_nb_new_ie((int)index, data, (int)size);
        }

        /// <summary>
        /// Get the native IE node item.
        /// </summary>
        public override CRCDB2NodeBase* GetItem()
        {
            return (CRCDB2NodeBase*)this.pItemNodeIE;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Releases the resources held by this object.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // Both branches pass the same flag to the base class, which decides what to release
            // for the disposing and finalizing cases.
            if (A_0)
            {
                try
                {
                }
                finally
                {
                    // Base cleanup is in a finally block, so it runs even if the try block throws.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion
    }
}
