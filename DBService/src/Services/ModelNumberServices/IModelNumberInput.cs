/*
 * Supplies model numbers as an observable collection of strings.
 */
using System.Collections.ObjectModel;

namespace DBService.Services.ModelNumberServices
{
    public interface IModelNumberInput
    {
        ObservableCollection<string> GetModelNumbers();
    }
}
