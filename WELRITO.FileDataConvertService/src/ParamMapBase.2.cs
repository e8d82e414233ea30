/*
 * Adds no members to MapBase; both parameter map bases derive from it.
 */
namespace WELRITO.FileDataConvertService
{
    public class ParamMapBase : MapBase
     {
        
    }
}
