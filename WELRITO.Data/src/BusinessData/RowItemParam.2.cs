/*
 * Represents one row of parameter values: an ordered list of ParamBase items plus a lazily created
 * list of VirtualParam items, tagged with a block id. The row-level flags raise property-change
 * notifications when set. New rows are built from a template row, keeping its block id or taking a
 * new one, or by DeepClone. In both cases every parameter is copied, so the new row does not share
 * parameter objects with its source. Lookups work by list index, by parameter id (negative ids go
 * to the virtual list) or by UniqueId. CompareParam lists the ids whose values differ from another
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.Helpers;
using System.Diagnostics.CodeAnalysis;

namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 表示一行数据
    /// </summary>
    public class RowItemParam : ParamBase
    {
        /// <summary>
        /// Backing field for VirtualParams; stays null until the getter or setter first touches it.
        /// </summary>
        private List<VirtualParam> _virtualParams;
        /// <summary>
        /// Ordered parameter list; GetParam and GetIndexInParams use positions in this list.
        /// </summary>
        private List<ParamBase> _paramBases = new List<ParamBase>();
        private bool _isSelected;
        private bool _canEdit = true;
        private bool _canRemove = true;

        [ExcludeFromCodeCoverage]
        public RowItemParam DeepClone(bool isRefresh = false)
        {
            // MemberwiseClone copies every field, including flags and BlockID. The list fields are
            // then replaced below so the clone gets its own copies.
            RowItemParam result = this.MemberwiseClone() as RowItemParam;
            //copy list
            if (_paramBases != null)
            {
                result._paramBases = _paramBases.Select(a => a.DeepClone(isRefresh)).ToList();
            }
            // An empty virtual list is not rebuilt, so in that case the clone holds a reference to
            // the same list object as the source row.
            if (VirtualParams != null && VirtualParams.Any())
            {
                result.VirtualParams = VirtualParams.Select(a => a.DeepClone()).ToList();
            }
            // The clone gets a fresh UniqueId so it is told apart from its source by id-based
            // matching.
            result.UniqueId = UniqueIdHelper.NewUniqueId();
            return result;
        }

        /// <summary>
        /// The getter creates an empty list on first read, so callers never get null from it unless
        /// null is assigned through the setter.
        /// </summary>
        public List<VirtualParam> VirtualParams
        {
            get
            {
                if (_virtualParams == null)
                {
                    _virtualParams = new List<VirtualParam>();
                }
                return _virtualParams;
            }
            set { _virtualParams = value; }
        }

        public bool CanEdit
        {
            get { return _canEdit; }
            set 
            {
                _canEdit = value;
                RaisePropertyChanged("CanEdit");
            }
        }

        public bool CanRemove
        {
            get { return _canRemove; }
            set
            {
                _canRemove = value;
                RaisePropertyChanged("CanRemove");
            }
        }

        /// <summary>
        /// Set only by the constructors; DeepClone carries it over through the memberwise copy.
        /// </summary>
        public int BlockID { get; private set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public RowItemParam(int blockId)
        {
            BlockID = blockId;
        }

        /// <summary>
        /// 用来从模板页面创建行数据
        /// </summary>
        /// <param name="template"></param>
        public RowItemParam(RowItemParam template)
        {
            // Copies each template parameter with DeepClone(false) and each virtual parameter with
            // CloneNewInstance, skipping null entries; the row keeps the template's block id.
            foreach (var param in template.GetParamList())
            {
                if (param == null)
                {
                    continue;
                }
                _paramBases.Add(param.DeepClone(false));
            }
            if (template.VirtualParams != null)
            {
                foreach (var vParam in template.VirtualParams)
                {
                    if (vParam == null)
                    {
                        continue;
                    }
                    VirtualParams.Add(vParam.CloneNewInstance());
                }
            }
            // The block id comes from the template; the two-argument constructor below differs
            // only here.
            BlockID = template.BlockID;
        }

        /// <summary>
        /// 用来在页面新加行
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        public RowItemParam(int blockId, RowItemParam template)
        {
            // Same copying as the template constructor, but the row is placed in the given block.
            foreach (var param in template.GetParamList())
            {
                if (param == null)
                {
                    continue;
                }
                _paramBases.Add(param.DeepClone(false));
            }
            if (template.VirtualParams != null)
            {
                foreach (var vParam in template.VirtualParams)
                {
                    if (vParam == null)
                    {
                        continue;
                    }
                    VirtualParams.Add(vParam.CloneNewInstance());
                }
            }
            // Uses the caller's block id instead of the template's.
            BlockID = blockId;
        }

        public void AddParam(ParamBase param)
        {
            if (param == null)
            {
                return;
            }
            // Re-creates the list if it was set to null, so adding always succeeds; duplicate
            // parameters are not checked for.
            if (_paramBases == null || param == null)
            {
                _paramBases = new List<ParamBase>();
            }
            _paramBases.Add(param);
        }

        public ParamBase GetParam(int index)
        {
            // An out-of-range index returns null instead of throwing; GetVirtualParam behaves the
            // same.
            if (0 > index || index >= _paramBases.Count)
            {
                return null;
            }
            return _paramBases[index];
        }

        public VirtualParam GetVirtualParam(int index)
        {
            if (0 > index || index >= VirtualParams.Count)
            {
                return null;
            }
            return VirtualParams[index];
        }

        /// <summary>
        /// Ids with no match are skipped, and a repeated id yields the same parameter twice; a null
        /// id list gives an empty result.
        /// </summary>
        public List<ParamBase> GetParamByParamId(IEnumerable<int> paramIds)
        {
            List<ParamBase> result = new List<ParamBase>();
            if (paramIds == null)
            {
                return result;
            }
            ParamBase param;
            foreach (int id in paramIds)
            {
                param = GetParamByParamId(id);
                if (param != null)
                {
                    result.Add(param);
                }
            }
            return result;
        }
        public ParamBase GetParamByParamId(int paramId)
        {
            ParamBase result = null;
            // Non-negative ids are looked up among the regular parameters and negative ids among
            // the virtual ones. The virtual search runs only if that list already exists, so this
            // lookup never creates it.
            if (paramId >= 0)
            {
                result = _paramBases.FirstOrDefault(a => a.Id == paramId);
            }
            else if (_virtualParams != null)
            {
                result = VirtualParams.FirstOrDefault(a => a.Id == paramId);
            }
            return result;
        }
        /// <summary>
        /// Unlike GetParamByParamId, this searches the virtual list for any id sign and creates the
        /// list if it is still null.
        /// </summary>
        public VirtualParam GetVirtualParamById(int virtualId)
        {
            VirtualParam virtualParam = VirtualParams.FirstOrDefault(a => a.Id == virtualId);
            return virtualParam;
        }

        /// <summary>
        /// Returns the backing list itself, so changes the caller makes to it change the row.
        /// </summary>
        public List<ParamBase> GetParamList()
        {
            return _paramBases;
        }

        public List<VirtualParam> GetVirtualParamList()
        {
            return VirtualParams;
        }

        /// <summary>
        /// Matches by UniqueId rather than by reference or Id, so a DeepClone of a parameter is not
        /// found; -1 means no match.
        /// </summary>
        public int GetIndexInParams(ParamBase pb)
        {
            for (int i = 0; i < _paramBases.Count; i++)
            {
                if (_paramBases[i].UniqueId == pb.UniqueId)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the ids of this row's parameters that are missing from the source row or whose
        /// Value differs by the != operator. Parameters present only in the source are not
        /// reported.
        /// </summary>
        public ICollection<int> CompareParam(RowItemParam sourceItemParam)
        {
            // With no source row, every parameter id of this row counts as changed.
            if (sourceItemParam == null)
            {
                return _paramBases.Select(x => x.Id).ToList();
            }

            List<int> result = new List<int>();
            ParamBase pb;
            for (int i = 0; i < _paramBases.Count; i++ )
            {
                if (_paramBases[i] != null)
                {
                    // The source parameter is matched by Id, not by position, so a different
                    // ordering of the two lists does not matter.
                    pb = sourceItemParam._paramBases.FirstOrDefault(x => x.Id == _paramBases[i].Id);
                    if (pb == null)
                    {
                        result.Add(_paramBases[i].Id);
                    }
                    else if (pb.Value != _paramBases[i].Value)
                    {
                        result.Add(_paramBases[i].Id);
                    }
                }
            }
            return result;
        }
    }
}
