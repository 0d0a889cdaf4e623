/*
 * Declares one server method that returns, then clears, stored exceptions.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public interface IA360ResourceServer
    {
        IEnumerable<Exception> GetAndClearAllExceptions();
    }
}
