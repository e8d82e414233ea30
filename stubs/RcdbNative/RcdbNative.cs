// Stand-in for the native RCDB library behind Rcdb2CLR (044) and CLIWrapperHfcRcdb (001): that
// library is not in this tree and no registry serves it. Managed code under the names the two
// wrappers call: the node tree that 001 builds (RCDBIBase, CRCDB2Node*, Rcdb2Native.rcdb2_nb_*),
// the region buffer that 044 reads and edits in place (Module1.RCDB_*), and the C runtime calls
// both make (Module1.malloc/free/memcpy, NativeModule.new/delete). Nodes and buffers live in
// unmanaged memory, as the wrappers expect.
//
// The region format is this stand-in's own, written from the callers. Integers are 32-bit
// little-endian.
//   region = "RCD2", capacity, root node
//            capacity: the bytes the region may grow to when every node is filled up to its max
//            count (the writer's GetMaxNodeSize); 044 allocates that much and edits in place.
//   node   = header (36 bytes), attributes, data, then its children one after another
//   header = total    size of the node with its attributes, data and children
//            type     NodeType: 2 file info (the root), 3/4 basic or 1D block, 5 1D table block,
//                     6 2D block, 7 OE (a row of a 2D block), 8 IE (one record)
//            id       file (region) id, block id, or the OE/IE index the writer gave
//            max      most children the node takes (SetMaxCount)
//            item     data size of one IE below the node
//            oeMax    max count of each OE below a 2D block
//            count    number of children
//            attrLen  bytes of attributes; each is a type byte, a length byte, then the bytes
//            dataLen  bytes of data (an IE's record)
// The root's children are the blocks. A block's data is the data of the IEs below it, in order.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>The native library's enums that 001 passes through; no caller names a member.</summary>
public enum attribute_type { }

public enum PropertyType { }

/// <summary>A node of the tree that 001 builds; the typed nodes below start with it.</summary>
public unsafe struct CRCDB2NodeBase
{
    internal int Type, Id, MaxCount, ItemSize, OeMax, Count, AttrLen, DataLen;
    internal CRCDB2NodeBase* Parent, First, Last, Prev, Next;
    internal byte* Attr, Data;
}

public struct CRCDB2NodeRoot { public CRCDB2NodeBase Base; }

public struct CRCDB2NodeRegion { public CRCDB2NodeBase Base; }

public struct CRCDB2NodeBlock { public CRCDB2NodeBase Base; }

public struct CRCDB2NodeOE { public CRCDB2NodeBase Base; }

public struct CRCDB2NodeIE { public CRCDB2NodeBase Base; }

/// <summary>
/// The tree builder: a cursor over one tree. Only the cursor is kept (the root is found by
/// walking up), so it fits the 12 bytes that 001 allocates for it.
/// </summary>
public unsafe struct RCDBIBase
{
    private CRCDB2NodeBase* cur;

    public RCDBIBase* Construct()
    {
        cur = null;
        fixed (RCDBIBase* self = &this) return self;
    }

    public void Dispose()
    {
        Rcdb2Native.rcdb2_nb_free(Root());
        cur = null;
    }

    /// <summary>Starts a new tree whose root is the given node; it becomes the cursor.</summary>
    public CRCDB2NodeBase* Create(int type, int checkSum, int reserved, int id)
    {
        Dispose();
        return cur = Rcdb2Native.rcdb2_nb_new(type, id);
    }

    /// <summary>Moves the cursor to the child at index (-1: the last one); null when there is none.</summary>
    public CRCDB2NodeBase* MoveChild(int index)
    {
        CRCDB2NodeBase* child = Rcdb2Native.ChildAt(cur, index);
        if (child != null) cur = child;
        return child;
    }

    public CRCDB2NodeBase* MoveParent()
    {
        if (cur != null && cur->Parent != null) cur = cur->Parent;
        return cur;
    }

    /// <summary>Writes the region into buffer and returns its size; a null buffer only asks the size.</summary>
    public int OutputDb(byte* buffer, int length)
    {
        CRCDB2NodeBase* root = Root();
        if (root == null) return -1;
        int size = 8 + Rcdb2Native.NodeSize(root);
        if (buffer == null) return size;
        if (length < size) return -1;
        Rcdb.Wr(buffer, Rcdb.Magic);
        Rcdb.Wr(buffer + 4, (int)Math.Min(int.MaxValue, Math.Max(size, 8 + (long)Rcdb2Native.rcdb2_nb_get_max_node_size(root))));
        Rcdb2Native.Write(root, buffer + 8);
        return size;
    }

    private CRCDB2NodeBase* Root()
    {
        CRCDB2NodeBase* node = cur;
        while (node != null && node->Parent != null) node = node->Parent;
        return node;
    }
}

/// <summary>Node functions of the tree that 001 builds.</summary>
public static unsafe class Rcdb2Native
{
    public static CRCDB2NodeBase* rcdb2_nb_new(int type, int id)
    {
        var node = (CRCDB2NodeBase*)Marshal.AllocHGlobal(sizeof(CRCDB2NodeBase));
        *node = default(CRCDB2NodeBase);
        node->Type = type;
        node->Id = id;
        return node;
    }

    /// <summary>An IE holding size bytes: data, zero-filled past its end.</summary>
    public static CRCDB2NodeBase* rcdb2_nb_new_ie(int id, byte[] data, int size)
    {
        CRCDB2NodeBase* node = rcdb2_nb_new(Rcdb.IE, id);
        node->DataLen = Math.Max(0, size);
        node->Data = (byte*)Marshal.AllocHGlobal(Math.Max(1, node->DataLen));
        for (int i = 0; i < node->DataLen; i++) node->Data[i] = data != null && i < data.Length ? data[i] : (byte)0;
        return node;
    }

    public static void rcdb2_nb_set_max_count(CRCDB2NodeBase* node, int count)
    {
        if (node != null) node->MaxCount = count;
    }

    /// <summary>Sets (or replaces) one attribute; values longer than 255 bytes are cut.</summary>
    public static void rcdb2_nb_set_attribute(CRCDB2NodeBase* node, int type, byte[] value)
    {
        if (node == null) return;
        var attrs = new List<byte>();
        for (int i = 0; i < node->AttrLen; i += 2 + node->Attr[i + 1])
        {
            if (node->Attr[i] == (byte)type) continue;
            for (int j = 0; j < 2 + node->Attr[i + 1]; j++) attrs.Add(node->Attr[i + j]);
        }
        int len = Math.Min(255, value == null ? 0 : value.Length);
        attrs.Add((byte)type);
        attrs.Add((byte)len);
        for (int j = 0; j < len; j++) attrs.Add(value[j]);
        if (node->Attr != null) Marshal.FreeHGlobal((IntPtr)node->Attr);
        node->Attr = (byte*)Marshal.AllocHGlobal(attrs.Count);
        Marshal.Copy(attrs.ToArray(), 0, (IntPtr)node->Attr, attrs.Count);
        node->AttrLen = attrs.Count;
    }

    /// <summary>Puts child under parent at index (-1 or past the end: last).</summary>
    public static bool rcdb2_nb_add_child_node(CRCDB2NodeBase* parent, CRCDB2NodeBase* child, int index)
    {
        if (parent == null || child == null || child->Parent != null) return false;
        CRCDB2NodeBase* next = index < 0 ? null : ChildAt(parent, index);
        child->Parent = parent;
        child->Next = next;
        child->Prev = next != null ? next->Prev : parent->Last;
        if (child->Prev != null) child->Prev->Next = child; else parent->First = child;
        if (next != null) next->Prev = child; else parent->Last = child;
        parent->Count++;
        Learn(parent, child);
        return true;
    }

    /// <summary>Takes child out of parent and frees it with everything below it.</summary>
    public static bool rcdb2_nb_delete_child(CRCDB2NodeBase* parent, CRCDB2NodeBase* child)
    {
        if (parent == null || child == null || child->Parent != parent) return false;
        if (child->Prev != null) child->Prev->Next = child->Next; else parent->First = child->Next;
        if (child->Next != null) child->Next->Prev = child->Prev; else parent->Last = child->Prev;
        parent->Count--;
        child->Parent = null;
        rcdb2_nb_free(child);
        return true;
    }

    public static CRCDB2NodeBase* rcdb2_nb_get_prev_sibling(CRCDB2NodeBase* node) => node == null ? null : node->Prev;

    public static CRCDB2NodeBase* rcdb2_nb_get_next_sibling(CRCDB2NodeBase* node) => node == null ? null : node->Next;

    public static CRCDB2NodeBase* rcdb2_nb_get_parent(CRCDB2NodeBase* node) => node == null ? null : node->Parent;

    public static CRCDB2NodeBase* rcdb2_nb_get_first_child(CRCDB2NodeBase* node) => node == null ? null : node->First;

    /// <summary>The size the node takes in a region once every node below is filled up to its max count.</summary>
    public static uint rcdb2_nb_get_max_node_size(CRCDB2NodeBase* node)
    {
        if (node == null) return 0;
        long size = Rcdb.HDR + node->AttrLen + node->DataLen;
        for (CRCDB2NodeBase* c = node->First; c != null; c = c->Next) size += rcdb2_nb_get_max_node_size(c);
        if (node->MaxCount > node->Count) size += (long)(node->MaxCount - node->Count) * Rcdb.SlotSize(node->Type, node->ItemSize, node->OeMax);
        return (uint)Math.Min(uint.MaxValue, size);
    }

    public static void rcdb2_nb_free(CRCDB2NodeBase* node)
    {
        if (node == null) return;
        for (CRCDB2NodeBase* c = node->First, n; c != null; c = n)
        {
            n = c->Next;
            rcdb2_nb_free(c);
        }
        if (node->Attr != null) Marshal.FreeHGlobal((IntPtr)node->Attr);
        if (node->Data != null) Marshal.FreeHGlobal((IntPtr)node->Data);
        Marshal.FreeHGlobal((IntPtr)node);
    }

    internal static CRCDB2NodeBase* ChildAt(CRCDB2NodeBase* parent, int index)
    {
        if (parent == null) return null;
        if (index < 0) return parent->Last;
        CRCDB2NodeBase* c = parent->First;
        for (int i = 0; c != null && i < index; i++) c = c->Next;
        return c;
    }

    internal static int NodeSize(CRCDB2NodeBase* node)
    {
        int size = Rcdb.HDR + node->AttrLen + node->DataLen;
        for (CRCDB2NodeBase* c = node->First; c != null; c = c->Next) size += NodeSize(c);
        return size;
    }

    /// <summary>Writes the node and those below it at p; returns the bytes written.</summary>
    internal static int Write(CRCDB2NodeBase* node, byte* p)
    {
        int size = Rcdb.HDR + node->AttrLen + node->DataLen;
        Rcdb.Header(p, node->Type, node->Id, node->MaxCount, node->ItemSize, node->OeMax, node->Count, node->AttrLen, node->DataLen);
        Buffer.MemoryCopy(node->Attr, p + Rcdb.HDR, node->AttrLen, node->AttrLen);
        Buffer.MemoryCopy(node->Data, p + Rcdb.HDR + node->AttrLen, node->DataLen, node->DataLen);
        for (CRCDB2NodeBase* c = node->First; c != null; c = c->Next) size += Write(c, p + size);
        Rcdb.Wr(p + Rcdb.TOTAL, size);
        return size;
    }

    /// <summary>
    /// A block or OE learns its record size from the first IE put under it, and a 2D block the max
    /// count and record size of its OEs, so both stay known after the records are deleted.
    /// </summary>
    private static void Learn(CRCDB2NodeBase* parent, CRCDB2NodeBase* child)
    {
        for (; parent != null; child = parent, parent = parent->Parent)
        {
            if (parent->ItemSize == 0) parent->ItemSize = child->Type == Rcdb.IE ? child->DataLen : child->ItemSize;
            if (parent->OeMax == 0 && child->Type == Rcdb.OE) parent->OeMax = child->MaxCount;
        }
    }
}

/// <summary>The allocator calls of 001.</summary>
public static unsafe class NativeModule
{
    public static void* @new(uint size) => (void*)Marshal.AllocHGlobal((int)size);

    public static void delete(void* p) => Marshal.FreeHGlobal((IntPtr)p);
}

/// <summary>The region layout shared by the writer and the region functions.</summary>
internal static unsafe class Rcdb
{
    internal const int Magic = 0x32444352; // "RCD2"
    internal const int TOTAL = 0, TYPE = 4, ID = 8, MAX = 12, ITEM = 16, OEMAX = 20, COUNT = 24, ALEN = 28, DLEN = 32, HDR = 36;
    internal const int D2 = 6, OE = 7, IE = 8;

    internal static int Rd(byte* p) => p[0] | p[1] << 8 | p[2] << 16 | p[3] << 24;

    internal static void Wr(byte* p, int v)
    {
        p[0] = (byte)v;
        p[1] = (byte)(v >> 8);
        p[2] = (byte)(v >> 16);
        p[3] = (byte)(v >> 24);
    }

    internal static void Header(byte* p, int type, int id, int max, int item, int oeMax, int count, int attrLen, int dataLen)
    {
        Wr(p + TYPE, type);
        Wr(p + ID, id);
        Wr(p + MAX, max);
        Wr(p + ITEM, item);
        Wr(p + OEMAX, oeMax);
        Wr(p + COUNT, count);
        Wr(p + ALEN, attrLen);
        Wr(p + DLEN, dataLen);
        Wr(p + TOTAL, HDR + attrLen + dataLen);
    }

    /// <summary>The room one more child takes: an IE of the record size, or a 2D block's OE filled up.</summary>
    internal static long SlotSize(int type, int item, int oeMax) => type == D2 ? HDR + (long)oeMax * (HDR + item) : HDR + item;
}

/// <summary>The C runtime calls and the region functions of 044. Every region function returns -1 on failure.</summary>
public static unsafe class Module1
{
    public static void* malloc(uint size) => (void*)Marshal.AllocHGlobal((int)size);

    public static void free(void* p) => Marshal.FreeHGlobal((IntPtr)p);

    public static void* memcpy(void* dst, void* src, uint size)
    {
        Buffer.MemoryCopy(src, dst, size, size);
        return dst;
    }

    /// <summary>Checks that data holds a whole region; returns the capacity to allocate for it.</summary>
    public static int RCDB_CheckRegion(byte* data, int length)
    {
        if (data == null || length < 8 + Rcdb.HDR || Rcdb.Rd(data) != Rcdb.Magic) return -1;
        int size = RCDB_GetRegionSize(data);
        if (size < 8 || size > length || !Valid(data + 8)) return -1;
        return Math.Max(size, Rcdb.Rd(data + 4));
    }

    public static int RCDB_GetRegionSize(byte* region) => 8 + Rcdb.Rd(region + 8 + Rcdb.TOTAL);

    public static int RCDB_GetRegionID(byte* region) => Rcdb.Rd(region + 8 + Rcdb.ID);

    public static int RCDB_GetBlockCount(byte* region) => Rcdb.Rd(region + 8 + Rcdb.COUNT);

    public static int RCDB_GetBlockIdList(byte* region, ushort* ids)
    {
        byte* root = region + 8;
        int count = Rcdb.Rd(root + Rcdb.COUNT);
        byte* c = FirstChild(root);
        for (int i = 0; i < count; i++, c += Rcdb.Rd(c)) ids[i] = (ushort)Rcdb.Rd(c + Rcdb.ID);
        return count;
    }

    /// <summary>0 for a block of records, 1 for a 2D block of OEs.</summary>
    public static int RCDB_GetBlockType(byte* region, int blockId)
    {
        byte* block = Node(region, blockId, -1, -1);
        return block == null ? -1 : Rcdb.Rd(block + Rcdb.TYPE) == Rcdb.D2 ? 1 : 0;
    }

    public static int RCDB_GetMaxChildCount(byte* region, int blockId, int oe) => Field(Node(region, blockId, oe, -1), Rcdb.MAX);

    public static int RCDB_GetChildCount(byte* region, int blockId, int oe) => Field(Node(region, blockId, oe, -1), Rcdb.COUNT);

    /// <summary>Bytes of all records of the block.</summary>
    public static int RCDB_GetRcdbNodeDataSize(byte* region, int blockId) => DataSize(Node(region, blockId, -1, -1));

    /// <summary>Bytes below child index of the block; index -1: the block's record size.</summary>
    public static int RCDB_GetRcdbNodeDataSize(byte* region, int blockId, int index)
    {
        return index < 0 ? Field(Node(region, blockId, -1, -1), Rcdb.ITEM) : DataSize(Node(region, blockId, index, -1));
    }

    /// <summary>Bytes of IE ie of OE oe; ie -1: the OE's record size.</summary>
    public static int RCDB_GetRcdbNodeDataSize(byte* region, int blockId, int oe, int ie)
    {
        return ie < 0 ? Field(Node(region, blockId, oe, -1), Rcdb.ITEM) : DataSize(Node(region, blockId, oe, ie));
    }

    /// <summary>Copies length bytes from offset of the records below the node (block, child, grandchild; -1 stops).</summary>
    public static int RCDB_ReadNodePtr(byte* region, int blockId, int index, int subIndex, int offset, int length, byte* data)
    {
        return CopyData(Node(region, blockId, index, subIndex), offset, length, data, false);
    }

    public static int RCDB_WriteNodePtr(byte* region, int blockId, int index, int subIndex, int offset, int length, byte* data)
    {
        return CopyData(Node(region, blockId, index, subIndex), offset, length, data, true);
    }

    /// <summary>Deletes count children of the block from index on; returns count.</summary>
    public static int RCDB_DeleteNode(byte* region, int blockId, int index, int count)
    {
        return Remove(region, Node(region, blockId, -1, -1), null, index, count);
    }

    /// <summary>Deletes count IEs of OE oe from ie on; returns count.</summary>
    public static int RCDB_DeleteNode(byte* region, int blockId, int oe, int ie, int count)
    {
        byte* oeNode = Node(region, blockId, oe, -1);
        return oeNode == null ? -1 : Remove(region, Node(region, blockId, -1, -1), oeNode, ie, count);
    }

    /// <summary>
    /// Adds count children to the block at index: records taken from data (count times the record
    /// size), or for a 2D block OEs holding one zeroed record each, whose first index goes to data.
    /// </summary>
    public static int RCDB_AddOneNode(byte* region, byte* data, int blockId, int index, int count)
    {
        byte* block = Node(region, blockId, -1, -1);
        if (block == null || Rcdb.Rd(block + Rcdb.TYPE) != Rcdb.D2) return Insert(region, block, null, index, count, data);
        if (count <= 0 || index < 0 || index > Rcdb.Rd(block + Rcdb.COUNT)) return -1;
        int item = Rcdb.Rd(block + Rcdb.ITEM), oeSize = 2 * Rcdb.HDR + item;
        var rows = new byte[count * oeSize];
        fixed (byte* p = rows)
        {
            for (int i = 0; i < count; i++)
            {
                byte* oe = p + i * oeSize;
                Rcdb.Header(oe, Rcdb.OE, index + i, Rcdb.Rd(block + Rcdb.OEMAX), item, 0, 1, 0, 0);
                Rcdb.Wr(oe, oeSize);
                Rcdb.Header(oe + Rcdb.HDR, Rcdb.IE, 0, 0, 0, 0, 0, 0, item);
            }
            if (Splice(region, block, null, index, p, rows.Length) < 0) return -1;
        }
        Rcdb.Wr(block + Rcdb.COUNT, Rcdb.Rd(block + Rcdb.COUNT) + count);
        if (data != null) Rcdb.Wr(data, index);
        return count;
    }

    /// <summary>Adds count records from data to OE oe at index.</summary>
    public static int RCDB_AddOneNode(byte* region, byte* data, int blockId, int oe, int index, int count)
    {
        byte* oeNode = Node(region, blockId, oe, -1);
        return oeNode == null ? -1 : Insert(region, Node(region, blockId, -1, -1), oeNode, index, count, data);
    }

    private static int Field(byte* node, int field) => node == null ? -1 : Rcdb.Rd(node + field);

    private static byte* FirstChild(byte* node) => node + Rcdb.HDR + Rcdb.Rd(node + Rcdb.ALEN) + Rcdb.Rd(node + Rcdb.DLEN);

    private static byte* Child(byte* node, int index)
    {
        if (node == null || index < 0 || index >= Rcdb.Rd(node + Rcdb.COUNT)) return null;
        byte* c = FirstChild(node);
        for (int i = 0; i < index; i++) c += Rcdb.Rd(c);
        return c;
    }

    /// <summary>The block with this id, then its child index, then that one's child subIndex; -1 stops.</summary>
    private static byte* Node(byte* region, int blockId, int index, int subIndex)
    {
        if (region == null) return null;
        byte* root = region + 8, block = FirstChild(root);
        int count = Rcdb.Rd(root + Rcdb.COUNT), i = 0;
        for (; i < count && Rcdb.Rd(block + Rcdb.ID) != blockId; i++) block += Rcdb.Rd(block);
        if (i == count) return null;
        if (index < 0) return block;
        byte* child = Child(block, index);
        return subIndex < 0 ? child : Child(child, subIndex);
    }

    /// <summary>The data of the node and everything below it: nodes lie in order, so one walk reads them.</summary>
    private static int DataSize(byte* node)
    {
        if (node == null) return -1;
        int size = 0;
        for (byte* p = node, end = node + Rcdb.Rd(node); p < end; p = FirstChild(p)) size += Rcdb.Rd(p + Rcdb.DLEN);
        return size;
    }

    private static int CopyData(byte* node, int offset, int length, byte* data, bool write)
    {
        if (node == null || offset < 0 || length < 0 || (long)offset + length > DataSize(node)) return -1;
        int pos = 0, done = 0;
        for (byte* p = node, end = node + Rcdb.Rd(node); p < end && done < length; p = FirstChild(p))
        {
            int dataLen = Rcdb.Rd(p + Rcdb.DLEN), from = offset + done - pos;
            byte* d = p + Rcdb.HDR + Rcdb.Rd(p + Rcdb.ALEN);
            if (from >= 0 && from < dataLen)
            {
                int n = Math.Min(dataLen - from, length - done);
                if (write) Buffer.MemoryCopy(data + done, d + from, n, n);
                else Buffer.MemoryCopy(d + from, data + done, n, n);
                done += n;
            }
            pos += dataLen;
        }
        return length;
    }

    /// <summary>Inserts count records of the parent's record size (parent: oe, or else block).</summary>
    private static int Insert(byte* region, byte* block, byte* oe, int index, int count, byte* data)
    {
        byte* parent = oe != null ? oe : block;
        if (block == null || parent == null || data == null || count <= 0 || index < 0 || index > Rcdb.Rd(parent + Rcdb.COUNT)) return -1;
        int item = Rcdb.Rd(parent + Rcdb.ITEM), ieSize = Rcdb.HDR + item;
        if (item <= 0) return -1;
        var records = new byte[count * ieSize];
        fixed (byte* p = records)
        {
            for (int i = 0; i < count; i++)
            {
                Rcdb.Header(p + i * ieSize, Rcdb.IE, index + i, 0, 0, 0, 0, 0, item);
                Buffer.MemoryCopy(data + i * item, p + i * ieSize + Rcdb.HDR, item, item);
            }
            if (Splice(region, block, oe, index, p, records.Length) < 0) return -1;
        }
        Rcdb.Wr(parent + Rcdb.COUNT, Rcdb.Rd(parent + Rcdb.COUNT) + count);
        return count;
    }

    private static int Remove(byte* region, byte* block, byte* oe, int index, int count)
    {
        byte* parent = oe != null ? oe : block;
        if (block == null || parent == null || index < 0 || count < 0 || index + count > Rcdb.Rd(parent + Rcdb.COUNT)) return -1;
        if (count == 0) return 0;
        byte* start = Child(parent, index), end = start;
        for (int i = 0; i < count; i++) end += Rcdb.Rd(end);
        Splice(region, block, oe, index, end, -(int)(end - start));
        Rcdb.Wr(parent + Rcdb.COUNT, Rcdb.Rd(parent + Rcdb.COUNT) - count);
        return count;
    }

    /// <summary>
    /// Opens (size &gt; 0, filled from bytes) or closes (size &lt; 0, the bytes before bytes go) room at
    /// child index of the parent, moving the rest of the region and fixing the totals above.
    /// </summary>
    private static int Splice(byte* region, byte* block, byte* oe, int index, byte* bytes, int size)
    {
        byte* parent = oe != null ? oe : block;
        int regionSize = RCDB_GetRegionSize(region);
        if (size > 0 && regionSize + size > Rcdb.Rd(region + 4)) return -1;
        byte* at = size > 0 ? (index < Rcdb.Rd(parent + Rcdb.COUNT) ? Child(parent, index) : parent + Rcdb.Rd(parent)) : bytes + size;
        byte* from = size > 0 ? at : bytes;
        long tail = region + regionSize - from;
        Buffer.MemoryCopy(from, from + size, tail, tail);
        if (size > 0) Buffer.MemoryCopy(bytes, at, size, size);
        foreach (IntPtr p in new[] { (IntPtr)(region + 8), (IntPtr)block, (IntPtr)oe })
            if (p != IntPtr.Zero) Rcdb.Wr((byte*)p, Rcdb.Rd((byte*)p) + size);
        return size;
    }

    /// <summary>A node's parts are not negative and its children fill exactly the room after its data.</summary>
    private static bool Valid(byte* node)
    {
        int total = Rcdb.Rd(node), attrLen = Rcdb.Rd(node + Rcdb.ALEN), dataLen = Rcdb.Rd(node + Rcdb.DLEN), count = Rcdb.Rd(node + Rcdb.COUNT);
        if (attrLen < 0 || dataLen < 0 || count < 0 || (long)Rcdb.HDR + attrLen + dataLen > total) return false;
        long left = total - Rcdb.HDR - attrLen - dataLen;
        byte* c = FirstChild(node);
        for (int i = 0; i < count; i++)
        {
            if (left < Rcdb.HDR) return false;
            int size = Rcdb.Rd(c);
            if (size < Rcdb.HDR || size > left || !Valid(c)) return false;
            left -= size;
            c += size;
        }
        return left == 0;
    }
}
