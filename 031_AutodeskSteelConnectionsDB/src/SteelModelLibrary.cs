using System;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>The steel model's rules on parameter values, which the host's steel elements are edited by; registered with the host at start-up.</summary>
    internal class SteelModelLibrary
    {
        /// <summary>The hole angles a hole parameter offers, in radians, by their key.</summary>
        private static readonly double[] s_holeAngles = { 0.0, Math.PI / 6, Math.PI / 4, Math.PI / 3, Math.PI / 2 };

        internal static SteelModelLibrary Instance { get; } = new SteelModelLibrary();

        /// <summary>The lower (double) weld can be edited unless the weld is a shop weld without a weld.</summary>
        internal bool IsLowerWeldingChangeable(WeldPattern.eWeldType weldType) => weldType != WeldPattern.eWeldType.k_ShopNoWeld;

        /// <summary>
        /// Sets a parameter value on the steel object's element and returns the elements whose values
        /// followed from it (the element itself when the value changed).
        /// </summary>
        internal System.Collections.Generic.HashSet<ElementId> UpdateDependentParamValues(Document doc, Guid extId, BuiltInParameter changedParameter, ParameterValue value)
        {
            var changed = new System.Collections.Generic.HashSet<ElementId>();
            var element = doc.GetElement(Autodesk.Revit.DB.Steel.SteelElementProperties.GetRevitId(doc, extId));
            if (element == null || value == null)
                return changed;
            string key = changedParameter.ToString();
            if (!element.ParameterStore.TryGetValue(key, out var old) || !Equals(old, value.Value))
            {
                element.ParameterStore[key] = value.Value;
                changed.Add(element.Id);
            }
            return changed;
        }

        /// <summary>The key of the offered angle nearest to the given one.</summary>
        internal void GetKeyForHoleAngle(double angle, out int key)
        {
            key = 0;
            for (int i = 1; i < s_holeAngles.Length; i++)
                if (Math.Abs(s_holeAngles[i] - angle) < Math.Abs(s_holeAngles[key] - angle))
                    key = i;
        }

        internal void GetHoleAngleValueFromKey(int key, ref double angle)
        {
            if (key >= 0 && key < s_holeAngles.Length)
                angle = s_holeAngles[key];
        }
    }
}
