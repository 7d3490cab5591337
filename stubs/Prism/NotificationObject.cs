// Stand-in for Prism 4's Microsoft.Practices.Prism.ViewModel.NotificationObject (not served):
// INotifyPropertyChanged with the expression form of RaisePropertyChanged the project calls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // Any member access passes here, fields included, whereas Prism 4 throws
            // ArgumentException unless it names an instance property.
            var member = propertyExpression.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression is not a property access.", "propertyExpression");
            }
            RaisePropertyChanged(member.Member.Name);
        }
    }
}
