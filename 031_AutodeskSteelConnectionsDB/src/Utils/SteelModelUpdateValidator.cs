/*
 * Decides whether steel construction objects may be updated by walking the objects that drive them
 * and checking Revit worksharing ownership of each linked element. A passive object's drivers lead
 * to connections, whose means and driven objects lead back to passive objects, and a shared handle
 * set carries across the recursion. Any refusal stops the walk.
 */
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DocumentManagement;
using Document = Autodesk.Revit.DB.Document;
using Autodesk.AdvanceSteel.CADAccess;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB.Utils
{
  class SteelModelUpdateValidator : ActiveConstructionElement.IConstructionUpdateValidator
  {
    /// <summary>
    /// Returns true for every database and object.
    /// </summary>
    public bool isConstructionUpdateAllowed(OpenDatabase asdb, PassiveConstructionObject passConObj)
    {
      return true;
    }

    bool isUpdateAllowed(SteelAttDocument eat, PassiveConstructionObject passConObj, HashSet<string> checkedPassConn)
    {
      bool ret = true;

      // The handle is recorded before its drivers are visited, so a connection that leads back to
      // this object ends the recursion instead of looping.
      if (false == checkedPassConn.Contains(passConObj.Handle))
      {
        checkedPassConn.Add(passConObj.Handle);

        var drivers = passConObj.Drivers;
        foreach (var driver in drivers)
        {
          FilerObject man = FilerObject.GetFilerObject(driver);
          Autodesk.AdvanceSteel.Connection.Connection conn = man as Autodesk.AdvanceSteel.Connection.Connection;
          if (null != conn)
          {
            ret &= isUpdateAllowed(eat, conn, checkedPassConn);
          }
          else
          {
            ret &= isUpdateAllowed(eat, man);
          }

          // After the first refusal, the remaining drivers are not examined.
          if (false == ret)
          {
            break;
          }
        }
      }
      return ret;
    }

    bool isUpdateAllowed(SteelAttDocument eat, Autodesk.AdvanceSteel.Connection.Connection conn, HashSet<string> checkedPassConn)
    {
      bool ret = true;
      // The means are checked before the driven objects, and the driven objects are walked only if
      // every means passed.
      int nMeans = conn.getNumberOfMeans();
      for (int j = 0; j < nMeans; ++j)
      {
        ret &= isUpdateAllowed(eat, conn.getMeans(j));
        if (false == ret)
        {
          break;
        }
      }

      if (ret)
      {
        int nPcoDr = conn.NumberOfDrivenConObj;
        for (int i = 0; i < nPcoDr; ++i)
        {
          PassiveConstructionObject pco = conn.GetDrivenConObj(i);
          if (false == checkedPassConn.Contains(pco.Handle))
          {
            ret &= isUpdateAllowed(eat, pco, checkedPassConn);
            if (false == ret)
            {
              break;
            }
          }
        }
      }

      return ret;
    }

    bool isUpdateAllowed(SteelAttDocument eat, FilerObject fo)
    {
      bool ret = true;

      // A null object permits the update.
      if (null != fo)
      {
        Document doc = eat.RvtDoc;

        String handle = fo.Handle;

        ElementId ei = eat.RevitLink.GetRevitId(handle);
        // An element found directly by handle must be checked out by the current user.
        if (ei != ElementId.InvalidElementId)
        {
          CheckoutStatus cs = WorksharingUtils.GetCheckoutStatus(doc, ei);
          if (CheckoutStatus.OwnedByCurrentUser != cs)
          {
            ret = false;
          }
        }
        else
        {
          // Otherwise the owning parent element, found through the external unique id, is checked.
          // An element found neither way permits the update.
          Guid id = eat.RevitLink.GetExtUniqueId(handle);

          ei = SteelModelUtilities.GetParentForSubelement(doc, id);
          if (ei != ElementId.InvalidElementId)
          {
            CheckoutStatus cs = WorksharingUtils.GetCheckoutStatus(doc, ei);
            if (CheckoutStatus.OwnedByCurrentUser != cs)
            {
              ret = false;
            }
          }
        }
      }

      return ret;
    }
  }
}
