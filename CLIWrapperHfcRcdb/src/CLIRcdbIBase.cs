using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CLIWrapperHfcRcdb
{
    /// <summary>
    /// The CLI Rcdb IBase object.
    /// </summary>
    public unsafe class CLIRcdbIBase : IDisposable
    {
        #region Member variables

        /// <summary>
        /// Specifies the CLI RootNode object.
        /// </summary>
        /// <remarks>New class implemented.</remarks>
        private CLIRcdb2NodeBase m_pRootNode = null;

        /// <summary>
        /// Specifies the CLI CurNode object.
        /// </summary>
        /// <remarks>New class implemented.</remarks>
        private CLIRcdb2NodeBase m_pCurNode = null;

        /// <summary>
        /// Specifies the runtime RCDBIBase object.
        /// </summary>
        /// <remarks>New class implemented.</remarks>
        private RCDBIBase* pItemRcdbIBase = null;

        #endregion

        #region Public methods

        public CLIRcdbIBase()
        {
            // Raw storage comes from the native allocator and is then constructed in place. If the
            // allocation returns null, pItemRcdbIBase stays null and nothing is thrown.
            RCDBIBase* native = (RCDBIBase*)NativeModule.@new(12u);
            bool constructed = false;
            RCDBIBase* item;
            try
            {
                item = native != null ? native->Construct() : null;
                constructed = true;
            }
            finally
            {
                // If Construct throws, the raw block goes back to the native allocator so it does
                // not leak. On success, pItemRcdbIBase owns it and Disposeunmanaged releases it.
                if (!constructed)
                {
                    NativeModule.delete((void*)native);
                }
            }
            pItemRcdbIBase = item;
        }

        /// <summary>
        /// Dispose all Unamanged elements.
        /// </summary>
        private void Disposeunmanaged()
        {
            // Null when the allocation failed, so there is nothing to clean up or free.
            if (pItemRcdbIBase != null)
            {
                // Native cleanup runs before the storage is returned. Reversing the two calls
                // would run cleanup on freed memory.
                pItemRcdbIBase->Dispose();
                NativeModule.delete((void*)pItemRcdbIBase);
                pItemRcdbIBase = null;
            }
        }

        /// <summary>
        /// Initialization all member variables
        /// </summary>
        private void init_values()
        {
        }

        /// <summary>
        /// Get the RootNode object.
        /// <para>A node is a named collection of elements, which can be regions(\ref CRCDB2Node) or blocks (\ref CRCDB2NodeBlock). If the node is a region then write functions can be used to
        /// add child<a href="http://www.cplusplus.com/ref/string/string/">String</a>/\ref CRCDB2NodeElemInt /\ref CRCDB2NodeElemFloat /\ref CRCDB2NodeElemDouble/\ref CRCDB2NodeElemData elements, a \ref CRCDB2NodeBlock can
        /// be created as a child node of a \ref CRCDB2Node. One piece of special terminology is used: for a block the <a href="http://www.cplusplus.com/ref/string/string/">String</a>/\ref CRCDB2NodeElemInt /\ref CRCDB2NodeElemFloat /\ref CRCDB2NodeElemDouble elements added are known as "outer" elements,
        /// and a "block" or "inner" element is a \ref CRCDB2NodeBlock. So a block's name based elements are all outer elements and its index based elements are its child blocks.
        /// The CRCDB2NodeBase class forms the basis for this page and should be referred to for shared functions, such as those to find children, for destruction or for commit.
        /// </para>
        /// </summary>
        public CLIRcdb2NodeBase GetRootNode()
        {
            // The field starts as null, so callers must handle a null result.
            return m_pRootNode;
        }

        /// <summary>
        /// Get the CurNode object.
        /// <para>A node is a named collection of elements, which can be regions(\ref CRCDB2Node) or blocks (\ref CRCDB2NodeBlock). If the node is a region then write functions can be used to
        /// add child<a href="http://www.cplusplus.com/ref/string/string/">String</a>/\ref CRCDB2NodeElemInt /\ref CRCDB2NodeElemFloat /\ref CRCDB2NodeElemDouble/\ref CRCDB2NodeElemData elements, a \ref CRCDB2NodeBlock can
        /// be created as a child node of a \ref CRCDB2Node. One piece of special terminology is used: for a block the <a href="http://www.cplusplus.com/ref/string/string/">String</a>/\ref CRCDB2NodeElemInt /\ref CRCDB2NodeElemFloat /\ref CRCDB2NodeElemDouble elements added are known as "outer" elements,
        /// and a "block" or "inner" element is a \ref CRCDB2NodeBlock. So a block's name based elements are all outer elements and its index based elements are its child blocks.
        /// The CRCDB2NodeBase class forms the basis for this page and should be referred to for shared functions, such as those to find children, for destruction or for commit.
        /// </para>
        /// </summary>
        public CLIRcdb2NodeBase GetCurNode()
        {
            // The field starts as null, so callers must handle a null result.
            return m_pCurNode;
        }

        /// <summary>
        /// Starts the tree with its root node, which becomes the root and the current node.
        /// </summary>
        public CLIRcdb2NodeBase Create(NodeType type, int checkSum, int reserved, int id)
        {
            m_pRootNode = new CLIRcdb2NodeBase(pItemRcdbIBase->Create((int)type, checkSum, reserved, id));
            m_pCurNode = m_pRootNode;
            return m_pCurNode;
        }

        /// <summary>
        /// Makes the child at index (-1: the last one) of the current node current.
        /// </summary>
        public CLIRcdb2NodeBase MoveChild(int index)
        {
            m_pCurNode = new CLIRcdb2NodeBase(pItemRcdbIBase->MoveChild(index));
            return m_pCurNode;
        }

        /// <summary>
        /// Makes the parent of the current node current.
        /// </summary>
        public CLIRcdb2NodeBase MoveParent()
        {
            m_pCurNode = new CLIRcdb2NodeBase(pItemRcdbIBase->MoveParent());
            return m_pCurNode;
        }

        /// <summary>
        /// Writes the tree out as an RCDB region.
        /// </summary>
        public bool OutputDb(ref byte[] pData)
        {
            int size = pItemRcdbIBase->OutputDb(null, 0);
            if (0 > size) return false;
            var data = new byte[size];
            fixed (byte* p = data)
            {
                if (pItemRcdbIBase->OutputDb(p, size) != size) return false;
            }
            pData = data;
            return true;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Releases the resources held by this object.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // Native memory is freed only on the disposing path. With false, nothing is released
            // here.
            if (A_0)
            {
                Disposeunmanaged();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            // Native memory is already released at this point, so finalization is not needed for
            // this object.
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
