/*
 * Evaluates link conditions that compare a property of one parameter against a literal value,
 * against an "@id" parameter, or against a second parameter, and includes a setter that writes
 * values depending on the outcome of a radio-type condition. Each CheckCondition picks a path by
 * the kind of arguments it gets: null during initialization, a changed parameter, a changed row or
 * a table query. Property values are read by name through ClassHelper and compared with
 * CompareHelper.CompareValue using the inherited CmpType. Several methods write the compared or
 * changed value back into Value or CmpProperty, so a condition object carries state from one call
 * to the next. RadioTypeCurrentParamInBlockSetter reads the first real condition of its link item
 * and uses GetRadioType to choose between TrueValue and FalseValue, either for one parameter or
 * for every row of a table.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using CommonBase.BaseDefine;
using CommonBase.BaseDefine.Helpers;
using Sharp.Common;
using CommonBase.LinkBase;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using CommonBase.CommonLinkServer.BaseImplement;

namespace CommonBase.CommonLinkServer.Conditions
{
    public class CommonParamCompareConditionImpl
         : AttributeConditionImpl
    {
        public CommonParamCompareConditionImpl()
            : base(TriggerType.CommonParamPropertyChange)
        {

        }
        /// <summary>
        /// 比较对象的属性名称
        /// </summary>
        public string CmpProperty
        {
            get;
            set;
        }
        /// <summary>
        /// 比较参数的Id
        /// </summary>
        public int CmpParamId
        {
            get;
            set;
        }
        public int RowIndex { get; set; }

        public override bool CheckCondition(TemplateBase template, BaseSourceArgs args = null)
        {
            // Both branches do the same work. They differ only in where the current parameter
            // comes from.
            if (args != null && args is IAffectedParamBase)
            {
                string value = this.Value;
                ParamBase cureentParam = null;
                //参数有可能为行内参数
                if ((args as IAffectedParamBase).CurrentParamBase.Id == this.ParamId)
                {
                    cureentParam = (args as IAffectedParamBase).CurrentParamBase;
                }
                else
                {
                    cureentParam = template.GetParamBase(this.ParamId);
                }

                //此两个属性只能设重一个，或为设定的默认值，或为要比较的参数Id
                if (string.IsNullOrEmpty(this.Value) && this.CmpParamId != 0)
                {
                    if (string.IsNullOrEmpty(this.CmpProperty))
                    {
                        this.CmpProperty = this.Property;
                    }
                    //要比较的参数要求为同一个Block内（或为通讯参数、参考参数）
                    var paramTemp = template.GetParamBase(this.CmpParamId);
                    value = InstanceBase<ClassHelper>.Instance.GetPropertyValue(paramTemp, this.CmpProperty) as string;
                }

                //参数为@参数的
                if (!string.IsNullOrEmpty(this.Value) && this.Value.StartsWith("@"))
                {
                    int id = Convert.ToInt32(GetParamIDFromInputValue(this.Value));
                    var param = template.GetParamBase(id);
                    value = InstanceBase<ClassHelper>.Instance.GetPropertyValue(param, this.Property) as string;
                }
                string paramValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(cureentParam, this.Property) as string;


                //参考参数已被删除时（或值为空时）
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }

                return CompareHelper.CompareValue(value, paramValue, this.CmpType);
            }
            else
            {
                // During initialization or for other argument kinds, the current parameter always
                // comes from the template.
                string value = this.Value;

                var cureentParam = template.GetParamBase(this.ParamId);

                //此两个属性只能设重一个，或为设定的默认值，或为要比较的参数Id
                if (string.IsNullOrEmpty(this.Value) && this.CmpParamId != 0)
                {
                    if (string.IsNullOrEmpty(this.CmpProperty))
                    {
                        this.CmpProperty = this.Property;
                    }
                    //要比较的参数要求为同一个Block内（或为通讯参数、参考参数）
                    var paramTemp = template.GetParamBase(this.CmpParamId);
                    value = InstanceBase<ClassHelper>.Instance.GetPropertyValue(paramTemp, this.CmpProperty) as string;
                }
                //参数为@参数的
                if (!string.IsNullOrEmpty(this.Value) && this.Value.StartsWith("@"))
                {
                    int id = Convert.ToInt32(GetParamIDFromInputValue(this.Value));
                    var param = template.GetParamBase(id);
                    value = InstanceBase<ClassHelper>.Instance.GetPropertyValue(param, this.Property) as string;
                }
                string paramValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(cureentParam, this.Property) as string;
                //参考参数已被删除时（或值为空时）
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }
                return CompareHelper.CompareValue(value, paramValue, this.CmpType);
            }

        }
    }

    /// <summary>
    /// 两个参数相等的判断条件
    /// </summary>
    public class CommonParamEqualCondition : AttributeConditionImpl
    {
        /// <summary>
        /// Compares a parameter with either a literal Value or a second parameter, and reacts only
        /// to the two parameters involved.
        /// </summary>
        public CommonParamEqualCondition()
            : base(TriggerType.CommonParamPropertyChange)
        {

        }
        /// <summary>
        /// 比较对象的属性名称
        /// </summary>
        public string CmpProperty
        {
            get;
            set;
        }
        /// <summary>
        /// 比较参数的Id
        /// </summary>
        public int CmpParamId
        {
            get;
            set;
        }

        /// <summary>
        /// A change to either side of the comparison counts as a relevant change, not just a change
        /// to the configured parameter.
        /// </summary>
        protected override bool IsTriggerParam(int id)
        {
            if (id == this.ParamId || id == CmpParamId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Argument kinds other than a changed parameter or null make the condition fail.
        /// </summary>
        public override bool CheckCondition(TemplateBase template, BaseSourceArgs args = null)
        {
            //Common类型参数的更新
            if (args is IAffectedParamBase)
            {
                return DoCommonCheckCondition(template, args);
            }
            //由初始化时触发的事件
            else if (args is null)
            {
                return DoInitCondition(template);
            }

            return false;
        }

        protected bool DoInitCondition(TemplateBase template)
        {
            //如果是初始化时来的
            if (this.BlockId != 0)
            {
                var blockData = BlockDataFactory.Instance.FindBlockData(this.BlockId, template, false);
                return true;
            }

            ParamBase currentParam = template.GetParamBase(this.ParamId);

            string cmpValue = string.Empty;

            string value = this.Value;
            // Unlike the change path, the fallback here stays in a local variable, and only a null
            // CmpProperty falls back; an empty one is kept.
            string cmpProperty = CmpProperty ?? Property;
            if (this.CmpParamId != 0)
            {
                var cmpParam = template.GetParamBase(this.CmpParamId);
                cmpValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(cmpParam, cmpProperty) as string;
                // The stored Value now holds the current parameter's property, which this call
                // and later calls compare.
                this.Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue(currentParam, this.Property) as string;
            }
            else
            {
                // Without a compare parameter, the literal Value is compared with the current
                // parameter's Property.
                cmpValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(currentParam, this.Property) as string;
            }
            return CompareHelper.CompareValue(this.Value, cmpValue, this.CmpType);
        }

        protected bool DoCommonCheckCondition(TemplateBase template, BaseSourceArgs args)
        {
            // This is the id of the parameter that changed and is used to decide both the current
            // parameter and whether the change is relevant.
            int id = (args as IAffectedParamBase).CurrentParamBase.Id;
            ParamBase currentParam = null;

            //block类型的条件
            if (this.BlockId != 0)
            {
                //起变化的参数为行参数
                if (args is IAffectedRow)
                {
                    //如果是行内参数的，从其他函数中调用
                    currentParam = (args as IAffectedRow).CurrentRow.GetParamByParamId(this.ParamId);
                }
                else
                {
                    // For a block condition without a row, the changed parameter itself becomes
                    // the current parameter.
                    if (args is IAffectedParamBase)
                    {
                        currentParam = (args as IAffectedParamBase).CurrentParamBase;
                    }
                    var blockData = BlockDataFactory.Instance.FindBlockData(this.BlockId, template, false);
                    if (blockData != null && blockData.BlockType != DBService.Common.EnumsDefine.BlockType.TwoDimen)
                    {
                        if (!blockData.Table.RowParams.Contains(currentParam))
                        {

                        }
                    }
                }
             
            }
            else
            {
                //触发源的参数是所设置的条件参数
                if (this.ParamId == id)
                {
                    // For a non-block condition, the changed instance is used when it is the
                    // configured parameter; otherwise the parameter is looked up in the template.
                    currentParam = (args as IAffectedParamBase).CurrentParamBase;
                }
                else
                {
                    //如果触发原不是当前参数，则
                    currentParam = template.GetParamBase(this.ParamId);
                }
            }
            string cmpValue = string.Empty;
            string value = this.Value;
            // With a compare parameter, a change to any parameter other than ParamId or CmpParamId
            // makes the condition fail without comparing.
            if (this.CmpParamId != 0)
            {
                //用于对比的参数应该也为参数触发原的关联参数
                if (!IsTriggerParam(id))
                {
                    return false;
                }
                // Only a null CmpProperty is replaced, and the replacement is stored on the
                // condition.
                this.CmpProperty = this.CmpProperty??this.Property;
                var cmpParam = template.GetParamBase(this.CmpParamId);

                if (this.BlockId != 0 && args is IAffectedRow)
                {
                    // For block conditions the compare parameter comes from the changed row when
                    // the arguments carry one.
                    cmpParam = (args as IAffectedRow).CurrentRow.GetParamByParamId(this.CmpParamId);
                }
                    
                cmpValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(cmpParam, this.CmpProperty) as string;
                // Property is read on the current parameter. The result is stored in Value, which is the
                // first operand below.
                this.Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue(currentParam, this.Property) as string;
            }
            else
            {
                // Without a compare parameter, Value stays the configured literal and is compared
                // with the current parameter's Property.
                cmpValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(currentParam, this.Property) as string;
            }
            return CompareHelper.CompareValue(this.Value, cmpValue, this.CmpType);
        }


    }

    public class TableRowParamCompareConditionImpl : AttributeConditionImpl
    {
        public TableRowParamCompareConditionImpl()
            : base(TriggerType.TableParamPropertyChange)
        {

        }
        public override bool CheckCondition(WELRITO.Data.BusinessData.TemplateBase template, BaseSourceArgs args = null)
        {
            // Initialization always passes.
            if (args == null)
            {
                return true;
            }

            if(args is IAffectedParamBase)
            {
                ParamBase currentParam = (args as IAffectedParamBase).CurrentParamBase;
                // If the changed parameter is not the configured one, the template copy is used,
                // unless the changed row holds its own copy, which takes precedence.
                if(currentParam.Id != this.ParamId)
                {
                    currentParam = template.GetParamBase(this.ParamId);
                    if (args is IAffectedRow && (args as IAffectedRow).CurrentRow.GetParamByParamId(this.ParamId) != null)
                    {
                        currentParam = (args as IAffectedRow).CurrentRow.GetParamByParamId(this.ParamId);
                    }
                }

                string currentPropValue =  InstanceBase<ClassHelper>.Instance.GetPropertyValue(currentParam, this.Property) as string;
                string cmpValue = this.Value;
                if (this.Value.StartsWith("@"))
                {
                    int id = Convert.ToInt32(GetParamIDFromInputValue(this.Value));
                    // An "@" reference is resolved only when the arguments carry a row: the row's
                    // parameter is used first and the template's as a fallback. Without a row,
                    // cmpValue stays the literal "@id" text.
                    if (args is IAffectedRow)
                    {
                        if ((args as IAffectedRow).CurrentRow.GetParamByParamId(id) != null)
                        {
                            var cmp = (args as IAffectedRow).CurrentRow.GetParamByParamId(id);
                            cmpValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(cmp, this.Property) as string;
                        }
                        else
                        {
                            var cmp = template.GetParamBase(id);
                            cmpValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(cmp, this.Property) as string;
                        }
                    }

                }

                if (string.IsNullOrEmpty(cmpValue))
                {
                    return false;
                }

                return CompareHelper.CompareValue(cmpValue, currentPropValue, this.CmpType);
            }
            else if(args is QueryTableDataArgs)
            {
                // For a table query, both the current parameter and any "@" reference are read
                // from the queried row.
                var RowValue = (args as QueryTableDataArgs).CurrentRow;
                var currentParam = RowValue.GetParamByParamId(this.ParamId);
                string currentPropValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(currentParam, this.Property) as string;
                string cmpValue = this.Value;
                if (this.Value.StartsWith("@"))
                {
                    int id = Convert.ToInt32(GetParamIDFromInputValue(this.Value));
                    var cmp = RowValue.GetParamByParamId(id);
                    cmpValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(cmp, this.Property) as string;
                }

                if (string.IsNullOrEmpty(cmpValue))
                {
                    return false;
                }

                return CompareHelper.CompareValue(cmpValue, currentPropValue, this.CmpType);
            }
            //针对表类型的
            else if (args is IAffectedRow)
            {
                // Among row events that carry no changed parameter, only RowValueChangedArgs is
                // compared; all others pass.
                if(args is RowValueChangedArgs)
                {
                    var rowArg = args as RowValueChangedArgs;
                    return DoCommonCondition(rowArg.CurrentParamBase, rowArg.CurrentRow);
                }
                return true;
            }

            return false;
        }


        /// <summary>
        /// Compares within one row: an "@" reference missing from the row yields null and therefore
        /// false.
        /// </summary>
        private bool DoCommonCondition(ParamBase CurrentParamBase,RowItemParam CurrentRow)
        {
            string currentPropValue = InstanceBase<ClassHelper>.Instance.GetPropertyValue(CurrentParamBase, this.Property) as string;
            string cmpValue = this.Value;
            if (this.Value.StartsWith("@"))
            {
                int id = Convert.ToInt32(GetParamIDFromInputValue(this.Value));
                var cmp = CurrentRow.GetParamByParamId(id);
                cmpValue = (cmp==null)?(default(string)):(InstanceBase<ClassHelper>.Instance.GetPropertyValue(cmp, this.Property) as string);
            }

            if (string.IsNullOrEmpty(cmpValue))
            {
                return false;
            }

            return CompareHelper.CompareValue(cmpValue, currentPropValue, this.CmpType);
        }

        /// <summary>
        /// index must be a valid position in tb.RowParams. A row without the configured parameter
        /// fails.
        /// </summary>
        public bool CheckRowCondition(TableParam tb,int index)
        {
            RowItemParam rowParam = tb.RowParams[index];
            ParamBase param = rowParam.GetParamByParamId(this.ParamId);

            if (param == null)
                return false;

            return DoCommonCondition(param, rowParam);
        }
    }


    /// <summary>
    /// Adds only the Formulor text; evaluation comes entirely from the base class.
    /// </summary>
    public class MultiParamCompareConditionImpl : AttributeConditionImpl
    {

        /// <summary>
        /// 公式
        /// </summary>
        public string Formulor
        {
            get;
            set;
        }
        public MultiParamCompareConditionImpl()
        {
           
        }
    }

    /// <summary>
    /// Radio-type condition: it passes during initialization, and when the configured parameter is
    /// the one that changed, it copies that parameter's Value into its own Value.
    /// </summary>
    public class RadioTypeParamConditionImpl	: AttributeConditionImpl,IRadioTypeCondition
    {
        public RadioTypeParamConditionImpl()
            :base(TriggerType.CommonParamPropertyChange)
        {
            this.RadioType = true;
        }

        [DefaultValue(true)]
        public bool RadioType
        {
            get;
            set;
        }

        public override bool CheckCondition(WELRITO.Data.BusinessData.TemplateBase template, BaseSourceArgs args = null)
        {
            //是否应该包含行参数的处理
            if (args == null)
            {
                return true;
            }
            //如果传入参数对象为引发源
            if (args is IAffectedParamBase && (args as IAffectedParamBase).CurrentParamBase.Id == ParamId)
            {
                // The stored Value now mirrors the changed parameter's current value.
                this.Value = (args as IAffectedParamBase).CurrentParamBase.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// With RadioType true only "1" counts as selected; with false only "0". Any other string,
        /// such as "2" or null, gives false in both modes.
        /// </summary>
        public bool GetRadioType(string currentAffectValue)
        {
            if(this.RadioType)
            {
                return currentAffectValue == "1";
            }
            return currentAffectValue == "0";
        }
    }

    /// <summary>
    /// 供表类型参数选择使用的
    /// </summary>
    public class RadioTypeRowParamConditionImpl : RadioTypeParamConditionImpl
    {
        /// <summary>
        /// Passes during initialization and for table queries. A row change passes only when the
        /// arguments carry both a row and the configured parameter; in that case Value takes the
        /// parameter's value.
        /// </summary>
        public override bool CheckCondition(TemplateBase template, BaseSourceArgs args = null)
        {
            if (args == null)
            {
                return true;
            }

            if (args is IAffectedRow && args is IAffectedParamBase)
            {
                if ((args as IAffectedParamBase).CurrentParamBase.Id == ParamId)
                {
                    this.Value = (args as IAffectedParamBase).CurrentParamBase.Value;
                    return true;
                }
            }
            else if(args is QueryTableDataArgs)
            {
                return true;
            }

            return false;
        }
    }


    /// <summary>
    /// Setter that writes TrueValue or FalseValue to a property, depending on the radio-type
    /// condition of its link item.
    /// </summary>
    public class RadioTypeCurrentParamInBlockSetter : CommonBase.CommonLinkServer.Setters.RadioTypeParamSetterImpl
    {
        /// <summary>
        /// Recorded from the last condition checked, and read back in DoRowParamSetter; a value of
        /// 0 falls back to the condition's ParamId.
        /// </summary>
        public int ConditionParamId { get; protected set; }

        /// <summary>
        /// Returns null unless the condition is radio-type and a parameter changed. A null result
        /// sends ApplySetter down the table path.
        /// </summary>
        public override bool? GetRadioTypeReturn(IConditon con, TemplateBase template, BaseSourceArgs args)
        {
            if(con is IRadioTypeCondition && args is IAffectedParamBase)
            {
                var tempCon = con as IRadioTypeCondition;
                this.ConditionParamId = tempCon.ParamId;
                string cmpValue = string.Empty;
                // The value read is the changed parameter's, whichever parameter that is.
                cmpValue = (args as IAffectedParamBase).CurrentParamBase.Value;
                return tempCon.GetRadioType(cmpValue);
            }
            return null;
        }

        /// <summary>
        /// The base setter runs first. During initialization the rest runs only when IsInit is set.
        /// </summary>
        public override void ApplySetter(TemplateBase template, BaseSourceArgs args)
        {
            base.ApplySetter(template, args);
            if (args == null && !this.IsInit)
            {
                return;
            }
            // Takes the first real condition of the link item whose LinkId equals this setter's
            // LinkIndex.
            var confirmCon = this.Config.CommonLinkItems.Find(x => x.LinkId == this.LinkIndex).GetRealConditons().FirstOrDefault();

            //条件参数需为RadioTypeCondition
            if (!(confirmCon is IRadioTypeCondition))
            {
                return;
            }

            var isRadioType = GetRadioTypeReturn(confirmCon, template, args);
            //非表类型的参数
            if (isRadioType != null)
            {
                // For example, a true result writes TrueValue. An empty chosen value means nothing
                // is written.
                this.Value = isRadioType.Value ? this.TrueValue : this.FalseValue;
                if(string.IsNullOrEmpty(this.Value))
                {
                    return;
                }

                if(args != null)
                {
                    // Row args use the row's ParamId, other args the template's; a missing parameter is skipped.
                    var param = args is IAffectedRow ? (args as IAffectedRow).CurrentRow.GetParamByParamId(this.ParamId) : template.GetParamBase(this.ParamId);
                    if(param != null)
                        InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, this.Property, this.Value);
                }

            }
            else
            {
                //如果是表格参数需要对所有行参数进行判断
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(this.BlockId, template, false);
                // An unknown block leaves everything unchanged.
                if (blockData != null)
                {
                    // A two-dimensional block is handled page by page, applying the row logic to
                    // each of its tables.
                    if (blockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
                    {
                        foreach (TableParam t in blockData.Table2D.TableParams)
                        {
                            DoRowParamSetter(t, confirmCon);
                        }
                    }
                    else
                    {
                        DoRowParamSetter(blockData.Table, confirmCon);
                    }

                }
            }
        }

        /// <summary>
        /// Runs the radio test once per row and writes the result into that row's ParamId
        /// parameter. Value is overwritten on every row, so afterwards it holds the last row's
        /// result.
        /// </summary>
        private void DoRowParamSetter(TableParam tpData, IConditon con)
        {
            CommonLib.InstanceBase<TableParamHelper>.Instance.TableParamPropertySetter(tpData, (RowItemParam rowParam, int index) =>
            {
                // The condition parameter's Value is read directly, so each row is expected to
                // contain that parameter.
                string cmpValue = rowParam.GetParamByParamId(this.ConditionParamId != 0 ? this.ConditionParamId : (con as IRadioTypeCondition).ParamId).Value;
                var isRadioType = (con as IRadioTypeCondition).GetRadioType(cmpValue);
                this.Value = isRadioType ? this.TrueValue : this.FalseValue;

                var mirrorParam = rowParam.GetParamByParamId(this.ParamId);
                if (mirrorParam != null)
                {
                    InstanceBase<ClassHelper>.Instance.SetPropertyValue(mirrorParam, this.Property, this.Value);
                }
            });
        }


    }
}
