/*
 * Base for the view models: raises PropertyChanged by name, or by a lambda that names the property
 * so the compiler checks the name. It also offers an overridable no-op Dispose.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace TELRAVIO.ScenarioCloud.UserInterface {
    public class ViewModelBase:System.ComponentModel.INotifyPropertyChanged, System.IDisposable {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName) {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property) {
            LambdaExpression lambda = property;
            MemberExpression memberExpression;
            // A conversion node around the member access is unwrapped first; for example, () =>
            // ConnectSuccess yields "ConnectSuccess". A body that is not a member access throws
            // InvalidCastException.
            if (lambda.Body is UnaryExpression)
            {
                memberExpression = (MemberExpression)((UnaryExpression)lambda.Body).Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }
            OnPropertyChanged(memberExpression.Member.Name);
        }
        public virtual void Dispose() { }
    }
}
