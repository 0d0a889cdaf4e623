/*
 * Decides, as a WPF multi-binding converter, whether the sequence control is enabled for the
 * template being edited. The eight bound values arrive in a fixed order. It returns false when any
 * value is missing, when several categories are selected, when numbering is off, or when the
 * template status is one of two blocking values. Otherwise it records, for each category and
 * output parameter, the lowest priority among enabled templates that share a category with the
 * scope. It returns true only when the edited template's priority equals that lowest value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.DB;
using NumberingUI.Properties;

namespace Autodesk.NumberingUI.GUI
{
    public class EnableNumberingSequenceConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // These checks guard the unboxing casts below: a null or DependencyProperty.UnsetValue
            // slot, which WPF supplies while a binding is unresolved, would make a cast throw.
            if (values == null || values[0] == null || values[1] == null || values[2] == null || values[3] == null ||
                values[4] == null || values[5] == null || values[6] == null || values[7] == null)
            {
                return false;
            }

            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue ||
                values[2] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue ||
                values[4] == DependencyProperty.UnsetValue || values[5] == DependencyProperty.UnsetValue ||
                values[6] == DependencyProperty.UnsetValue || values[7] == DependencyProperty.UnsetValue)
            {
                return false;
            }

            bool enableNumbering = (bool)values[0];
            int categoryPriority = (int)values[1];
            List<BuiltInCategory> scope = new List<BuiltInCategory>((List<BuiltInCategory>)values[2]);
            bool isMultiplecategories = (bool)values[3];
            NumberingParameter midified = (NumberingParameter)values[4];
            string templateStatus = (string)values[5];
            string templateName = (string)values[6];

            // values[7] must be an ObservableCollection of templates and values[2] a List of
            // categories; both are copied into new lists for the queries.
            List<NumberingTemplateInfo> templates =
                new List<NumberingTemplateInfo>((ObservableCollection<NumberingTemplateInfo>)values[7]);

            if (isMultiplecategories == true)
            {
                return false;
            }

            if (enableNumbering == false)
            {
                return false;
            }

            if (templateStatus == Resource1.String_NumberingDialogTemplateStatusEnabledNA ||
                templateStatus == Resource1.String_NumberingDialogTemplateStatusDisabled)
            {
                return false;
            }

            // The query keeps templates sharing at least one category with the scope, and the next
            // one keeps only the enabled ones; both run lazily inside the loop.
            var templatesSameCategory = templates.Where(template =>
                template.Categories.Any(x => scope.Any(y => y == x)));

            var templatesSameCategoryEnabled = templatesSameCategory.Where(template => template.Enabled);
            int maximumPriority = int.MaxValue;
            // The key is (category, output parameter id) and the value is the lowest Priority
            // number seen for that pair.
            Dictionary<(BuiltInCategory Category, ElementId ParameterId), int> numberingOutputParameterPriorities = [];

            foreach (var template in templatesSameCategoryEnabled)
            {
                ElementId templateOutputParameterId = template._NumberingOutputParameter.ParameterId;
                string templateOriginalScope = template.Scopes;

                foreach (var category in template.Categories)
                {
                    // Seeding with int.MaxValue makes the first template always win the
                    // comparison, and later templates replace the value only with an equal or
                    // lower number. Example: Door templates with priorities 3 and then 1 for one
                    // parameter leave 1.
                    if (!(numberingOutputParameterPriorities.TryGetValue(
                            (category, templateOutputParameterId), out int c)))
                    {
                        numberingOutputParameterPriorities[(category, templateOutputParameterId)] = maximumPriority;
                    }

                    if (template.Priority <= numberingOutputParameterPriorities[(category, templateOutputParameterId)])
                    {
                        numberingOutputParameterPriorities[(category, templateOutputParameterId)] = template.Priority;
                    }
                }
            }

            // The first pass checks that some enabled template numbers the edited parameter in a
            // scope category; if none does, the result is false.
            bool priorityExists = false;
            foreach (var category in scope)
            {
                if (numberingOutputParameterPriorities.ContainsKey((category, midified.ParameterId)))
                {
                    priorityExists = true;
                    break;
                }
            }

            if (!priorityExists)
            {
                return false;
            }

            // The second pass succeeds only when the recorded lowest priority equals
            // categoryPriority. With templates at 1 and 2 the pair records 1, so a template at 2
            // fails.
            priorityExists = false;
            foreach (var category in scope)
            {
                if (numberingOutputParameterPriorities.ContainsKey((category, midified.ParameterId)) &&
                    numberingOutputParameterPriorities[(category, midified.ParameterId)] == categoryPriority)
                {
                    priorityExists = true;
                    break;
                }
            }

            if (!(priorityExists))
            {
                // As a side effect of conversion, the first template named templateName gets the
                // EnabledNA status text, which makes the status check above return false on later
                // evaluations.
                var t = templates.Where(template => template.Name == templateName).First();
                t.TemplateStatus = Resource1.String_NumberingDialogTemplateStatusEnabledNA;

                return false;
            }

            return priorityExists;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
