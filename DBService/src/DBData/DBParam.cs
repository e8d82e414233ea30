/*
 * Models one parameter as a change-notifying object that holds scalar metadata, two lists of range
 * values, notes and nested child parameters. CopyParam, which the copy constructor also runs,
 * duplicates another param. LogEquals compares most of the scalar fields and then the ranges and
 * children, recursing into union children through CompareChilds. The size methods derive bit and
 * byte sizes from DataUnitType and Len, and size a union from its children with padding. The two
 * output methods render the param as a single C-style struct member line, and every property
 * setter raises PropertyChanged so a view can bind to any member.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DBService.DBData
{
    using Common;
    /// <summary>
    ///     DB Param Struct
    /// </summary>
    public class DBParam : XmlStudioPropertyChanged
    {
        #region Ctor

        /// <summary>
        ///     Default Constructor
        /// </summary>
        public DBParam()
        {
            // This constructor leaves every collection and string non-null. The size, compare and
            // copy methods enumerate RangeCns, RangeIxsanix, Notes and ChildMembers without checking
            // them for null.
            ChildMembers = new ObservableCollection<DBParam>();
            Notes = new ObservableCollection<DBNote>();
            // The two range lists are assigned through their backing fields, so unlike the members
            // set through properties here, they raise no PropertyChanged during construction.
            _rangeIxsanix = new ObservableCollection<DbDefaultRangeValue>();
            _rangeCns = new ObservableCollection<DbDefaultRangeValue>();
            DescriptionEn = string.Empty;
            ParamLinkWay = EnumParamLinkWay.None;
            ParamType = 0;
            DefaultValueEn = string.Empty;
            DefaultValueCn = string.Empty;
            Description = string.Empty;
            ParamUnit = string.Empty;
            ParamUnitCn = string.Empty;
            DuplicationFlag = 0;
            // Len 1 means a single element: the size methods multiply by it, and the output
            // methods print no array brackets for it.
            Len = 1;
            DataUnitType = 3;
            Visible = 0;
            AliasCn = "新参数";
            AliasEn = "new param";
            // ParamName starts empty, so CopyParam from a fresh param falls back to the trimmed
            // AliasEn and the copy gets ParamName "new param".
            ParamName = "";
            BitFlag = -255;
            BusinessDescription = 0;
        }

        /// <summary>
        ///     Ctor
        /// </summary>
        public DBParam(DBParam sourceParam)
        {
            // The parameterless constructor is not chained, so the defaults it sets are not
            // applied first; values come only from CopyParam.
            if (sourceParam == null)
            {
                return;
            }
            CopyParam(sourceParam);
        }

        /// <summary>
        ///     Copy Param
        /// </summary>
        /// <param name="sourceParam">source param</param>
        public void CopyParam(DBParam sourceParam)
        {
            // A null source leaves this param unchanged.
            if (sourceParam == null)
            {
                return;
            }
            IdentityFlag = sourceParam.IdentityFlag;
            DuplicationFlag = sourceParam.DuplicationFlag;
            ParamUnitCn = sourceParam.ParamUnitCn;
            DefaultValueCn = sourceParam.DefaultValueCn;
            DefaultValueEn = sourceParam.DefaultValueEn;
            DescriptionEn = sourceParam.DescriptionEn;
            Description = sourceParam.Description;
            BusinessDescription = sourceParam.BusinessDescription;
            // Trim is called on the source aliases, so its AliasCn and AliasEn must be non-null or
            // a NullReferenceException is thrown; the copy's aliases lose leading and trailing
            // whitespace.
            AliasCn = sourceParam.AliasCn.Trim();
            AliasEn = sourceParam.AliasEn.Trim();
            // A null or empty source ParamName is replaced by the trimmed AliasEn: with ParamName
            // "" and AliasEn " Speed ", the copy gets "Speed". A ParamName of only spaces is not
            // empty, so it trims to "".
            ParamName = string.IsNullOrEmpty(sourceParam.ParamName) ? sourceParam.AliasEn.Trim() : sourceParam.ParamName.Trim();
            ParamId = sourceParam.ParamId;
            Id = sourceParam.Id;
            DeleteFlag = sourceParam.DeleteFlag;
            // Each collection is a new container. The range items are copied too, so
            // ResetRangeDefaultsId on this param leaves the source's ranges alone; the notes and
            // child params inside are still the same objects as in the source.
            RangeCns = new ObservableCollection<DbDefaultRangeValue>(sourceParam.RangeCns.Select(x => { var range = new DbDefaultRangeValue(); range.Copy(x); return range; }));
            RangeIxsanix = new ObservableCollection<DbDefaultRangeValue>(sourceParam.RangeIxsanix.Select(x => { var range = new DbDefaultRangeValue(); range.Copy(x); return range; }));
            Len = sourceParam.Len;
            ParamUnit = sourceParam.ParamUnit;
            DataUnitType = sourceParam.DataUnitType;
            Visible = sourceParam.Visible;
            
            BitFlag = sourceParam.BitFlag;

            Index = sourceParam.Index;
            UIindex = sourceParam.UIindex;
            CanBeNull = sourceParam.CanBeNull;
            ParamType = sourceParam.ParamType;
            Notes = new ObservableCollection<DBNote>(sourceParam.Notes.ToList());
            ChildMembers = new ObservableCollection<DBParam>(sourceParam.ChildMembers.ToList());
            ParamMemberIndex = sourceParam.ParamMemberIndex;
            ParamMemberIsDefault = sourceParam.ParamMemberIsDefault;
            UnitTypeInStruct = sourceParam.UnitTypeInStruct;
            ParamLinkWay = sourceParam.ParamLinkWay;
        }

        #endregion

        #region Public

        /// <summary>
        ///     compare the parameters is equal or not,need correct order!!!
        /// </summary>
        /// <param name="dbParam">compared parameter</param>
        /// <returns>equal state</returns>
        public bool LogEquals(DBParam dbParam)
        {
            if (dbParam == null)
            {
                return false;
            }
            // Fields are checked one at a time, and the first difference returns false. ParamId,
            // Description, DescriptionEn, BusinessDescription, Index, UIindex, CanBeNull, Notes,
            // ParamMemberIndex, ParamMemberIsDefault, UnitTypeInStruct and ParamLinkWay are not
            // compared, so two params that differ only there count as equal.
            if (Id != dbParam.Id)
            {
                return false;
            }
            // String fields use the == operator, an ordinal, case-sensitive comparison in which
            // null equals only null, so "kg" and "KG" differ.
            if (ParamUnitCn != dbParam.ParamUnitCn)
            {
                return false;
            }
            if (ParamUnit != dbParam.ParamUnit)
            {
                return false;
            }
            if (Len != dbParam.Len)
            {
                return false;
            }
            if (DataUnitType != dbParam.DataUnitType)
            {
                return false;
            }
            if (AliasEn != dbParam.AliasEn)
            {
                return false;
            }
            if (AliasCn != dbParam.AliasCn)
            {
                return false;
            }
            if (ParamName != dbParam.ParamName)
            {
                return false;
            }
            if (DeleteFlag != dbParam.DeleteFlag)
            {
                return false;
            }
            if (IdentityFlag != dbParam.IdentityFlag)
            {
                return false;
            }

            if (DefaultValueCn != dbParam.DefaultValueCn)
            {
                return false;
            }
            if (DefaultValueEn != dbParam.DefaultValueEn)
            {
                return false;
            }
            if (Visible != dbParam.Visible)
            {
                return false;
            }
            if (DuplicationFlag != dbParam.DuplicationFlag)
            {
                return false;
            }
            if (ParamType != dbParam.ParamType)
            {
                return false;
            }
            if (BitFlag != dbParam.BitFlag)
            {
                return false;
            }
            // ToList gives CompareRanges and CompareChilds snapshots of the collections, which
            // must be non-null on both params; the lists they receive from here are never null.
            if (!CompareRanges(RangeCns.ToList(), dbParam.RangeCns.ToList()))
            {
                return false;
            }
            if (!CompareRanges(RangeIxsanix.ToList(), dbParam.RangeIxsanix.ToList()))
            {
                return false;
            }
            // Children are compared last, so the scalar checks and both range checks must already
            // have passed before any recursion into union children happens.
            if (!CompareChilds(ChildMembers.ToList(), dbParam.ChildMembers.ToList()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///     Compare the childs is input or not.
        /// </summary>
        /// <param name="current">destination</param>
        /// <param name="source">source</param>
        /// <returns>
        ///     is input or not
        /// </returns>
        private bool CompareChilds(List<DBParam> current, List<DBParam> source)
        {
            // Two child lists match when they hold the same ParamIds and each paired child has the
            // same DataUnitType; only union children are then compared field by field.
            if (current == null || source == null)
            {
                return false;
            }
            // Two empty lists return true before FindSame is called; CompareRanges has no such
            // shortcut.
            if (!current.Any() && !source.Any())
            {
                return true;
            }
            if (current.Count != source.Count)
            {
                return false;
            }

            // Children are paired by ParamId, not by the Id that RemoveChildMember uses. FindSame
            // gets both id lists and resultIds, and the count in resultIds must equal the size of
            // each list or the lists differ.
            List<int> currentIds = current.Select(x => x.ParamId).ToList();
            List<int> sourceIds = source.Select(x => x.ParamId).ToList();

            List<int> resultIds = new List<int>();
            CollectionCompare.FindSame(currentIds, sourceIds, resultIds);

            if (resultIds.Count != currentIds.Count || resultIds.Count != sourceIds.Count)
            {
                return false;
            }
            foreach (int id in resultIds)
            {
                // FirstOrDefault takes the first child with the id, so when a list holds duplicate
                // ParamIds only the first of them is examined for each entry in resultIds.
                DBParam currentParam = current.FirstOrDefault(x => x.ParamId == id);
                if (currentParam == null)
                {
                    return false;
                }
                DBParam sourceParam = source.FirstOrDefault(x => x.ParamId == id);
                if (sourceParam == null)
                {
                    return false;
                }
                if (currentParam.DataUnitType != sourceParam.DataUnitType)
                {
                    return false;
                }
                // Only union children go through LogEquals, which recurses into their own children
                // in turn. A child of any other type counts as equal once its ParamId and
                // DataUnitType match, whatever its length, names or ranges.
                if (currentParam.DataUnitType == (int) EnumsDefine.DataUnitType.Union)
                {
                    if (!currentParam.LogEquals(sourceParam))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        ///     compare the DbDefaultRangeValue is input or not
        /// </summary>
        /// <param name="current">destination DbDefaultRangeValue</param>
        /// <param name="source">source DbDefaultRangeValue</param>
        /// <returns>is input or not</returns>
        private bool CompareRanges(List<DbDefaultRangeValue> current, List<DbDefaultRangeValue> source)
        {
            if (current == null || source == null)
            {
                return false;
            }
            // Unlike CompareChilds, there is no empty-list shortcut, so two empty lists also go
            // through FindSame and the count check.
            if (current.Count != source.Count)
            {
                return false;
            }

            // Range values are paired by DefaultRangeValuId, so ResetRangeDefaultsId, which sets
            // these ids to 0, changes how a param's ranges pair up here.
            List<int> currentIds = current.Select(x => x.DefaultRangeValuId).ToList();
            List<int> sourceIds = source.Select(x => x.DefaultRangeValuId).ToList();

            List<int> resultIds = new List<int>();
            CollectionCompare.FindSame(currentIds, sourceIds, resultIds);

            if (resultIds.Count != currentIds.Count || resultIds.Count != sourceIds.Count)
            {
                return false;
            }
            foreach (int id in resultIds)
            {
                DbDefaultRangeValue currentParam = current.FirstOrDefault(x => x.DefaultRangeValuId == id);
                if (currentParam == null)
                {
                    return false;
                }
                DbDefaultRangeValue sourceParam = source.FirstOrDefault(x => x.DefaultRangeValuId == id);
                if (sourceParam == null)
                {
                    return false;
                }
                // After pairing, each range pair is judged by DbDefaultRangeValue.Equals.
                if (!currentParam.Equals(sourceParam))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///     Reset the range default id to zero,use for copy dbParams when create a parameter
        /// </summary>
        public void ResetRangeDefaultsId()
        {
            // Ids are cleared in place on the items themselves. CopyParam gives this param its own
            // copies of the source's range items, so the source's range ids are kept.
            foreach (DbDefaultRangeValue rangeCn in RangeCns)
            {
                // Ids already 0 are skipped; afterwards every range item in both lists has id 0.
                if (rangeCn.DefaultRangeValuId != 0)
                {
                    rangeCn.DefaultRangeValuId = 0;
                }
            }
            foreach (DbDefaultRangeValue rangeEn in RangeIxsanix)
            {
                if (rangeEn.DefaultRangeValuId != 0)
                {
                    rangeEn.DefaultRangeValuId = 0;
                }
            }
        }

        public void UpdateLinkFlag(int flag)
        {
            // Flag bits are ORed into the current value, so bits can be added but never cleared
            // here: a current value of 1 with flag 2 gives 3, and calling again with 2 leaves 3.
            int linkFlag = (int) ParamLinkWay;
            ParamLinkWay = (EnumParamLinkWay) (linkFlag | flag);
        }

        /// <summary>
        ///     Add child dbParam
        /// </summary>
        /// <param name="dbParam">destination child dbParam</param>
        public void AddChildMember(DBParam dbParam)
        {
            // No null or duplicate check is made, so the same param can appear twice.
            ChildMembers.Add(dbParam);
        }

        /// <summary>
        ///     Remove child dbParam
        /// </summary>
        /// <param name="id">param id</param>
        public void RemoveChildMember(int id)
        {
            // Children are matched by Id, not ParamId. Only the first match is removed, and an
            // absent id leaves the list unchanged.
            foreach (DBParam param in ChildMembers)
            {
                if (param.Id == id)
                {
                    ChildMembers.Remove(param);
                    // Leaving the loop right after Remove is required, because continuing to
                    // enumerate an ObservableCollection after changing it throws
                    // InvalidOperationException.
                    break;
                }
            }
        }

        /// <summary>
        ///     Clear Child DBParams
        /// </summary>
        public void ClearChildMembers()
        {
            ChildMembers.Clear();
        }

        /// <summary>
        ///     Add Note
        /// </summary>
        /// <param name="dbNote">note</param>
        public void AddNote(DBNote dbNote)
        {
            Notes.Add(dbNote);
        }

        /// <summary>
        ///     Remove Note
        /// </summary>
        /// <param name="dbNoteId">note id</param>
        public void RemoveNote(int dbNoteId)
        {
            // Only the first note with the NoteId is removed; the break after Remove keeps the
            // enumeration from continuing over the changed collection.
            foreach (DBNote note in Notes)
            {
                if (note.NoteId == dbNoteId)
                {
                    Notes.Remove(note);
                    break;
                }
            }
        }

        /// <summary>
        ///     Clear Notes
        /// </summary>
        public void ClearNotes()
        {
            Notes.Clear();
        }

        /// <summary>
        ///     Is Bit
        /// </summary>
        /// <returns>bool</returns>
        public bool IsBit()
        {
            return DataUnitType == (int) EnumsDefine.DataUnitType.Bit;
        }

        /// <summary>
        ///     get the param total bit size
        /// </summary>
        /// <returns>total bit size</returns>
        public int GetTotalBitSize()
        {
            // A union's bit size is its padded byte total times 8. Any other type is Len times its
            // element width, so a width of 16 with Len 3 gives 48.
            if (DataUnitType == (int) EnumsDefine.DataUnitType.Union)
            {
                return GetTotalByteSize()*8;
            }
            return Len*GetTypeBitSize();
        }

        /// <summary>
        ///     get the param total byte size
        /// </summary>
        /// <returns>total byte size</returns>
        public int GetTotalByteSize()
        {
            if (DataUnitType == (int) EnumsDefine.DataUnitType.Union)
            {
                // memberMaxByteSize is the largest single-element size among the children, taken
                // from GetTypeByteSize, so a child's own Len does not raise it.
                int memberMaxByteSize = GetListMaxTypeByteSize(ChildMembers.ToList());
                List<int> totals = new List<int>();
                int total;
                foreach (DBParam childMember in ChildMembers)
                {
                    total = childMember.GetTotalByteSize();
                    int padding = 0;
                    // Each child's total is rounded up to a multiple of memberMaxByteSize. With
                    // element sizes 4 and 2, a child totaling 6 bytes gets padding 4 - 6 % 4 = 2
                    // and counts as 8, while a 4-byte child stays 4.
                    if (total%memberMaxByteSize!=0)
                    {
                        padding = memberMaxByteSize - total%memberMaxByteSize;
                    }
                    int paddedTotal = total + padding;
                    totals.Add(paddedTotal);
                }
                // The union is as large as its largest padded child, times its own Len: a largest
                // child of 8 with Len 2 gives 16. A union with no children gives 0.
                return Len*(totals.Any() ? totals.Max() : 0);
            }
            return Len*GetTypeByteSize();
        }

        private int GetListMaxTypeByteSize(List<DBParam> dbParams)
        {
            // For a union child, GetTypeByteSize returns the largest element size of its own
            // children, so nested unions contribute one element, not their full size. An empty
            // list gives 0.
            List<int> byteSizes = dbParams.Select(childMember => childMember.GetTypeByteSize()).ToList();

            if (!byteSizes.Any())
            {
                return 0;
            }
            return byteSizes.Max();
        }

        /// <summary>
        ///     Get Type Bit Size
        /// </summary>
        /// <returns>param type bit size</returns>
        public int GetTypeBitSize()
        {
            try
            {
                EnumsDefine.DataUnitType type = (EnumsDefine.DataUnitType) _dataUnitType;
                if (type == EnumsDefine.DataUnitType.Union)
                {
                    // A union's element width is the largest child element size in bytes times 8.
                    // It does not include Len or padding, which GetTotalBitSize gets through
                    // GetTotalByteSize instead.
                    int memberMaxByteSize = GetListMaxTypeByteSize(ChildMembers.ToList());
                    return memberMaxByteSize*8;
                }
                EnumsDefine.ParamDataType paramDataType;
                EnumDatas.ParamDataTypeRelations.TryGetValue(type, out paramDataType);
                // The low 16 bits of the mapped ParamDataType value are taken as the width in
                // bits; higher bits are dropped.
                int totalBitSize = (int) paramDataType & 0X0000FFFF;
                return totalBitSize;
            }
            catch
            {
            }
            // Reached only when an exception was caught, so any failure reports a width of 0.
            return 0;
        }

        /// <summary>
        ///     Get param one Type Byte Size
        /// </summary>
        /// <returns>param one Type Byte Size</returns>
        public int GetTypeByteSize()
        {
            try
            {
                EnumsDefine.DataUnitType type = (EnumsDefine.DataUnitType)_dataUnitType;
                if (type == EnumsDefine.DataUnitType.Union)
                {
                    int memberMaxByteSize = GetListMaxTypeByteSize(ChildMembers.ToList());
                    // For a union this is the largest child element size, unpadded and not
                    // multiplied by Len.
                    return memberMaxByteSize;
                }
                EnumsDefine.ParamDataType paramDataType;
                EnumDatas.ParamDataTypeRelations.TryGetValue(type, out paramDataType);
                int totalBitSize = (int) paramDataType & 0X0000FFFF;
                // Widths divisible by 8 become bytes, so 16 gives 2 and 0 gives 0. Any other
                // width, such as 1 or 12, falls through to the return of 1.
                if (totalBitSize%8 == 0)
                {
                    return totalBitSize/8;
                }
            }
            catch
            {
            }
            // Widths not divisible by 8, and any caught exception, give 1 byte.
            return 1;
        }

        public int GetParamSize()
        {
            // Same result as GetTotalByteSize, with Len and union padding included.
            return GetTotalByteSize();
        }

        /// <summary>
        ///     output param struct
        /// </summary>
        /// <returns>struct info</returns>
        public string OutPutToStruct()
        {
            string ret = "";
            // The member name comes from AliasEn here, while OutPutToStructForPT3 uses ParamName.
            string paramName = StringTextHelper.TrimAllWhiteSpace(AliasEn);
            string paramUnitType = UnitTypeInStruct;
            // Every DataUnitType value except Float gets "_t" appended to UnitTypeInStruct.
            if (_dataUnitType != (int) EnumsDefine.DataUnitType.Float)
            {
                paramUnitType = paramUnitType + "_t";
            }

            int count = Len;
            switch ((EnumsDefine.DataUnitType) _dataUnitType)
            {
                // A union member's type is its own name plus "_t", not UnitTypeInStruct. For name
                // Cfg and Len 1, the line is a tab then "Cfg_t Cfg;", and for Len 4 it is "Cfg_t
                // Cfg[4];".
                case EnumsDefine.DataUnitType.Union:
                {
                    ret += "\t";
                    ret = ret + paramName + "_t " + paramName;
                    ret += count == 1 ? ";" : "[" + count + "];";
                }
                    break;
                // A bit member prints Len as a bit-field width, never as an array count:
                // UnitTypeInStruct uint8, name Flag and Len 3 give a tab then "uint8_t Flag : 3;".
                case EnumsDefine.DataUnitType.Bit:
                {
                    ret += "\t";
                    ret = ret + paramUnitType +" " +paramName + " : " +count + ";";
                }
                    break;
                // Other types print Len as an array size when it is not 1: UnitTypeInStruct
                // uint16, name Speed and Len 2 give a tab then "uint16_t Speed[2];". A Float type
                // keeps UnitTypeInStruct without "_t".
                default:
                {
                    ret += "\t";
                    ret = ret + paramUnitType + " " + paramName;
                    ret += count == 1 ? ";" : "[" + count + "];";
                 }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Builds the same member line as OutPutToStruct, but indents it with four spaces instead
        /// of a tab and takes the name from ParamName instead of AliasEn; the union, bit and array
        /// rules are the same.
        /// </summary>
        public string OutPutToStructForPT3()
        {
            string ret = "";
            string rowSpace = "    ";
            string paramName = StringTextHelper.TrimAllWhiteSpace(ParamName);
            string paramUnitType = UnitTypeInStruct;
            if (_dataUnitType != (int) EnumsDefine.DataUnitType.Float) paramUnitType = paramUnitType + "_t";


            int count = Len;
            switch ((EnumsDefine.DataUnitType) _dataUnitType)
            {
                case EnumsDefine.DataUnitType.Union:
                {
                    ret += rowSpace;
                    ret = ret + paramName + "_t " + paramName;
                    ret += count == 1 ? ";" : "[" + count + "];";
                }
                    break;
                case EnumsDefine.DataUnitType.Bit:
                {
                    ret += rowSpace;
                    ret = ret + paramUnitType +" " +paramName + " : " +count + ";";
                }
                    break;
                default:
                {
                    ret += rowSpace;
                    ret = ret + paramUnitType + " " + paramName;
                    ret += count == 1 ? ";" : "[" + count + "];";
                 }
                    break;
            }
            return ret;
        }
        #endregion

        #region Properties  

        /// <summary>
        ///     the param is default in the instruction of param array
        /// </summary>
        public int ParamMemberIsDefault
        {
            get { return _paramMemberIsDefault; }
            // This setter, like every setter in this class, raises PropertyChanged on each set,
            // even when the value is unchanged.
            set
            {
                _paramMemberIsDefault = value;
                RaisePropertyChanged("ParamMemberIsDefault");
            }
        }

        /// <summary>
        ///     the param member index in the  instruction of param array
        /// </summary>
        public int ParamMemberIndex
        {
            get { return _paramMemberIndex; }
            set
            {
                _paramMemberIndex = value;
                RaisePropertyChanged("ParamMemberIndex");
            }
        }

        /// <summary>
        ///     Child DB Params
        /// </summary>
        public ObservableCollection<DBParam> ChildMembers
        {
            get { return _childMembers; }
            set
            {
                _childMembers = value;
                RaisePropertyChanged("ChildMember");
            }
        }

        /// <summary>
        ///     Describe the Notes of Param
        /// </summary>
        public ObservableCollection<DBNote> Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                RaisePropertyChanged("Notes");
            }
        }

        /// <summary>
        ///     Get or set Param ID
        /// </summary>
        public int ParamId
        {
            get { return _paramId; }
            set
            {
                _paramId = value;
                RaisePropertyChanged("ParamId");
            }
        }

        /// <summary>
        ///     Param Id
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        ///     param en alias
        /// </summary>
        public string AliasEn
        {
            get { return _aliasEn; }
            set
            {
                _aliasEn = value;
                RaisePropertyChanged("AliasEn");
            }
        }

        /// <summary>
        ///     param cn alias
        /// </summary>
        public string AliasCn
        {
            get { return _aliasCn; }
            set
            {
                _aliasCn = value;
                RaisePropertyChanged("AliasCn");
            }
        }

        /// <summary>
        ///     param name in the c# and ExcelInput
        /// </summary>
        public string ParamName
        {
            get { return _paramName; }
            set
            {
                _paramName = value;
                RaisePropertyChanged("ParamName");
            }
        }

        /// <summary>
        ///     into param count
        /// </summary>
        public int Len
        {
            // Len is the element count in the size methods and array declarations, but for a Bit
            // type the output methods print it as the bit-field width.
            get { return _len; }
            set
            {
                _len = value;
                RaisePropertyChanged("Len");
            }
        }

        /// <summary>
        ///     Range En Values;
        /// </summary>
        public ObservableCollection<DbDefaultRangeValue> RangeIxsanix
        {
            get { return _rangeIxsanix; }
            set
            {
                _rangeIxsanix = value;
                RaisePropertyChanged("RangeIxsanix");
            }
        }

        /// <summary>
        ///     Range Cn Values;
        /// </summary>
        public ObservableCollection<DbDefaultRangeValue> RangeCns
        {
            get { return _rangeCns; }
            set
            {
                _rangeCns = value;
                RaisePropertyChanged("RangeCns");
            }
        }

        /// <summary>
        ///     Deleting or not
        /// </summary>
        public int DeleteFlag
        {
            get { return _deleteFlag; }
            set
            {
                _deleteFlag = value;
                RaisePropertyChanged("DeleteFlag");
            }
        }

        /// <summary>
        ///     is the identity param or not
        ///     0-normal
        ///     1-identity param
        /// </summary>
        public int IdentityFlag
        {
            get { return _identityFlag; }
            set
            {
                _identityFlag = value;
                RaisePropertyChanged("IdentityFlag");
            }
        }

        /// <summary>
        ///     is the vector param or not
        ///     0-normal
        ///     1-vector param
        /// </summary>
        public int DuplicationFlag
        {
            get { return _duplicationFlag; }
            set
            {
                _duplicationFlag = value;
                RaisePropertyChanged("DuplicationFlag");
            }
        }

        /// <summary>
        ///  Description Cn
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        ///     DBParam Description En
        /// </summary>
        public string DescriptionEn
        {
            get { return _descriptionEn; }
            set
            {
                _descriptionEn = value;
                RaisePropertyChanged("DescriptionEn");
            }
        }

        /// <summary>
        ///     Business_Description
        /// </summary>
        public int BusinessDescription
        {
            get { return _businessDescription; }
            set
            {
                _businessDescription = value;
                RaisePropertyChanged("BusinessDescription");
            }
        }

        /// <summary>
        ///     Default Value En
        /// </summary>
        public string DefaultValueEn
        {
            get { return _defaultValueEn; }
            set
            {
                _defaultValueEn = value;
                RaisePropertyChanged("DefaultValueEn");
            }
        }

        /// <summary>
        ///     Default Value Cn
        /// </summary>
        public string DefaultValueCn
        {
            get { return _defaultValueCn; }
            set
            {
                _defaultValueCn = value;
                RaisePropertyChanged("DefaultValueCn");
            }
        }

        /// <summary>
        ///     Visible flag,this flag show the param is view or not in the test tool.
        ///     0-no show
        ///     1-can show
        /// </summary>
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
        ///     En Unit
        /// </summary>
        public string ParamUnit
        {
            get { return _paramUnit; }
            set
            {
                _paramUnit = value;
                RaisePropertyChanged("ParamUnit");
            }
        }

        /// <summary>
        ///     Cn Unit
        /// </summary>
        public string ParamUnitCn
        {
            get { return _paramUnitCn; }
            set
            {
                _paramUnitCn = value;
                RaisePropertyChanged("ParamUnitCn");
            }
        }

        /// <summary>
        ///     Param Type
        /// </summary>
        public int ParamType
        {
            get { return _paramType; }
            set
            {
                _paramType = value;
                RaisePropertyChanged("ParamType");
            }
        }

        /// <summary>
        ///     Data Unit Type
        /// </summary>
        public int DataUnitType
        {
            // The size and output methods read this value as an EnumsDefine.DataUnitType: Union
            // switches sizing to the children, and Bit switches output to bit-field form.
            get { return _dataUnitType; }
            set
            {
                _dataUnitType = value;
                RaisePropertyChanged("DataUnitType");
            }
        }

        /// <summary>
        ///     In the array column is input bits
        /// </summary>
        public int BitFlag
        {
            get { return _bitFlag; }
            set
            {
                _bitFlag = value;
                RaisePropertyChanged("BitFlag");
            }
        }

        /// <summary>
        ///     In the schema is the text position
        /// </summary>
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
        ///     In the tb_param_define is the text position
        /// </summary>
        public int UIindex
        {
            get { return _uiIndex; }
            set
            {
                _uiIndex = value;
                RaisePropertyChanged("UIindex");
            }
        }

        /// <summary>
        ///     Is allow having null value
        /// </summary>
        public int CanBeNull
        {
            get { return _canBeNull; }
            set
            {
                _canBeNull = value;
                RaisePropertyChanged("CanBeNull");
            }
        }

        /// <summary>
        ///     The dataType in the exe
        /// </summary>
        public string UnitTypeInStruct
        {
            get { return _unitTypeInStruct; }
            set
            {
                _unitTypeInStruct = value;
                RaisePropertyChanged("UnitTypeInStruct");
            }
        }

        /// <summary>
        ///     Is an input or out param
        /// </summary>
        public EnumParamLinkWay ParamLinkWay
        {
            get { return _paramLinkWay; }
            set
            {
                // UpdateLinkFlag changes this value through this setter, replacing it with its
                // bitwise OR with a flag.
                _paramLinkWay = value;
                RaisePropertyChanged("ParamLinkWay");
            }
        }

        public bool IsAssistParam
        {
            // True only when ParamType equals 4.
            get { return ParamType == 4; }
        }

        #endregion

        #region Private Variable

        private int _paramMemberIsDefault;
        private int _paramMemberIndex;
        private ObservableCollection<DBParam> _childMembers;
        private ObservableCollection<DBNote> _notes;
        private int _paramId;
        private int _id;
        private string _aliasEn;
        private string _aliasCn;
        private string _paramName;
        private int _len;
        private ObservableCollection<DbDefaultRangeValue> _rangeIxsanix;
        private ObservableCollection<DbDefaultRangeValue> _rangeCns;
        private int _deleteFlag;
        private int _identityFlag;
        private int _duplicationFlag;
        private string _description;
        private string _descriptionEn;
        private int _businessDescription;
        private string _defaultValueEn;
        private string _defaultValueCn;
        private int _visible;
        private string _paramUnit;
        private string _paramUnitCn;
        private int _paramType;
        /// <summary>
        /// GetTypeBitSize, GetTypeByteSize and both output methods read this field directly,
        /// bypassing the DataUnitType property.
        /// </summary>
        private int _dataUnitType;
        private int _bitFlag;
        private int _index;
        private int _uiIndex;
        private int _canBeNull;
        private string _unitTypeInStruct;
        private EnumParamLinkWay _paramLinkWay;

        #endregion
    }
}
