/*
 * Abstract base for filters that remove items from a CollectionDataBase. It holds the trigger
 * list, the collection type the filter works on and the parse flag; subclasses fill these in
 * ParseData.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CommonBase.BaseDefine;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public abstract class DataFilterBase : IDataFilter,IParseData
    {
        //cache
        [XmlIgnore]
        public List<TriggerBase> Triggers { get; private set; }

        [XmlIgnore]
        public CollectionDataType FilterDataType { get; set; }

        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        [XmlIgnore]
        protected bool ParseDataRight { get; set; }

        public abstract void FilterData(TemplateBase template, CollectionDataBase dataCollection,
            TableParam targetTable = null, RowItemParam targetRow = null);

        public virtual CollectionDataType GetFilterDataType()
        {
            return FilterDataType;
        }

        public DataFilterBase()
        {
            Triggers = new List<TriggerBase>();
            ParseDataRight = false;
        }

        /// <summary>
        /// Does nothing by default, so ParseDataRight stays false unless a subclass sets it.
        /// </summary>
        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {

        }

        public List<TriggerBase> GetTriggers()
        {
            return Triggers;
        }
    }
}
