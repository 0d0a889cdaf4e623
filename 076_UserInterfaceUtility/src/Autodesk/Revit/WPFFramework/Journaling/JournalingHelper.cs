using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Automation;

namespace Autodesk.Revit.WPFFramework.Journaling
{ 
    /// <summary>
    /// Maps an attached JournalingId onto the element's AutomationId, which session journals
    /// record, prefixed by the nearest ancestor's automation id.
    /// </summary>
    public sealed class JournalingHelper
    {
        #region Attached Properties

        public static readonly DependencyProperty JournalingIdProperty = DependencyProperty.RegisterAttached(
            "JournalingId",
            typeof(string),
            typeof(JournalingHelper),
            new FrameworkPropertyMetadata(string.Empty, OnJournalingIdChanged));

        #endregion

        #region Private Static Functions

        /// <summary>
        /// Steps one level up: logical parent, then templated parent, then visual parent, then
        /// owning ItemsControl, in that order. Returns null for a non-FrameworkElement or a root,
        /// which ends the walk in the Loaded handler.
        /// </summary>
        private static DependencyObject GetAutomationParent(DependencyObject element)
        {
            if (!(element is FrameworkElement))
            {
                return null;
            }
            FrameworkElement current = (FrameworkElement)element;
            if (current.Parent != null)
            {
                element = current.Parent;
            }
            else if (current.TemplatedParent != null)
            {
                element = current.TemplatedParent;
            }
            else if (VisualTreeHelper.GetParent(element) != null)
            {
                element = VisualTreeHelper.GetParent(element);
            }
            else if (current is ItemsControl)
            {
                element = ItemsControl.ItemsControlFromItemContainer(current);
            }
            else
            {
                element = null;
            }
            return element;
        }

        #endregion

        #region Private Static Callback

        /// <summary>
        /// Handles OnJournalingIdChanged events for the attached properties.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnJournalingIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Apply automation ids to controls that implement FrameworkElement.  This ensures that journaling files
            // honor your custom automation ids.  The id is applied once the element is loaded.
            if (d is FrameworkElement)
            {
                ((FrameworkElement)d).Loaded += delegate (object o2, RoutedEventArgs e2) 
                {
                    // This snippet creates a parent based id naming scheme.  It has the overall effect of creating an 
                    // id like "Control_btnGo", prefixed by the closest ancestor's automation id, so that the
                    // automation id stays uniquely identifying when a similar control appears in a different context.

                    string newJournalingId = JournalingHelper.GetJournalingId((UIElement)o2);
                    // Each pass starts from the JournalingId value, not the current AutomationId,
                    // so a repeated Loaded yields the same id rather than stacking prefixes.
                    DependencyObject parent = GetAutomationParent((UIElement)o2);
                    while (parent != null)
                    {
                        if (parent is UIElement)
                        {
                            string parentId = AutomationProperties.GetAutomationId((UIElement)parent);
                            // Ancestors without an automation id are skipped. Only the first one
                            // that has one contributes, and the walk stops there.
                            if (!string.IsNullOrEmpty(parentId))
                            {
                                newJournalingId = parentId + "_" + newJournalingId;
                                break;
                            }
                        }
                        parent = GetAutomationParent(parent);
                    }
                    // commas break journals
                    newJournalingId = newJournalingId.Replace(',', ' ');
                    AutomationProperties.SetAutomationId((UIElement)o2, newJournalingId);
                };
            }
        }

        #endregion

        #region JournalingId

        public static void SetJournalingId(UIElement element, string value)
        {
            element.SetValue(JournalingIdProperty, value);
        }

        public static string GetJournalingId(UIElement element)
        {
            object obj = element.GetValue(JournalingIdProperty);
            // Null becomes an empty string, so the concatenation and Replace in the Loaded handler
            // never see null.
            return obj == null ? string.Empty : obj.ToString();
        }
        #endregion
    }
}
