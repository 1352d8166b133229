/*
 * Raises INotifyPropertyChanged for derived view models, taking the property name either as a
 * string or from a lambda such as () => BusStatus.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;

namespace DalriLin.Common
{
    /// <summary>
    /// Базовая модель представления: уведомление об изменении свойств.
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged
    {
        protected CultureInfo _provider = new CultureInfo("ru-RU", false);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            // The lambda body must be a member access: () => BusStatus yields "BusStatus", and any
            // other body throws InvalidCastException.
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
