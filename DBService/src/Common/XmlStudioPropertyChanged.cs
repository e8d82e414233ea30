using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DBService.Common
{
    /// <summary>
    /// Base of the data objects that screens bind to: raises PropertyChanged by name or by a
    /// property expression (() => Name).
    /// </summary>
    public class XmlStudioPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }
    }
}
