/*
 * Builds a service from a product-relation lookup and a model-number source. It keeps the lookup
 * and a snapshot of the numbers, taken once at construction.
 */
using System.Collections.ObjectModel;

namespace DBService.Services.ModelNumberServices
{
    public class ModelNumberService
    {
        private ObservableCollection<string> _modelNumberCollection;
        private IModelNumberProductRelation NumberProductRelation;

        public ModelNumberService(
            IModelNumberProductRelation iModelNumberProductRelation,
            IModelNumberInput modelNumberInput)
        {
            NumberProductRelation = iModelNumberProductRelation;
            _modelNumberCollection = modelNumberInput.GetModelNumbers();
        }
    }
}
