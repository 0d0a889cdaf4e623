/*
 * Bundles Revit geometry lists at three detail levels, together with a transform and graphics
 * history data, for disposal as a unit. An explicit Dispose disposes each geometry object in the
 * three lists and suppresses finalization. The finalizer path only drops references, because
 * finalization order gives no guarantee the objects are still usable. Calls after the first do
 * nothing. The transform and graphics data are released but never disposed.
 */
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.Modeler;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB.Utils
{
  class GeomDisposeHelper : IDisposable
  {
    public IList<GeometryObject>? fineGrep;
    public IList<GeometryObject>? mediumGrep;
    public IList<GeometryObject>? coarseGrep;
    public Transform? trf;
    public GraphicsGenerationDataHistory graphicalData;

    #region IDisposable Support
    private bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          if (null != fineGrep)
          {
            foreach (var e in fineGrep)
            {
              e.Dispose();
            }
          }
          if (null != mediumGrep)
          {
            foreach (var e in mediumGrep)
            {
              e.Dispose();
            }
          }
          if (null != coarseGrep)
          {
            foreach (var e in coarseGrep)
            {
              e.Dispose();
            }
          }
        }
        this.fineGrep = null;
        this.mediumGrep = null;
        this.coarseGrep = null;
        this.trf = null;
        this.graphicalData = null;

        disposedValue = true;
      }
    }

    ~GeomDisposeHelper()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
