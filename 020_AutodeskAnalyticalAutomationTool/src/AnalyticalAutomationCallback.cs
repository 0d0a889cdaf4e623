using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Autodesk.AnalyticalAutomationTools.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Dynamo.Applications;
using Dynamo.Graph.Nodes;
using Dynamo.Graph.Workspaces;
using DynamoPlayer;

namespace Autodesk.AnalyticalAutomationTools
{
  /// <summary>
  /// A provider of analytical automation operations.
  /// </summary>
  public class AnalyticalAutomationCallback : IAnalyticalAutomationCallback
  {
    /// <summary>
    /// Step counts are given to the progress window. Each is set on the script input before the
    /// status window starts, and each must match the stages its script reports.
    /// </summary>
    const int PHYSICAL_TO_ANALYTICAL_SCRIPT_NUMBER_OF_STEPS = 9;
    const int GENERATE_PLANS_SCRIPT_NUMBER_OF_STEPS = 4;

    /// <summary>
    /// The default AnalyticalAutomationCallback constructor.
    /// </summary>
    public AnalyticalAutomationCallback()
    {
    }

    /// <inheritdoc />
    IList<ToleranceParam> IAnalyticalAutomationCallback.GetToleranceParams(Document doc)
    {
      // Every early exit returns this empty list, so callers get no entries rather than null when
      // Dynamo is busy, the script file is missing or the graph fails to open.
      List<ToleranceParam> toleranceParams = new List<ToleranceParam>();

      if (IsDynamoRunning())
      {
        return toleranceParams;
      }

      Guid scriptId = DynamoScriptIdManager.GetScriptId(DynamoScriptType.PhyToAnScript);
      Guid inputNodeId = DynamoScriptIdManager.GetNodeId(DynamoNodeType.PhyToAnSelectionNode);
      string scriptPath = PathDynamoScriptInput.GetScriptPath(new UIApplication(doc.Application), scriptId, inputNodeId);

      if (!File.Exists(scriptPath))
      {
        return toleranceParams;
      }

      // The graph is opened only to read slider settings, so it gets no element ids and no
      // additional requirements.
      DynamoScriptInput scriptProvider = new PathDynamoScriptInput(scriptPath, new List<ElementId>(), inputNodeId, null);
      HomeWorkspaceModel graphEntry = DynamoScriptPlayer.Instance.OpenGraph(doc, scriptProvider);

      if (graphEntry == null)
      {
        return toleranceParams;
      }

      // Iterate over the tolerance types and query the GUI for the values from nodes.
      foreach (ToleranceType toleranceType in Enum.GetValues(typeof(ToleranceType)))
      {
        // The call fills min and max by reference. They start at zero, so an entry keeps zero
        // bounds if the call leaves them untouched.
        double min = 0.0;
        double max = 0.0;
        var value = DynamoScriptPlayer.Instance.GetInputDoubleSliderNodeValue(
          graphEntry,
          DynamoScriptIdManager.GetToleranceNodeId(toleranceType),
          ref min,
          ref max);

        // One entry is added per ToleranceType value, in enum declaration order.
        toleranceParams.Add(new ToleranceParam(value, min, max, toleranceType));
      }

      // The graph is closed only on this path. Every earlier return happens before it opens or
      // when opening failed.
      DynamoScriptPlayer.Instance.CloseGraph(graphEntry, scriptPath, false);
      return toleranceParams;
    }

    /// <inheritdoc />
    public IList<Curve> GetComputedReferencesForInPlan(
      Document doc,
      ISet<ElementId> selectedElements,
      double tolerance)
    {
      IList<Curve> references = new List<Curve>();
      // The guards run in a fixed order: empty selection, then Dynamo busy, then zero tolerance.
      // Only the first two show a dialog.
      if (selectedElements == null || selectedElements.Count == 0)
      {
        // Invoke explicit behavior for batch mode.
        PathDynamoScriptInput.ShowNoElementSelectedDialog();
        return references;
      }

      if (IsDynamoRunning())
      {
        // Invoke explicit behavior for batch mode.
        ShowDynamoRunningDialog();
        return references;
      }

      // A near-zero tolerance returns an empty list silently, without starting the script or the
      // status window.
      if (MathComparisonUtils.IsAlmostZero(tolerance))
      {
        return references;
      }

      // Instantiate the script parameters - input script, selection node, and element ids provider.
      Guid inputNodeId = DynamoScriptIdManager.GetNodeId(DynamoNodeType.GeneratePlanesSelectioNode);
      // The script is loaded as an embedded resource by name, so no file-existence check is
      // needed, unlike the physical-to-analytical path.
      string fileName = "Generate Planes.dyn";
      UIApplication uiApp = new UIApplication(doc.Application);

      // Set additional requirements - tolerance value node and its value.
      Dictionary<DynamoNodeType, object> additionalRequirements = new Dictionary<DynamoNodeType, object>();
      additionalRequirements.Add(DynamoNodeType.GeneratePlanesToleranceNode, tolerance);

      DynamoScriptInput scriptEmbeddedResourceInput = new ResourceDynamoScriptInput(
        fileName,
        selectedElements,
        inputNodeId,
        additionalRequirements);

      // Setting custom number of steps for the script runner.
      scriptEmbeddedResourceInput.NumberOfSteps = GENERATE_PLANS_SCRIPT_NUMBER_OF_STEPS;

      // Start status window
      ProgressWindow.StartStatusWindow(scriptEmbeddedResourceInput);

      // Run (play) the script from this script provider.
      var graphInfo = DynamoScriptPlayer.Instance.RunScriptSynchronously(
        doc,
        scriptEmbeddedResourceInput);

      // On cancel, the outputs are ignored and the empty list is returned. The status window is
      // still closed below.
      if (!ProgressWindow.OperationCanceled)
      {
        if (graphInfo != null && graphInfo.Outputs.Count > 0)
        {
          // Only the first output is read. It is expected to be a list whose entries are strings
          // holding two Point(...) texts.
          var dsNode = graphInfo.Outputs[0];
          if (dsNode != null && dsNode.Value != null)
          {
            // Get list of found references.
            var foundReferences = dsNode.Value as IList;
            if (foundReferences == null)
            {
              ProgressWindow.CloseStatusWindow();
              return references;
            }

            // Determine the length unit type for conversion.
            var forgeTypeId = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
            if (forgeTypeId == null)
            {
              ProgressWindow.CloseStatusWindow();
              return references;
            }

            // Go over the references and add them to the collection to pass it to the caller.
            foreach (var singleReference in foundReferences)
            {
              if (singleReference == null)
              {
                continue;
              }

              // Entries that are not strings are skipped silently.
              var reference = singleReference as string;
              if (reference != null)
              {
                // Parse the string to extract start and end points
                try
                {
                  var matches = Regex.Matches(reference, "Point\\((.*?)\\)");
                  if (matches != null && matches.Count == 2)
                  {
                    XYZ startPoint = ConvertFromStringToPoint(matches[0].Value, forgeTypeId);
                    XYZ endPoint = ConvertFromStringToPoint(matches[1].Value, forgeTypeId);

                    if (startPoint != null && endPoint != null)
                    {
                      // Generate reference curve and store it to the collection.
                      Line line = Line.CreateBound(startPoint, endPoint);
                      if (line != null)
                      {
                        references.Add(line);
                      }
                    }
                  }
                }
                catch (Exception e)
                {
                  // Ignore parsing errors for individual references
                }
              }
            }
          }
        }
      }

      // Close status window
      ProgressWindow.CloseStatusWindow();

      return references;
    }

    /// <summary>
    /// Converts a string representation of a point to <see cref="XYZ"/>.
    /// </summary>
    /// <param name="input">The input to convert from.</param>
    /// <param name="forgeTypeId">The ForgeTypeId for unit conversion.</param>
    /// <returns>The converted <see cref="XYZ"/> point or null if that cannot be done.</returns>
    private XYZ ConvertFromStringToPoint(string input, ForgeTypeId forgeTypeId)
    {
      if (string.IsNullOrEmpty(input) || forgeTypeId == null)
      {
        return null;
      }

      try
      {
        // Parse coordinates from the Point string (e.g., "Point(X = 4.00573063151, Y = 1.54702267699, Z = 0)")
        string pattern = @"X\s*=\s*([-\d.]+),\s*Y\s*=\s*([-\d.]+),\s*Z\s*=\s*([-\d.]+)";
        var match = Regex.Match(input, pattern);
        if (match.Success)
        {
          // The invariant culture keeps a dot as the decimal separator whatever the user's locale.
          // Text such as "-" or "1.2.3" passes the pattern but throws here and ends in null.
          double x = double.Parse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
          double y = double.Parse(match.Groups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
          double z = double.Parse(match.Groups[3].Value, NumberStyles.Float, CultureInfo.InvariantCulture);

          // Convert from display units to internal units (feet)
          double xFeet = UnitUtils.ConvertToInternalUnits(x, forgeTypeId);
          double yFeet = UnitUtils.ConvertToInternalUnits(y, forgeTypeId);
          double zFeet = UnitUtils.ConvertToInternalUnits(z, forgeTypeId);

          // For example, in a document measured in millimetres, 304.8 becomes 1.0 internal foot.
          return new XYZ(xFeet, yFeet, zFeet);
        }
      }
      catch (Exception ex)
      {
        // Ignore conversion errors
      }

      // This is reached when the pattern does not match or when parsing or conversion throws.
      return null;
    }

    /// <inheritdoc />
    public bool RunPhysicalToAnalyticalScript(
      Document doc,
      ISet<ElementId> selectedElements,
      double inPlanTolerance,
      double columnsAndWallsTolerance,
      double floorsTolerance,
      double beamsTolerance)
    {
      if (selectedElements == null || selectedElements.Count == 0)
      {
        // Invoke explicit behavior for batch mode.
        PathDynamoScriptInput.ShowNoElementSelectedDialog();
        return false;
      }

      if (IsDynamoRunning())
      {
        // Invoke explicit behavior for batch mode.
        ShowDynamoRunningDialog();
        return false;
      }

      // Instantiate the script parameters - current script, selection node and element ids provider.
      UIApplication uiApp = new UIApplication(doc.Application);
      Guid scriptId = DynamoScriptIdManager.GetScriptId(DynamoScriptType.PhyToAnScript);
      Guid inputNodeId = DynamoScriptIdManager.GetNodeId(DynamoNodeType.PhyToAnSelectionNode);
      string scriptPath = PathDynamoScriptInput.GetScriptPath(uiApp, scriptId, inputNodeId);
      // Unlike GetToleranceParams, a missing script here shows a dialog before returning false.
      if (!File.Exists(scriptPath))
      {
        // Invoke explicit behavior for batch mode.
        PathDynamoScriptInput.ShowScriptNotFoundDialog();
        return false;
      }

      // Check tolerance values if they are different from zero (case when a user try to run the script in batch mode).
      if (MathComparisonUtils.IsAlmostZero(inPlanTolerance) ||
        MathComparisonUtils.IsAlmostZero(columnsAndWallsTolerance) ||
        MathComparisonUtils.IsAlmostZero(floorsTolerance) ||
        MathComparisonUtils.IsAlmostZero(beamsTolerance))
      {
        // Any near-zero tolerance fails silently. This check comes after the dialog-showing
        // checks, so those still report first.
        return false;
      }

      List<ElementId> elementIds = new List<ElementId>(selectedElements);

      // Set additional requirements - tolerance value nodes and their values.
      Dictionary<DynamoNodeType, object> additionalRequirements = new Dictionary<DynamoNodeType, object>
      {
        { DynamoNodeType.PhyToAnInPlanToleranceNode, inPlanTolerance },
        { DynamoNodeType.PhyToAnColumnWallToleranceNode, columnsAndWallsTolerance },
        { DynamoNodeType.PhyToAnFloorToleranceNode, floorsTolerance },
        { DynamoNodeType.PhyToAnBeamToleranceNode, beamsTolerance }
      };

      // Each tolerance is keyed to its own node type, so the four values reach four separate
      // script inputs.
      var scriptProvider =
        new PathDynamoScriptInput(scriptPath, elementIds, inputNodeId, additionalRequirements);

      // Setting custom number of steps for the script runner.
      scriptProvider.NumberOfSteps = PHYSICAL_TO_ANALYTICAL_SCRIPT_NUMBER_OF_STEPS;

      // Start status window
      ProgressWindow.StartStatusWindow(scriptProvider);

      // Run (play) the script from this script provider.
      DynamoScriptPlayer.Instance.RunScriptSynchronously(doc, scriptProvider);
      // Success means only that the user did not cancel. Script outputs and errors are not
      // examined.
      bool scriptCompletedSuccessfully = !ProgressWindow.OperationCanceled;

      ProgressWindow.CloseStatusWindow();
      return scriptCompletedSuccessfully;
    }

    /// <summary>
    /// Shows a dialog telling the user that Dynamo is running and the request cannot be executed.
    /// </summary>
    private void ShowDynamoRunningDialog()
    {
      string idDynamoRunning = "TaskDialog_AnalyticalAutomationTools_DynamoRunning";
      TaskDialog td = new TaskDialog(Properties.Resources.R149);
      td.Id = idDynamoRunning;
      td.MainInstruction = Properties.Resources.R153;
      td.FooterText = "<a href=\"#\">" + Properties.Resources.String_TaskDialogHelpText + "</a>";
      td.AllowCancellation = true;
      td.CommonButtons = TaskDialogCommonButtons.Close;
      td.DefaultButton = TaskDialogResult.Close;
      td.TitleAutoPrefix = false;
      td.Show();
    }

    /// <summary>
    /// Checks if Dynamo is running.
    /// </summary>
    /// <returns>True if Dynamo is running, false otherwise.</returns>
    public bool IsDynamoRunning()
    {
      // Running is inferred from the Dynamo button being disabled, so any state that disables that
      // button counts as running.
      return !DynamoRevitApp.DynamoButtonEnabled;
    }

    /// <summary>
    /// Updates the status window message.
    /// </summary>
    /// <param name="msg">The message to display in the status window.</param>
    public void UpdateStatusWindowMessage(string msg)
    {
      ProgressWindow.UpdateStatus(msg);
    }

    /// <summary>
    /// Checks if the current operation is aborted.
    /// </summary>
    /// <returns>True if the operation is aborted, false otherwise.</returns>
    public bool IsOperationAborted()
    {
      return ProgressWindow.IsOperationAborted();
    }
  }
}
