/*
 * Supplies default data for a source link by taking one element, chosen by ExtendIndex, out of the
 * link's extend data collection. ParseData must succeed first: it stores and checks the link item,
 * and GetDefaultData refuses to run until it has. GetDefaultData then fetches the collection
 * through SourceLinkItemHelper, cuts it down to the single selected value or row, and caches that
 * result for later calls. DefaultDataBase holds the link item and the parse flag that subclasses
 * share.
 */
using System;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System.Xml.Serialization;

namespace CommonBase.SourceLinkServer
{
    public class DefaultDataFromExtend : DefaultDataBase
    {
        /// <summary>
        /// Cached result; once it is set, later calls return it whatever template is passed.
        /// </summary>
        private CollectionDataBase _defaultData;

        public override CollectionDataBase GetDefaultData(WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetDefaultData Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetDefaultData NotParseData!");
            }

            // Returning early here means the collection is fetched and trimmed at most once per
            // instance.
            if (_defaultData != null)
            {
                return _defaultData;
            }

            //common data
            var sourceLinkType = SourceLinkItemHelper.Instance.GetSourceLinkType(LinkItem).Value;
            var defaultData = SourceLinkItemHelper.Instance.GetExtendDataCollection(template, LinkItem, false);

            if (defaultData == null)
            {
                ThrowGetDefaultDataError();
            }

            // For a parameter link the collection is treated as key/value pairs; with ExtendIndex
            // 1 and three values, only the second pair is kept.
            if (sourceLinkType == SourceLinkType.ParamLink)
            {
                var cvc = defaultData as RamUiValueCollection;
                if (ExtendIndex >= cvc.Values.Count)
                {
                    ThrowGetDefaultDataError();
                }

                // ToList copies the entries first, so the chosen pair survives the Clear that
                // follows.
                var entry = cvc.Values.ToList()[ExtendIndex];

                cvc.Values.Clear();
                cvc.Values.Add(entry.Key, entry.Value);

                _defaultData = cvc;
                return _defaultData;
            }
            else 
            {
                // Row links keep only the row at ExtendIndex; any other link type leaves the cache
                // unset and returns null.
                if (SourceLinkType.RowLink == sourceLinkType)
                {
                    var rc = defaultData as RowCollection;

                    if (ExtendIndex >= rc.Rows.Count)
                    {
                        ThrowGetDefaultDataError();
                    }

                    var rowParam = rc.Rows[ExtendIndex];

                    rc.Rows.Clear();
                    rc.Rows.Add(rowParam);

                    _defaultData = rc;

                    return _defaultData;
                }
            }
            
            // Reached only for link types other than parameter and row links.
            return _defaultData;
        }
         
        #region IParseData 成员


        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Once parsing has succeeded, further calls are ignored, even with a different link
            // item.
            if (ParseDataRight)
            {
                return;
            }

            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }

            // The link item is stored before the remaining checks, so it stays set even if they
            // throw.
            LinkItem = sourceLinkItem;

            if ((sourceLinkItem.DataExtendItems == null) || (!sourceLinkItem.DataExtendItems.Any()))
            {
                ThrowParseDataError();
            }

            if (ExtendIndex < 0)
            {
                ThrowParseDataError();
            }

            ParseDataRight = true;

        }

        #endregion

        #region helper

        void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "DefaultDataFromExtend ParseData error!");
        }

        void ThrowGetDefaultDataError()
        { 
            throw new ErrorCodeException(1179664, "DefaultDataFromExtend GetDefaultDataError error!");
        }
        #endregion

        #region Properties

        public int ExtendIndex { get; private set; }

        #endregion
    }

    public abstract class DefaultDataBase : IDefaultData , IParseData
    {

        #region IDefaultData 成员

        public abstract CollectionDataBase GetDefaultData(TemplateBase template);

        /// <summary>
        /// Each instance starts unparsed, so GetDefaultData fails until a subclass's ParseData sets
        /// the flag.
        /// </summary>
        public DefaultDataBase()
        {
            ParseDataRight = false;
        }

        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        [XmlIgnore]
        protected bool ParseDataRight {get;set;}

        #endregion

        #region IParseData 成员

        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
        }

        #endregion
    }
}
