/*
 * Base classes for source-link data extensions and their filters. A DataExtendBase holds a list of
 * filters, serialized as FilterItem elements, and gathers the triggers those filters register. A
 * DataFilterBase owns a trigger list that derived classes fill in ParseData, and it records
 * success in ParseDataRight, which both bases start as false. FilterData in ExtendParamValueFilter
 * and ParamInSourceValueCompareFilter throws until that flag is set, so ParseData must run first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using CommonBase.LinkBase;


namespace CommonBase.SourceLinkServer
{
    public abstract class DataExtendBase : IDataExtend, IParseData
    {
        [XmlArrayItem(ElementName = "FilterItem", Type = typeof(IDataFilter))]
        public List<IDataFilter> FilterItems { get; set; }

        [XmlIgnore]
        protected bool ParseDataRight { get; set; }

        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        public abstract CollectionDataBase GetExtendDatas(TemplateBase template, bool doFilter, TableParam targetTable = null, RowItemParam targetRow = null);

        public virtual void ParseData(SourceLinkItem sourceLinkItem) { }


        public DataExtendBase()
        {
            FilterItems = new List<IDataFilter>();
            ParseDataRight = false;
        }
       
        public List<TriggerBase> GetTriggers()
        {
            var result = new List<TriggerBase>();

            // Builds a new list on each call by concatenating each filter's triggers in filter
            // order, without changing the filters' own lists.
            FilterItems.ForEach(p => result.AddRange(p.GetTriggers()));

            return result;
        }

        public List<IDataFilter> GetFilters()
        {
            // Returns the live list, so a caller that adds or removes items changes this
            // extension's filters.
            return FilterItems;
        }
    }

    public abstract class DataFilterBase : IDataFilter, IParseData
    {
        [XmlIgnore]
        public List<TriggerBase> Triggers { get; private set; }

        [XmlIgnore]
        public CollectionDataType FilterDataType { get; set; }

        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        [XmlIgnore]
        protected bool ParseDataRight { get; set; }

        public abstract void FilterData(TemplateBase template, CollectionDataBase dataCollection, TableParam targetTable = null, RowItemParam targetRow = null);

        public virtual CollectionDataType GetFilterDataType()
        {
            return FilterDataType;
        }

        public virtual void ParseData(SourceLinkItem sourceLinkItem) { }


        public DataFilterBase()
        {
            Triggers = new List<TriggerBase>();
            ParseDataRight = false;
        }

        public List<TriggerBase> GetTriggers()
        {
            return Triggers;
        }
    }



}
