/*
 * Pairs one BasicDataModel, created empty in the constructor, with the sheet name that
 * ParamGroups2BasicModels sets.
 */
namespace WELRITO.Office
{
    using WELRITO.InterActionData;

    public class BasicDataModelPager
    {
        public BasicDataModelPager()
        {
            this.Model = new BasicDataModel();
        }

        public BasicDataModel Model { get; set; }

        public string SheetName { get; set; }
    }
}
