/*
 * Declares a lookup from a model number string to its DBProduct.
 */
using DBService.DBData;

namespace DBService.Services.ModelNumberServices
{
    public interface IModelNumberProductRelation
    {
        DBProduct GetModelNumberProduct(string modelNumber);
    }
}
