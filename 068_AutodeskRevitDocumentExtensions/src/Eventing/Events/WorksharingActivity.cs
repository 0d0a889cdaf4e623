using System;

namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// One kind of worksharing activity, named by Type (such as "model.sync").
  /// </summary>
  public abstract class WorksharingActivity
  {
    public string Type { get; set; }

    public Version Version { get; set; }
  }
}
