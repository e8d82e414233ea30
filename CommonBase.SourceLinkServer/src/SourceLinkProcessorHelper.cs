/*
 * Picks the processor that handles a source link item, keyed by block id for row links and by
 * param id for param links. The constructor reflects over the executing assembly once, creating
 * each concrete subclass of either processor base and indexing it by its id. The two lookup
 * methods first classify the item through SourceLinkItemHelper, then return the registered
 * processor for its id, or a shared base instance when none is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonBase.CommonLib;

namespace CommonBase.SourceLinkServer
{
    class SourceLinkProcessorHelper : InstanceBase<SourceLinkProcessorHelper>
    {
        /// <summary>
        /// Fallback for row links whose block id has no dedicated subclass.
        /// </summary>
        RowSourceLinkProcessorBase _rowSourceLinkProcessor = new RowSourceLinkProcessorBase();
        ParamSourceLinkProcessorBase _paramSourceLinkProcessor = new ParamSourceLinkProcessorBase();

        /// <summary>
        /// Maps block id to processor and is filled only by the constructor.
        /// </summary>
        Dictionary<int, RowSourceLinkProcessorBase> _rowSourceLinkProcessors = new Dictionary<int, RowSourceLinkProcessorBase>();
        Dictionary<int, ParamSourceLinkProcessorBase> _paramSourceLinkProcessors = new Dictionary<int, ParamSourceLinkProcessorBase>();
        public SourceLinkProcessorHelper()
        {
            Assembly ass = Assembly.GetExecutingAssembly();
            // IsSubclassOf excludes the base type itself, so the base is never registered and
            // serves only as the fallback. Activator.CreateInstance needs a parameterless
            // constructor on each subclass.
            foreach (Type t in ass.GetTypes().Where(x => x.IsSubclassOf(typeof(RowSourceLinkProcessorBase))))
            {
                if (t.IsAbstract) continue;
                RowSourceLinkProcessorBase helper = Activator.CreateInstance(t) as RowSourceLinkProcessorBase;
                // On duplicate ids, the first type enumerated keeps the slot and later ones are
                // dropped.
                if (helper != null && !_rowSourceLinkProcessors.ContainsKey(helper.BlockId))
                {
                    _rowSourceLinkProcessors.Add(helper.BlockId, helper);
                }
            }
            foreach (Type t in ass.GetTypes().Where(x => x.IsSubclassOf(typeof(ParamSourceLinkProcessorBase))))
            {
                if (t.IsAbstract) continue;
                ParamSourceLinkProcessorBase helper = Activator.CreateInstance(t) as ParamSourceLinkProcessorBase;
                if (helper != null && !_paramSourceLinkProcessors.ContainsKey(helper.ParamId))
                {
                    _paramSourceLinkProcessors.Add(helper.ParamId, helper);
                }
            }
        }
        public RowSourceLinkProcessorBase GetRowSourceLinkProcessor(SourceLinkItem linkItem)
        {
            if (linkItem == null) throw new ArgumentNullException("GetRowSourceLinkProcessor Argument null!");
            SourceLinkType? lintType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            // Items of any other link type, including a null classification, get null rather than
            // the fallback.
            if (lintType != SourceLinkType.RowLink) return default(RowSourceLinkProcessorBase);
            if (_rowSourceLinkProcessors.ContainsKey(linkItem.BlockId.Value))
            {
                return _rowSourceLinkProcessors[linkItem.BlockId.Value];
            }
            // Example: block id 7 with no subclass declaring BlockId 7 yields the shared base
            // instance.
            return _rowSourceLinkProcessor;
        }
        public ParamSourceLinkProcessorBase GetParamSourceLinkProcessor(SourceLinkItem linkItem)
        {
            if (linkItem == null) throw new ArgumentNullException("GetParamSourceLinkProcessor Argument null!");
            SourceLinkType? lintType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            // Mirrors the row lookup, but keyed by ParamId.
            if (lintType != SourceLinkType.ParamLink) return default(ParamSourceLinkProcessorBase);
            if (_paramSourceLinkProcessors.ContainsKey(linkItem.ParamId.Value))
            {
                return _paramSourceLinkProcessors[linkItem.ParamId.Value];
            }
            return _paramSourceLinkProcessor;
        }
    }
}
