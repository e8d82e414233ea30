/*
 * Hide rule that applies only when ModelNumber is set and exactly equals the template's model
 * number. It then hides the item if its kind matches ItemType and its Id equals HideItemId; a page
 * never matches a Category rule, even with the same Id.
 */
using WELRITO.Data.BusinessData;
using DBService.Common;
using DBService.DBData;

namespace WELRITO.Special
{
    internal class HideItemByModelNumber : HideItemBase
    {
        public string ModelNumber
        {
            get;
            set;
        }

        public override bool UiItemNeedHide(XmlStudioPropertyChanged uiItem, TemplateBase template)
        {
            // An empty ModelNumber, as an instance created by DisplayServer's reflection scan has,
            // disables the rule.
            if (string.IsNullOrEmpty(ModelNumber))
            {
                return false;
            }
            else if (template.ModelNumber != ModelNumber)
            {
                return false;
            }

            if (HideItemType.Category == ItemType && uiItem is DbUiCategory)
            {
                return (uiItem as DbUiCategory).Id == HideItemId;
            }
            else if (HideItemType.Page == ItemType && uiItem is DbUiPage)
            {
                return (uiItem as DbUiPage).Id == HideItemId;
            }
            else if (HideItemType.Group == ItemType && uiItem is DbUiGroup)
            {
                return (uiItem as DbUiGroup).Id == HideItemId;
            }

            return false;
        }
    }
}
