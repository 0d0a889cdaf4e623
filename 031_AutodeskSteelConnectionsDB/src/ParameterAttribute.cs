/*
 * Attribute that tags a method with one Revit built-in parameter, exposed through Id.
 */
using Autodesk.Revit.DB;
using System;

namespace Autodesk.SteelConnectionsDB
{
  [AttributeUsage(AttributeTargets.Method)]
  class ParameterAttribute : Attribute
  {
    public ParameterAttribute(BuiltInParameter id) { Id = id; }
    public BuiltInParameter Id { get; set; }
  }
}
