/*
 * Builds a link's default data from its extend data: ParseData checks that the link item has
 * extend items and a non-negative ExtendIndex, and it must succeed before GetDefaultData runs.
 * GetDefaultData fetches the extend collection for the template and cuts it down in place to the
 * single value or row at ExtendIndex. The first result is cached, so later calls return it even
 * for a different template.
 */
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.ErrorService;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CommonBase.SourceLinkServer
{
    public class DefaultDataFromExtend : DefaultDataBase
    {
        public int ExtendIndex { get; private set; }

        private CollectionDataBase _defaultData;
        public override CollectionDataBase GetDefaultData(TemplateBase template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetDefaultData Argument null!");
            }
            if (!ParseDataRight)
            { throw new ErrorCodeException(1179667, "GetDefaultData NotParseData!"); }
            if (_defaultData != null)
                return _defaultData;
            // Value throws InvalidOperationException if the helper returns no link type.
            SourceLinkType type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(LinkItem).Value;
            CollectionDataBase collectdata = InstanceBase<SourceLinkItemHelper>.Instance.GetExtendDataCollection(template, LinkItem);
            if (collectdata == null)
            { ThrowGetDefaultDataError(); }
            if (type == SourceLinkType.ParamLink)
            {
                RamUiValueCollection data = collectdata as RamUiValueCollection;
                if (ExtendIndex >= data.Values.Count)
                { ThrowGetDefaultDataError(); }
                // Picks the entry at position ExtendIndex in enumeration order; with three values
                // and ExtendIndex 1, only the second value is kept.
                KeyValuePair<string, string> item = data.Values.ToList()[ExtendIndex];
                // Clears and refills the same collection object the helper returned, so the caller
                // gets that object holding just one value.
                data.Values.Clear();
                data.Values.Add(item.Key, item.Value);
                // 此方法初始化成功才是初始化正确
                _defaultData = data;
            }
            else if (SourceLinkType.RowLink == type)
            {
                RowCollection data = collectdata as RowCollection;
                if (ExtendIndex >= data.Rows.Count)
                { ThrowGetDefaultDataError(); }
                RowItemParam item = data.Rows[ExtendIndex];
                data.Rows.Clear();
                data.Rows.Add(item);
                //此方法初始化成功才是初始化正确
                _defaultData = data;
            }
            // For link types other than ParamLink and RowLink nothing is cached and null is
            // returned.
            return _defaultData;
        }

        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Once parsing has succeeded, later calls are ignored, even with a different link
            // item.
            if (ParseDataRight)
            { return; }
            if (sourceLinkItem == null)
            { ThrowParseDataError(); }
            // LinkItem is stored before validation, so it stays set even when a later check
            // throws.
            LinkItem = sourceLinkItem;
            if (sourceLinkItem.DataExtendItems == null || !sourceLinkItem.DataExtendItems.Any())
            { ThrowParseDataError(); }
            if (ExtendIndex < 0)
            { ThrowParseDataError(); }
            ParseDataRight = true;
        }
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "DefaultDataFromExtend ParseData error!");
        }
        private void ThrowGetDefaultDataError()
        {
            throw new ErrorCodeException(1179664, "DefaultDataFromExtend GetDefaultDataError error!");
        }
    }
}
