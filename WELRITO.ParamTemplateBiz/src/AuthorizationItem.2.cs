/*
 * Plain data holder for one permission entry: a code, a display name and a checked flag, each kept
 * in a private field behind a property.
 */
namespace WELRITO.ParamTemplateBiz
{
    //权限配置
    public class AuthorizationItem
    {
        private string code;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }
        private string itemName;

        public string ItemName
        {
            get { return itemName; }
            set { itemName = value; }
        }
        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; }
        }
    }
}
