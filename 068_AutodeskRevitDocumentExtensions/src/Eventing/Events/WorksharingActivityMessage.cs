using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// What a model's channel tells: one user's activity, and whether each user on the model is
  /// synchronizing.
  /// </summary>
  public class WorksharingActivityMessage
  {
    public WorksharingActivity Activity { get; set; }

    public Dictionary<string, bool> AllActivities { get; set; } = new Dictionary<string, bool>();

    public Version Version { get; set; }

    public string UserId { get; set; }
  }
}
