/*
 * Owns arrays of fine and medium representation modeler bodies. An explicit Dispose disposes every
 * body once, then suppresses finalization. The finalizer path only nulls the arrays without
 * touching the bodies. The disposedValue flag makes repeated calls harmless.
 */
using Autodesk.AdvanceSteel.DotNetRoots.Units;
using Autodesk.AdvanceSteel.Modeler;
using System;

namespace Autodesk.SteelConnectionsDB.Utils
{
  class GeomDisposeHelper2 : IDisposable
  {
    public ModelerBody[] fineReprBodies;
    public ModelerBody[] mediumReprBodies;

    #region IDisposable Support
    private bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          if (null != fineReprBodies)
          {
            foreach (var e in fineReprBodies)
            {
              e.Dispose();
            }
          }
          if (null != mediumReprBodies)
          {
            foreach (var e in mediumReprBodies)
            {
              e.Dispose();
            }
          }
        }
        this.fineReprBodies = null;
        this.mediumReprBodies = null;

        disposedValue = true;
      }
    }

    ~GeomDisposeHelper2()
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
