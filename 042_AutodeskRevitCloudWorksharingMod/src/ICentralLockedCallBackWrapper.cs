/*
 * Hands out a callback as a raw IntPtr; the read, write and retry interfaces take this wrapper as
 * a parameter.
 */
using System;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    public interface ICentralLockedCallBackWrapper
    {
        IntPtr getCentralLockedCallback();
    }
}
