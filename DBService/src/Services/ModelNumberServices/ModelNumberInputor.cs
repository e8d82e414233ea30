/*
 * Keeps its own copy of a list of model-number strings and hands out a new copy on each request,
 * so callers cannot change the stored list.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace DBService.Services.ModelNumberServices
{
    public class ModelNumberInputor : IModelNumberInput
    {
        public string Path { get; set; }

        private ObservableCollection<string> _modelNumberCollection = new ObservableCollection<string>();

        public ModelNumberInputor(ObservableCollection<string> modelNumebrCollection)
        {
            SetModelNumberCollection(modelNumebrCollection);
        }

        /// <summary>
        /// A null source leaves the stored list as it was, which is empty when called from the
        /// constructor. Otherwise the list is cleared and refilled in source order.
        /// </summary>
        private void SetModelNumberCollection(ObservableCollection<string> modelNumebrCollection)
        {
            if (modelNumebrCollection == null)
            {
                return;
            }

            _modelNumberCollection.Clear();
            foreach (string modelNumber in modelNumebrCollection)
            {
                _modelNumberCollection.Add(modelNumber);
            }
        }

        public ObservableCollection<string> GetModelNumbers()
        {
            // Each call builds a new collection, so one caller's edits are never seen by another.
            return new ObservableCollection<string>(_modelNumberCollection.ToList());
        }
    }
}
