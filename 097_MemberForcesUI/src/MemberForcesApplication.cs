using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace MemberForcesUI
{
  /// <summary>
  /// External members input server implementation
  /// </summary>
  class MemberForcesServer : IMemberForcesServer
  {
    private static readonly string REVIT_COMMAND_ID = "STRUCTURAL_MEMBER_FORCES";
    public bool Test { get; set; }

    #region IExternalInputServer members

    //// <summary>
    //// Returns the input server id.
    //// </summary> 
    public Guid GetServerId()
    {
      return new Guid("A97444AA-AF8D-4A1E-AF1F-FA7B77B368EE");
    }

    //// <summary>
    //// Returns the service id to which this server is associated with.
    //// </summary>
    public ExternalServiceId GetServiceId()
    {
      return ExternalServices.BuiltInExternalServices.MemberForcesService;
    }

    //// <summary>
    //// Returns the input server's name.
    //// </summary>
    public String GetName()
    {
      return "Internal Forces Server";
    }

    //// <summary>
    //// Returns the input server vendor name.
    //// </summary>
    public String GetVendor()
    {
      return "www.vendor.example";
    }

    //// <summary>
    //// Returns a more detailed input server description.
    //// </summary>
    public String GetDescription()
    {
      return "The external server to view and modify internal forces in structural analytical elements.";
    }
    //// <summary>
    //// Returns a short vendor id for input server denoting the vendor.
    //// </summary>
    public string GetVendorId()
    {
      return "JALRANIX";
    }

    /// <summary>
    /// Gets executed when the action is triggered.
    /// </summary>
    /// <param name="data">MemberForcesServiceData</param>
    public bool MemberForcesUpdate(MemberForcesServiceData data)
    {
      // Create a UIApplication instance to pass to the MemberForces dialog
      UIApplication uiAppl = new UIApplication(data.Document.Application);

      // The dialog is created before any element is read, so all selected members feed the same
      // dialog and their values merge into one set of rows.
      MemberForcesDialog dialog = new MemberForcesDialog(string.Format("H{0}", REVIT_COMMAND_ID));
      dialog.SetParent(uiAppl.MainWindowHandle);

      foreach (ElementId elementId in data.GetCurrentElements())
      {
        Element element = data.Document.GetElement(elementId);
        if (element != null)
        {
          IList<Autodesk.Revit.DB.Structure.MemberForces> mfs = new List<Autodesk.Revit.DB.Structure.MemberForces>();
          IList<ReleaseConditions> rcs = new List<ReleaseConditions>();

          // Get the detailed elements
          if (element is AnalyticalMember)
          {
            AnalyticalMember analyticalMember = element as AnalyticalMember;

            mfs = analyticalMember.GetMemberForces();
            rcs = analyticalMember.GetReleaseConditions();
          }
          // Check the possibilities
          else
          {
            // Any selected element that is not an AnalyticalMember stops the whole update with
            // false before the dialog is ever shown.
            return false;
          }

          dialog.UpdateData(mfs, rcs, element.Category);
        }
      }

      // Update the dialog
      dialog.UpdateDialog(data.Document.GetUnits());

      // Run the dialog
      dialog.ShowDialog();

      // DialogResult is null when the window closes without a result; only an explicit true writes
      // forces back to the members.
      if (dialog.DialogResult.HasValue)
      {
        if (dialog.DialogResult.Value)
        {
          foreach (ElementId elementId in data.GetCurrentElements())
          {
            Element element = data.Document.GetElement(elementId);
            IList<Autodesk.Revit.DB.Structure.MemberForces> mfs = new List<Autodesk.Revit.DB.Structure.MemberForces>();
            {
              AnalyticalMember analyticalMember = element as AnalyticalMember;
              mfs = analyticalMember.GetMemberForces();
              // The member's current forces are re-read here, so the dialog merges its edits onto
              // the values the member holds at save time.
              foreach (Autodesk.Revit.DB.Structure.MemberForces mf in dialog.getModifiedMemberForces(mfs))
              {
                analyticalMember.SetMemberForces(mf);
              }
            }
          }
        }
      }
      return true;
    }


    #endregion

  }

  //
  // Beginning of UI
  //
  public class ServerApp : IExternalApplication
  {
    //
    // Declare member data
    //
    MemberForcesServer _MemberForcesServer;

    /// <summary>
    /// Registers the member forces server and makes it the active one when started up
    /// </summary>
    /// <param name="application"></param>
    /// <returns></returns>
    public Result OnStartup(UIControlledApplication application)
    {
      _MemberForcesServer = new MemberForcesServer();
      // Register the input server.
      if (ExternalServiceRegistry.GetService(_MemberForcesServer.GetServiceId()) is SingleServerService svc)
      {
        svc.AddServer(_MemberForcesServer);
        // Registering alone does not route requests here; the server must also be made the active
        // one.
        svc.SetActiveServer(_MemberForcesServer.GetServerId());
        return Result.Succeeded;
      }
      else
      {
        return Result.Failed;
      }
    }

    public Result OnShutdown(UIControlledApplication application)
    {
      return Result.Succeeded;
    }
  }

  //
  // End of UI
  //

  /// <summary>
  /// Status of the X, Y and Z components
  /// </summary>
  public class XYZStatus
  {
    // SET PUBLIC MEMBERS

    public Status X { get; set; }
    public Status Y { get; set; }
    public Status Z { get; set; }

    public XYZStatus()
    {
      X = Y = Z = Status.Single;
    }

    public XYZStatus(bool x, bool y, bool z)
    {
      // Every component starts as Single and only a flag set to true marks it Released.
      X = Y = Z = Status.Single;
      if (x) X = Status.Released;
      if (y) Y = Status.Released;
      if (z) Z = Status.Released;
    }
  }

  public class MemberForces : Autodesk.Revit.DB.Structure.MemberForces
  {
    public XYZStatus ForceStatus { get; set; }
    public XYZStatus MomentStatus { get; set; }

    /// <summary>
    /// Constructor that get the MementForces structure
    /// </summary>
    /// <param name="mf"></param>
    public MemberForces(Autodesk.Revit.DB.Structure.MemberForces mf, ReleaseConditions rc)
      : base(mf.Start, mf.Force, mf.Moment)
    {
      ForceStatus = new XYZStatus(rc.Fx, rc.Fy, rc.Fz);
      MomentStatus = new XYZStatus(rc.Mx, rc.My, rc.Mz);
    }

    /// <summary>
    /// Copy Constructor
    /// </summary>
    /// <param name="previousMF">MemberForces structure</param>
    public MemberForces(MemberForces previousMF)
      : base(previousMF.Start, previousMF.Force, previousMF.Moment)
    {
      // The status objects are shared with the source rather than copied, so a later change to one
      // status changes the other's too.
      this.ForceStatus = previousMF.ForceStatus;
      this.MomentStatus = previousMF.MomentStatus;
    }

    /// <summary>
    /// Constructor gets the MemberForces Structure
    /// </summary>
    /// <param name="position"></param>
    /// <param name="force"></param>
    /// <param name="moment"></param>
    public MemberForces(bool position, XYZ force, XYZ moment, ReleaseConditions rc)
      : base(position, force, moment)
    {
      ForceStatus = new XYZStatus(rc.Fx, rc.Fy, rc.Fz);
      MomentStatus = new XYZStatus(rc.Mx, rc.My, rc.Mz);
    }

    /// <summary>
    /// Constructor gets the parameters
    /// </summary>
    /// <param name="position"></param>
    /// <param name="force"></param>
    /// <param name="moment"></param>
    public MemberForces(bool position, XYZ force, XYZ moment)
      : base(position, force, moment)
    {
      this.ForceStatus = new XYZStatus();
      this.MomentStatus = new XYZStatus();
    }

    /// <summary>
    /// Operator combining 2 MemberForces
    /// </summary>
    /// <param name="mf1">MemberForces</param>
    /// <param name="mf2">MemberForces</param>
    public static MemberForces operator +(MemberForces mf1, MemberForces mf2)
    {
      // The result takes its position and values from mf2 and its status objects from mf1, so
      // changing res's status also changes mf1's.
      MemberForces res = new MemberForces(mf2);
      //
      // Set the values of status using multiple values
      //
      res.ForceStatus = mf1.ForceStatus;
      res.MomentStatus = mf1.MomentStatus;
      // Released in either operand wins. After that, a component becomes Multiple only if it is
      // not released and the two values differ. For example, Fx of 5 and 7 gives Multiple, while 5
      // and 5 stays Single.
      if (mf2.ForceStatus.X == Status.Released) res.ForceStatus.X = Status.Released;
      if (mf2.ForceStatus.Y == Status.Released) res.ForceStatus.Y = Status.Released;
      if (mf2.ForceStatus.Z == Status.Released) res.ForceStatus.Z = Status.Released;
      if (mf2.MomentStatus.X == Status.Released) res.MomentStatus.X = Status.Released;
      if (mf2.MomentStatus.Y == Status.Released) res.MomentStatus.Y = Status.Released;
      if (mf2.MomentStatus.Z == Status.Released) res.MomentStatus.Z = Status.Released;

      // Values are compared with exact equality, so even a tiny floating-point difference counts
      // as Multiple.
      if (res.ForceStatus.X != Status.Released && mf1.Force.X != mf2.Force.X) res.ForceStatus.X = Status.Multiple;
      if (res.ForceStatus.Y != Status.Released && mf1.Force.Y != mf2.Force.Y) res.ForceStatus.Y = Status.Multiple;
      if (res.ForceStatus.Z != Status.Released && mf1.Force.Z != mf2.Force.Z) res.ForceStatus.Z = Status.Multiple;
      if (res.MomentStatus.X != Status.Released && mf1.Moment.X != mf2.Moment.X) res.MomentStatus.X = Status.Multiple;
      if (res.MomentStatus.Y != Status.Released && mf1.Moment.Y != mf2.Moment.Y) res.MomentStatus.Y = Status.Multiple;
      if (res.MomentStatus.Z != Status.Released && mf1.Moment.Z != mf2.Moment.Z) res.MomentStatus.Z = Status.Multiple;

      return res;
    }

    /// <summary>
    /// Only components whose status is Single take the edited value. Released and Multiple
    /// components keep the raw value, so a Multiple cell the user left alone does not overwrite
    /// each member's own number.
    /// </summary>
    private XYZ updateModified(XYZ raw, XYZ modified, XYZStatus modifiedStatus)
    {
      double newX = raw.X;
      double newY = raw.Y;
      double newZ = raw.Z;

      if (modifiedStatus.X == Status.Single) newX = modified.X;
      if (modifiedStatus.Y == Status.Single) newY = modified.Y;
      if (modifiedStatus.Z == Status.Single) newZ = modified.Z;

      return new XYZ(newX, newY, newZ);
    }

    public XYZ updateModifiedForce(XYZ xyz)
    {
      return updateModified(xyz, Force, ForceStatus);
    }

    public XYZ updateModifiedMoment(XYZ xyz)
    {
      return updateModified(xyz, Moment, MomentStatus);
    }
  }

  public class PhysicalQuantitie
  {
    public Data Start { get; set; }
    public Data End { get; set; }
    public string RowHeaderName { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="rowHeaderName"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="specTypeId"></param>
    /// <param name="units"></param>
    public PhysicalQuantitie(string rowHeaderName, double start, Status isStartMulti, double end, Status isEndMulti, ForgeTypeId specTypeId, Units units)
    {
      Start = new Data(start, isStartMulti, specTypeId, units);
      End = new Data(end, isEndMulti, specTypeId, units);

      string suffix = "";

      RowHeaderName = rowHeaderName.Trim();
      // A unit symbol is appended to the header only when the format options carry one. For
      // example, "Fx" with a kN symbol becomes "Fx (kN)".
      ForgeTypeId autodeskUnitSymbol = units.GetFormatOptions(specTypeId).GetSymbolTypeId();
      if (!autodeskUnitSymbol.Empty())
      {
        suffix = LabelUtils.GetLabelForSymbol(autodeskUnitSymbol);
        RowHeaderName += " (" + suffix + ")";
      }
    }

    /// <summary>
    /// Data for Excel Cell
    /// </summary>
    public class Data
    {
      private ForgeTypeId _specTypeId;
      private Units _units;
      private Status _isMulti;
      private double _value;

      public bool IsCellEnable { get; set; }
      public Status IsMulti { get { return _isMulti; } }
      public string ValueText
      {
        get
        {
          string text = "";
          // Multiple and Released cells show an empty string rather than a number, because there
          // is no single value to display.
          if (_isMulti == Status.Single)
          {
            // Format the value and parse right number
            text = UnitFormatUtils.Format(_units, _specTypeId, _value, false).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[0];
          }
          return text;
        }
        // Any assignment marks the cell Single, so typing into a Multiple cell makes that value
        // apply to every selected member.
        set
        {
          // Parse the new value
          bool success = UnitFormatUtils.TryParse(_units, _specTypeId, value, out _value);

          if (!success)
          {
            // Set the default if parse is failed
            _value = 0;
          }
          _isMulti = Status.Single;
        }
      }
      public double Value { get { return _value; } }

      public Data(double value, Status multi, ForgeTypeId specTypeId, Units units)
      {
        this._specTypeId = specTypeId;
        this._units = units;
        this._value = value;
        this._isMulti = multi;

        // Put the setting up about the cell status
        this.IsCellEnable = true;
        // Released components are read-only in the grid, while Single and Multiple cells stay
        // editable.
        if (multi == Status.Released) this.IsCellEnable = false;
      }
    }
  }
}
