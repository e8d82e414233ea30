/*
 * Models one data block of a parameter table: identity, layout and index properties that raise
 * change notifications, plus an owned list of DBParam members and DBNote notes. Sizes come out
 * only after an alignment check. CheckAligning first validates bit groups through
 * CheckAllParamsAligning and CheckTotalBit. It then lays the parameters out in Index order and
 * records, per parameter Id, any padding that would be needed, so a block counts as aligned only
 * when it needs none. GetBlockSize, and through it BlockSize, BlockMaxSize and GetBlockMaxSize,
 * depend on this check, as does OutPutStruct. The two struct exporters turn parameters into
 * C-style typedef lines, after giving each parameter a struct type name from its unit type or byte
 * width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DBService.Common;
using static DBService.Common.EnumsDefine;

namespace DBService.DBData
{
    /// <summary>
    /// Every setter stores its value and then raises a notification through the base class, while
    /// BlockSize and BlockMaxSize are recomputed on each read and re-announced only through
    /// ReflashBlockSize.
    /// </summary>
    public class DBBlock : XmlStudioPropertyChanged
    {
        private int _visible;

        public int Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Returns the owned note list itself, not a copy, so changes made through it land in this
        /// block; the backing field is readonly and never replaced.
        /// </summary>
        public ObservableCollection<DBNote> Notes
        {
            get { return _notes; }
        }

        /// <summary>
        /// 此数据块在数据树中排序索引值
        /// </summary>
        private int _index;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// 此数据块在数据块窗体中排序索引值
        /// </summary>
        private int _uiIndex;

        public int UIIndex
        {
            get { return _uiIndex; }
            set
            {
                _uiIndex = value;
                RaisePropertyChanged("UIIndex");
            }
        }

        /// <summary>
        /// 此数据块在目录中AvalonDock中排序索引值
        /// </summary>
        private int _folderIndex;

        public int FolderIndex
        {
            get { return _folderIndex; }
            set
            {
                _folderIndex = value;
                RaisePropertyChanged("FolderIndex");
            }
        }

        #region 数据块基础属性

        private int _blockId;

        public int BlockId
        {
            get { return _blockId; }
            set
            {
                _blockId = value;
                RaisePropertyChanged("BlockId");
            }
        }

        private int _id;

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        private string _aliasEn;

        public string AliasEn
        {
            get { return _aliasEn; }
            set
            {
                _aliasEn = value;
                RaisePropertyChanged("AliasEn");
            }
        }

        private string _aliasCn;

        public string AliasCn
        {
            get { return _aliasCn; }
            set
            {
                _aliasCn = value;
                RaisePropertyChanged("AliasCn");
            }
        }

        private int _size;

        public int Size
        {
            get { return _size; }
            set
            {
                _size = value;
                RaisePropertyChanged("Size");
            }
        }

        private int _xLength;

        public int XLength
        {
            get { return _xLength; }
            set
            {
                _xLength = value;
                RaisePropertyChanged("XLength");
            }
        }

        private int _yLength;

        public int YLength
        {
            get { return _yLength; }
            set
            {
                _yLength = value;
                RaisePropertyChanged("YLength");
            }
        }

        private int _deleteFlag;

        public int DeleteFlag
        {
            get { return _deleteFlag; }
            set
            {
                _deleteFlag = value;
                RaisePropertyChanged("DeleteFlag");
            }
        }

        private int _blockType;

        /// <summary>
        /// Setting type 0 forces DefaultDataCount to 1; GetBlockMaxSize scales by XLength for types
        /// 1 and 3, by XLength times YLength for type 2, and not at all otherwise.
        /// </summary>
        public int BlockType
        {
            get { return _blockType; }
            set
            {
                _blockType = value;
                if (value == 0)
                {
                    DefaultDataCount = 1;
                }
                RaisePropertyChanged("BlockType");
            }
        }

        private string _blockSize;

        /// <summary>
        /// Recomputed from GetBlockSize on every read, so it follows the current Params; a -1
        /// result (not aligned, or not whole bytes) reads as an empty string.
        /// </summary>
        public string BlockSize
        {
            get
            {
                int value = GetBlockSize();
                if (value >= 0)
                {
                    return value.ToString();
                }
                return string.Empty;
            }
            set
            {
                _blockSize = value;
                RaisePropertyChanged(() => _blockSize);
            }
        }

        private string _blockMaxSize;

        /// <summary>
        /// Computed from GetBlockMaxSize on every read; any negative result becomes an empty
        /// string, while zero still reads as "0".
        /// </summary>
        public string BlockMaxSize
        {
            get
            {
                int value = GetBlockMaxSize();
                if (value >= 0)
                {
                    return value.ToString();
                }
                return string.Empty;
            }
            set
            {
                _blockMaxSize = value;
                RaisePropertyChanged(() => _blockMaxSize);
            }
        }

        private int _defaultDataCount;

        public int DefaultDataCount
        {
            get { return _defaultDataCount; }
            set
            {
                _defaultDataCount = value;
                RaisePropertyChanged(() => DefaultDataCount);
            }
        }

        private int _defaultDataCountCps;

        public int DefaultDataCountCps
        {
            get { return _defaultDataCountCps; }
            set
            {
                _defaultDataCountCps = value;
                RaisePropertyChanged(() => DefaultDataCountCps);
            }
        }

        private bool _isTotalParam;

        public bool IsTotalParam
        {
            get { return _isTotalParam; }
            set
            {
                _isTotalParam = value;
                RaisePropertyChanged("IsTotalParam");
            }
        }

        private bool _isRealLink;

        public bool IsRealLink
        {
            get { return _isRealLink; }
            set
            {
                _isRealLink = value;
                RaisePropertyChanged("IsRealLink");
            }
        }

        private int? _blockVer;

        public int? BlockVer
        {
            get { return _blockVer; }
            set
            {
                _blockVer = value;
                RaisePropertyChanged("BlockVer");
            }
        }

        /// <summary>
        /// The attribute does not set the field, so _isAssist starts out null.
        /// </summary>
        [DefaultValue(0)]
        private int? _isAssist;

        public int? IsAssist
        {
            get { return _isAssist; }
            set
            {
                _isAssist = value;
                RaisePropertyChanged("IsAssist");
            }
        }

        #endregion

        #region 其他属性



        /// <summary>
        /// The struct prefix ends in a space because the trimmed block alias is appended right
        /// after it, while the union header stands alone and its name follows the closing brace.
        /// </summary>
        private readonly string _unionPrefix = "typedef union";
        private readonly string _unNormalPrefix = "typedef struct ";
        private readonly string _commonSuffix = "_t";
        /// <summary>
        /// The instance is fixed but its contents are edited freely by callers, and every size,
        /// alignment and export routine reads it live.
        /// </summary>
        public readonly ObservableCollection<DBParam> Params = new ObservableCollection<DBParam>();
        private readonly ObservableCollection<DBNote> _notes = new ObservableCollection<DBNote>();
        #endregion

        /// <summary>
        /// Read only by GetBlockMaxSize and never reassigned in this class, so it stays 1.
        /// </summary>
        private int _defaultDataNum = 1;

        #region 构造函数
        public DBBlock()
        {
            IsTotalParam = false;
            IsRealLink = false;
            Visible = 0;
        }

        /// <summary>
        /// CopyBlock dereferences its argument, so a null source is caught here and leaves every
        /// member at its default.
        /// </summary>
        public DBBlock(DBBlock source)
        {
            if (source == null)
                return;
            CopyBlock(source);
        }

        #endregion

        #region 拷贝函数

        /// <summary>
        /// Copies each scalar through its setter, so each one raises its own notification here; a
        /// null argument throws on the first line.
        /// </summary>
        public void CopyBlock(DBBlock sourceDbBlock)
        {
            BlockId = sourceDbBlock.BlockId;
            Id = sourceDbBlock.Id;
            AliasCn = sourceDbBlock.AliasCn;
            AliasEn = sourceDbBlock.AliasEn;
            Size = sourceDbBlock.Size;
            XLength = sourceDbBlock.XLength;
            YLength = sourceDbBlock.YLength;
            DeleteFlag = sourceDbBlock.DeleteFlag;
            BlockType = sourceDbBlock.BlockType;
            Index = sourceDbBlock.Index;
            FolderIndex = sourceDbBlock.FolderIndex;
            UIIndex = sourceDbBlock.UIIndex;
            // Must follow the BlockType line: copying a type-0 block makes that setter force
            // DefaultDataCount to 1, and this assignment then restores the source's own count.
            DefaultDataCount = sourceDbBlock.DefaultDataCount;
            DefaultDataCountCps = sourceDbBlock.DefaultDataCountCps;
            // Reset rather than copied, so a copy never carries these flags over.
            IsTotalParam = false;
            IsRealLink = false;
            Visible = sourceDbBlock.Visible;
            BlockVer = sourceDbBlock.BlockVer;
            IsAssist = sourceDbBlock.IsAssist;
            // Existing parameters are discarded and each source parameter is cloned into a new
            // DBParam through CopyParam, so the copy shares no parameter objects with the source;
            // notes get the same treatment below.
            Params.Clear();
            foreach (var m in sourceDbBlock.Params)
            {
                var param = new DBParam();
                param.CopyParam(m);
                Params.Add(param);
            }
            Notes.Clear();
            foreach (var m in sourceDbBlock.Notes)
            {
                var note = new DBNote();
                note.CopyNote(m);
                Notes.Add(note);
            }
        }

        #endregion

        #region 参数操作

        /// <summary>
        /// Linear search on Id returning the first match, or null when none matches.
        /// </summary>
        public DBParam FindParam(int paramId)
        {
            foreach (var dbParam in Params)
                if (dbParam.Id == paramId)
                {
                    return dbParam;
                }
            return null;
        }


        public void InsertParam(int index, DBParam param)
        {
            Params.Insert(index, param);
        }

        public void AddParam(DBParam param)
        {
            Params.Add(param);
        }

        /// <summary>
        /// Matches on ParamId, whereas FindParam compares Id; only the first match is removed, and
        /// no match does nothing.
        /// </summary>
        public void RemoveParam(int paramid)
        {
            foreach (DBParam dbParam in Params)
            {
                if (dbParam.ParamId == paramid)
                {
                    Params.Remove(dbParam);
                    // Leaving right after the removal is required, since further enumeration of a
                    // just-modified collection makes the enumerator throw.
                    break;
                }
            }
        }

        public void ClearParams()
        {
            Params.Clear();
        }

        #endregion

        public void AddNote(DBNote dbNote)
        {
            Notes.Add(dbNote);
        }

        /// <summary>
        /// Removes only the first note whose NoteId matches, stopping at once for the same reason
        /// as RemoveParam.
        /// </summary>
        public void RemoveNote(int dbNoteId)
        {
            foreach (DBNote dbNote in Notes)
            {
                if (dbNote.NoteId == dbNoteId)
                {
                    Notes.Remove(dbNote);
                    break;
                }
            }
        }

        public void ClearNotes()
        {
            Notes.Clear();
        }

        /// <summary>
        /// The new collection holds the same DBParam objects, so adding or removing items on it
        /// leaves this block untouched while edits to the items are shared.
        /// </summary>
        public ObservableCollection<DBParam> GetParams()
        {
            var sourceList = Params.ToList();
            return new ObservableCollection<DBParam>(sourceList);
        }

        /// <summary>
        /// Gives the struct lines, an empty list when the block fails CheckAligning, or null when
        /// some parameter gets no struct type name.
        /// </summary>
        public List<string> OutPutStruct()
        {
            return OutPutCommenStruct();
        }

        /// <summary>
        /// Skips the alignment check for the block's own fields, though union members are still
        /// checked; null again means a type could not be named.
        /// </summary>
        public List<string> OutPutStructForPT3()
        {
            return OutPutCommenStructWithNoCheck();
        }

        /// <summary>
        /// 返回参数字节总大小（所有参数的TOTOLBITSIZE之和），若对齐处理出错，返回-1
        /// </summary>
        /// <returns></returns>
        public int GetBlockSize()
        {
            // Sums GetTotalBitSize over non-assist parameters with nonzero Len and converts to
            // bytes. Example: bit sizes 32, 16 and 16 give 64 bits, so 8 is returned; -1 means the
            // check failed or the total is not whole bytes.
            var notAlignDictionary = new Dictionary<int, int>();
            bool isBlockAligning = CheckAligning(ref notAlignDictionary);
            //数据块没有对齐
            if (!isBlockAligning)
                return -1;
            //数据块已对齐
            var paramCollection = new ObservableCollection<DBParam>(Params.OrderBy(x => x.Index));
            int totalSize = 0;

            foreach (var param in paramCollection)
            {
                //排除OId和O结构频道数
                if (param.Len != 0 && !param.IsAssistParam)
                {
                    totalSize += param.GetTotalBitSize();
                }
            }
            if (totalSize % 8 != 0)
                return -1;
            return totalSize / 8;
        }

        /// <summary>
        /// Type 0 sorts by Index, type 1 builds the PT3 order, and any other value keeps collection
        /// order.
        /// </summary>
        public List<DBParam> GetOrderDbParams(int type = 0)
        {
            //0 普通排序
            if (type == 0)
            {
               return Params.OrderBy(x => x.Index).ToList();
            }
            //1 按PT3NMF结构排序
            if (type == 1)
            {
                // Bit parameters are held back and appended last in Index order; the rest are
                // sorted by descending PublicHelper.SortType of their unit type, and
                // OrderByDescending keeps the existing order among equal keys.
                System.Collections.Generic.List<DBParam> bitList = Params.Where(x => x.IsBit()).ToList();
                List<DBParam> combileList = Params.Where(x => !x.IsBit()).ToList();
                combileList = combileList.OrderByDescending(p => PublicHelper.SortType(p.DataUnitType)).ToList();
                // Each name ending in -0 starts a numbered series whose base is the text before
                // the first dash; every other parameter whose name contains that base joins the
                // series.
                List<DBParam> sameNameParams = new List<DBParam>(Params.Where(x => x.ParamName.EndsWith("-0")).ToList());
                foreach (var param in sameNameParams)
                {
                    var sameNameIndex = param.ParamName.IndexOf("-");
                    string paramName = param.ParamName.Substring(0, sameNameIndex);
                    var sameList = new List<DBParam>(Params.Where(x => x.ParamName.Contains(paramName) && x != param).ToList());
                    // Sorted by the number after the first dash, so every such name needs a
                    // numeric suffix or int.Parse throws; Val-2 and Val-1 become Val-1, Val-2.
                    sameList = sameList.OrderBy(p => int.Parse(p.ParamName.Substring(p.ParamName.IndexOf("-") + 1, p.ParamName.Length - p.ParamName.IndexOf("-") - 1))).ToList();
                    combileList = combileList.Except(sameList).ToList();
                    // The series is reinserted directly behind its -0 member, so Val-0, Val-1,
                    // Val-2 end up contiguous whatever positions the type sort gave them.
                    int insertIndex = combileList.IndexOf(param);
                    for (int i = 0; i < sameList.Count; i++)
                    {
                        combileList.Insert(insertIndex + 1 + i, sameList[i]);
                    }
                }
                combileList.AddRange(bitList.OrderBy(x => x.Index).ToList());
                return combileList;
            }
            
            return Params.ToList();
        }

        /// <summary>
        /// 通常区域、特权区域、扩展区域、保留区域内存规则计算Block的大小
        /// </summary>
        /// <returns>返回值大于-1  返回正常值为Block大小</returns>
        public int GetAutoBlockSize()
        {
            // Sizes the block from unit types instead of the alignment check: non-bit, non-assist
            // parameters count TypetoSize times Len bytes, bit parameters add whole bytes, and the
            // total rounds up to a multiple of the widest type. Example: a 4-byte and a 1-byte
            // parameter plus 8 bits give 6, residue 2, so 8; -1 means the bits do not fill whole
            // bytes.
            var paramSizes = new List<int>();
            //一个块里面的最大值
            var typeSizes = new List<int>();
            foreach (var param in Params.Where(x => !x.IsBit() && !x.IsAssistParam))
            {
                //排除OId和O结构频道数
                if (!param.IsAssistParam)
                {
                    int size = PublicHelper.TypetoSize(param.DataUnitType) * param.Len;
                    paramSizes.Add(size);
                    typeSizes.Add(PublicHelper.TypetoSize(param.DataUnitType));
                }
            }
            int bits = 0;
            foreach (var param in Params.Where(x => x.IsBit() && !x.IsAssistParam))
            {
                bits += param.GetTotalBitSize();
            }
            if (bits % 8 != 0)
            {
                return -1;
            }
            int totalSize = paramSizes.Sum() + bits / 8;
            // Max throws on an empty list, so at least one non-bit, non-assist parameter must
            // exist.
            int type = typeSizes.Max();
            int residue = totalSize % type;
            if (residue != 0)
                totalSize += type - residue;
            return totalSize;
        }

        /// <summary>
        /// Editing Params or the scaling properties does not notify BlockSize or BlockMaxSize, so
        /// callers invoke this afterwards to make bound views read fresh values.
        /// </summary>
        public void ReflashBlockSize()
        {
            RaisePropertyChanged(() => BlockSize);
            RaisePropertyChanged(() => BlockMaxSize);
        }

        /// <summary>
        /// Example: block size 8, type 2, XLength 4 and YLength 3 give 96; a -1 block size stays
        /// negative whenever the multipliers are positive.
        /// </summary>
        public int GetBlockMaxSize()
        {
            int size = GetBlockSize() * _defaultDataNum;
            switch (_blockType)
            {
                case 1:
                case 3:
                    size *= _xLength;
                    break;
                case 2:
                    size = size * _xLength * _yLength;
                    break;
            }
            return size;
        }

        /// <summary>
        /// 对齐策略检查，notAlignDictionary中为所有参数集合对齐情况，若返回值为False，
        /// notAlignDictionary中填充了失败原因
        /// </summary>
        /// <returns></returns>
        public bool CheckAligning(ref Dictionary<int, int> notAlignDictionary)
        {
            // Checks in order: at least one non-assist parameter (else key -254), no parameter
            // with Id 0 (else key -255), valid bit groups (codes from CheckAllParamsAligning),
            // then the byte layout. In the layout pass each value is the padding in bytes that the
            // parameter with that Id would need after it.
            notAlignDictionary.Clear();
            var paramCollection = new ObservableCollection<DBParam>(Params.Where(p=>!p.IsAssistParam).OrderBy(x => x.Index));
            if (!paramCollection.Any())
            {
                notAlignDictionary.Add(-254, -254);
                return false;
            }
            var ids = paramCollection.Where(c => c.Id == 0);
            if (ids.Any())
            {
                notAlignDictionary.Add(-255, -255);
                return false;
            }

            bool isParamsAligning = CheckAllParamsAligning(paramCollection, notAlignDictionary);
            if (!isParamsAligning)
            {
                return false;
            }
            //参数已对齐
            var paramsCount = paramCollection.Count;
            // Alignment is capped at 4 bytes: wider types only need a 4-byte boundary, and the
            // block must end on a multiple of 4.
            const int alignByteCount = 4;
            
            //寄存器总计长度
            int totalByte = 0;
            for (int index = 0; index < paramsCount; index++)
            {
                int size = 0;
                int outIndex;
                // A bit group is measured as one unit; index then jumps to its closing member so
                // the loop resumes after it, unless the group ends the list.
                if (paramCollection[index].IsBit())
                {
                    outIndex = 0;
                    CheckTotalBit(paramCollection, index, ref outIndex, ref size);
                    if (outIndex >= 0 && outIndex != paramsCount)
                    {
                        index = outIndex - 1;
                    }
                }
                else
                {
                    size = paramCollection[index].GetTotalByteSize();
                    outIndex = index + 1;
                }

                totalByte += size;

                // Type 0 ignores the passed list and rebuilds the same non-assist, Index-ordered
                // list as paramCollection; 0 means nothing exists at outIndex.
                int nextTypeSize = GetNextParamTypeSize(outIndex, Params);
                //不为0，代表不是最后一个参数，当前参数在内存中不对齐
                if (outIndex - 1 < paramsCount && nextTypeSize > 0)
                {
                    // The running offset must be a multiple of the next width. Example: a 1-byte
                    // parameter followed by a 4-byte one leaves offset 1, so 3 is recorded under
                    // the 1-byte parameter's Id.
                    int minType = nextTypeSize;
                    //按最宽的计算，不超过4个字节
                    if (minType > alignByteCount) minType = alignByteCount;
                    //无类型情况当字节类型处理
                    if (minType == 0) minType = 1;
                    if (totalByte % minType != 0)
                    {
                        int delta = (minType - totalByte % minType);
                        totalByte += delta;
                        var paramId = outIndex - 1;
                        if (paramId >= 0 && paramId < paramsCount)
                            notAlignDictionary.Add(paramCollection[paramId].Id, delta);
                    }
                }
                else
                {
                    // Reached when no following width exists, as after the last parameter: the
                    // block total must be a multiple of 4, so a total of 6 records 2 under that
                    // parameter's Id.
                    int paramSize = paramCollection[index].GetTotalBitSize();
                    if (paramSize <= 0)
                        break;
                    

                    //寄存器未对齐，如果后面没有参数，或者后面参数的类型大小不为0
                    if (totalByte % alignByteCount != 0)
                    {
                        int delta = alignByteCount - totalByte % alignByteCount;

                        index = outIndex - 1;
                        notAlignDictionary.Add(paramCollection[index].Id, delta);
                    }
                }

            }
            return notAlignDictionary.Count == 0;
        }


        /// <summary>
        /// IsAssist is nullable, so null and any value other than 1 both mean not an assist block.
        /// </summary>
        public bool IsAssistBlock()
        {
            return IsAssist == 1;
        }

        /// <summary>
        /// Sets UnitTypeInStruct on each non-assist parameter of the given list, which is Params or
        /// a union's ChildMembers, in Index order. Returns -1 when the block fails CheckAligning,
        /// -2 when a width is not 1, 2 or 4, else 0; parameters named before a -2 keep their names.
        /// </summary>
        private int SetParamsUnitTypeInStruct(ObservableCollection<DBParam> dbParamsSource)
        {
            ObservableCollection<DBParam> dbParams =
                new ObservableCollection<DBParam>(dbParamsSource.Where(p => !p.IsAssistParam));
            var notAlignDictionary = new Dictionary<int, int>();
            // Runs on this block's Params, not on dbParamsSource, so union members get names only
            // when the whole block is aligned.
            bool isBlockAligning = CheckAligning(ref notAlignDictionary);
            //数据块没有对齐
            if (!isBlockAligning)
                return -1;
            //数据块已对齐
            var paramCollection = new ObservableCollection<DBParam>(dbParams.OrderBy(x => x.Index));

            int index = 0;
            foreach (var param in paramCollection)
            {
                string unitTypeInHex = string.Empty;
                // ASCII maps to uint8, Unicode and UTF-8 to wchar, Float to float; unions are
                // skipped because they are emitted as their own typedef.
                var paramUnitType = (DataUnitType)param.DataUnitType;
                if (paramUnitType == DataUnitType.AsciiString)
                {
                    unitTypeInHex = "uint8";
                    index++;
                }
                else if (paramUnitType == DataUnitType.UnicodeString || paramUnitType == DataUnitType.Utf8)
                {
                    unitTypeInHex = "wchar";
                    index++;
                }
                else if (paramUnitType == DataUnitType.Float)
                {
                    unitTypeInHex = "float";
                    index++;
                }
                else if (paramUnitType == DataUnitType.Union)
                {
                    index++;
                    continue;
                }
                else
                {
                    // Post-increment passes this parameter's own position, and type 1 searches
                    // paramCollection itself, so a bit member takes its whole group's width: a
                    // 16-bit group gives each member uint16.
                    var size = GetNextParamTypeSize(index++, paramCollection, 1);
                    unitTypeInHex = GetUnitTypeStringInStruct(size);
                }

                if (string.IsNullOrWhiteSpace(unitTypeInHex))
                {
                    return -2;
                }
                param.UnitTypeInStruct = unitTypeInHex;
            }
            return 0;
        }
        /// <summary>
        /// Keeps the list's own order without dropping assist parameters; Char, Byte, BCD and all
        /// string kinds map to uint8, Short and Ushort to uint16, Int and Uint to uint32, and other
        /// types use the width lookup.
        /// </summary>
        private int SetParamsUnitTypeInStructForPT3(ObservableCollection<DBParam> dbParams, bool needCheckAlign = true)
        {
            if (needCheckAlign)
            {
                var notAlignDictionary = new Dictionary<int, int>();
                bool isBlockAligning = CheckAligning(ref notAlignDictionary);
                //数据块没有对齐
                if (!isBlockAligning)
                    return -1;
            }
            //数据块已对齐

            int index = 0;
            foreach (var param in dbParams)
            {
                string unitTypeInHex = string.Empty;
                var paramUnitType = (DataUnitType)param.DataUnitType;
                if (paramUnitType == DataUnitType.AsciiString ||
                    paramUnitType == DataUnitType.Char ||paramUnitType == DataUnitType.Byte)
                {
                    unitTypeInHex = "uint8";
                    index++;
                }
                else if (paramUnitType == DataUnitType.UnicodeString || paramUnitType == DataUnitType.BCD || paramUnitType == DataUnitType.Utf8)
                {
                    unitTypeInHex = "uint8";
                    index++;
                }
                else if (paramUnitType == DataUnitType.Float)
                {
                    unitTypeInHex = "float";
                    index++;
                }
                else if (paramUnitType == DataUnitType.Union)
                {
                    index++;
                    continue;
                }
                else if (paramUnitType == DataUnitType.Short || paramUnitType == DataUnitType.Ushort)
                {
                    unitTypeInHex = "uint16";
                    index++;
                }
                else if (paramUnitType == DataUnitType.Int || paramUnitType == DataUnitType.Uint)
                {
                    unitTypeInHex = "uint32";
                    index++;
                }
                else
                {
                    // Every branch advances index, the union skip included, so it stays equal to
                    // this parameter's position in dbParams for the type-1 lookup.
                    var size = GetNextParamTypeSize(index++, dbParams, 1);
                    unitTypeInHex = GetUnitTypeStringInStruct(size);
                }


                if (string.IsNullOrWhiteSpace(unitTypeInHex))
                {
                    return -2;
                }
                param.UnitTypeInStruct = unitTypeInHex;
            }
            return 0;
        }


        /// <summary>
        /// Any width other than 1, 2 or 4 yields an empty string, which makes both callers return
        /// -2.
        /// </summary>
        private string GetUnitTypeStringInStruct(int size)
        {
            switch (size)
            {
                case 1: return "uint8";
                case 2: return "uint16";
                case 4: return "uint32";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// 从指定位开始累计7个BIT位，如果不足8个位则与下个位域合并
        /// </summary>
        /// <param name="paramSizes"></param>
        /// <param name="beginIndex"></param>
        /// <param name="nextIndex"></param>
        /// <param name="totalByte"></param>
        /// <returns></returns>
        private int CheckTotalBit(ObservableCollection<DBParam> paramSizes, int beginIndex, ref int nextIndex,
            ref int totalByte)
        {
            // BitFlag 1 opens a group, 2 closes it and any other flag continues it. On success
            // returns 0, sets totalByte to the group's bytes and nextIndex past the closing
            // member. Codes: 255 empty list, 254 start not a bit parameter, -4 start lacks flag 1,
            // -3 group interrupted or never closed, -1 bits not a multiple of 8, -2 bytes not 1, 2
            // or 4.
            if (paramSizes == null || !paramSizes.Any())
            {
                return 255;
            }
            if (!paramSizes[beginIndex].IsBit())
            {
                return 254;
            }
            int count = paramSizes.Count;
            
            int bitCount = 0;
            int i = 0;
            nextIndex = i;

            foreach (var member in paramSizes)
            {
                if (i < beginIndex)
                {
                    i++;
                    continue;
                }
                if (i == beginIndex)
                {
                    if (member.BitFlag != 1)
                    {
                        nextIndex = i + 1;
                        return -4;
                    }
                    else
                    {
                        i++;
                        bitCount += member.Len;
                        continue;
                    }
                }
                else
                {
                    if (!member.IsBit())
                    {
                        // A non-bit member or a second opening flag interrupts the group;
                        // nextIndex points at that member so the caller re-examines it.
                        nextIndex = i;
                        return -3;
                    }
                    else
                    {
                        if (member.BitFlag == 1)
                        {
                            nextIndex = i;
                            return -3;
                        }
                        else if (member.BitFlag == 2)
                        {
                            // Example: lengths 3, 3 and 2 with flags 1, 0 and 2 give 8 bits,
                            // totalByte 1 and result 0.
                            bitCount += member.Len;
                            nextIndex = i + 1;
                            break;
                        }
                        else
                        {
                            bitCount += member.Len;
                            i++;
                            continue;
                        }
                    }
                }
            }
            // Still 0 only when the list ran out before any closing flag.
            if (nextIndex == 0)
                return -3;
            if (i >= count)
            {
                nextIndex = count;
            }
            // Example: three 3-bit members give 9 bits and -1; 24 bits give 3 bytes and -2, since
            // a group must exactly fill a uint8, uint16 or uint32.
            if (bitCount % 8 != 0)
                return -1;
            totalByte = bitCount / 8;
            if (totalByte == 1 || totalByte == 4 || totalByte == 2)
                return 0;
            return -2;
        }



        /// <summary>
        /// Records, keyed by each failing group's opening parameter Id, the first CheckTotalBit
        /// code seen for it; returns true when nothing was recorded.
        /// </summary>
        private bool CheckAllParamsAligning(ObservableCollection<DBParam> paramCollection,
            Dictionary<int, int> notAlignDictionary)
        {
            notAlignDictionary.Clear();
            //参数已对齐
            //寄存器长度
            int paramCount = paramCollection.Count;
            int totalByte = 0;
            // Shared across calls; after each group index becomes nextIndex - 1 so scanning
            // resumes at nextIndex, and when it comes back 0 the scan just advances one member.
            int nextIndex = 0;

            for (int index = 0; index < paramCount; index++)
            {
                int beginIndex = index;
                if (!paramCollection[index].IsBit()) continue;
                //一个或多个无符号整型
                int result = CheckTotalBit(paramCollection, beginIndex, ref nextIndex, ref totalByte);
                if (nextIndex > 0) index = nextIndex - 1;
                //非正常对齐策略
                if (result != 0 && beginIndex < paramCount)
                {
                    int paramId = paramCollection[beginIndex].Id;
                    if (!notAlignDictionary.Keys.Contains(paramId))
                    {
                        notAlignDictionary.Add(paramId, result);
                    }
                }
            }
            return notAlignDictionary.Count == 0;
        }

        //获取下一个参数类型

        /// <summary>
        /// 获取下一个内存参数类型大小，若有重组参数会前调过去一个有效参数类型，然后
        /// 根据有效参数返回
        /// 
        /// 该函数时间复杂度为o(n)
        /// </summary>
        /// <returns>返回0，代表没有下一个参数，否则返回下一个参数大小</returns>
        private int GetNextParamTypeSize(int nextParamIndex, ObservableCollection<DBParam> dbParams, int type = 0)
        {
            // Returns the byte width at nextParamIndex, or 0 when out of range; type 1 uses the
            // passed list, any other type ignores it and uses Params' non-assist members in Index
            // order.
            ObservableCollection<DBParam> dbParamsNew = null;
            if (type == 1)
            {
                dbParamsNew = new ObservableCollection<DBParam>(dbParams);
            }
            else
            {
                dbParamsNew = new ObservableCollection<DBParam>(Params.Where(p => !p.IsAssistParam).OrderBy(x => x.Index));
            }
            int paramsCount = dbParamsNew.Count;
            if (nextParamIndex < 0 || nextParamIndex >= paramsCount)
                return 0;

            // Walks backwards: a non-bit parameter returns GetTypeByteSize at once, while a bit
            // member steps back until an opening member with a valid group supplies its byte size;
            // running past the start returns 0.
            for (int index = nextParamIndex; index >= 0; index--)
            {
                if (dbParamsNew[index].IsBit())
                {
                    if (dbParamsNew[index].BitFlag == 1)
                    {
                        int outIndex = 0, totalByte = 0;
                        int result = CheckTotalBit(dbParamsNew, index, ref outIndex, ref totalByte);
                        if (result == 0)
                        {
                            return totalByte;
                        }
                    }
                }
                else
                {
                    var typeSize = dbParamsNew[index].GetTypeByteSize();
                    return typeSize;
                }
            }

            return 0;
        } 

        /// <summary>
        /// Compares every pair and returns false at the first two sharing an AliasEn, true
        /// otherwise.
        /// </summary>
        private bool CheckAliasEnConflict()
        {
            var paramsCount = Params.Count;

            for (int i = 0; i < paramsCount; i++)
            {
                DBParam param = Params[i];

                for (int j = i + 1; j < paramsCount; j++)
                {
                    if (param.AliasEn == Params[j].AliasEn)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Emits one typedef union per union parameter, in collection order with members by
        /// ParamMemberIndex, then the block's typedef struct with fields by Index; Len 0 and assist
        /// parameters are left out.
        /// </summary>
        private List<string> OutPutCommenStruct()
        {
            var result = new List<string>();
            //检查并导出联合体参数
            var notAlignDictionary = new Dictionary<int, int>();
            bool isBlockAligning = CheckAligning(ref notAlignDictionary);
            if (!isBlockAligning)
                return result;
            foreach (var param in Params)
            {
                if (param.Len != 0 && !param.IsAssistParam)
                {
                    if (param.DataUnitType == (int)EnumsDefine.DataUnitType.Union)
                    {
                        string unionBlockBegin = _unionPrefix;
                        result.Add(unionBlockBegin);
                        result.Add("{");
                        // Names the union's members first, which reruns the whole block's
                        // alignment check.
                        int setResult = SetParamsUnitTypeInStruct(param.ChildMembers);
                        if (setResult != 0)
                            return null;

                        var ordeResult = param.ChildMembers.OrderBy(x => x.ParamMemberIndex);
                        foreach (var childParam in ordeResult)
                        {
                            result.Add(childParam.OutPutToStruct());
                        }
                        var trimAliasEn = StringTextHelper.TrimAllWhiteSpace(param.AliasEn);
                        // The union's name follows the brace, so AliasEn Mode closes with }Mode_t;
                        // and a newline.
                        string unionBlockEnd = "}" + trimAliasEn + _commonSuffix + ";\n";
                        result.Add(unionBlockEnd);
                    }
                }
            }

            var trimResult = StringTextHelper.TrimAllWhiteSpace(AliasEn);
            string blockBegin = _unNormalPrefix + trimResult + _commonSuffix;
            result.Add(blockBegin);
            result.Add("{");

            int resultSet = SetParamsUnitTypeInStruct(Params);
            if (resultSet != 0)
                return null;

            var paramOrder = Params.OrderBy(x => x.Index);

            foreach (var param in paramOrder)
            {
                if (param.Len != 0 && !param.IsAssistParam)
                {
                    result.Add(param.OutPutToStruct());
                }
            }
            string blockEnd = "}" + trimResult + _commonSuffix + ";\n";
            result.Add(blockEnd);
            return result;
        }

        /// <summary>
        /// Unions are emitted whatever their Len or assist state and without _t, fields follow
        /// collection order rather than Index, and series named Base-0, Base-1 and onward collapse
        /// into one array field.
        /// </summary>
        private List<string> OutPutCommenStructWithNoCheck()
        {
            var result = new List<string>();
            //检查并导出联合体参数
            foreach (var param in Params)
            {
                if (param.DataUnitType == (int)EnumsDefine.DataUnitType.Union)
                {
                    string unionBlockBegin = _unionPrefix;
                    result.Add(unionBlockBegin);
                    result.Add("{");
                    int setResult = SetParamsUnitTypeInStructForPT3(param.ChildMembers);
                    if (setResult != 0)
                        return null;
                    var ordeResult = param.ChildMembers.OrderBy(x => x.ParamMemberIndex);
                    foreach (var childParam in ordeResult)
                    {
                        result.Add(childParam.OutPutToStructForPT3());
                    }
                    var trimAliasEn = StringTextHelper.TrimAllWhiteSpace(param.AliasEn);
                    string unionBlockEnd = "}" + trimAliasEn + ";\n";
                    result.Add(unionBlockEnd);
                }
            }

            var trimResult = StringTextHelper.TrimAllWhiteSpace(AliasEn);
            string blockBegin = _unNormalPrefix + trimResult;
            result.Add(blockBegin);
            result.Add("{");

            int resultSet = SetParamsUnitTypeInStructForPT3(Params, false);
            if (resultSet != 0)
                return null;

            
            var paramCollectionNew = Params;
            // Maps each series base name to its member count, starting at 1 for the -0 member.
            Dictionary<string, int> needChangedToArrayDictionary = new Dictionary<string, int>();
            string firstElementLine = string.Empty;
            foreach (var param in paramCollectionNew)
            {
                if (!param.IsAssistParam && param.Len > 0)
                {
                    if (param.ParamName.Contains("-0"))
                    {
                        // A name containing -0 emits its own line and registers the text before
                        // its first dash.
                        var key = param.ParamName.Substring(0, param.ParamName.IndexOf("-"));
                        if (!needChangedToArrayDictionary.ContainsKey(key))
                        {
                            needChangedToArrayDictionary.Add(key, 1);
                        }
                        firstElementLine = param.OutPutToStructForPT3();
                        result.Add(firstElementLine);
                    }
                    else if (!param.ParamName.Contains("-"))
                    {
                        var unSameParamName = param.OutPutToStructForPT3();
                        result.Add(unSameParamName);  
                    }
                    else
                    {
                        // Later members such as Base-1 are never emitted and only raise the count;
                        // a dashed name whose base is not yet registered is neither emitted nor
                        // counted.
                        var baseName = param.ParamName.Substring(0, param.ParamName.IndexOf("-"));
                        if (needChangedToArrayDictionary.ContainsKey(baseName))
                        {
                            needChangedToArrayDictionary[baseName] += 1;
                        }
                    }
                }              
            }
            if (needChangedToArrayDictionary.Count > 0)
            {
                foreach (var pair in needChangedToArrayDictionary)
                {
                    // The first output line containing the key followed by "-" is rewritten.
                    // Everything from its first "-" onward is replaced by the array count.
                    string str = result.FirstOrDefault(k => k.Contains(pair.Key + "-"));
                    // Example: Val-0, Val-1 and Val-2 give count 3, so the first line containing
                    // Val- is cut at its first dash, trimmed, and ends in [3];.
                    int index = result.IndexOf(str);
                    var strIndex = str.IndexOf("-");
                    var newStr = str.Remove(strIndex).TrimEnd();
                    newStr = string.Format("{0} [{1}];", newStr, pair.Value);
                    result.Remove(str);
                    result.Insert(index, newStr);
                }    
            }
            
            string blockEnd = "} " + trimResult + ";\n";
            result.Add(blockEnd);
            return result;
        }
    }
}
