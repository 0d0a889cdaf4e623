/*
 * Plain data holders for undo bookkeeping. UndoItemInfo bundles a task, flags, the changed Steel
 * Guids and Revit element ids, the forward and inverse model change increments, and the warnings
 * changes. UndoItemInfoTemp wraps one basic change together with the details of any merge into it.
 */
using Autodesk.AdvanceSteel.Geometry;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB
{
  class UndoItemInfo
  {
    internal Tasks.IASTask Task { get; set; }
    internal bool          Attach { get; set; }
    internal bool          HasChanges { get; set; }
    internal HashSet<System.Guid> IdsChanged { get; set; }
    internal HashSet<Autodesk.Revit.DB.ElementId> RvtIdsChanged { get; set; }
    internal SteelModelChangesIncrement SmciChanges { get; set; }
    internal SteelModelChangesIncrementInverse SmciChangesInverse { get; set; }
    internal Warnings.WarningsChanges WarningsChanges { get; set; }

    /// <summary>
    /// The id sets start empty rather than null, and HasChanges starts true. WarningsChanges is
    /// left null.
    /// </summary>
    internal UndoItemInfo()
    {
      Attach        = false;
      Task          = null;
      SmciChanges   = null;
      SmciChangesInverse = null;
      IdsChanged    = new HashSet<System.Guid>();
      RvtIdsChanged = new HashSet<Autodesk.Revit.DB.ElementId>();
      HasChanges    = true;
    }

  };

  class UndoItemInfoTemp
  {
    public ChangeInfo_BasicChange Change   { get; set; }
    public bool            MergedChange    { get; set; }
    public ChangeInfo_BasicChange MergedChangeOld { get; set; }
    public Autodesk.Revit.DB.Transform     MergedChangeTrf { get; set; }
    /// <summary>
    /// A value of -1 means no merge position has been set.
    /// </summary>
    public int             MergedChangePos { get; set; } = -1;
    public Dictionary<System.Guid, Autodesk.Revit.DB.Transform>            PrevTrickTransforms = new Dictionary<System.Guid, Autodesk.Revit.DB.Transform>();

    public UndoItemInfoTemp(ChangeInfo_BasicChange change)
    {
      Change   = change;
    }
  };
}
