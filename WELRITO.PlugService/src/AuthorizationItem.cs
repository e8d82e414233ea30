/*
 * Plain data holder for one licensable feature: its code, display name and checked flag.
 */
namespace WELRITO.PlugService
{
    public class AuthorizationItem
    {
        public string Code { get; set; }
        public string ItemName { get; set; }
        public bool IsChecked { get; set; }
    }
}
