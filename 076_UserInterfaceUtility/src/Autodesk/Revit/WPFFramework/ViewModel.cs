/*
 * Base view model built on DependencyObject that holds an IsDirty dependency property, whose
 * protected setter raises IsDirtyChanged only when the value really changes.
 */
using System;
using System.Windows;

namespace Autodesk.Revit.WPFFramework
{
    /// <summary>
    /// Provides a base for ViewModels, which leverage shared MVVM base classes.
    /// </summary>
    public abstract class ViewModel : DependencyObject, IViewModel
    {
        protected ViewModel()
        {
        }

        // Dependency properties

        public static readonly DependencyProperty IsDirtyProperty =
            DependencyProperty.Register("IsDirty", typeof(Boolean), typeof(ViewModel));

        // Regular properties

        public Boolean IsDirty
        {
            get { return (Boolean)GetValue(IsDirtyProperty); }
            protected set
            {
                // The old value is read first so the event fires only on a real change; changes
                // made straight through SetValue or a binding skip this setter and raise nothing,
                // and the event args are null.
                Boolean originalValue = IsDirty;
                SetValue(IsDirtyProperty, value);
                if (originalValue != value && IsDirtyChanged != null)
                    IsDirtyChanged(this, null);
            }
        }

        // Events

        public event EventHandler IsDirtyChanged;
    }
}
