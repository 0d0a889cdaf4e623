using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;

namespace CefSharp.MinimalExample.Wpf.Mvvm
{
    /// <summary>
    /// Extension methods for raising INotifyPropertyChanged events in a strongly typed fashion.
    /// </summary>
    public static class PropertyChangedExtensionMethods
    {
        /// <summary>
        /// Strongly-typed alternative to OnPropertyChanged, can be used for implementations of INotifyPropertyChanged on any type, not just those inheriting this class.
        /// </summary>
        /// <typeparam name="T">The type of the field that changed.</typeparam>
        /// <param name="handler">The PropertyChangedEventHandler to extend (usually the PropertyChanged field on a type that implements INotifyPropertyChanged).</param>
        /// <param name="field">Reference to the property's backing field.</param>
        /// <param name="value">The new value for the property.</param>
        /// <param name="memberExpression">An expression that evaluates to the property itself.</param>
        /// <returns>true if the field is changed (i.e. if the new value was not equal to the old value); otherwise false.</returns>
        /// <example>
        /// private int myInt;
        /// public int MyInt
        /// {
        ///     get { return myInt; }
        ///     set { PropertyChanged.ChangeAndNotify(ref myInt, value, () => MyInt); }
        /// }
        /// </example>
        public static bool ChangeAndNotify<T>(this PropertyChangedEventHandler handler, ref T field, T value, System.Linq.Expressions.Expression<Func<T>> memberExpression)
        {
            if (memberExpression == null)
            {
                throw new ArgumentNullException(nameof(memberExpression));
            }
            var body = memberExpression.Body as System.Linq.Expressions.MemberExpression;
            // Only member access is accepted. A lambda such as () => 5 or a method call is
            // rejected.
            if (body == null)
            {
                throw new ArgumentException("Lambda must return a property.");
            }

            // An equal value changes nothing, raises nothing and returns false.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            // The event is raised only when the property is read off a constant, as () => MyInt
            // inside an instance does, where that instance becomes the sender. Otherwise the field
            // is still updated and true returned, with no event.
            var constantExpression = body.Expression as System.Linq.Expressions.ConstantExpression;
            
            if (constantExpression != null)
            {
                var lambda = System.Linq.Expressions.Expression.Lambda(constantExpression, Array.Empty<System.Linq.Expressions.ParameterExpression>());
                var del = lambda.Compile();
                var constant = del.DynamicInvoke(Array.Empty<object>());

                // With no subscribers the field is still set and true is returned.
                if (handler != null)
                {
                    handler(constant, new PropertyChangedEventArgs(body.Member.Name));
                }
            }
            return true;
        }
    }
}
