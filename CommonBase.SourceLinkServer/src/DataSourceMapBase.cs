/*
 * Abstract base for data maps read from XML. MapBlockItems and NeedAsynData are serialized, while
 * MapParamIds, LinkItem and the parse flag are runtime state kept out of the XML. Subclasses fill
 * that state in ParseData and turn a source collection into lists of strings keyed by an int.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    public class  MapBlockItem
    {
        public int BlockId { get; set; }

        public MapSourceDataType MapDataType { get; set; }

        public List<int> ParamIds { get; set; }
    }

    public abstract class DataSourceMapBase : IDataMap,IParseData
    {
        [XmlArrayItem(ElementName = "BlockItem", Type = typeof(MapBlockItem))]
        public List<MapBlockItem> MapBlockItems { get; set; }

        public bool NeedAsynData { get; set; }

        [XmlIgnore]
        protected List<int> MapParamIds { get; private set; }

        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        [XmlIgnore]
        protected bool ParseDataRight { get; set; }

        public abstract Dictionary<int ,List<string>>GetAllMapParamValues(CollectionDataBase sourceData);

        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {

        }

        public virtual List<int> GetMapParamIds()
        {
            // Returns the list instance itself, which stays empty until a subclass adds ids.
            return MapParamIds;
        }

        public DataSourceMapBase()
        {
            MapParamIds = new List<int>();
            ParseDataRight = false;
            // Defaults to true; XmlSerializer sets properties after the constructor runs, so a
            // value in the XML replaces this default.
            NeedAsynData = true;
        }

        public List<MapBlockItem> GetMapBlockItems()
        {
            return MapBlockItems;
        }
    }
}
