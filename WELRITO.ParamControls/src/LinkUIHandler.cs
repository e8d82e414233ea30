/*
 * Connects one parameter panel and its template to the link service in both directions. A user
 * edit to a parameter is sent to the service so linked values are recalculated. The service's
 * applied-changes event then brings the panel's affected controls up to date through LinkUIHelper
 * and LinkRelationHelper. Both subscriptions are made in the constructor and removed in Dispose,
 * so ParamPanel and Template must be set before events arrive, or they are ignored.
 */
using WELRITO.Data.BusinessData;
using DBService.DBData;
using WELRITO.Link;
using WELRITO.Link.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    public class LinkUIHandler : IDisposable
    {
        /// <summary>
        /// 获取UI面板
        /// </summary>
        public Panel ParamPanel { get; set; }

        public TemplateBase Template { get; set; }

        /// <summary>
        /// 是否包含重置功能
        /// </summary>
        public bool IsContainsResetFunction { get; set; }

        /// <summary>
        /// Subscribing to the singleton service keeps this instance reachable until Dispose removes
        /// the handler.
        /// </summary>
        public LinkUIHandler()
        {
            LinkService.Instance.AppliedParamChangesHandler += HandleLinkRelationAppliedParamChanges;
            // The value-changed handler is a single static slot. The most recently created
            // instance receives every change, and only that instance's Dispose clears it.
            ParamBase.ParamBaseChangedValueHandler = HandleParamBaseValueChanged;
        }


        /// <summary>
        /// Sends the changed parameter to the link service. If that throws, the error is logged,
        /// the parameter's value is restored from a clone of the old value, and only that
        /// parameter's control is queued for redraw.
        /// </summary>
        protected void HandleParamBaseValueChanged(ParamValueChangedEventArgs args)
        {
            if (Template == null)
            {
                return;
            }

            try
            {
                LinkService.Instance.ApplyTemplateParamBaseChanges(Template, new ParamBase[] { args.Param });
            }
            catch (Exception e)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("HandleParamBaseValueChanged Error :{0}", e.Message));

                //恢复点击前状态。
                args.Param.CurrentObject = args.OldValue.Clone() as CommonObject;

                //尝试联动
                LinkRelationHelper.ApplyLinkRelationUpdates(ParamPanel, Template, args.Param);
            }
        }

        /// <summary>
        /// 处理联动，更新UI， 必须在Dispatcher中执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleLinkRelationAppliedParamChanges(object sender, EventArgs e)
        {
            if (ParamPanel == null)
            {
                return;
            }

            // Events that are not AppliedParamChangesEventArgs, or that carry no affected
            // parameters, are dropped. Processing also stops when TryHandle returns false.
            var args = e as AppliedParamChangesEventArgs;
            if (args == null || args.AffectedParams == null || args.AffectedParams.Count == 0)
            {
                return;
            }

            if (!args.TryHandle())
                return;


            // The affected data contexts are taken from Template and not from the panel's
            // DataContext. The redraw is therefore queued with a template, so table updates can
            // run.
            LinkUIHelper.HandleLinkRelationAppliedTemplateParamChanges(Template, ParamPanel, args, GetAffectedUiDataContexts);
        }

        #region 获取收影响的UI

        /// <summary>
        /// 从模型获取受影响的UI数据源
        /// </summary>
        /// <param name="template"></param>
        /// <param name="affectedParams"></param>
        /// <returns></returns>
        private static ICollection<ParamBase> GetAffectedTemplateUiDataContextsFromTemplate(TemplateBase template, ICollection<ParamBase> affectedParams)
        {
            if (template == null || affectedParams == null || template.ParamStores == null || template.ParamStores.Count <= 0)
            {
                return null;
            }
            List<ParamBase> outpara = new List<ParamBase>();
            ICollection<ParamBase> resultTemp = null;
            foreach (var pss in template.ParamStores)
            {
                resultTemp = GetAffectedUiDataContextsFromParamStore(pss, affectedParams);
                if (resultTemp != null || outpara.Any())
                    outpara.AddRange(resultTemp);
            }

            return outpara;
        }

        /// <summary>
        /// Collects every parameter, table and 2D table of the store's product files that matches
        /// an affected UniqueId. A table also counts when only one of its row parameters or
        /// attached data is affected. The table itself is then returned, so the whole table is
        /// rebuilt.
        /// </summary>
        private static ICollection<ParamBase> GetAffectedUiDataContextsFromParamStore(ParamStore pss, ICollection<ParamBase> affectedParams)
        {
            if (pss == null || affectedParams == null)
            {
                return null;
            }
            var affectedUniqueIds = affectedParams.Select(a => a.UniqueId).ToList();
            List<ParamBase> affectedParamBases = new List<ParamBase>();
            foreach (var pf in pss.ProductFiles)
            {
                if (pf.Params != null && pf.Params.Count > 0)
                {
                    affectedParamBases.AddRange(pf.Params.Where(a => affectedUniqueIds.Contains(a.UniqueId)));
                }

                if (pf.Tables != null)
                {
                    foreach (var t in pf.Tables)
                    {
                        if (!affectedUniqueIds.Contains(t.UniqueId))
                        {
                            if (!GetParamBasesFromTable(t).Any(a => affectedUniqueIds.Contains(a.UniqueId)))
                            {
                                continue;
                            }
                        }
                        affectedParamBases.Add(t);
                    }
                }

                if (pf.Table2D != null)
                {
                    if (!affectedUniqueIds.Contains(pf.Table2D.UniqueId))
                    {
                        if (!pf.Table2D.TableParams.SelectMany(a => GetParamBasesFromTable(a)).Any(a => affectedUniqueIds.Contains(a.UniqueId)))
                        {
                            // Skips adding the 2D table when neither it nor any parameter in its
                            // tables is affected.
                            continue;
                        }
                    }
                    affectedParamBases.Add(pf.Table2D);
                }
            }

            return affectedParamBases;
        }
        /// <summary>
        /// Chooses the lookup by the type of the data context. Any other type gives an empty list,
        /// and ApplyLinkRelationUpdates returns early on an empty array.
        /// </summary>
        protected static ICollection<ParamBase> GetAffectedUiDataContexts(object datacontext, ICollection<ParamBase> affectedParams)
        {
            if (datacontext is ParamStore)
            {
                return GetAffectedUiDataContextsFromParamStore((ParamStore)datacontext, affectedParams);
            }
            else if (datacontext is TemplateBase)
            {
                return GetAffectedTemplateUiDataContextsFromTemplate((TemplateBase)datacontext, affectedParams);
            }

            return new List<ParamBase>();
        }

        /// <summary>
        /// Union removes duplicates, so a parameter that is both in a row and in the attached data
        /// is listed once.
        /// </summary>
        protected static IEnumerable<ParamBase> GetParamBasesFromTable(TableParam table)
        {
            return table.RowParams.SelectMany(a => a.GetParamList()).Union(table.AttachedData);
        }

        #endregion


        public void Dispose()
        {
            // Clears the static slot only while it still points at this instance.
            if (ParamBase.ParamBaseChangedValueHandler != null && ReferenceEquals(ParamBase.ParamBaseChangedValueHandler.Target, this))
                ParamBase.ParamBaseChangedValueHandler = null;
            // Unsubscribes from the service event; after this the instance gets no further
            // applied-change notifications.
            LinkService.Instance.AppliedParamChangesHandler -= HandleLinkRelationAppliedParamChanges;
        }
    }
}
