using System.Collections;
using System.Windows.Data;

namespace WELRITO.Data
{
    /// <summary>
    /// The view that CustomCollection hands to WPF (ICollectionViewFactory.CreateView): a list view
    /// over the collection.
    /// </summary>
    public class CustomCollectionView : ListCollectionView
    {
        public CustomCollectionView(IList list) : base(list)
        {
        }
    }
}
