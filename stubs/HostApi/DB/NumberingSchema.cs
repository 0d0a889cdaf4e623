// Stand-in for the host's API: a numbering schema (template) of the document and the host's numbering of elements by it.
// A schema numbers the elements of its categories that no schema of a higher priority numbers: elements are split into
// partitions by the values of the partitioning parameters, elements that match (same matching parameter values, and
// location when geometry matches) share a number, and a number once given stays. The settings and each element's number
// are kept in parameters, so they survive a save.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class NumberingSchema : Element
    {
        /// <summary>The highest number that a sequence can start at.</summary>
        public const int MaximumStartingNumber = 99999999;

        public NumberingSchema(Document document) : base(document)
        {
        }

        /// <summary>Whether the schema numbers through the host's newer numbering engine; a model sets it on the schema.</summary>
        public bool UsingNOBLE => ParameterValues.TryGetValue(nameof(UsingNOBLE), out var value) && Convert.ToInt32(value) != 0;

        /// <summary>The parameter under which an element keeps the number this schema gave it.</summary>
        private string NumberKey => $"NumberingSchema {Id.Value} number";

        public static IList<AdvancedNumberingSchemaSettings> GetAllAdvancedNumberingSchemaSettingsForADocument(Document document) =>
            Schemas(document).Select(schema => schema.GetSettings()).ToList();

        public static NumberingSchema GetNumberingSchema(Document document, string name) => Schemas(document).FirstOrDefault(schema => schema.Name == name);

        /// <summary>
        /// Replaces every numbering schema of the document with these settings: a schema named by OldName (else by Name) is kept
        /// with its numbers, a new name makes a new schema, a schema not named is deleted. Then the elements are numbered again.
        /// </summary>
        public static void SetAllAdvancedNumberingSchemaSettingsForADocument(Document document, IList<AdvancedNumberingSchemaSettings> settings)
        {
            CheckModifiable(document);
            var duplicate = settings.GroupBy(s => s.Name).FirstOrDefault(group => group.Count() > 1);
            if (duplicate != null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException($"Two numbering schemas are named {duplicate.Key}.");
            }
            var existing = Schemas(document).ToList();
            var kept = new List<NumberingSchema>();
            foreach (var setting in settings)
            {
                var schema = existing.FirstOrDefault(s => !kept.Contains(s) && s.Name == (string.IsNullOrEmpty(setting.OldName) ? setting.Name : setting.OldName));
                if (schema == null)
                {
                    schema = new NumberingSchema(document);
                    document.AddElement(schema);
                }
                schema.Name = setting.Name;
                schema.SetSettings(setting);
                kept.Add(schema);
            }
            foreach (var schema in existing.Except(kept))
            {
                foreach (var element in document.AllElements)
                {
                    element.ParameterValues.Remove(schema.NumberKey);
                }
                document.Delete(schema.Id);
            }
            Renumber(document);
        }

        /// <summary>False when a schema's numbers depend, through other schemas' matching, partitioning or labels, on its own numbers.</summary>
        public static bool ValidateCircularDependency(Document document, IList<AdvancedNumberingSchemaSettings> settings)
        {
            // A schema reads the output of another when that output is one of its matching, partitioning or label parameters.
            bool Reads(AdvancedNumberingSchemaSettings reader, AdvancedNumberingSchemaSettings writer)
            {
                var output = writer.GetNumberingOutputParameter().ParameterId;
                return reader.GetMatchingParameters().Concat(reader.GetPartitioningParameters()).Any(p => p.ParameterId == output)
                    || reader != writer && reader.GetFormatting().GetParameters().Any(p => p.GetParameter()?.ParameterId == output);
            }
            var state = new Dictionary<AdvancedNumberingSchemaSettings, int>();
            bool Cycles(AdvancedNumberingSchemaSettings setting)
            {
                state.TryGetValue(setting, out var seen);
                if (seen != 0)
                {
                    return seen == 1;
                }
                state[setting] = 1;
                var cycles = settings.Where(writer => Reads(setting, writer)).Any(Cycles);
                state[setting] = 2;
                return cycles;
            }
            return !settings.Any(Cycles);
        }

        /// <summary>The parameters that the elements of the category have and that a numbering schema can use.</summary>
        public static IList<NumberingParameter> GetAvailableParameters(ElementId categoryId, Document document) =>
            document.AllElements.Where(e => e.Category?.Id == categoryId && !(e is NumberingSchema))
                .SelectMany(e => e.ParameterValues.Keys).Distinct().OrderBy(name => name)
                .Select(name => InternalDefinition.IdOf(document, name)).Where(id => id != null)
                .Select(id => new NumberingParameter(id, NumberingParameterType.Native)).ToList();

        /// <summary>Whether a numbering schema may number the category.</summary>
        public static bool ValidateSteelScopeCategory(ElementId categoryId) =>
            categoryId.Value >= int.MinValue && Category.IsBuiltInCategoryValid((BuiltInCategory)(int)categoryId.Value);

        /// <summary>For each referenced element, each schema that numbers it and the partition it stands in.</summary>
        public static IList<NumberedReferenceInfo> GetNumberingInfoForReferences(Document document, IList<Reference> references) =>
            references.Select(reference => document.GetElement(reference.ElementId)).Where(element => element != null)
                .SelectMany(element => Schemas(document).Where(schema => element.ParameterValues.ContainsKey(schema.NumberKey))
                    .Select(schema => new NumberedReferenceInfo(new Reference(element), schema, schema.PartitionOf(element)))).ToList();

        public NumberingFormatSettings GetFormatting() => GetSettings().GetFormatting();

        public int GetNumberOfPartitions() => Numbered().Select(PartitionOf).Distinct().Count();

        public int GetNumberOfSubelements() => Numbered().Count();

        /// <summary>One sequence a partition, in partition order.</summary>
        public IList<NumberingSequenceInfo> GetNumberingSequencesInfos()
        {
            var formatting = GetFormatting();
            return Numbered().GroupBy(PartitionOf).OrderBy(partition => partition.Key).Select(partition =>
            {
                var numbers = partition.Select(NumberOf).Distinct().ToList();
                int first = numbers.Min(), last = numbers.Max();
                return new NumberingSequenceInfo(partition.Key, partition.Count(), first, numbers.Count < last - first + 1, formatting.Format(first), formatting.Format(last));
            }).ToList();
        }

        /// <summary>Whether a partition can be renamed: the schema partitions by one parameter that the elements keep.</summary>
        public bool CanChangePartitioningValue()
        {
            var partitioning = GetSettings().GetPartitioningParameters();
            return partitioning.Count == 1 && InternalDefinition.NameOf(Document, partitioning.First().ParameterId) != null;
        }

        /// <summary>Moves a partition's numbers so that its first number is the given one, keeping the steps between them.</summary>
        public void ShiftNumbers(string partitionName, int firstNumber)
        {
            CheckModifiable(Document);
            if (firstNumber < 1 || firstNumber > MaximumStartingNumber)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException($"A sequence starts between 1 and {MaximumStartingNumber}.");
            }
            var elements = Partition(partitionName);
            var shift = firstNumber - elements.Min(NumberOf);
            elements.ForEach(element => element.ParameterValues[NumberKey] = NumberOf(element) + shift);
            Renumber(Document);
        }

        /// <summary>Numbers a partition again from its first number with no unused number between.</summary>
        public void RemoveGaps(string partitionName)
        {
            CheckModifiable(Document);
            var elements = Partition(partitionName);
            var numbers = elements.Select(NumberOf).Distinct().OrderBy(n => n).ToList();
            elements.ForEach(element => element.ParameterValues[NumberKey] = numbers[0] + numbers.IndexOf(NumberOf(element)));
            Renumber(Document);
        }

        /// <summary>Gives the elements of a partition another value of the partitioning parameter, which moves them to that partition.</summary>
        public void ChangePartitioningValue(string partitionName, string newPartitionName)
        {
            CheckModifiable(Document);
            if (!CanChangePartitioningValue())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The schema's partitions can't be renamed.");
            }
            var name = InternalDefinition.NameOf(Document, GetSettings().GetPartitioningParameters().First().ParameterId);
            Partition(partitionName).ForEach(element => element.ParameterValues[name] = newPartitionName);
            Renumber(Document);
        }

        private static IEnumerable<NumberingSchema> Schemas(Document document) => document.AllElements.OfType<NumberingSchema>();

        private static void CheckModifiable(Document document)
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can be changed only inside a transaction.");
            }
        }

        private IEnumerable<Element> Numbered() => Document.AllElements.Where(element => element.ParameterValues.ContainsKey(NumberKey));

        private List<Element> Partition(string partitionName)
        {
            var elements = Numbered().Where(element => PartitionOf(element) == partitionName).ToList();
            return elements.Count > 0 ? elements : throw new Autodesk.Revit.Exceptions.ArgumentException($"The schema has no partition {partitionName}.");
        }

        private int NumberOf(Element element) => Convert.ToInt32(element.ParameterValues[NumberKey]);

        private string ValueOf(Element element, NumberingParameter parameter)
        {
            var name = InternalDefinition.NameOf(Document, parameter.ParameterId);
            return name != null && element.ParameterValues.TryGetValue(name, out var value) ? Convert.ToString(value) : string.Empty;
        }

        private string PartitionOf(Element element) => string.Join("-", GetSettings().GetPartitioningParameters().Select(p => ValueOf(element, p)));

        /// <summary>Elements with the same key share a number; with nothing to match by, each element has its own.</summary>
        private string MatchKeyOf(Element element, AdvancedNumberingSchemaSettings settings)
        {
            var values = settings.GetMatchingParameters().Select(p => ValueOf(element, p)).ToList();
            if (settings.MatchGeometry)
            {
                values.Add(element.Location?.Describe() ?? string.Empty);
            }
            // The host's own matching of the category: elements match when all their own values do.
            if (settings.GetUseBuiltInMatchingForCategories().TryGetValue(element.Category.Id, out var builtIn) && builtIn)
            {
                var output = InternalDefinition.NameOf(Document, settings.GetNumberingOutputParameter().ParameterId);
                values.AddRange(element.ParameterValues.Where(pair => !pair.Key.StartsWith("NumberingSchema ") && pair.Key != output)
                    .OrderBy(pair => pair.Key).Select(pair => $"{pair.Key}={pair.Value}"));
            }
            return values.Count == 0 ? "#" + element.Id.Value : string.Join("|", values);
        }

        /// <summary>Numbers the elements by every enabled schema, the lowest priority first, and writes each number's label.</summary>
        internal static void Renumber(Document document)
        {
            var claimed = new HashSet<ElementId>();
            foreach (var schema in Schemas(document).Select(s => (schema: s, settings: s.GetSettings())).OrderBy(s => s.settings.Priority).ToList())
            {
                var settings = schema.settings;
                var elements = document.AllElements.Where(e => settings.Enabled && e.Category != null && !(e is NumberingSchema)
                    && settings.GetCategories().Contains(e.Category.Id) && !claimed.Contains(e.Id)).ToList();
                foreach (var element in document.AllElements.Except(elements))
                {
                    element.ParameterValues.Remove(schema.schema.NumberKey);
                }
                foreach (var partition in elements.GroupBy(schema.schema.PartitionOf))
                {
                    schema.schema.NumberPartition(partition.GroupBy(e => schema.schema.MatchKeyOf(e, settings)).ToList(), settings);
                }
                claimed.UnionWith(elements.Select(e => e.Id));
            }
        }

        /// <summary>A matching group keeps the lowest number one of its elements had, unless another group has it; the others get the next numbers.</summary>
        private void NumberPartition(IList<IGrouping<string, Element>> groups, AdvancedNumberingSchemaSettings settings)
        {
            var numbers = new Dictionary<string, int>();
            foreach (var group in groups)
            {
                var had = group.Where(e => e.ParameterValues.ContainsKey(NumberKey)).Select(NumberOf).DefaultIfEmpty(0).Min();
                if (had > 0 && !numbers.ContainsValue(had))
                {
                    numbers[group.Key] = had;
                }
            }
            var next = numbers.Count == 0 ? 1 : numbers.Values.Max() + 1;
            foreach (var group in groups.Where(g => !numbers.ContainsKey(g.Key)))
            {
                numbers[group.Key] = next++;
            }
            var first = numbers.Values.Min();
            var output = InternalDefinition.NameOf(Document, settings.GetNumberingOutputParameter().ParameterId);
            foreach (var group in groups)
            {
                foreach (var element in group)
                {
                    element.ParameterValues[NumberKey] = numbers[group.Key];
                    if (output != null)
                    {
                        element.ParameterValues[output] = Label(element, numbers[group.Key], numbers[group.Key] == first, settings);
                    }
                }
            }
        }

        /// <summary>The label of a number: each label parameter's value between its prefix and suffix, separated; the number alone when none.</summary>
        private string Label(Element element, int number, bool isFirst, AdvancedNumberingSchemaSettings settings)
        {
            var formatting = settings.GetFormatting();
            var option = formatting.FirstNumberFormattingOption;
            var numberText = !isFirst || option == FirstNumberFormattingOptions.ShowFirstNumberWithFormat ? formatting.Format(number)
                : option == FirstNumberFormattingOptions.FirstNumberIsHidden ? string.Empty : number.ToString();
            var parts = formatting.GetParameters();
            if (parts.Count == 0)
            {
                return numberText;
            }
            var output = settings.GetNumberingOutputParameter().ParameterId;
            return string.Concat(parts.Select((part, index) => part.Prefix
                + (part.GetParameter().ParameterId == output ? numberText
                    : part.GetParameter().ParameterId == new ElementId(BuiltInParameter.NumberingTemplateName) ? Name
                    : part.GetParameter().ParameterId == new ElementId(BuiltInParameter.NumberingTemplateId) ? Id.Value.ToString()
                    : ValueOf(element, part.GetParameter()))
                + part.Suffix + (index < parts.Count - 1 ? part.Separator : string.Empty)));
        }

        /// <summary>Stand-in plumbing: the schema's settings, read from its parameters.</summary>
        internal AdvancedNumberingSchemaSettings GetSettings()
        {
            string Text(string key) => ParameterValues.TryGetValue(key, out var value) ? Convert.ToString(value) : string.Empty;
            int Number(string key) => ParameterValues.TryGetValue(key, out var value) ? Convert.ToInt32(value) : 0;
            IEnumerable<string> List(string key, char separator) => Text(key).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            var settings = new AdvancedNumberingSchemaSettings
            {
                Name = Name,
                Enabled = Number("Enabled") != 0,
                Priority = Number("Priority"),
                MatchGeometry = Number("MatchGeometry") != 0,
            };
            settings.SetCategories(new HashSet<ElementId>(List("Categories", ',').Select(id => new ElementId(long.Parse(id)))));
            if (Text("OutputParameter").Length > 0)
            {
                settings.SetNumberingOutputParameter(NumberingParameter.Parse(Text("OutputParameter")));
            }
            settings.SetMatchingParameters(new HashSet<NumberingParameter>(List("MatchingParameters", ',').Select(NumberingParameter.Parse)));
            settings.SetPartitioningParameters(new HashSet<NumberingParameter>(List("PartitioningParameters", ',').Select(NumberingParameter.Parse)));
            settings.SetUseBuiltInMatchingForCategories(List("BuiltInMatching", ',').Select(pair => pair.Split('='))
                .ToDictionary(pair => new ElementId(long.Parse(pair[0])), pair => pair[1] == "1"));
            var formatting = new NumberingFormatSettings
            {
                MinimumNumberOfDigits = Math.Max(1, Number("MinimumNumberOfDigits")),
                AsCharacters = Number("AsCharacters") != 0,
                UppercaseCharacters = Number("UppercaseCharacters") != 0,
                FirstNumberFormattingOption = Text("FirstNumberFormatting").Length > 0
                    ? (FirstNumberFormattingOptions)Enum.Parse(typeof(FirstNumberFormattingOptions), Text("FirstNumberFormatting")) : FirstNumberFormattingOptions.DoNotFormatFirstNumber,
            };
            // One line a label part: parameter, prefix, sample value, suffix and separator, tab-separated.
            formatting.SetParameters(List("Label", '\n').Select(line => line.Split('\t')).Select(fields =>
            {
                var part = new NumberingFormattedParameter { Prefix = fields[1], SampleValue = fields[2], Suffix = fields[3], Separator = fields[4] };
                part.SetParameter(NumberingParameter.Parse(fields[0]));
                return part;
            }).ToList());
            settings.SetFormatting(formatting);
            return settings;
        }

        private void SetSettings(AdvancedNumberingSchemaSettings settings)
        {
            var formatting = settings.GetFormatting();
            ParameterValues["Enabled"] = settings.Enabled ? 1 : 0;
            ParameterValues["Priority"] = settings.Priority;
            ParameterValues["MatchGeometry"] = settings.MatchGeometry ? 1 : 0;
            ParameterValues["Categories"] = string.Join(",", settings.GetCategories().Select(id => id.Value));
            ParameterValues["OutputParameter"] = settings.GetNumberingOutputParameter()?.ToString() ?? string.Empty;
            ParameterValues["MatchingParameters"] = string.Join(",", settings.GetMatchingParameters());
            ParameterValues["PartitioningParameters"] = string.Join(",", settings.GetPartitioningParameters());
            ParameterValues["BuiltInMatching"] = string.Join(",", settings.GetUseBuiltInMatchingForCategories().Select(pair => $"{pair.Key.Value}={(pair.Value ? 1 : 0)}"));
            ParameterValues["MinimumNumberOfDigits"] = formatting.MinimumNumberOfDigits;
            ParameterValues["AsCharacters"] = formatting.AsCharacters ? 1 : 0;
            ParameterValues["UppercaseCharacters"] = formatting.UppercaseCharacters ? 1 : 0;
            ParameterValues["FirstNumberFormatting"] = formatting.FirstNumberFormattingOption.ToString();
            ParameterValues["Label"] = string.Join("\n", formatting.GetParameters().Select(part =>
                string.Join("\t", part.GetParameter(), part.Prefix, part.SampleValue, part.Suffix, part.Separator)));
        }
    }
}
