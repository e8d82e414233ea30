/*
 * Builds two lookup tables of link processors in its constructor by scanning the executing
 * assembly for concrete subclasses of RowSourceLinkProcessorBase and ParamSourceLinkProcessorBase,
 * keyed by each instance's BlockId or ParamId. Each Get method first asks SourceLinkItemHelper for
 * the link item's SourceLinkType and returns null when it is not the kind that method serves.
 * Otherwise it returns the processor registered for the item's id, or a base-class instance when
 * none is registered. The same processor objects are handed out on every call; no new ones are
 * created.
 */
namespace CommonBase.SourceLinkServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using CommonBase.CommonLib;

    using CommonBase.BaseDefine;

    /// <summary>
    /// 联动基本表达式项辅助器类
    /// </summary>
    class SourceLinkProcessorHelper : InstanceBase<SourceLinkProcessorHelper>
    {
        /// <summary>
        /// 行联动处理器
        /// </summary>
        private RowSourceLinkProcessorBase _rowSourceLinkProcessor = new RowSourceLinkProcessorBase();

        /// <summary>
        /// 参数联动处理器
        /// </summary>
        private ParamSourceLinkProcessorBase _paramSourceLinkProcessor = new ParamSourceLinkProcessorBase();

        /// <summary>
        /// 行联动处理器
        /// </summary>
        private Dictionary<int, RowSourceLinkProcessorBase> _rowSourceLinkProcessors = new Dictionary<int, RowSourceLinkProcessorBase>();

        /// <summary>
        /// 参数联动处理器
        /// </summary>
        private Dictionary<int, ParamSourceLinkProcessorBase> _paramSourceLinkProcessors = new Dictionary<int, ParamSourceLinkProcessorBase>();

        /// <summary>
        /// 初始化SourceLinkProcessorHelper类的新实例。
        /// </summary>
        public SourceLinkProcessorHelper()
        {
            //
            // 加载行联动处理器
            //
            var callingAssembly = Assembly.GetExecutingAssembly();
            // IsSubclassOf excludes RowSourceLinkProcessorBase itself, so the base type is never
            // registered and serves only as the fallback held in _rowSourceLinkProcessor.
            var rowSourceLinkProcessorTypes = callingAssembly.GetTypes().Where(x => x.IsSubclassOf(typeof(RowSourceLinkProcessorBase)));
            foreach (var item in rowSourceLinkProcessorTypes)
            {
                if (!item.IsAbstract)
                {
                    // Each concrete subclass is created through its public parameterless
                    // constructor; Activator.CreateInstance throws if a type lacks one, and that
                    // exception escapes this constructor.
                    var rowSourceLinkProcessor = Activator.CreateInstance(item) as RowSourceLinkProcessorBase;
                    // If two subclasses report the same BlockId, only the first one enumerated is
                    // kept and the later one is dropped without error; GetTypes promises no order,
                    // so which one is kept is not fixed.
                    if (rowSourceLinkProcessor != null && !_rowSourceLinkProcessors.ContainsKey(rowSourceLinkProcessor.BlockId))
                    {
                        _rowSourceLinkProcessors.Add(rowSourceLinkProcessor.BlockId, rowSourceLinkProcessor);
                    }
                }
            }

            //
            // 加载参数联动处理器
            //
            var paramSourceLinkProcessorTypes = callingAssembly.GetTypes().Where(x => x.IsSubclassOf(typeof(ParamSourceLinkProcessorBase)));
            foreach (var item in paramSourceLinkProcessorTypes)
            {
                if (!item.IsAbstract)
                {
                    var paramSourceLinkProcessor = Activator.CreateInstance(item) as ParamSourceLinkProcessorBase;
                    // ParamId collisions follow the same rule: the first instance enumerated is
                    // kept and later ones are dropped silently.
                    if (paramSourceLinkProcessor != null && !_paramSourceLinkProcessors.ContainsKey(paramSourceLinkProcessor.ParamId))
                    {
                        _paramSourceLinkProcessors.Add(paramSourceLinkProcessor.ParamId, paramSourceLinkProcessor);
                    }
                }
            }
        }

        /// <summary>
        /// 获取行联动处理器
        /// </summary>
        /// <param name="linkItem">联动表达式项</param>
        /// <returns>行联动处理器</returns>
        public RowSourceLinkProcessorBase GetRowSourceLinkProcessor(SourceLinkItem linkItem)
        {
            if (linkItem == null)
            {
                throw new ArgumentNullException("GetRowSourceLinkProcessor Argument null!");
            }

            SourceLinkType? sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            // A link item of any other kind, or one for which GetSourceLinkType returns null, gets
            // null rather than an exception, so callers must check the result.
            if (sourceLinkType != SourceLinkType.RowLink || sourceLinkType == null)
            {
                return null;
            }
            
            if (_rowSourceLinkProcessors.ContainsKey(linkItem.BlockId.Value))
            {
                return _rowSourceLinkProcessors[linkItem.BlockId.Value];
            }

            // No processor is registered for this BlockId, so the shared base-class processor is
            // returned and a row link gets a non-null result.
            return _rowSourceLinkProcessor;
        }

        /// <summary>
        /// 获取参数联动处理器
        /// </summary>
        /// <param name="linkItem">联动表达式项</param>
        /// <returns>参数联动处理器</returns>
        public ParamSourceLinkProcessorBase GetParamSourceLinkProcessor(SourceLinkItem linkItem)
        {
            if (linkItem == null)
            {
                throw new ArgumentNullException("GetParamSourceLinkProcessor Argument null!");
            }

            SourceLinkType? sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (sourceLinkType != SourceLinkType.ParamLink || sourceLinkType == null)
            {
                return null;
            }

            // ParamId is read only after the type check; the lookup mirrors the row case but is
            // keyed by ParamId instead of BlockId.
            if (_paramSourceLinkProcessors.ContainsKey(linkItem.ParamId.Value))
            {
                return _paramSourceLinkProcessors[linkItem.ParamId.Value];
            }

            // No processor is registered for this ParamId, so the shared base-class processor is
            // returned.
            return _paramSourceLinkProcessor;
        }
    }
}
