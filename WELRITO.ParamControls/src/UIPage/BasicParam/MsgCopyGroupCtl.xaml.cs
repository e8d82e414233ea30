/*
 * Places two parameter group panels side by side, in RxContainer and TxContainer, and offers a
 * button that copies values from a source row to a row. CreateParamGroupCtl builds a group panel
 * from parameters, including virtual parameters built from config rules. The parameters are
 * ordered by UI index and marked where the alias matches a filter. SetParamGroupCtl then puts the
 * panel on the left or right side. The copy button runs the "CopyValue" link rule, applies each
 * result to the container, and is enabled only for rows of certain blocks whose flag parameter is
 * "0".
 */
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataBaseService;
using WELRITO.ParamControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data;
using DBService.DBData;
using DBService;

namespace WELRITO.ParamControls.UIPage.BasicParam
{
    /// <summary>
    /// MsgCopyGroupCtl.xaml 的交互逻辑
    /// </summary>
    public partial class MsgCopyGroupCtl : UserControl
    {
        public MsgCopyGroupCtl()
        {
            InitializeComponent();
        }

        public MsgCopyGroupCtl(Panel container, TemplateBase template, TableParam tableParam = null, RowItemParam rowItem = null, RowItemParam sourceItem=null)
        {
            InitializeComponent();
            CurrentTemplate = template;
            CurrentTable = tableParam;
            CurrentRowItem = rowItem;
            Container = container;
            LfCtl = null;
            RtCtl = null;

            // Exceptions from the link rule or the update are logged and swallowed, so a failed
            // copy leaves the page running.
            this.copyBtn.Click += (s, e) =>
            {
                try
                {
                    var results =
                    ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate,
                        new RowChangedArgs(tableParam, rowItem, sourceItem, "CopyValue"));
                    // Each result's affected parameters are refreshed across Container, not only
                    // the row passed in.
                    if (results != null && results.Count > 0)
                        results.ForEach(x =>
                            LinkRelationHelper.ApplyLinkRelationUpdates(Container, CurrentTemplate,
                                x.AffectedParamBases.ToArray()));
                }
                catch (Exception exception)
                {
                    LogBuilder.Logger.Error($"Channel Message Copy Error:{exception}");
                }
            };
            SetCopyBtnVisiable();
        }

        /// <summary>
        /// Adds virtual parameters to the caller's list and changes their UIindex and order in
        /// place. A column of -1 keeps the panel's default column count.
        /// </summary>
        public ParamGroupCtl CreateParamGroupCtl(DbUiGroup group, List<ParamBase> usableParams,string filter="",int column=-1)
        {
            ParamGroupCtl groupCtl = new ParamGroupCtl();
            groupCtl.GroupName = group.GetName();
            if (column != -1) groupCtl.Column = column;
            ICollection<FrameworkElement> elements = new List<FrameworkElement>();
            if (HasVirtualParam(group))
            {
                List<VirtualParam> virtualParams = GetVirtualParams(group, CurrentTemplate);
                usableParams.AddRange(virtualParams);
            }

  
            // Parameters absent from the group's index dictionary keep their existing UIindex.
            usableParams.ForEach(p =>
            {
                if (group.ParamsIndexDic.ContainsKey(p.Id))
                {
                    p.UIindex = group.ParamsIndexDic[p.Id];
                }
            });
            usableParams.Sort((m, n) =>
            {
                return m.UIindex.CompareTo(n.UIindex);
            });


            usableParams.ToList().ForEach(x =>
            {
                bool result = false;
                // A Chinese UI matches against AliasCn and any other language against AliasEn,
                // both case-insensitive. With filter "vol", an alias "Volume" gets MarkText mode,
                // and an empty filter gives Normal for every parameter.
                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                {
                    result = !string.IsNullOrEmpty(filter) && x.AliasCn.ToLower().Contains(filter.ToLower());
                }
                else
                {
                    result = !string.IsNullOrEmpty(filter) && x.AliasEn.ToLower().Contains(filter.ToLower());
                }
                if (!result)
                    elements.Add(DataUnitControlFactory._Instance.CreateElement(x, ElementMode.Normal));
                else
                    elements.Add(DataUnitControlFactory._Instance.CreateElement(x, ElementMode.MarkText, filter));
            });
            // A group without an image config shows no picture.
            GroupImageConfig imageConfig = GetGroupImageConfig(group.Id);
            if (imageConfig != null)
            {
                groupCtl.ShowPicture = true;
                groupCtl.ImageUri = imageConfig.Uri;
                groupCtl.SmallImageUri = imageConfig.SmallUri;
            }
            elements.ToList().ForEach(x =>groupCtl.ParamElements.Add(x));

            return groupCtl;
        }

        public TemplateBase CurrentTemplate { get; private set; }

        public TableParam CurrentTable { get; private set; }

        public RowItemParam CurrentRowItem { get; private set; }

        public ParamGroupCtl LfCtl { get; private set; }
        public ParamGroupCtl RtCtl { get; private set; }

        public Panel Container { get; private set; }

        private void SetCopyBtnVisiable()
        {
            // A null row, or a row outside blocks 1 and 4, leaves the button as the XAML defines
            // it.
            if (CurrentRowItem == null || (CurrentRowItem.BlockID != 1 && CurrentRowItem.BlockID != 4))
                return;
            // Block 4 reads parameter 5161 and block 1 reads 5160. The button is enabled only when
            // that value is exactly "0", and a missing parameter leaves it unchanged.
            int id = 5161;
            if (CurrentRowItem.BlockID == 1) id = 5160;
            var v = CurrentRowItem.GetParamByParamId(id);
            if (v != null)
            {
                this.copyBtn.IsEnabled = v.Value == "0";
            }
        }

        /// <summary>
        /// True once SetParamGroupCtl has placed panels on both sides.
        /// </summary>
        public bool IsCompleted { get { return RtCtl != null && LfCtl != null; } }

        private bool HasVirtualParam(DbUiGroup group)
        {
            if (
                SerializeVirtualParamsConfig.Instance.Config.ComplexRuleCollection.Count(
                    p => p.GroupId == group.Id) > 0)
                return true;
            return false;
        }

        /// <summary>
        /// RuleType 2 and 3 pick special UI types, and other rule types keep the virtual
        /// parameter's default. Rules with no visible real parameter are dropped.
        /// </summary>
        private List<VirtualParam> GetVirtualParams(DbUiGroup group, TemplateBase template)
        {
            IEnumerable<WELRITO.Config.ComplexRule> rules =
                SerializeVirtualParamsConfig.Instance.Config.ComplexRuleCollection.Where(
                    p => p.GroupId == group.Id);
            List<VirtualParam> virParams = new List<VirtualParam>();
            foreach (WELRITO.Config.ComplexRule config in rules)
            {
                VirtualParam virParam = CreateVirtualParam(config, template);
                if (virParam != null)
                {
                    if (config.RuleType == 2)
                        virParam.SetUiType(ParamUiType.DynamicSetMultiFilter);
                    else if (config.RuleType == 3)
                        virParam.SetUiType(ParamUiType.PhoneLockSetting);
                    virParams.Add(virParam);
                }
            }
            return virParams;
        }
        

        /// <summary>
        /// Filters by group, enabled flag and current language, then prefers a config whose
        /// ProductTypeId equals the first character of ModelNumber, such as "A" for a model
        /// starting with A. Otherwise it takes the first match, and returns null when nothing
        /// matches.
        /// </summary>
        private GroupImageConfig GetGroupImageConfig(int groupId)
        {
            int languagetype = LanguageSetting.CurrentLanguage;
            var results =SerializeConfig.Instance.Config.GroupImageConfigs.Where(
                    p => p.GroupId == groupId && p.IsEnabled && p.LanguageType == languagetype);
            if (results.Count() > 0)
            {
                string ProductNote = CurrentTemplate.ModelNumber.Substring(0, 1);

                var result = results.Where(p => p.ProductTypeId == ProductNote);
                if (result.Count() > 0)
                    return result.FirstOrDefault();
                return results.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Both aliases take the same translated name. Returns null when no related parameter is
        /// visible.
        /// </summary>
        private VirtualParam CreateVirtualParam(WELRITO.Config.ComplexRule virtualConfig, TemplateBase template)
        {
            VirtualParam p = new VirtualParam();
            p.AliasCn = LanguagePackage.FindKey(virtualConfig.NameKey);
            p.AliasEn = LanguagePackage.FindKey(virtualConfig.NameKey);
            foreach (RelatedBlock block in virtualConfig.RelatedBlockCollection)
            {
                ParamBase param = template.GetParamBase(block.AliasParamId);
                // With CPS version 1, a parameter is shown unless its Visible code is 1, 5 or 6.
                // Otherwise only codes 0, 3 and 4 are shown, and deleted parameters never are.
                param.Visiable = LanguageSetting.CurrentCpsVersion == 1 ? (param.Visible != 1 && param.Visible != 5 && param.Visible != 6 && !param.IsDeleted) : ((param.Visible == 0 || param.Visible == 3 || param.Visible == 4) && !param.IsDeleted);
                if (param.Visiable)
                {
                    // Visible real parameters are hidden and kept in RealParams, so they appear
                    // only through the virtual parameter. The virtual UIindex ends as that of the
                    // last one added.
                    param.Visiable = false;
                    p.RealParams.Add(param);
                    p.UIindex = param.UIindex;
                }
            }
            p.Id = virtualConfig.VirtualParamId;

            if (!p.RealParams.Any()) return null;
            return p;
        }

        public void SetParamGroupCtl(ParamGroupCtl ctl, MsgCopyGroupLoc groupName)
        {
            // Lf goes to RxContainer and LfCtl, and any other location goes to TxContainer and
            // RtCtl. A second call for the same side adds another panel but replaces the property.
            if (groupName == MsgCopyGroupLoc.Lf)
            {
                this.RxContainer.Children.Add(ctl);
                this.LfCtl = ctl;
            }
            else
            {
                this.TxContainer.Children.Add(ctl);
                this.RtCtl = ctl;
            }
        }
    }
}
