/*
 * Base for hide rules: ItemType picks which DisplayServer check asks the rule, HideItemId must
 * match the item's Id, and each subclass decides.
 */
using System;
using WELRITO.Data.BusinessData;
using DBService.Common;

namespace WELRITO.Special
{
    internal abstract class HideItemBase
    {
        public HideItemType ItemType
        {
            get;
            set;
        }

        public Int32 HideItemId
        {
            get;
            set;
        }

        public abstract bool UiItemNeedHide(XmlStudioPropertyChanged uiItem, TemplateBase template);
    }
}
