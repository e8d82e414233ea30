/*
 * Declares the mapping contract: IDataMap gathers string values per int key from collection data
 * and reports its block items, param ids and whether it needs asynchronous data.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public enum MapSourceDataType
    { 
        RowParamValue,
        TableParamValue
    }

    internal enum LanguageType
    {
        English,
        Chinese
    }

    public interface IDataMap : IParseData   
    { 
        Dictionary<int, List<string>> GetAllMapParamValues(CollectionDataBase sourceData);

        List<MapBlockItem> GetMapBlockItems();

        List<int> GetMapParamIds();

        bool NeedAsynData { get; }
    }
}
