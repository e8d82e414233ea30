/*
 * Observable collection that also implements ICollectionViewFactory, so WPF binding asks it for a
 * view and receives a CustomCollectionView wrapping this collection instead of the default view.
 */
namespace WELRITO.Data
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    public class CustomCollection<T> : ObservableCollection<T>, ICollectionViewFactory
    {
        #region 构造函数
        public CustomCollection() : base() { }
        public CustomCollection(List<T> list) : base(list) { }
        public CustomCollection(IEnumerable<T> collection) :base(collection){ }

        #endregion

        #region ICollectionViewFactory 成员
        public ICollectionView CreateView()
        {
            return new CustomCollectionView(this);
        }
        #endregion
    }
}
