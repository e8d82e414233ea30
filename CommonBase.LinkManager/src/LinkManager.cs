/*
 * Runs linkage rules (ILink) supplied by plug-ins against a template and reports which parameters
 * and blocks they touched. LinkManager loads its links from the LinkPlugManager singleton, whose
 * import list is filled when PlugCollector loads plug-ins into it. With no source, TryAppliedLink
 * runs the links flagged for init. With a source, it selects links by unique code, applies them,
 * and feeds each resulting arg back in as a new source. The args it gathers are then merged into
 * one LinkAffectedCollection through the helper extension. Failures are logged and swallowed, per
 * link or per call.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;
using WELRITO.PlugFrame;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonBase.LinkManager
{
    /// <summary>
    /// 联动管理器
    /// </summary>
    public class LinkManager : InstanceBase<LinkManager>
    {
        /// <summary>
        /// 联动实例集合
        /// </summary>
        private List<ILink> _links = new List<ILink>();

        public LinkManager()
        {
            LoadAllLinks();
        }

        /// <summary>
        /// 联动执行
        /// </summary>
        /// <param name="template">当前模板</param>
        /// <param name="args">变化来源，为空时执行初始化联动</param>
        /// <returns>影响到的模型元素集合</returns>
        public IList<LinkAffectedCollection> TryAppliedLink(TemplateBase template,
            BaseSourceArgs args)
        {
            // A null template or any exception yields this empty list, so callers see "nothing
            // affected" in both cases.
            var result = new List<LinkAffectedCollection>();
            try
            {
                if (template == null) { return result; }
                // 联动首次加载时，会调用相关初始化动作
                if (args == null)
                {
                    // The init path returns TryAppliedInitLink's list, which that method never
                    // fills.
                    return TryAppliedInitLink(template);
                }
                // 查看具体的联动逻辑实现
                var collection = new LinkAffectedCollection();
                // Every arg reached directly or through chained links is merged into this single
                // collection.
                AppliedLink(template, args).SourceToLinkAffected(collection, template);
                result.Add(collection);
            }
            catch (Exception exc)
            {
                Logger.ErrorFormat("LinkManager TryAppliedLink error", exc);
            }
            return result;
        }

        /// <summary>
        /// 应用联动
        /// </summary>
        private ICollection<BaseSourceArgs> AppliedLink(TemplateBase template, BaseSourceArgs args)
        {
            var affectedArgs = new List<BaseSourceArgs>();
            var links = MappingLink(_links, args);
            foreach (var link in links)
            {
                try
                {
                    // MappingLink only picks candidates by code, and CanTrigger then lets each
                    // link reject the source on the template's state.
                    if (!link.CanTrigger(template, args)) { continue; }
                    // Execute
                    var resultArgs = link.ApplyLink(template, args);
                    if (resultArgs != null)
                    {
                        // Results of a link with LinkId 0 are appended as they are, duplicates
                        // included. Results of every other link are merged only when their
                        // UniqueCode is new.
                        if (link.LinkId == 0)
                        {
                            affectedArgs.AddRange(resultArgs);
                        }
                        else
                        {
                            CaclAffectedParam(affectedArgs, resultArgs);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // A failing link is logged and the remaining links still run.
                    Logger.ErrorFormat("LinkManager TryAppliedInitLink error", exc);
                }
            }

            // 子关联触发
            if (affectedArgs.Any())
            {
                var subAffectedArgs = new List<BaseSourceArgs>();
                // Each affected arg is fed back as a new source. The recursion ends on args for
                // which no matching link returns anything.
                affectedArgs.ForEach(affected =>
                {
                    // 根据受影响的对象，进一步向后延伸，看是否还存在受影响对象
                    var subArgs = AppliedLink(template, affected);
                    CaclAffectedParam(subAffectedArgs, subArgs);
                });
                if (subAffectedArgs.Any())
                {
                    // Only new codes are added. Example: affectedArgs holds A and subAffectedArgs
                    // holds A and B, so only B is appended.
                    CaclAffectedParam(affectedArgs, subAffectedArgs);
                }
            }
            return affectedArgs;
        }

        /// <summary>
        /// The first arg with a given UniqueCode wins, and target keeps its existing order.
        /// </summary>
        private void CaclAffectedParam(ICollection<BaseSourceArgs> target, ICollection<BaseSourceArgs> source)
        {
            foreach (var item in source)
            {
                if (target.FirstOrDefault(x => x.UniqueCode() == item.UniqueCode()) == null)
                {
                    target.Add(item);
                }
            }
        }

        /// <summary>
        /// 根据链接标识查找联动实例集合
        /// </summary>
        private IEnumerable<ILink> MappingLink(IList<ILink> links, BaseSourceArgs args)
        {
            // Example: a link code "Price" matches only an arg code of exactly "Price". A code
            // "Price_Qty" holds '_', so it matches any arg code that is a substring of it, such as
            // "Qty". A link with no codes is added once.
            var result = new List<ILink>();
            foreach (var link in links)
            {
                // 过滤需要的UniqueCode
                if (link.UniqueCode().Any(x =>
                    {
                        // 不含分隔符：完全匹配
                        if (x.Split('_').Length <= 1) { return x.Equals(args.UniqueCode()); }
                        // 含分隔符：部分匹配
                        return x.Contains(args.UniqueCode());
                    })) { result.Add(link); }
                // 未指定UniqueCode的联动始终参与
                if (!link.UniqueCode().Any()) { result.Add(link); }
            }
            return result;
        }

        #region Private - Init link

        /// <summary>
        /// 联动初始化
        /// </summary>
        private IList<LinkAffectedCollection> TryAppliedInitLink(TemplateBase template)
        {
            var result = new List<LinkAffectedCollection>();
            if (template == null) { return result; }
            // Every loaded link is checked in load order, and the args returned by ApplyLink are
            // discarded.
            foreach (var link in _links)
            {
                try
                {
                    if (!link.NeedExecuteAtInit(template)) { continue; }
                    link.ApplyLink(template, null);
                }
                catch (Exception exc)
                {
                    Logger.ErrorFormat("LinkManager TryAppliedInitLink error", exc);
                }
            }
            return result;
        }
        #endregion

        #region Load Link

        /// <summary>
        /// Clears first, so calling this again replaces the links rather than duplicating them.
        /// </summary>
        public void LoadAllLinks()
        {
            _links.Clear();
            foreach (var linkManager in LinkPlugManager.Instance.LinkPlugs)
            {
                _links.AddRange(linkManager.GetAllLinks());
            }
            Logger.Info(string.Format("LoadAllLinks '{0}' +{1}", _links.Count, this.GetType().Assembly));
        }

        #endregion
    }

    /// <summary>
    /// Lazily created singleton with double-checked locking. Its private constructor asks
    /// PlugCollector to load plug-ins into this instance.
    /// </summary>
    public class LinkPlugManager
    {
        #region Instance

        private static object _lockObj = new object();
        private static LinkPlugManager _instance = null;
        public static LinkPlugManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new LinkPlugManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private LinkPlugManager()
        {
            PlugCollector._Instance.LoadPlugs(this);
        }
        #endregion

        #region Plug-in

        public string PlugBasePath
        {
            get { return PlugCollector.PlugsDirectory; }
        }

        /// <summary>
        /// 加载的联动插件
        /// </summary>
        [System.ComponentModel.Composition.ImportMany(AllowRecomposition = true)]
        private List<ILinkManager> _linkPlugs = new List<ILinkManager>();
        /// <summary>
        /// Returns the live list that MEF fills with every exported ILinkManager.
        /// AllowRecomposition lets the list be refilled when the available exports change.
        /// </summary>
        public List<ILinkManager> LinkPlugs
        {
            get { return _linkPlugs; }
        }
        #endregion
    }
}
