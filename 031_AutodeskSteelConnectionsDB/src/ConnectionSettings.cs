/*
 * Holds the settings of one steel connection and round-trips them through an Advance Steel filer.
 * These are the materials, module name, report path, weld settings, calculation status and a list
 * of efforts. Save writes a version number, then each value under a fixed key, then the efforts.
 * Load reads the same keys back. A value that is absent keeps what the constructor set, so data
 * written before a key existed still loads. Weld defaults come once per process from
 * AstorSettings, through the static fields at the end of the class.
 */
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess;
using Autodesk.AdvanceSteel.StructuralAnalysis;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB
{
  internal class ConnectionSettings
  {
    /// <summary>
    /// Strings start empty and counters start at zero. Weld type, continuity and thickness take the
    /// static defaults instead. The runtime initializes those defaults before the first instance is
    /// constructed.
    /// </summary>
    internal ConnectionSettings()
    {
      BeamMaterial           = "";
      PlateMaterial          = "";
      ModuleName             = "";
      ReportPath             = "";
      UseDetailedTorsors     = 0;
      WeldType               = _weldType;
      WeldContinuous         = _weldContinuous;
      CalculationStatus      = 0;
      WeldThickness          = _weldThickness;
      WeldLength             = 0;
      Efforts                = new List<Effort>();
    }

    internal string BeamMaterial
    {
      get;
      set;
    }

    internal string PlateMaterial
    {
      get;
      set;
    }

    internal string ModuleName
    {
      get;
      set;
    }

    internal string ReportPath
    {
      get;
      set;
    }

    internal int UseDetailedTorsors
    {
      get;
      set;
    }

    internal int WeldType
    {
      get;
      set;
    }

    internal int WeldContinuous
    {
      get;
      set;
    }

    internal int CalculationStatus
    {
      get;
      set;
    }

    internal double WeldThickness
    {
      get;
      set;
    }

    internal double WeldLength
    {
      get;
      set;
    }

    internal List<Autodesk.AdvanceSteel.StructuralAnalysis.Effort> Efforts
    {
      get;
      set;
    }

    /// <summary>
    /// Returns a new filer that the caller owns. The keys written here must match the keys Load
    /// reads.
    /// </summary>
    internal IFiler Save()
    {
      Filer filer = new Filer();
      // Version 2 tells Load that efforts follow. Data written with version 1 carries none.
      filer.WriteVersion(2);
      filer.WriteItem(BeamMaterial, "RvtParam_BeamMaterial");
      filer.WriteItem(PlateMaterial, "RvtParam_PlateMaterial");
      filer.WriteItem(ModuleName, "RvtParam_ModuleName");
      filer.WriteItem(ReportPath, "RvtParam_ReportPath");
      // The value is stored under the key RvtParam_UseLoadCases, not a key named after the
      // property. Load reads the same key, so both sides must change together.
      filer.WriteItem(UseDetailedTorsors, "RvtParam_UseLoadCases");
      filer.WriteItem(WeldType, "RvtParam_WeldType");
      filer.WriteItem(WeldContinuous, "RvtParam_WeldContinuous");
      filer.WriteItem(CalculationStatus, "RvtParam_CalculationStatus");
      filer.WriteItem(WeldThickness, "RvtParam_WeldThickness");
      filer.WriteItem(WeldLength, "RvtParam_WeldLength");

      // The efforts are written after all scalar items through an extension method that takes the
      // filer by ref.
      Efforts.WriteEfforts(ref filer);

      return filer;
    }

    /// <summary>
    /// A null filer returns at once and leaves every property unchanged.
    /// </summary>
    internal void Load(IFiler filer)
    {
      if (filer == null)
        return;

      try
      {
        int version = filer.ReadVersion();
        // The string values are cast directly, so a missing string item becomes null here. Unlike
        // the numeric values below, it does not keep the empty-string default.
        BeamMaterial = (string)filer.ReadItem("RvtParam_BeamMaterial");
        PlateMaterial = (string)filer.ReadItem("RvtParam_PlateMaterial");
        ModuleName = (string)filer.ReadItem("RvtParam_ModuleName");
        ReportPath = (string)filer.ReadItem("RvtParam_ReportPath");
        object obj = null;
        obj = filer.ReadItem("RvtParam_UseLoadCases");
        // The numeric values are assigned only when present. A stored value of another boxed type
        // throws InvalidCastException, which the catch below handles.
        if(obj != null)
          UseDetailedTorsors = (int)obj;
        obj = filer.ReadItem("RvtParam_WeldType");
        if(obj != null)
          WeldType = (int)obj;
        obj = filer.ReadItem("RvtParam_WeldContinuous");
        if(obj != null)
          WeldContinuous = (int)obj;
        obj = filer.ReadItem("RvtParam_CalculationStatus");
        if(obj != null)
          CalculationStatus = (int)obj;
        obj = filer.ReadItem("RvtParam_WeldThickness");
        if(obj != null)
          WeldThickness = (double)obj;
        obj = filer.ReadItem("RvtParam_WeldLength");
        if(obj != null)
          WeldLength = (double)obj;

        // For version 1 data, Efforts keeps the list the constructor created, or whatever it held
        // before.
        if(version > 1)
        {
          Efforts = ExtensionMethods.ReadEfforts(filer);
        }
      }
      catch(System.Exception ex)
      {
        // An exception stops the load part-way. Properties read before the failure keep their new
        // values and the rest keep their old ones, and the error is only reported.
        SCAssert.Assert(false, ex, "Steel Connections",
                   "", SCB.LINE, SCB.FILE);
      }
    }

    /// <summary>
    /// These are read from settings group 800 by key. An instance created later does not see a
    /// settings change made after these first reads.
    /// </summary>
    static int _weldType = AstorSettings.Instance.GetDefaultInt(800, "UpperSeam");
    static int _weldContinuous = AstorSettings.Instance.GetDefaultInt(800, "Closed");
    static double _weldThickness = AstorSettings.Instance.GetDefaultDouble(800, "Thickness");
  }
}
