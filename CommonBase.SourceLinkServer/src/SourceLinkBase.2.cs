/*
 * Base for a rule link built from one SourceLinkItem. The constructor calls ParseData with that
 * item on each configured part: the block and table/row orientation items, data maps, default
 * data, data extends and every source block's filters. Configuration errors therefore surface when
 * the link is created. Triggers is a dictionary keyed by each trigger's unique id and built lazily
 * from SourceLinkItemHelper by UpdateTriggers. CanTrigger converts incoming args to a trigger
 * through LinkHelper and accepts them only if that id is present.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.ErrorService;
using System.Linq.Expressions;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 规则关联基类
    /// </summary>
    public abstract class SourceLinkBase : ILink
    {
        /// <summary>
        /// 规则条目
        /// </summary>
        public SourceLinkItem LinkItem { get; private set; }

        /// <summary>
        /// 链接类型
        /// </summary>
        public SourceLinkType LinkType { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="linkItem"></param>
        /// <param name="linkType"></param>
        public SourceLinkBase(SourceLinkItem linkItem, SourceLinkType linkType)
        {
            // linkItem must not be null, since its members are read right below.
            LinkItem = linkItem;
            LinkType = linkType;

            // Each part that is present is parsed with the same item, and the first one that
            // throws aborts construction.
            if (linkItem.BlockOrientate != null)
            {
                linkItem.BlockOrientate.ParseData(LinkItem);
            }

            if (linkItem.TableOrientateItems != null)
            {
                foreach (var item in linkItem.TableOrientateItems)
                {
                    item.ParseData(LinkItem);
                }
            }

            if (linkItem.RowOrientateItems != null)
            {
                foreach (var item in linkItem.RowOrientateItems)
                {
                    item.ParseData(LinkItem);
                }
            }

            if (linkItem.DataMapItems != null)
            {
                foreach (var item in linkItem.DataMapItems)
                {
                    item.ParseData(LinkItem);
                }
            }

            if (linkItem.DefaultData != null)
            {
                linkItem.DefaultData.ParseData(LinkItem);
            }

            if (linkItem.DataExtendItems != null)
            {
                foreach (var item in linkItem.DataExtendItems)
                {
                    item.ParseData(LinkItem);
                }
            }

            // Source block filters are parsed last, and ParamInSourceValueFilter.ParseData
            // searches these blocks for itself.
            if (linkItem.SourceBlocks != null)
            {
                foreach (var block in linkItem.SourceBlocks)
                {
                    if (block.FilterItems != null)
                    {
                        block.FilterItems.ForEach(p => p.ParseData(LinkItem));
                    }
                }
            }
        }

        /// <summary>
        /// 实现接口，获取link申明触发的源数据条目信息
        /// 获取表实例和表数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public abstract IList<BaseSourceArgs> ApplyLink(TemplateBase template, BaseSourceArgs args);

        /// <summary>
        /// 检查源数据条目是否能触发当前系统关联
        /// </summary>
        /// <param name="template"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool CanTrigger(TemplateBase template, BaseSourceArgs args)
        {
            // Triggers are built on first use unless something has already set them.
            if (Triggers == null)
            {
                UpdateTriggers();
            }

            //把参数变为trigger
            var trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
            // Args that LinkHelper cannot turn into a trigger never fire this link.
            if (trigger == null)
            {
                return false;
            }

            //判断该触发器是否属于该linkitem
            if (!Triggers.ContainsKey(trigger.GetUniqueId()))
            {
                // Matching is by unique id only, the same key that UpdateTriggers stores under.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断是否需要在算法初始化的时候执行
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool NeedExecuteAtInit(TemplateBase template)
        {
            // Returns true for any template.
            return true;
        }

        /// <summary>
        /// 获取触发信息
        /// </summary>
        /// <returns></returns>
        public TriggerInformation GetTriggerInformation()
        {
            TriggerInformation triggerInfo = new TriggerInformation();

            if (Triggers == null)
            {
                UpdateTriggers();
            }

            // A new list is made on each call, so callers can change it without touching Triggers.
            triggerInfo.Triggers = Triggers.Values.ToList();

            return triggerInfo;
        }

        /// <summary>
        /// 获取初始化影响信息
        /// </summary>
        /// <returns></returns>
        public AffectInformation GetInitAffectInformation()
        {
            return InstanceBase<SourceLinkItemHelper>.Instance.GetInitAffectInformation(LinkItem);
        }

        /// <summary>
        /// 影响信息发生变化，需要更新trigger时调用
        /// </summary>
        public void UpdateTriggers()
        {
            // The existing dictionary is reused and cleared, which drops triggers from earlier
            // affect information.
            if (Triggers == null)
            {
                Triggers = new Dictionary<string, TriggerBase>();
            }
            else
            {
                Triggers.Clear();
            }

            TriggerInformation triggerInformation = InstanceBase<SourceLinkItemHelper>.Instance.GetTriggerInformation(LinkItem);

            foreach (var trigger in triggerInformation.Triggers)
            {
                string key = trigger.GetUniqueId();
                // A duplicate unique id is kept once with the first trigger winning, because
                // Dictionary.Add would throw otherwise.
                if (!Triggers.ContainsKey(key))
                {
                    Triggers.Add(trigger.GetUniqueId(), trigger);
                }
            }
        }

        /// <summary>
        /// 全部trigger的条件，字典，关联linkid和trigger
        /// </summary>
        public Dictionary<string, TriggerBase> Triggers { get; set; }

        #region ILinkBase
        /// <summary>
        /// link item id ,and onley
        /// </summary>
        public int LinkId { get; set; }

        /// <summary>
        /// 唯一id，如影响信息唯一标识
        /// </summary>
        /// <returns></returns>
        public ICollection<string> UniqueCode()
        {
            // Always an empty list, so this link reports no unique codes.
            List<string> list = new List<string>();
            return list;
        }
        #endregion
    }
}
