// Stand-in for the host's API: a load combination of load cases with factors, and the usages it carries.
// Type, state, usages ("5;7") and components ("3:1.35;4:1.5") live in its parameters, so they survive the model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// Keeps the combination's type, state, usage ids and components as text in its parameter store
    /// and parses that text again on each read. The usage and component setters first check every
    /// id against the document: a usage id must name a load usage, and a component id a load case
    /// or combination. When one doesn't, they throw and store nothing.
    /// </summary>
    public class LoadCombination : Element
    {
        public LoadCombination(Document document) : base(document) { }

        public override string Name
        {
            get => ParameterStore.TryGetValue("Name", out var name) ? (string)name : string.Empty;
            set { UniqueNames.CheckRename(this, value); ParameterStore["Name"] = value; }
        }

        public LoadCombinationType Type
        {
            get => ParameterStore.TryGetValue("Type", out var type) ? (LoadCombinationType)Enum.Parse(typeof(LoadCombinationType), (string)type) : LoadCombinationType.Combination;
            set => ParameterStore["Type"] = value.ToString();
        }

        public LoadCombinationState State
        {
            get => ParameterStore.TryGetValue("State", out var state) ? (LoadCombinationState)Enum.Parse(typeof(LoadCombinationState), (string)state) : LoadCombinationState.Serviceability;
            set => ParameterStore["State"] = value.ToString();
        }

        public IList<ElementId> GetUsageIds() => Items("Usages").Select(item => new ElementId(long.Parse(item))).ToList();

        public void SetUsageIds(IList<ElementId> usageIds)
        {
            if (usageIds.Any(id => !(Document.GetElement(id) is LoadUsage)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("An id is not a load usage.");
            }
            ParameterStore["Usages"] = string.Join(";", usageIds.Select(id => id.Value));
        }

        public IList<LoadComponent> GetComponents() => Items("Components")
            .Select(item => item.Split(':'))
            .Select(pair => new LoadComponent(new ElementId(long.Parse(pair[0])), double.Parse(pair[1], CultureInfo.InvariantCulture)))
            .ToList();

        public void SetComponents(IList<LoadComponent> components)
        {
            if (components.Any(c => !(Document.GetElement(c.LoadCaseOrCombinationId) is LoadCase || Document.GetElement(c.LoadCaseOrCombinationId) is LoadCombination)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A component is not a load case or load combination.");
            }
            ParameterStore["Components"] = string.Join(";", components.Select(c => c.LoadCaseOrCombinationId.Value + ":" + c.Factor.ToString("R", CultureInfo.InvariantCulture)));
        }

        public static LoadCombination Create(Document document, string name) =>
            Create(document, name, LoadCombinationType.Combination, LoadCombinationState.Serviceability);

        public static LoadCombination Create(Document document, string name, LoadCombinationType type, LoadCombinationState state)
        {
            var combination = new LoadCombination(document) { Type = type, State = state };
            return UniqueNames.Add(document, combination, name);
        }

        private IEnumerable<string> Items(string parameter) =>
            (ParameterStore.TryGetValue(parameter, out var value) ? (string)value ?? string.Empty : string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
    }
}
