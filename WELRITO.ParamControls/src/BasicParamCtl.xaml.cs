/*
 * Builds the parameter-editing panel from a set of UI groups: each group's parameters, plus any
 * configured virtual parameters that stand in for several real ones, are ordered by their UI index
 * and turned into element controls inside ParamGroupCtl containers, which are finally placed in
 * ParamsPanel. The full constructor stores the groups, parameter list, column count and add/edit
 * mode, then calls InitParamGroup, which chooses a single-group layout or a multi-group layout. In
 * the multi-group layout, some groups become NameNumIncreaseUserControl headers whose Add and
 * Delete buttons call AddControl or remove copies, keeping a shared list of group controls and
 * every header's CurIndex in step with the panel. Copy groups are paired into one MsgCopyGroupCtl
 * through the copyCtls queue. GetHasAddCount later reads back the added copies per block.
 */
namespace WELRITO.ParamControls
{
    using WELRITO.ComplexRule;
    using WELRITO.Config;
    using WELRITO.CommonControls;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.Language;
    using WELRITO.DataManager;
    using WELRITO.ParamControls.UIPage.BasicParam;
    using DotNet.Language;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Linq;
    using DBService.DBData;

    /// <summary>
    /// BasicParamCtl.xaml 的交互逻辑
    /// </summary>
    public partial class BasicParamCtl: UserControl
    {
        private  const int BASE_INDEX = 10000;

        public Action HasLoaded { get; set; }

        public TemplateBase CurrentTemplate { get; private set; }

        public ICollection<DbUiGroup> UiGroups { get; set; }

        public int Column { get; set; }

        public List<ParamBase> CurrentUserableParams { get; set; }

        public event EventHandler<ParamElementEventArgs> ParamElementSelected;

        public bool IsAdd { get; set; }

        /// <summary>
        /// Holds at most one MsgCopyGroupCtl whose left or right half is still missing; it is
        /// dequeued and shown only once both halves are set.
        /// </summary>
        private Queue<MsgCopyGroupCtl> copyCtls = new Queue<MsgCopyGroupCtl>();

        /// <summary>
        /// Parameters with these ids are dropped from the single-group layout through IsCanShow.
        /// </summary>
        private List<int> exceptIds = new List<int>() { -11, -13, -15, -16, -38 };

        public BasicParamCtl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets only the template and leaves UiGroups null. AddControl uses an instance built this
        /// way just to call CreateParamGroupCtl, which reads CurrentTemplate.
        /// </summary>
        public BasicParamCtl(TemplateBase template)
        {
            this.InitializeComponent();
            this.CurrentTemplate = template;
        }

        public BasicParamCtl(ICollection<DbUiGroup> uiGroups, List<ParamBase> paramList, TemplateBase template,  RowItemParam bindingParam , int column = 1, bool isAdd = true, TableParam table = null)
        {
            InitializeComponent();

            // These properties must be set before InitParamGroup runs, because it reads UiGroups,
            // CurrentUserableParams, IsAdd and CurrentTemplate.
            CurrentTemplate = template;
            UiGroups = uiGroups;
            CurrentUserableParams = paramList;
            Column = column;
            IsAdd = isAdd;

            InitParamGroup(paramList, template, bindingParam, table);
        }

        /// <summary>
        /// Inserts one more copy of a repeatable group after its header. With pblist null, it is a
        /// new copy built from deep clones of the header's AllGroupParams. Otherwise it restores a
        /// saved row, and the given parameters are used as they are.
        /// </summary>
        private void AddControl( NameNumIncreaseUserControl control, TemplateBase template, int count, List<UserControl> groupCtls, List<ParamBase> pblist = null)
        {
            // A full header adds nothing, so the list and the panel stay unchanged.
            if (control.HasAddNum == control.CanAddNum)
            {
                return;
            }
            //add a ifneed group control;
            BasicParamCtl bpc = new BasicParamCtl(template);

            // The group is found by the name shown in the current language, the same name the
            // header was created with.
            var ifneedGroup = LanguageSetting.CurrentLanguage == 0 ? UiGroups.FirstOrDefault(g => g.NameCn == control.GroupName) : UiGroups.FirstOrDefault(g => g.NameEn == control.GroupName);
            if (ifneedGroup != null)
            {
                List<ParamBase> paramlist = new List<ParamBase>();
                if (pblist == null)
                {
                    //new group;
                    control.AllGroupParams.ForEach(pb =>
                    {
                        paramlist.Add(pb.DeepClone(false));
                    });
                }
                else
                {
                    //copy group 
                    pblist.ForEach( pb =>
                    {
                        paramlist.Add(pb);
                    });
                }
                // CreateParamGroupCtl may append virtual params to paramlist and sorts it in
                // place, so the list stored below is that extended, sorted list.
                ParamGroupCtl pCtrl = bpc.CreateParamGroupCtl(ifneedGroup, paramlist, "", count);
                control.HasAddNum = control.HasAddNum + 1;
                // HasAddNum is raised before inserting, so copies stack in order under the header:
                // with CurIndex 3, the first copy goes to index 4 and the second to 5.
                groupCtls.Insert(control.CurIndex + control.HasAddNum, pCtrl);
                // During initial loading the panel is filled from groupCtls at the end of
                // InitParamGroup, so only an Add click inserts straight into ParamsPanel.
                if (pblist == null)
                {
                    ParamsPanel.Children.Insert(control.CurIndex + control.HasAddNum, pCtrl);
                }

                // Every header below this one has moved down by one slot, so its CurIndex is
                // raised to keep its copies addressable.
                groupCtls.Where(ctrl => ctrl is NameNumIncreaseUserControl).ToList().ForEach(ctrl =>
                {
                    NameNumIncreaseUserControl no = (ctrl as NameNumIncreaseUserControl);
                    if (no.CurIndex > control.CurIndex) { no.CurIndex = no.CurIndex + 1; }
                });

                // Copies are keyed from 0 in the order they were added, which lets the Delete
                // handler remove the last key, HasAddNum - 1.
                control.AllGroupParamsData.Add(control.HasAddNum - 1, paramlist);
            }
            // The button states are refreshed even when no matching group was found and nothing
            // was added.
            if (control.HasAddNum == control.CanAddNum)
            {
                control.AddBtn.IsEnabled = false;
            }
    
            if (control.HasAddNum > 0)
            {
                control.DelBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Builds every group control into one local list and then swaps it into ParamsPanel. A
        /// single UiGroup uses the row's own parameters. Several groups use paramList,
        /// CurrentUserableParams or the template, and may create repeatable headers and copy pairs.
        /// </summary>
        private void InitParamGroup(List<ParamBase> paramList, TemplateBase template , RowItemParam rowItem, TableParam table = null)
        {
            // A BasicParamCtl built without groups (the template-only constructor) shows nothing.
            if (UiGroups == null)
            {
                return;
            }
            List<UserControl> groupCtls = new List<UserControl>();
            #region Configurable Group Controls
            if (UiGroups.Count == 1)
            {
                //by config group id 
                var ids = UiGroups.SelectMany(x => x.ChildParams).Select(x => x.Id);
                var usableParams = rowItem.GetParamList().Where(x => ids.Contains(x.Id)).ToList();
                List<VirtualParam> virtualParams = rowItem.GetVirtualParamList();
                // The row's virtual params are added first; they are also used below to hide the
                // real index and type parameters they wrap.
                usableParams.AddRange(virtualParams);
               
                DbUiGroup configurableGroup = UiGroups.FirstOrDefault();
                if (HasVirtualParam(configurableGroup))
                {
                    List<VirtualParam> vps = GetVirtualParams(configurableGroup,template);
                    usableParams.AddRange(vps);
                }

                // Only visible, editable parameters are kept, and the ids in exceptIds are left
                // out.
                usableParams = usableParams.Where(x => x.Visiable && x.IsAllowEdit && IsCanShow(x.Id)).ToList();
                // Parameters that serve as the IndexPb or TypePb of one of the row's virtual
                // params are removed, so they appear only through that virtual param.
                var vpWaitToRemove = usableParams.Where(x => virtualParams.Any(p=>(p.IndexPb!=null&&p.IndexPb.Id == x.Id )|| (p.TypePb!=null&&p.TypePb.Id == x.Id) ));
                usableParams= usableParams.Except(vpWaitToRemove).ToList();

                usableParams.ForEach(p =>
                {
                    if (configurableGroup.ParamsIndexDic.ContainsKey(p.Id))
                    {
                        // Parameters missing from ParamsIndexDic keep their existing UIindex for
                        // the sort below.
                        p.UIindex = configurableGroup.ParamsIndexDic[p.Id];
                    }
                });
                usableParams.Sort((m, n) => m.UIindex.CompareTo(n.UIindex));
                ParamGroupCtl groupCtl = new ParamGroupCtl();
                groupCtl.GroupName = LanguageSetting.CurrentLanguage == 0 ? configurableGroup.NameCn : configurableGroup.NameEn;
                 
                // Eight or more parameters are laid out in two columns, fewer in one: 8 gives 2
                // and 7 gives 1.
                int column = usableParams.Count >= 8 ? 2 : 1;
                groupCtl.Column = column;

                // When an image is configured for the group, the picture is shown and each element
                // is created in ContainImage mode.
                GroupImageConfig configOne = GetGroupImageConfig(configurableGroup.Id);
                if (configOne != null)
                {
                    groupCtl.ShowPicture = true;
                    groupCtl.ImageUri = configOne.Uri;
                    groupCtl.SmallImageUri = configOne.SmallUri;
                }
                List<FrameworkElement> elements = new List<FrameworkElement>();
                usableParams.ForEach(x =>
                {
                    if (configOne != null)
                    {
                        elements.Add(DataUnitControlFactory._Instance.CreateElement(x, ElementMode.ContainImage, string.Empty));
                    }
                    else
                    {
                        elements.Add(DataUnitControlFactory._Instance.CreateElement(x, ElementMode.Normal, string.Empty));
                    }
                });
                elements.ForEach(x =>
                {
                    groupCtl.ParamElements.Add(x);
                });

                groupCtls.Add(groupCtl);
            }
            #endregion

            #region Common Group Controls
            else
            {
                // In this layout the column count depends on the size of paramList, so paramList
                // must not be null here. It applies to every ordinary group that is not a copy
                // group.
                int count = paramList.Count >= 8 ? 2 : 1;
                foreach (DbUiGroup group in UiGroups)
                {
                    // Groups under pages 74 or 210 with a block other than 819 become repeatable
                    // headers and skip the normal group path through continue. A block of 819
                    // falls through to the normal path.
                    if (group.ParentPageId == 74 || group.ParentPageId == 210)
                    {
                        #region Receive/Transmit
                        if (group.BlockId != 819)
                        {
                            string groupname = LanguageSetting.CurrentLanguage == 0 ? group.NameCn : group.NameEn;
                            // CanAddNum is an integer division of the group's block MaxRow by
                            // block 819's MaxRow: 20 rows over 4 allows 5 copies, and 7 over 4
                            // allows 1.
                            int blockdataMaxrow = BlockDataFactory.Instance.FindBlockData(819, template, false).Table.MaxRow;
                            var bolock = BlockDataFactory.Instance.FindBlockData(group.BlockId, template, false);

                            NameNumIncreaseUserControl control = new NameNumIncreaseUserControl
                            {
                                BlockId = group.BlockId,
                                GroupName = groupname,
                                HasAddNum = 0,
                                CanAddNum = bolock.Table.MaxRow / blockdataMaxrow
                            };
                            //这里在外面加载，防止每次增加时，又会去读它的参数
                            control.AllGroupParams.AddRange( group.GetParamBase(CurrentTemplate));
                            // The handler captures groupCtls. That same list later becomes the
                            // panel's DataContext and Tag, so clicks keep it matched to the
                            // panel's children.
                            control.AddBtn.Click += (s, e) =>
                            {                              
                                AddControl( control, template, count, groupCtls);
                            };

                            // Delete removes only the most recently added copy, the one at
                            // CurIndex + HasAddNum.
                            control.DelBtn.Click += (s, e) =>
                            {
                                if (control.HasAddNum == 0)
                                {
                                    return;
                                }

                                // The header's template parameters are reset to their defaults
                                // with their errors cleared, so the next added copy clones clean
                                // values.
                                control.AllGroupParams.ForEach(pb =>
                                {
                                    pb.Value = pb.DefaultValue;
                                    pb.ValidationResult.ErrorType = ErrorTypeEnum.NoError;
                                });

                                // The copy is removed from groupCtls and from the panel at the
                                // same index, because both hold the same order.
                                groupCtls.RemoveAt(control.CurIndex + control.HasAddNum);
                                ParamsPanel.Children.RemoveAt(control.CurIndex + control.HasAddNum);
                                control.AllGroupParamsData.Remove(control.HasAddNum - 1);

                                control.HasAddNum = control.HasAddNum - 1;

                                // Headers below this one move up by one slot, which mirrors the
                                // shift made in AddControl.
                                groupCtls.Where(ctrl => ctrl is NameNumIncreaseUserControl).ToList().ForEach(ctrl =>
                                {
                                    NameNumIncreaseUserControl no = (ctrl as NameNumIncreaseUserControl);
                                    if (no.CurIndex > control.CurIndex) { no.CurIndex = no.CurIndex - 1; }
                                });
                     
                                if (control.HasAddNum < control.CanAddNum)
                                {
                                    control.AddBtn.IsEnabled = true;
                                }
                            
                                if (control.HasAddNum == 0)
                                {
                                    control.DelBtn.IsEnabled = false;
                                }
                            };
                            groupCtls.Add(control);
                            // CurIndex is the header's position in groupCtls, which equals its
                            // final panel index once the panel is filled in the same order.
                            control.CurIndex = groupCtls.IndexOf(control);

                            // A new row has no saved copies, so nothing is restored.
                            if (IsAdd)
                            {
                                continue;
                            }
                            else
                            {
                                // The header is looked up again by its display name in groupCtls.
                                // This gives the first header with that name.
                                UserControl usercontrol = groupCtls.FirstOrDefault(ctl => ctl is NameNumIncreaseUserControl && (ctl as NameNumIncreaseUserControl).GroupName == groupname);

                                // Maps each block id to the parameter id read from that block's
                                // rows for matching. A BlockId outside these five keys makes the
                                // lookup below throw KeyNotFoundException.
                                Dictionary<int, int> dic = new Dictionary<int, int>();
                                dic.Add(885, 5966);
                                dic.Add(886, 5969);
                                dic.Add(887, 5974);
                                dic.Add(888, 5979);
                                dic.Add(889, 5984);

                                var pb = rowItem.GetParamByParamId(4441);
                  
                                foreach (var item in bolock.Table.RowParams)
                                {
                                    var cell = item.GetParamByParamId(dic[group.BlockId]);
                                    // Each block row whose mapped cell holds the same value as
                                    // this row's parameter 4441 is restored as an added copy, in
                                    // table order, up to CanAddNum.
                                    if (cell != null && cell.Value == pb.Value )
                                    {
                                         AddControl(usercontrol as NameNumIncreaseUserControl, template, count, groupCtls, item.GetParamList());
                                    }
                                }
                            }
                            continue;
                        }
                        #endregion
                    }

                    if (group != null)
                    {
                        ICollection<ParamBase> usableParams = null;
                        // Parameters handed in through CurrentUserableParams take precedence and
                        // are narrowed to this group's child ids. Only when that list is null or
                        // empty does the group load its parameters from the current template.
                        if (CurrentUserableParams != null && CurrentUserableParams.Any())
                        {
                            var ids = group.ChildParams.Select(x => x.Id);
                            usableParams = CurrentUserableParams.Where(x => ids.Contains(x.Id)).ToList();
                        }
                        else
                        {
                            usableParams = group.GetParamBase(CurrentTemplate);
                        }
                    
                        if (usableParams != null)
                        {
                            // The shared filter decides usability here, unlike the explicit
                            // Visiable/IsAllowEdit test in the single-group path.
                            List<ParamBase> usableParamList = ParamFilter.GetUsableParamList(usableParams.ToList(),false);
                            if (HasVirtualParam(group))
                            {
                                List<VirtualParam> vps = GetVirtualParams(group,template);
                                usableParamList.AddRange(vps);
                            }
                            usableParamList.ForEach(p =>
                            {
                                if (group.ParamsIndexDic.ContainsKey(p.Id))
                                {
                                    p.UIindex = group.ParamsIndexDic[p.Id];
                                }
                            });
                            usableParamList.Sort((m, n) => m.UIindex.CompareTo(n.UIindex));
                            ParamGroupCtl groupCtl = new ParamGroupCtl();
                            groupCtl.GroupName = LanguageSetting.CurrentLanguage == 0 ? group.NameCn : group.NameEn;

                            // Copy-group halves always use one column, because each half sits
                            // beside its partner.
                            if (SpecialParamCenter.IsCopyGroup(group.GetName()))
                            {
                                groupCtl.Column = 1;
                            }
                            else
                            {
                                groupCtl.Column = count;
                            }

                            GroupImageConfig config = GetGroupImageConfig(group.Id);
                            if (config != null)
                            {
                                groupCtl.ShowPicture = true;
                                groupCtl.ImageUri = config.Uri;
                                groupCtl.SmallImageUri = config.SmallUri;
                            }
                            List<FrameworkElement> elements = new List<FrameworkElement>();
                            usableParamList.ForEach(x =>
                            {
                                if (config != null)
                                {
                                    elements.Add(DataUnitControlFactory._Instance.CreateElement(x, ElementMode.ContainImage, string.Empty));
                                }
                                else
                                {
                                    elements.Add(DataUnitControlFactory._Instance.CreateElement(x, ElementMode.Normal, string.Empty));
                                }
                            });
                            elements.ForEach(x =>
                            {
                                groupCtl.ParamElements.Add(x);
                            });


                            #region Copy Group
                            if (SpecialParamCenter.IsCopyGroup(group.GetName()))
                            {
                                // The first copy group seen creates the pair control, and the next
                                // one fills the other side of the same instance.
                                if (copyCtls.Count == 0)
                                {
                                    MsgCopyGroupCtl newCopyCtl = new MsgCopyGroupCtl(ParamsPanel, CurrentTemplate , table , rowItem , rowItem);
                                    copyCtls.Enqueue(newCopyCtl);
                                }
                                MsgCopyGroupCtl ctl = copyCtls.Peek();

                                if (SpecialParamCenter.IsLfCopyGroup(group.GetName()))
                                {
                                    ctl.SetParamGroupCtl(groupCtl,MsgCopyGroupLoc.Lf);
                                }
                                else
                                {
                                   ctl.SetParamGroupCtl(groupCtl , MsgCopyGroupLoc.Rt);
                                }

                                // The pair joins groupCtls only when it is complete, at the
                                // position of whichever half finished it. A half without a partner
                                // is never shown.
                                if (ctl.IsCompleted)
                                {
                                    copyCtls.Dequeue();
                                    groupCtls.Add(ctl);
                                }
                            }
                            else
                            {
                                groupCtls.Add(groupCtl);
                            }
                            #endregion
                        }
                    }
                }
            }
            #endregion

            // Group names are shown only when there are at least two controls and either at least
            // two ParamGroupCtl have elements, or a repeatable header or copy pair is present. For
            // example, two ParamGroupCtl where one is empty leave the names collapsed.
            if (groupCtls.Count > 1 && !(groupCtls.Count(x=>x is ParamGroupCtl && (x as ParamGroupCtl).ParamElements.Count>0) <= 1 && groupCtls.Count(x=>x is NameNumIncreaseUserControl) <= 0 && groupCtls.Count(x=>x is MsgCopyGroupCtl) <= 0))
            {

                groupCtls.ForEach(x =>
                {
                    if (x is ParamGroupCtl)
                    {
                        (x as ParamGroupCtl).ShowGroupName = Visibility.Visible;
                    }
                    else if (x is MsgCopyGroupCtl)
                    {
                        MsgCopyGroupCtl copyCtl = x as MsgCopyGroupCtl;
                        copyCtl.LfCtl.ShowGroupName = Visibility.Visible;
                        copyCtl.RtCtl.ShowGroupName = Visibility.Visible;
                    }
                });
            }
            else
            {
                groupCtls.ForEach(x =>
                {
                    if (x is ParamGroupCtl)
                    {
                        (x as ParamGroupCtl).ShowGroupName = Visibility.Collapsed;
                    }
                    else if (x is MsgCopyGroupCtl)
                    {
                        MsgCopyGroupCtl copyCtl = x as MsgCopyGroupCtl;
                        copyCtl.LfCtl.ShowGroupName = Visibility.Collapsed;
                        copyCtl.RtCtl.ShowGroupName = Visibility.Collapsed;
                    }
                });
            }


            // The panel is rebuilt from groupCtls in order, so each header's CurIndex matches its
            // index among the panel's children.
            ParamsPanel.Children.Clear();
            ParamsPanel.DataContext = groupCtls;
            ParamsPanel.Tag = groupCtls;
            groupCtls.ForEach(x =>
            {
                ParamsPanel.Children.Add(x);
            });
        }


        /// <summary>
        /// Returns, for each repeatable header in the panel, its BlockId mapped to its added copies
        /// (copy index to parameter list). Two headers with the same BlockId would make
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<int, Dictionary<int,List<ParamBase>>> GetHasAddCount() 
        {
            Dictionary<int, Dictionary<int, List<ParamBase>>> dic = new Dictionary<int, Dictionary<int, List<ParamBase>>>();
            foreach (var item in ParamsPanel.Children)
            {
                if (item != null && item is NameNumIncreaseUserControl)
                {
                    NameNumIncreaseUserControl control = item as NameNumIncreaseUserControl;
                    dic.Add(control.BlockId , control.AllGroupParamsData);
                }
            }
            return dic;
        }

        /// <summary>
        /// Builds a standalone group control and modifies the caller's list by appending virtual
        /// params and sorting it by UIindex. A column of -1 keeps ParamGroupCtl's own default. The
        /// group name comes from GetName rather than from the current-language name field.
        /// </summary>
        public ParamGroupCtl CreateParamGroupCtl(DbUiGroup group, List<ParamBase> usableParams, string filter = "",int column = -1)
        {
            ParamGroupCtl groupCtl = new ParamGroupCtl();
            groupCtl.GroupName = group.GetName();
            if (-1 != column) { groupCtl.Column = column; }
            ICollection<FrameworkElement> elements = new List<FrameworkElement>();

            if (HasVirtualParam(group))
            {
                List<VirtualParam> vps = GetVirtualParams(group,CurrentTemplate);
                usableParams.AddRange(vps);
            }

            usableParams.ForEach(p =>
            {
                if (group.ParamsIndexDic.ContainsKey(p.Id))
                {
                    p.UIindex = group.ParamsIndexDic[p.Id];
                }
            });
            usableParams.Sort((m, n) => m.UIindex.CompareTo(n.UIindex));
            // Each parameter's alias in the current language is matched case-insensitively as a
            // substring of filter. Matches are created in MarkText mode with the filter text, all
            // others in Normal mode. An empty filter marks nothing.
            usableParams.ToList().ForEach(x =>
            {
                bool matchesFilter = false;
                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                {
                    matchesFilter = !string.IsNullOrEmpty(filter) && x.AliasCn.ToLower().Contains(filter.ToLower());
                }
                else
                {
                    matchesFilter = !string.IsNullOrEmpty(filter) && x.AliasEn.ToLower().Contains(filter.ToLower());
                }
                if (!matchesFilter)
                {
                    elements.Add(DataUnitControlFactory._Instance.CreateElement(x, ElementMode.Normal, string.Empty));
                }
                else
                {
                    elements.Add(DataUnitControlFactory._Instance.CreateElement(x, ElementMode.MarkText, filter));
                }
            });

            // The image settings are applied, but the elements here are never created in
            // ContainImage mode.
            GroupImageConfig config = GetGroupImageConfig(group.Id);
            if (config != null)
            {
                groupCtl.ShowPicture = true;
                groupCtl.ImageUri = config.Uri;
                groupCtl.SmallImageUri = config.SmallUri;
            }
            elements.ToList().ForEach(x =>
            {
                groupCtl.ParamElements.Add(x);
            });

            return groupCtl;
        }

        /// <summary>
        /// Picks the enabled image config for this group and the current language. A config whose
        /// ProductTypeId equals the first character of the template's ModelNumber is preferred;
        /// otherwise the first match is used. Returns null when none exists.
        /// </summary>
        private GroupImageConfig GetGroupImageConfig(int groupId)
        {
            int languagetype = LanguageSetting.CurrentLanguage;
            var query = SerializeConfig.Instance.Config.GroupImageConfigs.Where(p => p.GroupId == groupId && p.IsEnabled && p.LanguageType == languagetype);
            if (query.Count() > 0)
            {
                // Substring(0, 1) throws on an empty ModelNumber, so a template with image configs
                // needs at least one character there. A model number starting with "A" selects
                // ProductTypeId "A".
                string ProductNote = CurrentTemplate.ModelNumber.Substring(0, 1);
                var newquery = query.Where(p => p.ProductTypeId == ProductNote);
                if (newquery.Count() > 0)
                {
                    return newquery.FirstOrDefault();
                }
                else
                {
                    return query.FirstOrDefault();
                }
            }

            return null;
        }

        /// <summary>
        /// True when at least one complex rule in the virtual-params config targets this group's
        /// id.
        /// </summary>
        private bool HasVirtualParam(DbUiGroup group)
        {
            var query = SerializeVirtualParamsConfig.Instance.Config.ComplexRuleCollection.Where(p => p.GroupId == group.Id);
            if (query.Count() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one VirtualParam per complex rule of the group and skips rules whose real
        /// parameters are all hidden. RuleType 2 shows as a combo box and 3 as a cell table. Other
        /// types keep the VirtualParam's default UI type.
        /// </summary>
        private List<VirtualParam> GetVirtualParams(DbUiGroup group,TemplateBase template)
        {
            var query = SerializeVirtualParamsConfig.Instance.Config.ComplexRuleCollection.Where(p => p.GroupId == group.Id);
            List<VirtualParam> vps = new List<VirtualParam>();
            foreach (var item in query)
            {
                VirtualParam vp = CreateVirtualParam(item , template);
                if (vp != null)
                {
                    if (item.RuleType == 2)
                    {
                        vp.SetUiType(ParamUiType.COMBOBOX);
                    }
                    else if (item.RuleType == 3)
                    {
                        vp.SetUiType(ParamUiType.CELLTABLE);
                    }
                    vps.Add(vp);
                }
            }

            return vps;
        }

        /// <summary>
        /// Builds a VirtualParam from a rule. Its real parameters are the related template params
        /// that are currently visible.
        /// </summary>
        private VirtualParam CreateVirtualParam(ComplexRule virtualConfig,TemplateBase template)
        {
            VirtualParam virtualParam = new VirtualParam();

            // Both aliases are resolved from the same language key, so the virtual param shows the
            // same text for either language.
            virtualParam.AliasCn = LanguagePackage.FindKey(virtualConfig.NameKey);
            virtualParam.AliasEn = LanguagePackage.FindKey(virtualConfig.NameKey);

            foreach (var item in virtualConfig.RelatedBlockCollection)
            {
                ParamBase pb = template.GetParamBase(item.AliasParamId, false);
                // The visibility rule depends on the CPS version. Under version 1, a parameter is
                // visible unless its Visible code is 1, 5 or 6 or it is deleted. Under any other
                // version, it is visible only for codes 0, 3 or 4 when not deleted. The template
                // parameter's Visiable is overwritten either way.
                pb.Visiable = LanguageSetting.CurrentCpsVersion == 1 ?
                    pb.Visible != 1
                    && pb.Visible != 5
                    && pb.Visible != 6
                    && !pb.IsDeleted :
                    (pb.Visible == 0
                    || pb.Visible == 3
                    || pb.Visible == 4)
                    && !pb.IsDeleted;
                if (pb.Visiable)
                {
                    // A real parameter taken into the virtual param is hidden so it appears only
                    // through it. The virtual param takes the UIindex of the last such parameter.
                    pb.Visiable = false;
                    virtualParam.RealParams.Add(pb);
                    virtualParam.UIindex = pb.UIindex;
                }
            }


            virtualParam.Id = virtualConfig.VirtualParamId;

            // A rule with no visible real parameters yields null, which GetVirtualParams skips.
            if (!virtualParam.RealParams.Any())
            {
                return null;
            }

            return virtualParam;
        }

        /// <summary>
        /// Returns false only for ids in exceptIds. All other ids may be shown.
        /// </summary>
        private  bool IsCanShow(int paramId)
        {
            if (exceptIds.Contains(paramId))
            {
                return false;
            }

            return true;
        }
    }
}
