/*
 * Maps a radio-type condition to a true or false outcome and applies TrueValue or FalseValue to
 * target params, tables or rows. The base class reads the first real condition of the link item
 * with LinkIndex, takes the tested value from the event's current param or from the template, and
 * lets the condition decide; a null outcome stops the setter. The range subclass turns the outcome
 * into a rule action, the table subclass reshapes the block's tables and sets a table property,
 * and the row subclass tests each row's own param. All keep the chosen value in the shared Value
 * field.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLinkServer.BaseImplement;
using CommonBase.CommonLinkServer.Defines;
using CommonBase.LinkBase;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using Sharp.Common;
using System;
using System.ComponentModel;
using System.Linq;


namespace CommonBase.CommonLinkServer.Setters
{
    public class RadioTypeParamSetterImpl : BaseSetterImplement
    {
        public string TrueValue { get; set; }
        public string FalseValue { get; set; }

        /// <summary>
        /// Returns null when the condition is not radio-type, or when no affected param is given
        /// and the template lacks the param; otherwise returns the condition's GetRadioType result
        /// for the string value.
        /// </summary>
        public virtual bool? GetRadioTypeReturn(IConditon con, TemplateBase template, BaseSourceArgs args)
        {
            if (con is IRadioTypeCondition)
            {
                IRadioTypeCondition rtc = con as IRadioTypeCondition;
                string strVaule = string.Empty;
                // Event args that carry a current param supply the tested value directly, so the
                // condition's own ParamId is only used for the template lookup.
                if (args is IAffectedParamBase)
                {
                    strVaule = ((args as IAffectedParamBase).CurrentParamBase).Value;
                }
                else
                {
                    ParamBase param = template.GetParamBase(rtc.ParamId, false);
                    if (param == null)
                    {
                        return null;
                    }
                    strVaule = template.GetParamBase(rtc.ParamId, false).Value;
                }
                return rtc.GetRadioType(strVaule);
            }
            return null;
        }


        /// <summary>
        /// Uses the first real condition of the link item whose LinkId equals LinkIndex; further
        /// conditions of that item are not consulted.
        /// </summary>
        public virtual bool? GetRadioTypeReturn(TemplateBase template, BaseSourceArgs args)
        {

            var sourceCon = Config.CommonLinkItems.Find(x => x.LinkId == this.LinkIndex)
              .GetRealConditons().FirstOrDefault();

            return GetRadioTypeReturn(sourceCon, template, args);

        }

        public override void ApplySetter(TemplateBase template, BaseSourceArgs args = null)
        {
            base.ApplySetter(template, args);
            // Without args the setter only runs while IsInit holds.
            if (args == null && !IsInit)
            {
                return;
            }

            bool? rtnBool = GetRadioTypeReturn(template, args);
            if (rtnBool != null)
            {

                // True picks TrueValue and false picks FalseValue; when the picked value is empty
                // or null, nothing is written.
                this.Value = (bool)rtnBool ? TrueValue : FalseValue;
                if (string.IsNullOrEmpty(this.Value))
                {
                    return;
                }
                // All three callbacks given to DoCommonSetter write Property with Value by
                // reflection in the same way.
                DoCommonSetter(template,
                   (pb) =>
                   {
                       InstanceBase<ClassHelper>.Instance.SetPropertyValue(pb, this.Property, this.Value);
                   },
                   (pb) =>
                   {
                       InstanceBase<ClassHelper>.Instance.SetPropertyValue(pb, this.Property, this.Value);
                   },
                   (pb) =>
                   {
                       InstanceBase<ClassHelper>.Instance.SetPropertyValue(pb, this.Property, this.Value);
                   });
            }
            else
            {
                // A null outcome, from a non-radio condition or a missing param, is only logged
                // with the link id.
                Logger.Error(string.Format("RadioTypeParamSetterImpl Error :link id:{0}", this.LinkIndex));
            }


        }
    }

    public class RadioTypeRangeAttributeSetterImpl : RadioTypeParamSetterImpl
    {

        /// <summary>
        /// The rule applied for a true outcome; a false outcome applies the rule that
        /// SetterRuleLink gives as its opposite.
        /// </summary>
        public SetterRuleType SetType { get; set; }

        /// <summary>
        /// Holds the rule picked by the last ApplySetter call.
        /// </summary>
        private SetterRuleType tempSetType;

        public override void ApplySetter(TemplateBase template, BaseSourceArgs args = null)
        {
            if (args == null && !IsInit)
            {
                return;
            }
            var sourceCon = Config.CommonLinkItems.Find(x => x.LinkId == this.LinkIndex)
                .GetRealConditons().FirstOrDefault();
            bool? rtn = GetRadioTypeReturn(sourceCon, template, args);
            if (rtn != null)
            {
                this.Value = (bool)rtn ? TrueValue : FalseValue;
                tempSetType = (bool)rtn ? SetType : SetterRuleLink.Instance.GetOpesiteRuleType(SetType);
                // SetterRuleLink maps the picked rule to an action taking template, param and
                // value; with no action for it nothing is set, and Value is passed on even when
                // empty.
                Action<TemplateBase, ParamBase, string> CommonActionSetter = SetterRuleLink.Instance.GetProcessAction(tempSetType);
                if (CommonActionSetter != null)
                {
                    DoCommonSetter(template,
                    (pb) =>
                    {
                        CommonActionSetter(template, pb, this.Value);
                    },
                     (pb) =>
                     {
                         CommonActionSetter(template, pb, this.Value);
                     },
                     (pb) =>
                     {
                         CommonActionSetter(template, pb, this.Value);
                     });
                }
                var targetParam = template.GetParamBase(base.ParamId, false);
                var range = targetParam?.CollectionRange;
            }
        }
    }//end class RadioTypeRangeAttributeSetterImpl



    /// <summary>
    /// Reshapes the tables of block BlockId and then writes Property on the table objects
    /// themselves rather than on params.
    /// </summary>
    public class RadioTypeTableAttributeSetterImpl : RadioTypeParamSetterImpl
    {

        public bool ClearAllRows { get; set; }
        public bool ClearAllTables { get; set; }

        public bool AddSpecificRows { get; set; }
        public int AddRowNumber { get; set; }
        [DefaultValue(-1)]
        public int KeepSpecificRows { get; set; }

        /// <summary>
        /// Upper limit on the pages kept in a two-dimensional block; 0 or less leaves the page
        /// count alone.
        /// </summary>
        public int KeepSpecificTables { get; set; }

        public override void ApplySetter(TemplateBase template, BaseSourceArgs args = null)
        {
            if (args == null && !IsInit)
            {
                return;
            }
            var sourceCon = Config.CommonLinkItems.Find(x => x.LinkId == this.LinkIndex)
              .GetRealConditons().FirstOrDefault();
            bool? rtn = GetRadioTypeReturn(sourceCon, template, args);
            if (rtn != null)
            {
                this.Value = (bool)rtn ? TrueValue : FalseValue;

                // Structure changes run before the property write, so DoNormalSetter sees the
                // trimmed or cleared tables; at initialisation DoSpecificProcess returns at once
                // and only the property is set.
                DoSpecificProcess(template, args);
                DoNormalSetter(template);
            }
        }

        private void DoSpecificProcess(TemplateBase template, BaseSourceArgs args)
        {
            if (args == null)
            {
                return;
            }
            var blockData = BlockDataFactory.Instance.FindBlockData(BlockId, template, false);

            // Either flag only removes rows; the pages of a two-dimensional block stay in place.
            if (ClearAllRows || ClearAllTables)
            {
                DoClearRowsData(blockData);
            }

            if (KeepSpecificTables > 0)
            {
                if (BlockTypeBase.IsBlockTwoDimen(blockData.BlockType))
                {
                    if (blockData.Table2D != null)
                    {
                        // Example: 5 pages with KeepSpecificTables 2 keep the first 2 in a new
                        // collection that replaces the old one; 1 page with a limit of 1 is
                        // replaced by one fresh page from AddPage(false).
                        if (blockData.Table2D.TableParams.Count > KeepSpecificTables)
                        {
                            blockData.Table2D.TableParams = new System.Collections.ObjectModel.ObservableCollection<TableParam>(blockData.Table2D.TableParams.Take(KeepSpecificTables));
                        }
                        else if (KeepSpecificTables == 1)
                        {
                            blockData.Table2D.TableParams.Clear();
                            blockData.Table2D.TableParams.Add(blockData.Table2D.AddPage(false));
                        }
                    }
                }
            }

            // Same trimming for the rows of a one-dimensional block, where a fresh row is a deep
            // clone of the table's DataTemplate.
            if (KeepSpecificRows > 0)
            {
                if (BlockTypeBase.IsBlockOneDimen(blockData.BlockType))
                {
                    if (blockData.Table != null)
                    {
                        if (blockData.Table.RowParams.Count > KeepSpecificRows)
                        {
                            blockData.Table.RowParams = new System.Collections.ObjectModel.ObservableCollection<RowItemParam>(blockData.Table.RowParams.Take(KeepSpecificRows));

                        }
                        else if (KeepSpecificRows == 1)
                        {
                            blockData.Table.RowParams.Clear();
                            blockData.Table.RowParams.Add(blockData.Table.DataTemplate.DeepClone(false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A two-dimensional block has its rows cleared on every page, any other block on its
        /// single table; a missing block is ignored.
        /// </summary>
        private void DoClearRowsData(BlockData blkData)
        {
            if (blkData != null)
            {
                if (BlockTypeBase.IsBlockTwoDimen(blkData.BlockType))
                {
                    foreach (var tbParam in blkData.Table2D.TableParams)
                    {
                        tbParam.RowParams.Clear();
                    }
                }
                else
                {
                    blkData.Table.RowParams.Clear();
                }

            }
        }

        /// <summary>
        /// Only an exact TwoDimen block type writes to each page table; every other type writes to
        /// the single Table. Value is written even when it is empty.
        /// </summary>
        private void DoNormalSetter(TemplateBase template)
        {
            var blkData = BlockDataFactory.Instance.FindBlockData(BlockId, template, false);
            if (blkData != null)
            {
                if (blkData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
                {
                    foreach (var tp in blkData.Table2D.TableParams)
                    {
                        InstanceBase<ClassHelper>.Instance.SetPropertyValue(tp, this.Property, this.Value);
                    }
                }
                else
                {
                    var tpData = blkData.Table;
                    InstanceBase<ClassHelper>.Instance.SetPropertyValue(tpData, this.Property, this.Value);
                }
            }
        }
    }



    /// <summary>
    /// Evaluates the radio condition per row: at initialisation for every row of the block, and on
    /// a row event for that event's row only.
    /// </summary>
    public class RadioTypeRowSetterImpl : RadioTypeParamSetterImpl
    {
        public override bool? GetRadioTypeReturn(IConditon con, TemplateBase template, BaseSourceArgs args)
        {
            if (con is IRadioTypeCondition)
            {
                IRadioTypeCondition rtc = con as IRadioTypeCondition;
                string strVaule = string.Empty;
                if (args is IAffectedParamBase)
                {
                    strVaule = ((args as IAffectedParamBase).CurrentParamBase).Value;
                }
                else if (args is IAffectedRow)
                {
                    // A row event reads the condition's param from that row; if the row lacks it,
                    // the empty string is tested, so a radio condition gives true or false here
                    // rather than null.
                    var param = (args as IAffectedRow).CurrentRow.GetParamByParamId(con.ParamId);
                    if (param != null)
                    {
                        strVaule = param.Value;
                    }
                }
                return rtc.GetRadioType(strVaule);
            }
            return null;
        }




        public override void ApplySetter(TemplateBase template, BaseSourceArgs args = null)
        {
            // curArgs is stored before any early return, so it reflects the latest call.
            curArgs = args;
            if (args == null && !IsInit)
            {
                return;
            }
            // No args with IsInit set means initialisation, which walks all rows instead of
            // reading one value.
            if (args == null)
            {
                DoInitSetter(template);
            }
            else
            {
                var sourceCon = Config.CommonLinkItems.Find(x => x.LinkId == this.LinkIndex)
                 .GetRealConditons().FirstOrDefault();
                bool? rtn = GetRadioTypeReturn(sourceCon, template, args);
                if (rtn != null)
                {
                    this.Value = (bool)rtn ? TrueValue : FalseValue;
                    if (string.IsNullOrEmpty(this.Value))
                    {
                        return;
                    }
                    {
                        // Only row events get a write, to the param with ParamId in that row;
                        // other args with a current param still compute Value but set nothing.
                        if (args is IAffectedRow)
                        {
                            ParamBase param = (args as IAffectedRow).CurrentRow.GetParamByParamId(ParamId);
                            InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, this.Property, this.Value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the tested value from the row's param with the condition's ParamId; the caller has
        /// already checked that the condition is radio-type.
        /// </summary>
        protected bool GetRowRadioTypeReturn(IConditon con, TemplateBase template, RowItemParam rowinfo)
        {
            IRadioTypeCondition rtc = con as IRadioTypeCondition;
            string strVaule = string.Empty;
            strVaule = (rowinfo.GetParamByParamId(rtc.ParamId)).Value;
            return rtc.GetRadioType(strVaule);
        }

        protected override void DoInitSetter(TemplateBase template)
        {
            IConditon sourceCon = Config.CommonLinkItems.Find(x => x.LinkId == this.LinkIndex)
                .GetRealConditons().FirstOrDefault();
            // A non-radio first condition stops initialisation, which is what lets
            // GetRowRadioTypeReturn cast without checking.
            if (!(sourceCon is IRadioTypeCondition)) { return; }
            BlockData blkData = BlockDataFactory.Instance.FindBlockData(this.BlockId, template, false);
            if (blkData != null)
            {
                if (BlockTypeBase.IsBlockTwoDimen(blkData.BlockType))
                {
                    foreach (TableParam tp in blkData.Table2D.TableParams)
                    {
                        DoRowSetter(sourceCon, tp, template);
                    }
                }
                else
                {
                    TableParam tp = blkData.Table;
                    DoRowSetter(sourceCon, tp, template);
                }
            }
        }
        /// <summary>
        /// Each row sets its own outcome into Value before writing, so after the loop Value holds
        /// the mapping of the last row; rows mapping to an empty value are skipped.
        /// </summary>
        private void DoRowSetter(IConditon con, TableParam tp, TemplateBase template)
        {
            foreach (RowItemParam rowinfo in tp.RowParams)
            {
                ParamBase param = rowinfo.GetParamByParamId(this.ParamId);
                bool isRadio = GetRowRadioTypeReturn(con, template, rowinfo);
                this.Value = isRadio ? TrueValue : FalseValue;
                if (!string.IsNullOrEmpty(this.Value))
                {
                    InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, this.Property, this.Value);
                }
            }
        }
    }
}
