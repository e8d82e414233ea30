/*
 * Rebuilds parameter and table controls in a WPF panel after link rules change parameter values,
 * by swapping each stale control for a freshly built one in the same place. Affected parameters
 * arrive as an array. ApplyLinkRelationUpdates queues both update passes on the dispatcher: single
 * parameters are replaced inside their parent Grid, and tables are replaced as direct children of
 * the container. The table pass runs only when a template is supplied, because rebuilding a table
 * needs the template. Failures inside either pass are logged and not rethrown.
 * TryApplytTemplateLink is separate: it asks the link service to adjust every ParamStore of a
 * template.
 */
using WELRITO.Data.BusinessData;
using DBService.DBData;
using WELRITO.Link;
using WELRITO.Link.Services;
using System;
using WELRITO.ParamControls.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    public class LinkRelationHelper
    {
        /// <summary>
        /// Entry point for change events when the panel's DataContext decides what is affected. It
        /// passes a null template, so UpdatLinkAffectedTablesUI returns at once and only single
        /// parameter controls are redrawn.
        /// </summary>
        public static void HandleLinkRelationAppliedParamChanges(Panel container, AppliedParamChangesEventArgs e, Func<object, ICollection<ParamBase>, ICollection<ParamBase>> getAffectedUiDataContexts)
        {
            var args = e;
            if (args == null || args.AffectedParams == null || args.AffectedParams.Count == 0)
            {
                return;
            }
            ICollection<ParamBase> affectedUiDataContexts = null;
            // Invoke is synchronous, so DataContext is read on the UI thread and
            // affectedUiDataContexts is set before the null check below runs.
            Application.Current.Dispatcher.Invoke((System.Action)(() =>
            {
                affectedUiDataContexts = getAffectedUiDataContexts((container).DataContext, args.AffectedParams);
            }));
            if (affectedUiDataContexts == null)
            {
                return;
            }
           
            ApplyLinkRelationUpdates(container, null, affectedUiDataContexts.ToArray());
        }
        
        /// <summary>
        /// 处理联动，更新UI， 必须在Dispatcher中执行
        /// </summary>
        /// <param name="container">模型文件容器（模型库、车型编辑器）</param>
        /// <param name="template">模型属性</param>
        /// <param name="affectedDatas">受影响的参数集合</param>
        public static void ApplyLinkRelationUpdates(Panel container, TemplateBase template, params ParamBase[] affectedDatas)
        {
            if (container == null || affectedDatas == null || affectedDatas.Length == 0)
            {
                return;
            }

            // BeginInvoke only queues the work, so this method returns before the UI changes.
            // Parameters are redrawn before tables within the same dispatcher job.
            Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
              {
                  UpdatLinkAffectedParamsUI(container, template, affectedDatas);
                  UpdatLinkAffectedTablesUI(container, template, affectedDatas);
              }));
        }
        /// <summary>
        /// 更新参数显示
        /// </summary>
        /// <param name="container"></param>
        /// <param name="affectedDatas"></param>
        private static void UpdatLinkAffectedParamsUI(Panel container, TemplateBase template, params ParamBase[] affectedDatas)
        {
            // Nothing is done when every entry is null.
            if (affectedDatas.FirstOrDefault(x => x != null) == null)
                return;
            try
            {
                // Matches a non-Grid element whose Tag is either a VirtualParam, or a ParamBase
                // with the same Id and the same UniqueId as one of the affected entries.
                Predicate<FrameworkElement> findfun = new Predicate<FrameworkElement>(tb => (tb.Tag is ParamBase && affectedDatas.FirstOrDefault(x => x.Id == (tb.Tag as ParamBase).Id) != null
                              && affectedDatas.FirstOrDefault(x => x.Id == (tb.Tag as ParamBase).Id).UniqueId == (tb.Tag as ParamBase).UniqueId
                              || tb.Tag is VirtualParam)
                              && !(tb is Grid));
                List<FrameworkElement> visuals = new List<FrameworkElement>();
              
                    // Searches only inside recognised child controls. Group controls and the two
                    // sides of a copy group add their matches to the list.
                    foreach (var elechild in container.Children)
                    {
                        if (elechild is ParamGroupCtl)
                        {
                            foreach (FrameworkElement pele in (elechild as ParamGroupCtl).ParamElements)
                            {
                                List<FrameworkElement> childs = pele.FindVisualChilds<FrameworkElement>(findfun);
                                visuals.AddRange(childs);
                            }
                            continue;
                        }

                        if (elechild is BasicParamCtl)
                        {
                            // A BasicParamCtl child makes the list the result of one search over
                            // the whole container, in place of the matches gathered so far.
                            visuals = container.FindVisualChilds<FrameworkElement>(findfun);

                        }
                        else if (elechild is WELRITO.ParamControls.UIPage.BasicParam.MsgCopyGroupCtl)
                        {
                            var PS = (elechild as WELRITO.ParamControls.UIPage.BasicParam.MsgCopyGroupCtl);
                            foreach (FrameworkElement pele in PS.LfCtl.ParamElements)
                            {
                                List<FrameworkElement> childs = pele.FindVisualChilds<FrameworkElement>(findfun);
                                visuals.AddRange(childs);
                            }
                            foreach (FrameworkElement pele in PS.RtCtl.ParamElements)
                            {
                                List<FrameworkElement> childs = pele.FindVisualChilds<FrameworkElement>(findfun);
                                visuals.AddRange(childs);
                            }
                        }
                    }

                    if (visuals == null || !visuals.Any())
                    {
                        return;
                    }

                    for (var i = 0; i < visuals.Count; i++)
                    {
                        var ele = visuals[i];
                        // The predicate above guarantees the Tag is a VirtualParam or a ParamBase,
                        // so tag is set.
                        var tag = ele.Tag is VirtualParam ? ele.Tag as VirtualParam : ele.Tag as ParamBase;
                        
                        var uniqueId = tag.Id;
                        // Looks up the affected entry by Id; for an element that represents a
                        // virtual holder this is usually null.
                        var param = affectedDatas.FirstOrDefault(a => a.Id == uniqueId);

                        #region Virtual Holder
                        if (tag is VirtualParam)
                        {
                            // A coordinate holder stands for several real parameters and is
                            // redrawn when at least one of them is affected. For example, with
                            // real Ids {a,b,c} and affected {b}, Except leaves {a,c}, and 3 - 2 =
                            // 1 > 0, so the holder itself becomes the param to render. Other
                            // virtual holders keep the lookup result.
                            if (tag.UiType == ParamUiType.CoordinateGroup || tag.UiType == ParamUiType.Coordinate)
                            {
                                var vp = tag as VirtualParam;
                                var realIds = vp.RealParams.Select(p => p.Id);
                                var affectedIds = affectedDatas.Select(p => p.Id);
                                if ((realIds.Count() - realIds.Except(affectedIds).Count()) > 0)
                                    param = tag;
                                else
                                    continue;
                            }
                        }

                        #endregion

                        // Tables are skipped here; UpdatLinkAffectedTablesUI rebuilds them.
                        if (param is Table2dParam || param is TableParam)
                        {
                            continue;
                        }
                        // The owning cell is the nearest ancestor Grid tagged with the same Id.
                        // Elements outside such a Grid are left as they are.
                        Predicate<FrameworkElement> findgridele = new Predicate<FrameworkElement>(tb => tb.Tag is ParamBase && ((tb.Tag as ParamBase).Id == tag.Id) && tb is Grid);
                        Grid grid = ele.GetFatherContorl<Grid>(findgridele);
                        if (grid == null)
                            continue;

                        DataUnitControlFactory.AttachDependencyProperty(grid, param);
                        //替换
                        var index = grid.Children.IndexOf(ele);
                        // Builds a replacement for the current param value in single-element mode.
                        // Copying the Grid row and column keeps it in the cell of the old element.
                        FrameworkElement newele = DataUnitControlFactory._Instance.CreateElement(param, ElementMode.SingleElement, "");
                        if (grid != null)
                        {
                            newele.SetValue(Grid.ColumnProperty, ele.GetValue(Grid.ColumnProperty));
                            newele.SetValue(Grid.RowProperty, ele.GetValue(Grid.RowProperty));
                        }
                        // If the element is not a direct child of that Grid, the method returns
                        // and later elements in the list are not processed.
                        if (index < 0)
                            return;

                        // Removing and then inserting at the saved index keeps the sibling order
                        // of the Grid.
                        grid.Children.Remove(ele);
                        grid.Children.Insert(index, newele);
                    }


            }
             catch (Exception e)
             {
                 DotNet.Log4Net.LogBuilder.Logger.Error("UpdatLinkAffectedParamsUI:" + e.Message + e.StackTrace);
             }
        }
        /// <summary>
        /// Replaces whole table groups that are direct children of the container. It needs a
        /// template, and it does nothing unless a TableParam or Table2dParam is among the affected
        /// entries.
        /// </summary>
        private static void UpdatLinkAffectedTablesUI(Panel container, TemplateBase template, params ParamBase[] affectedDatas)
        {
            if (template == null)
            {
                return;
            }
            if (affectedDatas.FirstOrDefault(x => x is Table2dParam || x is TableParam) == null)
                return;
            try
            {
                // Children are matched by UniqueId against their Tag. Because of this filter, the
                // First call below always finds its entry.
                var unqKeyIds = affectedDatas.Select(a => a.UniqueId).ToList();
                var elesToUpdate = (from ele in container.Children.Cast<FrameworkElement>()
                                    where ele.Tag is ParamBase
                                    select new { ele = ele, dataContext = ele.Tag as ParamBase }).Where(a => unqKeyIds.Contains(a.dataContext.UniqueId)).Select(a => new { Element = a.ele, UniqueId = a.dataContext.UniqueId }).ToArray();

                if (elesToUpdate == null || elesToUpdate.Length == 0)
                {
                    return;
                }
                for (var i = 0; i < elesToUpdate.Length; i++)
                {
                    var ele = elesToUpdate[i].Element;
                    var uniqueId = elesToUpdate[i].UniqueId;
                    var param = affectedDatas.First(a => a.UniqueId == uniqueId);
                    var index = container.Children.IndexOf(ele);
                    FrameworkElement newele = null;
                    if (param is Table2dParam)
                    {
                        // The old group's DataContext is searched for the existing 2D table
                        // control, and its current UI group is reused to build the new table.
                        var paramctl = (ele.DataContext as ParamGroupCtl).ParamElements.FirstOrDefault(e => e is Table2dParamCtl);
                        if (paramctl != null)
                        {
                            DbUiGroup uigroup = (paramctl as Table2dParamCtl).CurrentDbUiGroup;
                            FrameworkElement tableele = DataUnitControlFactory._Instance.CreateElementTable2d(template, uigroup);
                            newele = new ParamGroupCtl
                            {
                                ParamElements = { tableele },
                                GroupName = (ele as ParamGroupCtl).GroupName,
                                GroupId = (ele as ParamGroupCtl).GroupId,
                                Tag = tableele.Tag
                            };

                            // Carries the selected tab over to the new control. FindIndex gives -1
                            // when no tab is selected, and index 0 leaves the new control's own
                            // selection unchanged.
                            var tableindex =
                                (paramctl as Table2dParamCtl).tbParam.Items.OfType<TabItem>().ToList().FindIndex(a => a.IsSelected.Equals(true));
                            if (tableindex > 0)
                                (tableele as Table2dParamCtl).tbParam.SelectedIndex = tableindex;
                        }
                    }
                    else if (param is TableParam)
                    {
                        // A plain table is rebuilt from the old control's current UI group and
                        // wrapped in a new group that keeps the old name, id and the new element's
                        // Tag.
                        var paramctl =
                            (ele.DataContext as ParamGroupCtl).ParamElements.FirstOrDefault(e => e is TableParamCtl);
                        if (paramctl != null)
                        {
                            DbUiGroup uigroup = (paramctl as TableParamCtl).CurrentUiGroup;
                            newele = DataUnitControlFactory._Instance.CreateElement(template, uigroup);
                            newele = new ParamGroupCtl
                            {
                                ParamElements = { newele },
                                GroupName = (ele as ParamGroupCtl).GroupName,
                                GroupId = (ele as ParamGroupCtl).GroupId,
                                Tag = newele.Tag
                            };
                        }
                    }
                    else
                    {
                        // Any other parameter becomes a normal-mode element.
                        newele = DataUnitControlFactory._Instance.CreateElement(param, ElementMode.Normal, "");
                    }

                    // If no replacement could be built, the method returns and the remaining
                    // elements keep their old controls.
                    if (newele == null)
                    {
                        return;
                    }

                    if (container is Grid)
                    {
                        newele.SetValue(Grid.ColumnProperty, ele.GetValue(Grid.ColumnProperty));
                        newele.SetValue(Grid.RowProperty, ele.GetValue(Grid.RowProperty));
                    }



                    // Removing and then inserting at the saved index keeps the container's order.
                    // After that, the first child's group name is made visible.
                    container.Children.Remove(ele);
                    container.Children.Insert(index, newele);
                    (container.Children[0] as ParamGroupCtl).ShowGroupName = Visibility.Visible;

                }
            }
             catch (Exception e)
             {
                 DotNet.Log4Net.LogBuilder.Logger.Error("UpdatLinkAffectedTablesUI:" + e.Message + e.StackTrace);
             }


        }

        /// <summary>
        /// 试探模型联动
        /// </summary>
        /// <param name="template"></param>
        public static void TryApplytTemplateLink(TemplateBase template)
        {
            if (template == null || template.ParamStores == null || template.ParamStores.Count <= 0)
                return;

            foreach (var ps in template.ParamStores)
            {
                LinkService.Instance.TryAdjustParamStore(template, ps);
            }
        }


    }

}
