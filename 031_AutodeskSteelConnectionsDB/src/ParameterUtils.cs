/*
 * Reads and writes Revit parameter values through two type-keyed tables of small converters, one
 * for setting and one for getting, covering int, double, string and ElementId. Both entry points
 * catch exceptions and raise an assertion instead. A failed read therefore returns default(T), and
 * a failed write just returns.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
  static class ParameterUtils
  {
    delegate void RefAction(object value, ref Parameter parameter);

    static Dictionary<Type, RefAction> _ParameterSet = new Dictionary<Type, RefAction>()
    {
      {typeof(int), SetInt},
      {typeof(double), SetDouble},
      {typeof(string), SetString},
      {typeof(ElementId), SetElementId},
    };
    static Dictionary<Type, Func<Parameter, object>> _ParameterMapGet = new Dictionary<Type, Func<Parameter, object>>()
    {
      {typeof(int), AsInteger},
      {typeof(double), AsDouble},
      {typeof(string), AsString},
      {typeof(ElementId), AsElementId},
    };

    private static void SetInt(object value, ref Parameter parameter)
    {
      parameter.Set(Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture));
    }
    private static void SetDouble(object value, ref Parameter parameter)
    {
      // Converts with the invariant culture, and a NaN result is not written.
      double val = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
      if (!double.IsNaN(val))
        parameter.Set(val);
    }
    private static void SetString(object value, ref Parameter parameter)
    {
      string val = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
      // Null or empty text is skipped, so this path cannot clear a string parameter.
      if (!string.IsNullOrEmpty(val))
        parameter.Set(val);
    }
    private static void SetElementId(object value, ref Parameter parameter)
    {
      parameter.Set(value as ElementId);
    }

    internal static object AsInteger(Parameter parameter)
    {
      return parameter.AsInteger();
    }
    internal static object AsDouble(Parameter parameter)
    {
      return parameter.AsDouble();
    }
    internal static object AsString(Parameter parameter)
    {
      return parameter.AsString();
    }
    internal static object AsElementId(Parameter parameter)
    {
      return parameter.AsElementId();
    }

    /// <summary>
    /// The setter is chosen by the runtime type of value, not by T, so a boxed int still finds
    /// SetInt. A type missing from the table throws KeyNotFoundException, which the catch turns
    /// into an assertion.
    /// </summary>
    internal static void SetParameterValue<T>(Parameter parameter, T value)
    {
      try
      {
        // Do not touch read only members (project parameter is readonly for example).
        if (null != parameter && !parameter.IsReadOnly
          && parameter.Id != ElementId.InvalidElementId
          && null != value )
          _ParameterSet[value.GetType()](value, ref parameter);
      }
      catch (Exception ex)
      {
        SCAssert.Assert(false, ex);
      }
    }

    /// <summary>
    /// Looks up the getter by T. An unlisted type such as long returns default(T) without reading,
    /// and a null read, such as an unset string, also leaves default(T).
    /// </summary>
    internal static T GetParameterValue<T>(Parameter parameter)
    {
      T value = default(T);
      if (null != parameter)
      {
        try
        {
          var t = typeof(T);
          if (_ParameterMapGet.ContainsKey(t))
          {
            var readValue = _ParameterMapGet[t](parameter);
            if (null != readValue)
              value = (T)readValue;
          }
        }
        catch (Exception ex)
        {
          SCAssert.Assert(false, ex);
        }
      }
      return value;
    }
  }
}
