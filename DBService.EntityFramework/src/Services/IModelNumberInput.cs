/*
 * Declares the DB/UI link kind and, in a separate namespace, a contract that supplies model
 * numbers as an observable string collection.
 */
using DBService.DBData;
using System.Collections.ObjectModel;

namespace DBService.Services
{
    public enum ModelNumberLinkType
    {
        DB,
        UI
    }
}

namespace DBService.Services.ModelNumberServices
{
    public interface IModelNumberInput
    {
        ObservableCollection<string> GetModelNumbers();
    }
}
