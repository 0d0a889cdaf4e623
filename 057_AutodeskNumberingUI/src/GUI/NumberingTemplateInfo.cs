/*
 * Holds one numbering template's settings for a bindable dialog row and raises change
 * notifications whenever a setting or a label built from it changes. The template covers a
 * category scope, an output parameter, matching and partitioning parameters, and an ordered list
 * of formatting entries. The constructor fills these from the values passed in, then seeds the
 * formatting list either from saved format settings or with a single default number entry. The
 * label properties (Scopes, Matching, PartitionsLabel, FormattingLabel) turn these settings into
 * display strings through the document's categories and parameters. CompareEqual compares two
 * instances using those labels, and MakeInterfaceCopy builds a schema-less copy for editing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NumberingUI.Properties;
using Document = Autodesk.Revit.DB.Document;

namespace Autodesk.NumberingUI.GUI
{
    /// <summary>
    /// Implements INotifyPropertyChanged so a bound view refreshes; derived labels are re-announced
    /// by the setters of the values they depend on.
    /// </summary>
    public class NumberingTemplateInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Copied from the schema's UsingNOBLE flag in the constructor when a schema is given;
        /// otherwise it keeps its default of false.
        /// </summary>
        public bool UsingNoble { get; set; }

        private NumberingSchema _NumberingSchema;
        private int _Priority;
        public List<BuiltInCategory> _Categories = new();
        private string _Name;
        private bool _Enabled;
        /// <summary>
        /// Parameter that receives the generated number; its ParameterId being InvalidElementId
        /// marks the template invalid at construction.
        /// </summary>
        internal NumberingParameter _NumberingOutputParameter;
        private bool _invalidTemplate;
        private readonly Document _document;

        private int _minimumNumberOfDigits;
        private bool _asCharacters;
        private bool _uppercaseCharacters;

        private List<FormattingParameterInfo> _formattingParameters = new();
        internal List<NumberingParameter> _matchingParameters = new();
        private bool _matchGeometry;
        /// <summary>
        /// Per-category flag; only entries whose value is true add a "&lt;category&gt; Specific"
        /// item to the Matching label.
        /// </summary>
        private Dictionary<BuiltInCategory, bool> _useBuiltInMatchingForCategories = new();

        private string _templateStatus;
        /// <summary>
        /// Raw count text; the NumberOfAffectedElements getter appends the localized word for
        /// elements.
        /// </summary>
        private string _numberOfAffectedElements;
        private string _numberOfPartitions;
        internal List<NumberingParameter> _partitioningParameters = new();

        private FirstNumberFormattingOptions _firstNumberFormattingOption;
        /// <summary>
        /// May return null: the constructor accepts a null schema, and MakeInterfaceCopy always
        /// passes null.
        /// </summary>
        public NumberingSchema GetNumberingSchema()
        {
            return _NumberingSchema;
        }

        public int Priority
        {
            get { return _Priority; }
            set
            {
                if (_Priority != value)
                {
                    _Priority = value;
                    OnPropertyChanged(nameof(Priority));
                }
            }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled != value)
                {
                    _Enabled = value;
                    OnPropertyChanged(nameof(Enabled));
                }
            }
        }

        /// <summary>
        /// The getter hands out the live list, so in-place edits bypass notification and pruning;
        /// only assigning a list runs the setter.
        /// </summary>
        public List<BuiltInCategory> Categories
        {
            get
            {
                return _Categories;
            }

            set
            {
                _Categories = value;
                OnPropertyChanged(nameof(Categories));
                // Scopes is built from Categories, so it is announced too.
                OnPropertyChanged(nameof(Scopes));
                // Drops formatting, matching and partitioning parameters that no category in the
                // new scope offers anymore.
                RemoveUnusedParametersOnCategoryDeletion();
            }
        }

        /// <summary>
        /// Comma-separated category names, in list order; for example [Doors, Walls] gives "Doors,
        /// Walls".
        /// </summary>
        public string Scopes
        {
            get { return CategoriesAsString(); }
        }

        public string OutputParameter
        {
            get { return OutputParameterAsString(); }
        }

        public object NumberingOutputParameter
        {
            get
            { return _NumberingOutputParameter; }
            set
            {
                // A value that is not a NumberingParameter is ignored.
                // Choosing a new output clears InvalidTemplate.
                if (value is NumberingParameter newOutput && !_NumberingOutputParameter.Equal(newOutput))
                {
                    _NumberingOutputParameter = newOutput;
                    // Runs after the assignment because it reads _NumberingOutputParameter to
                    // rebind the number entry.
                    UpdateFormattingParametersWithNewOutput();
                    // Scopes and OutputParameter are derived labels, so they are refreshed along
                    // with the property itself.
                    OnPropertyChanged(nameof(Scopes));
                    OnPropertyChanged(nameof(OutputParameter));
                    OnPropertyChanged(nameof(NumberingOutputParameter));
                    InvalidTemplate = false;
                }
            }
        }

        public bool InvalidTemplate
        {
            get { return _invalidTemplate; }
            set
            {
                if (_invalidTemplate != value)
                {
                    _invalidTemplate = value;
                    OnPropertyChanged(nameof(InvalidTemplate));
                }
            }
        }

        public string Matching
        {
            // Lists the matching parameters in their stored order, then Geometry, then
            // category-specific items; shows the generic "off" text when all are absent.
            get { return ParametersAsString(_matchingParameters, MatchGeometry, UseBuiltInMatchingForCategories, Resource1.String_GenericOff, false); }
        }

        public string FormattingLabel
        {
            get { return FarmatLabelAsString(); }
        }

        public string PartitionsLabel
        {
            get { 
                // Partitioning has no geometry or category items, so an empty dictionary is passed
                // and names are sorted alphabetically.
                return ParametersAsString(_partitioningParameters, false, new Dictionary<BuiltInCategory, bool>(), Resource1.String_GenericOff, true); 
            }
        }

        private string CategoriesAsString()
        {
            var scopeString = new System.Text.StringBuilder();
            for (int i = 0; i < Categories.Count; i++)
            {
                // Looks up each category in _document to get its display name.
                var cat = Category.GetCategory(_document, Categories[i]);
                if (i != 0)
                {
                    scopeString.Append(", ");
                }
                scopeString.Append(cat.Name);
            }
            return scopeString.ToString();
        }

        private string OutputParameterAsString()
        {
            // An empty parameter name is shown as the localized "none" text.
            var param = _NumberingOutputParameter.ParameterToString(_document);
            if (param.Length == 0)
            {
                return Resource1.String_NumberingDiaogNoneDisplay;
            }
            return param;

        }

        public int MinimumNumberOfDigits
        {
            get { return _minimumNumberOfDigits; }
            set
            {
                _minimumNumberOfDigits = value;
                OnPropertyChanged(nameof(MinimumNumberOfDigits));
                OnPropertyChanged(nameof(FormattingLabel));
            }
        }

        public bool AsCharacters
        {
            get { return _asCharacters; }
            set
            {
                _asCharacters = value;
                OnPropertyChanged(nameof(AsCharacters));
                OnPropertyChanged(nameof(FormattingLabel));
            }
        }

        public bool UppercaseCharacters
        {
            get { return _uppercaseCharacters; }
            set
            {
                _uppercaseCharacters = value;
                OnPropertyChanged(nameof(UppercaseCharacters));
                OnPropertyChanged(nameof(FormattingLabel));
            }
        }

        public List<FormattingParameterInfo> FormattingParameters
        {
            get { return _formattingParameters; }
            set
            {
                _formattingParameters = value;
                OnPropertyChanged(nameof(FormattingParameters));
                OnPropertyChanged(nameof(FormattingLabel));
            }
        }

        /// <summary>
        /// Builds a preview by joining, for each formatting entry, prefix + sample value + suffix,
        /// with the entry's separator between entries but not after the last one.
        /// </summary>
        private string FarmatLabelAsString()
        {
            if (FormattingParameters.Any())
            {
                var sampleValueString = "";
                int total = FormattingParameters.Count();
                for (int i = 0; i < total; i++)
                {
                    // Append prefix
                    var formatParam = FormattingParameters[i];
                    sampleValueString += formatParam.ParameterPrefix;

                    // Append value (the number parameter needs more attention than others)
                    if (formatParam.Parameter.Parameter.ParameterId == _NumberingOutputParameter.ParameterId)
                    {
                        // For the output-number entry, leading zeros are trimmed and, when not in
                        // character mode and the trimmed text is no longer than
                        // MinimumNumberOfDigits, it is left-padded with zeros: "0042" with 3
                        // digits becomes "42" and then "042". The result is written back into
                        // SampleValue, so the next call starts from it.
                        formatParam.SampleValue = formatParam.SampleValue.TrimStart('0');
                        // Remove leading zeros for format preview then, if necessary later
                        if (formatParam.SampleValue.Count() <= MinimumNumberOfDigits && !AsCharacters)
                        {
                            formatParam.SampleValue = formatParam.SampleValue.PadLeft(MinimumNumberOfDigits, '0');
                        }
                        sampleValueString += formatParam.SampleValue;
                    }
                    else
                    {
                        sampleValueString += formatParam.SampleValue;
                    }
                    // Append suffix and separator
                    sampleValueString += formatParam.ParameterSuffix;
                    if (i != total - 1)
                    {
                        sampleValueString += formatParam.Separator;
                    }
                }
                return sampleValueString;

            }
            // With no formatting entries, the label falls back to the plain "as numbers" text.
            return Resource1.String_GenericAsNumbers;
        }

        public List<object> MatchingParameters
        {
            // Returns a new boxed list on each call, so edits to the returned list do not change
            // the template.
            get { return _matchingParameters.Select(n => (object)n).ToList(); }
            set
            {
                // Uses "as", so any item that is not a NumberingParameter becomes a null entry in
                // the stored list.
                _matchingParameters = value.Select(o => o as NumberingParameter).ToList();
                OnPropertyChanged(nameof(MatchingParameters));
                OnPropertyChanged(nameof(Matching));
            }
        }

        /// <summary>
        /// Builds a comma-joined label from parameter names, an optional Geometry item and
        /// category-specific items, returning the "none" text when the result would be empty.
        /// </summary>
        private string ParametersAsString(IEnumerable<NumberingParameter> parameters, bool matchGeometry, Dictionary<BuiltInCategory, bool> matchBuiltInForCategories, string none, bool sort)
        {
            var parmStringList = new List<string>();

            if (parameters.Any())
            {
                var stringParams = parameters.Select(param => param.ParameterToString(_document));
                // Example: parameters [Mark, Level] with sort on give "Level, Mark", while with
                // sort off they keep their input order.
                parmStringList.AddRange(sort ? stringParams.OrderBy(name => name) : stringParams);
            }

            if (matchGeometry)
            {
                parmStringList.Add("Geometry");
            }

            // With {Doors: true, Walls: false}, only "Doors Specific" is added, using the
            // category's display name.
            foreach (var useBuiltInMatchingForCategory in matchBuiltInForCategories)
            {
                if (useBuiltInMatchingForCategory.Value)
                {
                    var sb = new System.Text.StringBuilder();
                    var cat = Category.GetCategory(_document, useBuiltInMatchingForCategory.Key);
                    sb.Append(cat.Name);
                    sb.Append(" Specific");
                    parmStringList.Add(sb.ToString());
                }
            }

            if (!parmStringList.Any())
            {
                return none;
            }
            return string.Join(", ", parmStringList);
        }

        public bool MatchGeometry
        {
            get { return _matchGeometry; }
            set
            {
                _matchGeometry = value;
                OnPropertyChanged(nameof(MatchGeometry));
                OnPropertyChanged(nameof(Matching));
            }
        }

        public Dictionary<BuiltInCategory, bool> UseBuiltInMatchingForCategories
        {
            get { return _useBuiltInMatchingForCategories; }
            set
            {
                _useBuiltInMatchingForCategories = value;
                OnPropertyChanged(nameof(UseBuiltInMatchingForCategories));
                OnPropertyChanged(nameof(Matching));
            }
        }

        public string TemplateStatus
        {
            get { return _templateStatus; }
            set
            {
                _templateStatus = value;
                OnPropertyChanged(nameof(TemplateStatus));
                // Setting the status always recomputes the partition and element counts, which
                // depend on it.
                CalculateNumberOfAffectedElements();
            }
        }

        public string NumberOfAffectedElements
        {
            // Example: a stored "12" is shown as "12" followed by a space and the localized
            // elements word.
            get { return _numberOfAffectedElements + " " + Resource1.String_NumberingDialogElements; }
            set
            {
                _numberOfAffectedElements = value;
                OnPropertyChanged(nameof(NumberOfAffectedElements));
            }
        }

        public string NumberOfPartitions
        {
            get
            {
                // Only the exact text "1" uses the singular word; "0" and every other count use
                // the plural.
                if (_numberOfPartitions == "1")
                {
                    return _numberOfPartitions + " " + Resource1.String_GenericPartition;
                }
                return _numberOfPartitions + " " + Resource1.String_GenericPartitions;
            }
            set
            {
                _numberOfPartitions = value;
                OnPropertyChanged(nameof(NumberOfPartitions));
            }
        }

        public List<object> PartitioningParameters
        {
            // Same boxing and copying behaviour as MatchingParameters.
            get { return _partitioningParameters.Select(p => (object)p).ToList(); }
            set
            {
                _partitioningParameters = value.Select(o => o as NumberingParameter).ToList();
                OnPropertyChanged(nameof(PartitioningParameters));
                OnPropertyChanged(nameof(PartitionsLabel));
            }
        }

        /// <summary>
        /// formatSettings is optional; without it, or with no saved parameters, a single default
        /// number entry is created.
        /// </summary>
        internal NumberingTemplateInfo(Document document, NumberingSchema schema, String name, IList<BuiltInCategory> scope, NumberingParameter numberingOutputParameter, IEnumerable<NumberingParameter> matchingParameters, IEnumerable<NumberingParameter> partitioningParameters, bool enabled, int priority, bool matchGeometry, Dictionary<BuiltInCategory, bool> useBuiltInMatchingForCategories, NumberingFormatSettings formatSettings = null)
        {
            // _document must be set before Categories, because the Categories setter queries
            // available parameters from it.
            _document = document;
            // Copies the scope into a new list; the pruning run by this setter finds all three
            // parameter lists still empty at this point.
            Categories = new List<BuiltInCategory>(scope);

            _NumberingOutputParameter = numberingOutputParameter;
            // A template whose output parameter is InvalidElementId is flagged as invalid.
            if (_NumberingOutputParameter.ParameterId == ElementId.InvalidElementId)
            {
                InvalidTemplate = true;
            }
            MatchingParameters = matchingParameters.Select(p => (object)p).ToList();
            PartitioningParameters = partitioningParameters.Select(p => (object)p).ToList();
            Name = name;
            Enabled = enabled;
            _NumberingSchema = schema;
            _Name = name;
            // Priority and the other settings go through their setters, which raise change events
            // for the new values.
            Priority = priority;
            MatchGeometry = matchGeometry;
            // The dictionary is stored as passed, not copied.
            UseBuiltInMatchingForCategories = useBuiltInMatchingForCategories;
            if (schema != null)
            {
                UsingNoble = schema.UsingNOBLE;
            }
            // Runs after Enabled and _NumberingSchema are set, since DetermineTemplateStatus reads
            // both; the TemplateStatus setter then fills the counts.
            TemplateStatus = DetermineTemplateStatus(_NumberingSchema, false);

            // When falling back to the default entry, the settings' AsCharacters only chooses the
            // sample text; MinimumNumberOfDigits is then 1.
            if (formatSettings == null || formatSettings.GetParameters().Count == 0)
            {
                PopulateFormattingWithDefault(document, scope, formatSettings != null && formatSettings.AsCharacters);
            }
            else
            {
                ConvertAndPopulateFormattingParameters(document, formatSettings, scope);
                MinimumNumberOfDigits = formatSettings.MinimumNumberOfDigits;
                AsCharacters = formatSettings.AsCharacters;
                UppercaseCharacters = formatSettings.UppercaseCharacters;
            }
            // Defaults to not formatting the first number unless saved settings supply an option.
            FirstNumberFormattingOption = FirstNumberFormattingOptions.DoNotFormatFirstNumber;
            if (formatSettings != null)
            {
                FirstNumberFormattingOption = formatSettings.FirstNumberFormattingOption;
            }
        }

        /// <summary>
        /// Counts are "0" when the template is disabled, has no applicable schema or has unapplied
        /// changes; otherwise they come from the schema.
        /// </summary>
        private void CalculateNumberOfAffectedElements()
        {
            if (TemplateStatus == Resource1.String_NumberingDialogTemplateStatusDisabled ||
                TemplateStatus == Resource1.String_NumberingDialogTemplateStatusEnabledNA)
            {
                NumberOfPartitions = "0";
                NumberOfAffectedElements = "0";
                return;
            }

            // The null check stops a null schema from being queried when the status check above
            // does not catch it.
            if (_NumberingSchema == null)
            {
                NumberOfPartitions = "0";
                NumberOfAffectedElements = "0";
                return;
            }
            NumberOfPartitions = _NumberingSchema.GetNumberOfPartitions().ToString();
            NumberOfAffectedElements = _NumberingSchema.GetNumberOfSubelements().ToString();
        }

        /// <summary>
        /// Checks in order: disabled wins; then a missing schema or pending changes give the
        /// "enabled, not applicable" status; otherwise the status is "enabled".
        /// </summary>
        private string DetermineTemplateStatus(NumberingSchema schema, bool unappliedChanges)
        {
            if (!Enabled)
            {
                return Resource1.String_NumberingDialogTemplateStatusDisabled;
            }
            if (schema == null)
            {
                return Resource1.String_NumberingDialogTemplateStatusEnabledNA;
            }
            if (unappliedChanges && Enabled)
            {
                return Resource1.String_NumberingDialogTemplateStatusEnabledNA;
            }
            return Resource1.String_NumberingDialogTemplateStatusEnabled;
        }

        /// <summary>
        /// Recomputes the status, which through the TemplateStatus setter also refreshes both
        /// counts.
        /// </summary>
        public void CalculateAffectedElementsAndTemplateStatus(bool unappliedChanges)
        {
            TemplateStatus = DetermineTemplateStatus(_NumberingSchema, unappliedChanges);
        }

        /// <summary>
        /// Returns true when no comparator finds a difference; each comparator returns true on a
        /// difference, and the first one found ends the check.
        /// </summary>
        public bool CompareEqual(NumberingTemplateInfo other)
        {
            // Most checks compare display labels, so two templates whose names render the same
            // compare as equal, and category order counts through Scopes.
            List<Func<NumberingTemplateInfo, NumberingTemplateInfo, bool>> comparators = new List<Func<NumberingTemplateInfo, NumberingTemplateInfo, bool>>()
            {
                (rhs, lhs) => rhs.Priority != lhs.Priority, // Priority
                (rhs, lhs) => rhs.Enabled != lhs.Enabled, // Enabled
                (rhs, lhs) => rhs.Name != lhs.Name, // Name
                (rhs, lhs) => rhs.Scopes != lhs.Scopes, // Scopes
                (rhs, lhs) => rhs.OutputParameter != lhs.OutputParameter, // Output Parameter
                (rhs, lhs) => rhs.PartitionsLabel != lhs.PartitionsLabel, // Partitioning Parameters
                (rhs, lhs) => rhs.Matching != lhs.Matching, // Matching Parameters
                (rhs, lhs) => rhs.FormattingLabel != lhs.FormattingLabel, // Formatting Parameters and Settings but for all changes except numeric digits and first number format
                (rhs, lhs) => !Equals(rhs.FirstNumberFormattingOption, lhs.FirstNumberFormattingOption), // First Number FormattingOption
                (rhs, lhs) => 
                {
                    // Compares formatting entries position by position with IsEqual, so a change
                    // in order counts as a difference.
                    if (rhs.FormattingParameters.Count != lhs.FormattingParameters.Count)
                    {
                        return true;
                    }
                    for (var i = 0; i < rhs.FormattingParameters.Count; i++)
                    {
                        if (!rhs.FormattingParameters[i].IsEqual(lhs.FormattingParameters[i]))
                        {
                            return true;
                        }
                    }
                    return false;
                }, // Formatting Parameters individually, including numeric digits
                (rhs, lhs) => rhs.MatchGeometry != lhs.MatchGeometry, // Match Geometry
                (rhs, lhs) =>
                {
                    // Different counts mean a difference; with equal counts, both dictionaries are
                    // sorted by key and their key/flag pairs are compared in sequence.
                    if (rhs.UseBuiltInMatchingForCategories.Count != lhs.UseBuiltInMatchingForCategories.Count)
                    {
                        return true;
                    }
                    // UseBuiltInMatchingForCategories here is this instance's, which is also rhs
                    // because the comparators are called as comp(this, other).
                    return UseBuiltInMatchingForCategories.Count != 0 && !rhs.UseBuiltInMatchingForCategories.OrderBy(kvp => kvp.Key).SequenceEqual(lhs.UseBuiltInMatchingForCategories.OrderBy(kvp => kvp.Key));
                }, // Use Built-In Matching
            };

            // TemplateStatus and the counts are left out, so a copy with a different status can
            // still compare equal.
            foreach(var comp in comparators)
            {
                if (comp(this, other))
                {
                    return false;
                }
            }
            return true;
            // Do not compare: Template Status and Number of Affected Elements
        }

        /// <summary>
        /// Builds a copy with no schema, so its status is disabled or not applicable and its counts
        /// are "0".
        /// </summary>
        public NumberingTemplateInfo MakeInterfaceCopy()
        {
            // Omitting formatSettings makes the constructor add a default entry, which is
            // discarded next.
            var interfaceCopy =
                new NumberingTemplateInfo(_document, null, Name, Categories, _NumberingOutputParameter, _matchingParameters, _partitioningParameters, Enabled, Priority, MatchGeometry, UseBuiltInMatchingForCategories);
            // The formatting list is replaced before the settings are copied so that only the
            // source entries remain.
            interfaceCopy.FormattingParameters = new List<FormattingParameterInfo>();
            interfaceCopy.MinimumNumberOfDigits = MinimumNumberOfDigits;
            interfaceCopy.AsCharacters = AsCharacters;
            interfaceCopy.UppercaseCharacters = UppercaseCharacters;
            interfaceCopy.FirstNumberFormattingOption = FirstNumberFormattingOption;
            // Each entry is rebuilt with its own prefix, suffix, separator, sample and
            // removability, while the underlying Parameter object is reused.
            foreach (var formatParam in FormattingParameters)
            {
                interfaceCopy.FormattingParameters.Add(
                    new FormattingParameterInfo(formatParam.Parameter)
                    {
                        Separator = formatParam.Separator,
                        ParameterPrefix = formatParam.ParameterPrefix,
                        ParameterSuffix = formatParam.ParameterSuffix,
                        IsRemovable = formatParam.IsRemovable,
                        SampleValue = formatParam.SampleValue
                    });
            }
            return interfaceCopy;
        }

        /// <summary>
        /// Keeps the formatting list consistent after the output parameter changes. It first
        /// removes entries bound to the new output's id so that parameter does not appear twice.
        /// </summary>
        private void UpdateFormattingParametersWithNewOutput()
        {
            // Removes all parameters which refer to the output parameter
            FormattingParameters.RemoveAll(formatParam => formatParam.Parameter.Parameter.ParameterId == _NumberingOutputParameter.ParameterId);

            // The first non-removable entry holds the number; if there is none, nothing is
            // rebound.
            var i = FormattingParameters.FindIndex(formatParam => !formatParam.IsRemovable);
            if (i == -1)
            {
                // No nonremovable
                return;
            }
            var oldParam = FormattingParameters[i];
            // The new entry is tied to the current categories' ids and carries the number
            // placeholder label.
            var newParam = new ParameterInfo(_NumberingOutputParameter, Categories.Select(s => s.ToElementId()).ToHashSet(), Resource1.String_GenericNumberLabelPlaceholder);
            var newFormattingParameter = new FormattingParameterInfo(newParam)
            {
                IsRemovable = false,
                SampleValue = oldParam.SampleValue,
                ParameterPrefix = oldParam.ParameterPrefix,
                ParameterSuffix = oldParam.ParameterSuffix,
                Separator = oldParam.Separator
            };
            // Replacing the entry in place keeps its position and its prefix, suffix, separator
            // and sample.
            FormattingParameters[i] = newFormattingParameter;
            OnPropertyChanged(nameof(FormattingLabel));
        }

        /// <summary>
        /// Builds the set of parameters available in any current category, removing duplicates, and
        /// filters all three parameter lists against it, raising the matching label event after
        /// each one.
        /// </summary>
        private void RemoveUnusedParametersOnCategoryDeletion()
        {
            // We want to remove parameters which are no longer assicoated to any category
            var allAvailableParameters = Categories.SelectMany(catId => NumberingSchema.GetAvailableParameters(catId.ToElementId(), _document)).Distinct().ToList();

            // Add two built-in parameters which are not provided by the API
            allAvailableParameters.Add(new NumberingParameter(BuiltInParameter.NumberingTemplateName.ToElementId(), NumberingParameterType.Builtin));
            // The template name and template id parameters are added by hand so they survive the
            // filtering.
            allAvailableParameters.Add(new NumberingParameter(BuiltInParameter.NumberingTemplateId.ToElementId(), NumberingParameterType.Builtin));

            // Non-removable entries are filtered the same way as the others, using
            // NumberingParameterEqualityComparer.
            FormattingParameters?.RemoveAll(formatParam => !allAvailableParameters.Contains(formatParam.Parameter.Parameter, new NumberingParameterEqualityComparer()));
            OnPropertyChanged(nameof(FormattingLabel));
            _matchingParameters?.RemoveAll(matchingParam => !allAvailableParameters.Contains(matchingParam, new NumberingParameterEqualityComparer()));
            OnPropertyChanged(nameof(Matching));
            _partitioningParameters?.RemoveAll(partitioningParam => !allAvailableParameters.Contains(partitioningParam, new NumberingParameterEqualityComparer()));
            OnPropertyChanged(nameof(PartitionsLabel));
        }

        /// <summary>
        /// Creates one non-removable entry for the output parameter, with a sample text chosen by
        /// asChars.
        /// </summary>
        private void PopulateFormattingWithDefault(Document document, IList<BuiltInCategory> scope, bool asChars)
        {
            var param = _NumberingOutputParameter;
            var pi = new ParameterInfo(param, scope.Select(s => s.ToElementId()).ToHashSet(), Resource1.String_GenericNumberLabelPlaceholder);
            var formatingInfo = new FormattingParameterInfo(pi)
            {
                IsRemovable = false,
                SampleValue = asChars ? Resource1.String_GenericAsChars : Resource1.String_GenericAsNumbers
            };
            // Resets the minimum digit count to 1 for the default layout.
            MinimumNumberOfDigits = 1;
            FormattingParameters.Add(formatingInfo);
        }

        /// <summary>
        /// Exposed as object for binding; the getter boxes the stored enum value.
        /// </summary>
        public object FirstNumberFormattingOption
        {
            get { return _firstNumberFormattingOption; }
            set
            {
                // The cast means only a FirstNumberFormattingOptions value can be assigned.
                _firstNumberFormattingOption = (FirstNumberFormattingOptions)value;
                OnPropertyChanged("FirstNumberFormattingOption");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling member's name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Rebuilds formatting entries from saved settings, keeping their saved order and skipping
        /// any saved parameter that has no matching candidate.
        /// </summary>
        private void ConvertAndPopulateFormattingParameters(Document document, NumberingFormatSettings formatSettings, IList<BuiltInCategory> scope)
        {
            // Candidates are the parameters of the scope's categories, queried with the output
            // parameter's id.
            var formatParams = ParameterInfo.GetAllFromCategories(document, scope, _NumberingOutputParameter.ParameterId, true).ToList();
            // An invalid output gets an invalid placeholder candidate so that its saved entry can
            // still be matched and kept.
            if (_NumberingOutputParameter.ParameterId == ElementId.InvalidElementId)
            {
                var invalidParam = new NumberingParameter(ElementId.InvalidElementId, NumberingParameterType.Builtin);
                var invalidParamInfo = new ParameterInfo(invalidParam, new HashSet<ElementId>(), Resource1.String_GenericInvalid);
                formatParams.Add(invalidParamInfo
                    );
            }

            foreach (var param in formatSettings.GetParameters())
            {
                // Takes the first candidate equal to the saved parameter; unmatched saved entries
                // are dropped without notice.
                var paramInfo = formatParams.FirstOrDefault(p => p.Parameter.Equal(param.GetParameter()));
                if (paramInfo != null)
                {
                    FormattingParameterInfo formattingParameterInfo;

                    // A built-in output parameter becomes a fresh non-removable entry labelled as
                    // the number parameter, with an empty category set.
                    if (paramInfo.Parameter.ParameterId == _NumberingOutputParameter.ParameterId && paramInfo.Parameter.NumberingParameterType == NumberingParameterType.Builtin)
                    {
                        var outputParameter = new NumberingParameter(_NumberingOutputParameter.ParameterId, NumberingParameterType.Builtin);
                        var outputParameterInfo = new ParameterInfo(outputParameter, new HashSet<ElementId>(), Resource1.NumberParameter);
                        formattingParameterInfo = new FormattingParameterInfo(outputParameterInfo) { IsRemovable = false };
                    }
                    else
                    {
                        formattingParameterInfo = new FormattingParameterInfo(paramInfo);
                    }

                    // overwrite default separators with custom ones
                    formattingParameterInfo.ParameterPrefix = param.Prefix;
                    // Saved prefix, sample, suffix and separator replace the defaults the new
                    // entry was built with.
                    formattingParameterInfo.SampleValue = param.SampleValue;
                    formattingParameterInfo.ParameterSuffix = param.Suffix;
                    formattingParameterInfo.Separator = param.Separator;

                    FormattingParameters.Add(formattingParameterInfo);
                }
            }
        }

    }
}
