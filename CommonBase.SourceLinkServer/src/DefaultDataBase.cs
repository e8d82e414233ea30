/*
 * Abstract base for producers of default collection data for a template, holding a LinkItem and a
 * ParseDataRight flag that starts false.
 */
using System.Xml.Serialization;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public abstract class DefaultDataBase : IDefaultData
    {
        public abstract CollectionDataBase GetDefaultData(TemplateBase template);


        [XmlIgnore]
        protected bool ParseDataRight { get; set; }

        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        public DefaultDataBase()
        {               
            ParseDataRight = false;
        }
        /// <summary>
        /// Does nothing here; subclasses override it to parse.
        /// </summary>
        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
        }

    }
}
