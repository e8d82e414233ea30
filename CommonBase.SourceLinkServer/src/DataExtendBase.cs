/*
 * Keeps a list of data filters, serialized as FilterItem elements, and collects the triggers of
 * every filter into one list. Subclasses supply the extended data through GetExtendDatas.
 * ParseDataRight starts false, and the default ParseData leaves it that way.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public abstract class DataExtendBase : IDataExtend,IParseData
    {
        public DataExtendBase()
        {
            FilterItems = new List<IDataFilter>();
            ParseDataRight = false;
        }

        [XmlArrayItem(ElementName = "FilterItem", Type = typeof(IDataFilter))]
        public List<IDataFilter> FilterItems { get; set; }

        /// <summary>
        /// Always empty when constructed; it is filled elsewhere.
        /// </summary>
        public List<CommonBase.LinkBase.TriggerBase> GetTriggers()
        {
            var triggers = new List<CommonBase.LinkBase.TriggerBase>();
            // Builds a fresh list on each call by appending each filter's triggers in list order,
            // so changing the result does not change the filters.
            FilterItems.ForEach((p) => triggers.AddRange(p.GetTriggers()));
            return triggers;
        }

        public List<IDataFilter> GetFilters()
        {
            return FilterItems;
        }

        [XmlIgnore]
        protected bool ParseDataRight { get; set; }
        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }
        public abstract CollectionDataBase GetExtendDatas(TemplateBase template, bool doFilter, TableParam targetTable = null, RowItemParam targetRow = null);

        /// <summary>
        /// Does nothing by default, so a subclass that needs parsing must override this.
        /// </summary>
        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {

        }
    }
}
