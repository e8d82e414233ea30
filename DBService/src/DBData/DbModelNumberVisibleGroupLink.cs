/*
 * Plain row tying a parameter to a model-number group with an integer visibility flag and no
 * notifications.
 */
namespace DBService.DBData
{
    public class DbModelNumberVisibleGroupLink
    {
        public int ModelNumberVisibleGroupLinkId { set; get; }

        public int ModelNumberGroupId { set; get; }

        public int ParamId { set; get; }

        public int IsVisible { set; get; }

    }
}
