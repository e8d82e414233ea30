/*
 * Keeps its own copy of a list of model-number strings, filled once by the constructor.
 * GetModelNumbers returns a new collection each call, so callers changing the result leave the
 * stored list untouched.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace DBService.Services.ModelNumberServices
{
	public class ModelNumberInputor:IModelNumberInput
	{
		public string Path { get; set; }

		private ObservableCollection<string> _modelNumberCollection= new ObservableCollection<string>(); 

		public ModelNumberInputor(ObservableCollection<string> modelNumebrCollection)
		{
			SetModelNumberCollection(modelNumebrCollection);
		}

		private void SetModelNumberCollection(ObservableCollection<string> modelNumebrCollection)
		{
			// A null source leaves the stored collection empty instead of throwing.
			if (modelNumebrCollection==null) return;
			_modelNumberCollection.Clear();
			foreach (var modelNumber in modelNumebrCollection)
			{
				_modelNumberCollection.Add(modelNumber);
			}
		}


		public ObservableCollection<string> GetModelNumbers()
		{
			return new ObservableCollection<string>(_modelNumberCollection.ToList());
		}
	}
}
