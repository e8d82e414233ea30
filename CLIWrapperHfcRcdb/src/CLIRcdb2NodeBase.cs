using System;

namespace CLIWrapperHfcRcdb
{
    /// <summary>
    /// Holds a pointer to a native tree node. Derived node types override GetItem to hand out their
    /// own typed pointer instead of this field.
    /// </summary>
    public class CLIRcdb2NodeBase : IDisposable
    {
        public unsafe CRCDB2NodeBase* pItemRcdb2NodeBase;

        public unsafe CLIRcdb2NodeBase(CRCDB2NodeBase* pItem)
        {
            pItemRcdb2NodeBase = pItem;
        }

        /// <summary>
        /// The typed node constructors build through this one, so this field stays null there and
        /// their GetItem gives their own pointer.
        /// </summary>
        public unsafe CLIRcdb2NodeBase()
        {
            pItemRcdb2NodeBase = null;
        }


        ~CLIRcdb2NodeBase()
        {
            Dispose(false);
        }


        public virtual unsafe void SetAttribute(AttributeType attri_type, byte[] pData)
        {
            Rcdb2Native.rcdb2_nb_set_attribute(GetItem(), (int)attri_type, pData);
        }

        /// <summary>
        /// The most children the node takes: OEs of a 2D block, IEs of a 1D block or an OE.
        /// </summary>
        public unsafe void SetMaxCount(int count)
        {
            Rcdb2Native.rcdb2_nb_set_max_count(GetItem(), count);
        }

        /// <summary>
        /// Takes a child node out of this node and frees it.
        /// </summary>
        public unsafe bool DeleteNode(CLIRcdb2NodeBase pNode)
        {
            return Rcdb2Native.rcdb2_nb_delete_child(GetItem(), pNode.GetItem());
        }

        /// <summary>
        /// The bytes the node takes once every node below it is filled up to its max count.
        /// </summary>
        public unsafe uint GetMaxNodeSize()
        {
            return Rcdb2Native.rcdb2_nb_get_max_node_size(GetItem());
        }


        public virtual void SetProperty(PropertyType prop_type, byte[] pData)
        {
        }


        public virtual void GetAttribute(attribute_type attri_type, byte[] pData)
        {
        }


        public virtual void GetProperty(PropertyType prop_type, byte[] pData)
        {
        }


        public virtual short GetMaxCount()
        {
            return 0;
        }
        public virtual void UpdateNodeDataSize()
        {
        }


        public virtual unsafe bool AddChildNode(CLIRcdb2NodeBase pNewNode, int index)
        {
            // The new node's pointer comes from its GetItem override, not its base field. A null
            // pNewNode throws before the native call.
            return Rcdb2Native.rcdb2_nb_add_child_node(pItemRcdb2NodeBase, pNewNode.GetItem(), index);
        }

        public unsafe CLIRcdb2NodeBase GetPrevSibling()
        {
            // Each navigation call wraps the result in a new base-typed wrapper, so callers never
            // get a derived node type back.
            return new CLIRcdb2NodeBase(Rcdb2Native.rcdb2_nb_get_prev_sibling(pItemRcdb2NodeBase));
        }

        public unsafe CLIRcdb2NodeBase GetNextSibling()
        {
            return new CLIRcdb2NodeBase(Rcdb2Native.rcdb2_nb_get_next_sibling(pItemRcdb2NodeBase));
        }

        public unsafe CLIRcdb2NodeBase GetParent()
        {
            return new CLIRcdb2NodeBase(Rcdb2Native.rcdb2_nb_get_parent(pItemRcdb2NodeBase));
        }

        public unsafe CLIRcdb2NodeBase GetFirstChild()
        {
            return new CLIRcdb2NodeBase(Rcdb2Native.rcdb2_nb_get_first_child(pItemRcdb2NodeBase));
        }


        public virtual unsafe CRCDB2NodeBase* GetItem()
        {
            return pItemRcdb2NodeBase;
        }


        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed so Dispose(false) does not run again after explicit
            // disposal.
            GC.SuppressFinalize(this);
        }
    }
}
