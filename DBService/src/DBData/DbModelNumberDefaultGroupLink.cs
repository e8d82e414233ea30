/*
 * Auto-properties only, so although the class derives from XmlStudioPropertyChanged, none of its
 * setters raise change notification.
 */
using DBService.Common;

namespace DBService.DBData
{
    public class DbModelNumberDefaultGroupLink : XmlStudioPropertyChanged
    {
        public int ModelNumberDefaultGroupLinkId { set; get; }

        public int ModelNumberGroupId { set; get; }

        public int ParamId { set; get; }

        public string DefaultValueEn { set; get; }

        public string DefaultValueCn { set; get; }

        public string Reserve { set; get; }
    }
}
