/*
 * Maps a model number string to the DBProduct it belongs to.
 */
using DBService.DBData;

namespace DBService.Services.ModelNumberServices
{
    public interface IModelNumberProductRelation
    {
        DBProduct GetModelNumberProduct(string modelNumber);
    }
}
