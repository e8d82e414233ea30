/*
 * Represents one row of parameters in a block: an ordered list of regular parameters plus a list
 * of virtual parameters, both looked up by ID, where negative IDs select virtual ones. The edit,
 * remove, move, selection and hidden flags raise property-change notifications for bound views.
 * DeepClone copies every field and assigns a new unique ID. The copy constructors clone only a
 * template's parameters into a fresh row. Other methods look up, compare or rewrite parameter
 * values in place, including a model-specific preset for S35 rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using WELRITO.Data.Helpers;
using DBService;

namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 参数列别
    /// </summary>
    public class RowItemParam : ParamBase
    {
        #region 私有字段

        /// <summary>
        /// Kept in insertion order, which GetParam indices and GetIndexInParams results refer to.
        /// </summary>
        private List<ParamBase> _paramBases = new List<ParamBase>();

        /// <summary>
        /// Created on first read by the VirtualParams getter; GetParamByParamId reads this field
        /// directly so a lookup does not allocate the list.
        /// </summary>
        private List<VirtualParam> _virtualParams;//虚拟参数

        private bool _canEdit = true;

        private bool _canRemove = true;

        private bool _canmove = true;

        private bool _isSelected;

        private bool _isHidden;
        #endregion

        #region 公开属性

        public RowItemParam DeepClone(bool isRefresh = false)
        {
            // MemberwiseClone copies the flags and BlockID. The parameter lists are then replaced
            // with per-item clones, so edits to the copy do not reach the source's parameters.
            RowItemParam cp = (RowItemParam)this.MemberwiseClone();

            if (this._paramBases != null)
            {
                cp._paramBases = this._paramBases.Select(a => a.DeepClone(isRefresh)).ToList();
            }

            if (this.VirtualParams != null && this.VirtualParams.Any())
            {
                cp.VirtualParams = this.VirtualParams.Select(a => a.DeepClone()).ToList();
            }

            // Gives the copy its own identity instead of the source's UniqueId.
            cp.UniqueId = UniqueIdHelper.NewUniqueId();
            return cp;
        }

        /// <summary>
        /// 虚拟参数
        /// </summary>
        public List<VirtualParam> VirtualParams
        {
            // Never returns null: a missing list is created on first read, so callers can add to
            // it directly.
            get
            {
                if (this._virtualParams == null)
                { this._virtualParams = new List<VirtualParam>(); }

                return this._virtualParams;
            }
            set
            {
                this._virtualParams = value;
            }
        }

        public bool CanEdit
        {
            get
            {
                return _canEdit;
            }
            set
            {
                this._canEdit = value;
                this.RaisePropertyChanged("CanEdit");
            }
        }

        /// <summary>
        /// bool, 判断一个块中的param是否备选项
        /// </summary>
        public bool CanRemove
        {
            get
            {
                return _canRemove;
            }
            set
            {
                this._canRemove = value;
                this.RaisePropertyChanged("CanRemove");
            }
        }

        /// <summary>
        /// bool, 判断一个块中的param是否可移动, 如果不是备选项块, 默认不可移动
        /// </summary>
        public bool Canmove
        {
            get
            {
                return _canmove;
            }
            set
            {
                this._canmove = value;
                this.RaisePropertyChanged("Canmove");
            }
        }

        /// <summary>
        /// 是否被选择
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 是否是移除项
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return _isHidden;
            }
            set
            {
                this._isHidden = value;
                this.RaisePropertyChanged("IsHidden");
            }
        }

        /// <summary>
        /// Set only by the constructors; S35RowTemplateDataSet acts only on blocks 1 and 4.
        /// </summary>
        public int BlockID { get; private set; }

        #endregion

        #region 构造函数

        public RowItemParam(int blockId)
        {
            BlockID = blockId;
        }
        /// <summary>
        /// 模板类对象复制
        /// </summary>
        /// <param name="template"></param>
        public RowItemParam(RowItemParam template)
        {
            // Only parameters and the block are copied. The flags start at their field defaults:
            // edit, remove and move allowed, not selected, not hidden. Null entries are skipped,
            // so the new row can hold fewer parameters than the template.
            foreach (ParamBase pb in template.GetParamList())
            {
                if (pb != null)
                    _paramBases.Add(pb.DeepClone(false));
            }
            if (template.VirtualParams != null)
            {
                foreach (VirtualParam VP in template.VirtualParams)
                {
                    if (VP != null)
                    {
                        VirtualParams.Add(VP.CloneNewInstance());
                    }
                }
            }
            // Keeps the template's block; the other copy constructor takes the block ID from the
            // caller.
            BlockID = template.BlockID;
        }

        /// <summary>
        /// 模板类对象复制
        /// </summary>
        /// <param name="template"></param>
        public RowItemParam(int blockId, RowItemParam template)
        {
            foreach (ParamBase pb in template.GetParamList())
            {
                if (pb != null)
                    _paramBases.Add(pb.DeepClone(false));
            }

            if (template.VirtualParams != null)
            {
                foreach (VirtualParam VP in template.VirtualParams)
                {
                    if (VP != null)
                    {
                        VirtualParams.Add(VP.CloneNewInstance());
                    }
                }
            }
            // The block ID comes from the caller, so a template row can be copied into a different
            // block.
            BlockID = blockId;
        }
        #endregion

        #region 公开方法

        public void AddParam(ParamBase param)
        {
            if (param == null)
                return;
            
            // Makes sure a list exists before adding, so a row whose list is null can still take
            // parameters.
            if (this._paramBases == null || param == null)
            {
                this._paramBases = new List<ParamBase>();
            }

            this._paramBases.Add(param);
        }

        public ParamBase GetParam(int index)
        {
            // Out-of-range indices, negatives included, return null instead of throwing.
            if (0 <= index && index < this._paramBases.Count)
            {
                return this._paramBases[index];
            }
            return null;
        }

        public VirtualParam GetVirtualParam(int index)
        {
            if (0 <= index && index < this.VirtualParams.Count)
            {
                return this.VirtualParams[index];
            }
            return null;
        }

        /// <summary>
        /// 通过Id获取参数值
        /// </summary>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        public List<ParamBase> GetParamByParamId(IEnumerable<int> paramIds)
        {
            // Unknown IDs are skipped, so the result can be shorter than the input and follows the
            // input's ID order; a null input gives an empty list.
            List<ParamBase> paramBases = new List<ParamBase>();
            if (paramIds == null)
                return paramBases;

            foreach (var paramId in paramIds)
            {
                var param = GetParamByParamId(paramId);
                if (param != null)
                {
                    paramBases.Add(param);
                }
            }
            return paramBases;
        }


        /// <summary>
        /// 修改参数能够增加的最小值
        /// </summary>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        public List<ParamBase> GetParamByParamIdChangeIncrease(IEnumerable<int> paramIds)
        {
            // Changes the row's own parameter objects, not copies. Each parameter found gets
            // Increase 0.0125. If it has increase ranges, the first range's RAM increase is set
            // from "12500" as a Float object and its UI increase is set to 0.0125.
            List<ParamBase> paramBases = new List<ParamBase>();
            if (paramIds == null)
                return paramBases;

            foreach (var paramId in paramIds)
            {
                var param = GetParamByParamId(paramId);
                if (param != null)
                {
                    //实测改为 1.25 KPa
                    param.Increase = 0.0125;

                    // Only the first range changes; a parameter with no range data is still
                    // returned with its new Increase.
                    var ranges = param?.IncreaseRangeDatas?.Ranges.FirstOrDefault();
                    if (ranges != null)
                    {
                        ranges.RamData.Increase = CommonObject.CreateIntObejct(DBService.Common.EnumsDefine.DataUnitType.Float, "12500");
                        ranges.UiData.Increase = CommonObject.CreateDoubleObject(0.0125);
                    }
                    paramBases.Add(param);
                }
            }
            return paramBases;
        }

        /// <summary>
        /// 通过Id获取参数值
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public ParamBase GetParamByParamId(int paramId)
        {
            ParamBase paramBase = null;
            // Non-negative IDs search regular parameters. Negative IDs search only virtual
            // parameters, and only when that list exists; for example, -3 on a row with no virtual
            // list returns null.
            if (paramId >= 0)
            {
                paramBase = _paramBases.FirstOrDefault(a => { return a.Id == paramId; });
            }
            else
            {
                if (_virtualParams != null)
                {
                    paramBase = VirtualParams.FirstOrDefault(a => { return a.Id == paramId; });
                }
            }
            return paramBase;

        }

        public VirtualParam GetVirtualParamById(int virtualId)
        {
            // Searches virtual parameters for an ID of either sign and creates the list through
            // the getter if it is missing.
            return VirtualParams.FirstOrDefault(a => { return a.Id == virtualId; });
        }

        /// <summary>
        /// 获取参数列表
        /// </summary>
        /// <returns></returns>
        public List<ParamBase> GetParamList()
        {
            // Returns the live list, not a copy, so changes made by callers alter the row.
            return _paramBases;
        }


        public List<VirtualParam> GetVirtualParamList()
        {
            return VirtualParams;
        }

        /// <summary>
        /// 获得一个参数在该行中的Index
        /// </summary>
        /// <param name="pb"></param>
        /// <returns></returns>
        public int GetIndexInParams(ParamBase pb)
        {

            for (int i = 0; i < _paramBases.Count; i++)
            {
                // Matches by UniqueId rather than by reference; -1 means the parameter is not in
                // this row.
                if (_paramBases[i].UniqueId == pb.UniqueId)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 对比其与目标行是否参数完全一致
        /// </summary>
        /// <param name="sourceItemParam"></param>
        /// <returns>如果对比不通过，返回不对称字段id</returns>
        public ICollection<int> CompareParam(RowItemParam sourceItemParam)
        {
            // With no source row, every ID in this row is reported as a mismatch.
            if (sourceItemParam == null)
            {
                return _paramBases.Select(x => x.Id).ToList();
            }
            var result = new List<int>();
            // Only this row's parameters are checked, so parameters found only in the source are
            // not reported. Example: this row has IDs 7 and 8 and the source has only 7 with an
            // equal Value, so the result is [8].
            for (int i = 0; i < _paramBases.Count; i++)
            {
                //重构时跳过备选项的参数
                if (_paramBases[i] != null)
                {
                    var param = sourceItemParam._paramBases.FirstOrDefault(x => x.Id == _paramBases[i].Id);
                    if (param == null)
                    {
                        //没有找到参数 ， 无法对比, 不一致
                        result.Add(_paramBases[i].Id);
                    }
                    else
                    {
                        if (param.Value != _paramBases[i].Value)
                        {
                            result.Add(_paramBases[i].Id);
                        }
                    }
                }
            }

            return result;
        }



        /// <summary>
        /// Freq, ATF, VR 的Increase，跟机型S35相关
        /// </summary>
        public void S35RowTemplateDataSet(string modelNumber)
        {
            // Returns without changes unless the row is block 1 or 4 and the model is S35.
            if (BlockID != 1 && BlockID != 4)
                return;

            if (!ModelNumberHelper.IsS35(modelNumber))
                return;
            //probe
            string productLine = modelNumber.Substring(17, 2);
            // The product line is the two characters at index 17 of the model number, and only the
            // codes listed here have entries.
            Dictionary<string, Tuple<string, string>> values = new Dictionary<string, Tuple<string, string>>
            {
                { "B3", Tuple.Create("436312500", "436312500") },
                { "B1", Tuple.Create("446006250", "446193750") },
                { "U1", Tuple.Create("436312500", "436312500") },
                { "B6", Tuple.Create("424137500", "424137500") },
                { "U9", Tuple.Create("436312500", "436312500") },
                { "B7", Tuple.Create("436212500", "436212500")} //针对OBD机型增加
            };

            // Block 1 writes the second tuple item to parameters 7 and 8; block 4 writes the first
            // item to parameters 84 and 85. For "B1", block 1 gets 446193750 and block 4 gets
            // 446006250.
            switch (BlockID)
            {
                case 1: //Freq
                    ParamBase pifreq = (GetParamByParamId(7));
                    ParamBase pofreq = (GetParamByParamId(8));
                    pifreq.Value = values[productLine].Item2;
                    pofreq.Value = values[productLine].Item2;
                    break;

                case 4: //VR
                    ParamBase piATF = (GetParamByParamId(84));
                    ParamBase poATF = (GetParamByParamId(85));
                    piATF.Value = values[productLine].Item1;
                    poATF.Value = values[productLine].Item1;
                    break;

                default:
                    break;
            }

        }

        #endregion
    }
}
