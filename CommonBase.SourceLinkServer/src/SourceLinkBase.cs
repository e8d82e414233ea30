/*
 * Base for source links. The constructor stores the link item and type, then calls ParseData on
 * every configured part of the item: the block orientation, table and row orientation items, data
 * maps, default data, data extends and each source block's filters. A configuration error
 * therefore throws while the link is being built. Triggers are built lazily from
 * SourceLinkItemHelper on the first call to CanTrigger or GetTriggerInformation, one entry per
 * unique id, and CanTrigger answers by looking up the unique id of the trigger derived from the
 * event args. Subclasses supply ApplyLink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// This abstract class supply some framework for SourceLink Type.
    /// </summary>
    public abstract class SourceLinkBase : ILink
    {
        public SourceLinkItem LinkItem { get; private set; }

        public SourceLinkType LinkType { get; private set; }

        //cache
        public Dictionary<string, TriggerBase> Triggers { get; set; }

        public abstract IList<BaseSourceArgs> ApplyLink(TemplateBase template, BaseSourceArgs args);

        /// <summary>
        /// Returns a new empty list on every call.
        /// </summary>
        public ICollection<string> UniqueCode()
        {
            return new List<string>();
        }

        public SourceLinkBase(SourceLinkItem linkItem, SourceLinkType linkType)
        {
            LinkItem = linkItem;
            LinkType = linkType;
            // Each part is parsed with the same LinkItem, in the order written; the first part to
            // throw stops construction.
            if (linkItem.BlockOrientate != null)
            {
                linkItem.BlockOrientate.ParseData(LinkItem);
            }
            if (linkItem.TableOrientateItems != null)
            {
                foreach (var temp in linkItem.TableOrientateItems)
                {
                    temp.ParseData(LinkItem);
                }
            }
            if (linkItem.RowOrientateItems != null)
            {
                foreach (var temp in linkItem.RowOrientateItems)
                {
                    temp.ParseData(LinkItem);
                }
            }
            if (linkItem.DataMapItems != null)
            {
                foreach (var temp in linkItem.DataMapItems)
                {
                    temp.ParseData(LinkItem);
                }
            }

            if (linkItem.DefaultData != null)
            {
                linkItem.DefaultData.ParseData(LinkItem);
            }
            if (linkItem.DataExtendItems != null)
            {
                foreach (var temp in linkItem.DataExtendItems)
                {
                    temp.ParseData(LinkItem);
                }
            }

            // Source block filters are parsed last; a filter whose ParseData already succeeded
            // returns early, as ParamInSourceValueFilter does.
            if (linkItem.SourceBlocks != null)
            {
                foreach (var temp in linkItem.SourceBlocks)
                {
                    if (temp.FilterItems != null)
                    {
                        temp.FilterItems.ForEach((p) => { p.ParseData(LinkItem); });
                    }
                }
            }
        }

        public bool CanTrigger(TemplateBase template,BaseSourceArgs args)
        {
            if (Triggers == null)
            {
                UpdateTriggers();
            }
            var trigger = LinkHelper.Instance.GetTrigger(args);
            // Args that map to no trigger never fire this link.
            if (trigger == null)
            {
                return false;
            }

            // Matching is by unique id, so a different trigger object with the same id still
            // counts.
            if (Triggers.ContainsKey(trigger.GetUniqueId()))
            {
                return true;
            }
            return false;
        }

        public bool NeedExecuteAtInit(TemplateBase template)
        {
            // Always true, so every source link runs at initialization.
            return true;
        }

        public TriggerInformation GetTriggerInformation()
        {
            var triggerInformation = new TriggerInformation();
            if (Triggers == null)
            {
                UpdateTriggers();
            }

            // Copies the dictionary values into a new list; the cached dictionary is not exposed.
            triggerInformation.Triggers = Triggers.Values.ToList();
            return triggerInformation;
        }

        public AffectInformation GetInitAffectInformation()
        {
            return SourceLinkItemHelper.Instance.GetInitAffectInformation(LinkItem);
        }

        public int LinkId { get; set; }

        public void UpdateTriggers()
        {
            if (Triggers == null)
            {
                Triggers = new Dictionary<string, TriggerBase>();
            }
            else
            {
                // Clears rather than replaces, so any holder of the dictionary reference sees the
                // refreshed set.
                Triggers.Clear();
            }

            var triggerAllInformation = SourceLinkItemHelper.Instance.GetTriggerInformation(LinkItem).Triggers;
            foreach (var triggerTempTrigger in triggerAllInformation)
            {
                var uniqueId = triggerTempTrigger.GetUniqueId();
                // When unique ids repeat, the first trigger is kept and later ones are ignored.
                if (!Triggers.ContainsKey(uniqueId))
                {
                    Triggers.Add(triggerTempTrigger.GetUniqueId(), triggerTempTrigger);
                }
            }
        }


    }
}
