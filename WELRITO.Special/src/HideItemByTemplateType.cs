/*
 * Hide rule limited to one template family chosen by TempType, then matching the item by kind and
 * Id. DisplayServer adds one such rule, for category 44 with QEU templates.
 */
using System;
using WELRITO.Data.BusinessData;
using DBService.Common;
using DBService.DBData;

namespace WELRITO.Special
{
    internal class HideItemByTemplateType:HideItemBase
    {
        public TemplateType? TempType
        {
            get;set;
        }

        public override bool UiItemNeedHide(XmlStudioPropertyChanged uiItem, TemplateBase template)
        {
            // A null TempType, as the instance created by the reflection scan has, disables the
            // rule.
            if (null == TempType)
            {
                return false;
            }

            // IXSANIX needs both Type and SubType to be IXSANIX. QEU needs Type IXSANIX with SubType QEU.
            if (TemplateType.IXSANIX == TempType && ("IXSANIX"!= template.Type || "IXSANIX" != template.SubType))
            {
                return false;
            }

            if (TemplateType.QEU == TempType && ("IXSANIX" != template.Type || "QEU" != template.SubType))
            {
                return false;
            }

            // Lorbeno and RVM check Type only. Any other TempType value goes straight to the Id
            // check.
            if (TemplateType.Lorbeno == TempType && "Lorbeno" != template.Type)
            {
                return false;
            }

            if (TemplateType.RVM == TempType && "RVM" != template.Type)
            {
                return false;
            }

            // The string comparisons above are exact and case-sensitive. From here on the template
            // matches, and the item must still be of the kind ItemType names with an Id equal to
            // HideItemId.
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
