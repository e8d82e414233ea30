/*
 * Category rule for Id 51, set in the constructor: it hides that category whenever the template's
 * model number begins with "6" and leaves every other item alone. DisplayServer picks it up
 * through its reflection scan.
 */
using System;
using WELRITO.Data.BusinessData;
using DBService.Common;
using DBService.DBData;

namespace WELRITO.Special
{
    internal class HideXptQuickGPS:HideItemBase
    {
        public HideXptQuickGPS()
        {
            ItemType = HideItemType.Category;
            HideItemId = 51;
        }

        public override bool UiItemNeedHide(XmlStudioPropertyChanged uiItem, TemplateBase template)
        {
            if (!(uiItem is DbUiCategory))
            {
                return false;
            }
            if ((uiItem as DbUiCategory).Id != HideItemId)
            {
                return false;
            }

            // Start with 6!
            if (template.ModelNumber.StartsWith("6"))
            {
                return true;
            }

            return false;
        }
    }
}
