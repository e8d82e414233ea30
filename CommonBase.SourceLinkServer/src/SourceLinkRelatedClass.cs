/*
 * Declares shared configuration contracts: IParseData reads settings from a SourceLinkItem,
 * IDefaultData builds on it to produce default data, and IDeserialize takes custom text.
 */
using System.Xml.Serialization;
using WELRITO.Data.BusinessData;
using CommonBase.CommonLib;
using CommonBase.BaseDefine;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    public interface IDefaultData:IParseData
    {
        CollectionDataBase GetDefaultData(TemplateBase template);
    }

    public interface IParseData
    {
        void ParseData(SourceLinkItem sourceLinkItem);
    }

    public interface IDeserialize
    { 
        void Deserialize(string text);

        bool NeedCustomDeserialize { get; }
    }
}
