/*
 * Base for operator classes; each instance obtains the shared entity store and data service when
 * it is constructed.
 */
using DBService.Entities; 

namespace DBService.Services 
{ 
    public class OperatorBase
    {
        protected readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();
        protected readonly DBDataService _dbDataService = DBDataService.GetDataService();
    }
}
