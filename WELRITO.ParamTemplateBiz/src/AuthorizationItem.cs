/*
 * Represents one authorization option as a numeric code string, a checked flag and a display name,
 * where RefreshItemName sets the name from the language package for the known codes 1500 through
 * 1509.
 */
using DotNet.Language;

namespace WELRITO.ParamTemplateBiz
{
    public class AuthorizationItem
    {
        public string Code { get; set; }
        public string ItemName { get; set; }

        public bool IsChecked { get; set; }
        /// <summary>
        /// Call this after Code is set; ItemName is only derived from Code here, so it stays stale
        /// until this runs again.
        /// </summary>
        public void RefreshItemName()
        {
            // A null Code matches no case and falls to default without throwing.
            switch (Code)
            {
                case "1500":
                    ItemName = LanguagePackage.FindKey("PureDigital");
                    break;
                case "1501":
                    ItemName = LanguagePackage.FindKey("PureAnalog");
                    break;
                case "1502":
                    ItemName = LanguagePackage.FindKey("PriorityInterrupt");
                    break;
                case "1503":
                    ItemName = LanguagePackage.FindKey("Roam");
                    break;
                case "1504":
                    ItemName = LanguagePackage.FindKey("RemoteMonitor");
                    break;
                case "1505":
                    ItemName = LanguagePackage.FindKey("RadioDisableEnable");
                    break;
                case "1506":
                    ItemName = LanguagePackage.FindKey("HDC1200");
                    break;
                case "1507":
                    ItemName = LanguagePackage.FindKey("TwoTone");
                    break;
                case "1508":
                    ItemName = LanguagePackage.FindKey("FiveTone");
                    break;
                case "1509":
                    ItemName = LanguagePackage.FindKey("BasicEncryption");
                    break;
                // Unlisted codes leave ItemName as it was, whether empty or an earlier value.
                default:
                    break;

            }
        }
    }
}
