/*
 * Stores every view-model property in one dictionary keyed by the property's name, which GetName
 * takes from a lambda such as () => IsLoggedIn. PropertyChanged is raised through SetValue or
 * Notify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace EvlaBex.Base
{
    /// <summary>
    /// Base of every view model: keeps each property's value by name and raises PropertyChanged
    /// when a value changes.
    /// </summary>
    public abstract class AVM : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// The empty delegate lets the event be raised with no subscribers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected T GetValue<T>(Expression<Func<T>> property)
        {
            object value;
            // A property never set reads as default(T), e.g. false or null.
            if (_values.TryGetValue(GetName(property), out value))
                return (T)value;
            return default(T);
        }

        protected void SetValue<T>(T value, Expression<Func<T>> property)
        {
            var name = GetName(property);
            object old;
            // The first set always raises, even when the value equals the default; Equals compares
            // arrays by reference.
            if (_values.TryGetValue(name, out old) && Equals(old, value))
                return;
            _values[name] = value;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        protected void Notify<T>(Expression<Func<T>> property)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(GetName(property)));
        }

        private static string GetName<T>(Expression<Func<T>> property)
        {
            // Only a lambda whose body is a member access, like () => All, works; anything else
            // throws InvalidCastException.
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
