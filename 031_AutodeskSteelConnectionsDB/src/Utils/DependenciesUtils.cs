/*
 * Collects the Guids of Advance Steel objects linked to a given element: its features, the drivers
 * and driven objects of passive construction objects, the bolt and weld means of driven
 * connections, driven joints, and bolt holes. Handle-based lists go through GetUids, which uses
 * the document's RevitLink handle-to-Guid table. The ActiveConstructionElement walks instead read
 * GetUniqueId straight from each object. Every method builds a new list and returns it empty when
 * its input is null. The assertions record assumptions about the shape of connections rather than
 * filter results.
 */
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.SteelConnectionsDB.Utils
{
  static class DependenciesUtils
  {
    /// <summary>
    /// Keeps the order of ids and any duplicates. Handles with no entry in the link table
    /// (Guid.Empty) are dropped rather than added as Guid.Empty.
    /// </summary>
    public static IEnumerable<Guid> GetUids(IEnumerable<ObjectId> ids, SteelAttDocument att)
    {
      List<Guid> ret = new List<Guid>();
      foreach (ObjectId id in ids)
      {
        string handle = id.Handle;
        Guid colGuid = att.RevitLink.GetExtUniqueId(handle);

        if (Guid.Empty == colGuid)
        {
          // An unmapped handle is accepted only if the object has no unique id of its own. If it
          // does have one, the assertion flags a missing table entry, and the id is still not
          // added. Handles that resolve to no object are skipped silently.
          FilerObject fo = FilerObject.GetFilerObjectByHandle(handle);
          if (null != fo)
          {
            Guid altGuid = fo.GetUniqueId();

            SCAssert.Assert(Guid.Empty == altGuid, "Missing association in AS handle-Guid dictionary");
          }
        }
        else
        {
          ret.Add(colGuid);
        }
      }
      return ret;
    }

    /// <summary>
    /// Features are read with GetFeatures(false) and then mapped through the link table, so
    /// features that have no table entry are left out.
    /// </summary>
    public static IEnumerable<Guid> GetFeatures(AtomicElement atomi, SteelAttDocument att)
    {
      List<Guid> ret = new List<Guid>();

      if (null != atomi)
      {
        IEnumerable<ObjectId> ids = atomi.GetFeatures(false);
        if (ids.Any())
        {
          ret.AddRange(GetUids(ids, att));
        }
      }

      return ret;
    }

    /// <summary>
    /// Walks each driven construction object by index. A connection object adds the Guid of its
    /// single means, a bolt or weld pattern. An auto construction object adds its own Guid. Any
    /// other type trips the assertion and adds nothing.
    /// </summary>
    public static IEnumerable<Guid> GetAllDriven(ActiveConstructionElement ace)
    {
      List<Guid> ret = new List<Guid>();
      if (null != ace)
      {
        int nDr = ace.NumberOfDrivenConObj;
        for (int i = 0; i < nDr; ++i)
        {
          PassiveConstructionObject pco = ace.GetDrivenConObj(i);
          if (null != pco)
          {
            ConnectionConstructionObject cco = pco as ConnectionConstructionObject;
            if (null != cco)
            {
              Autodesk.AdvanceSteel.Connection.Connection con = cco.GetConnection();
              if (null != con)
              {
                // Only means 0 is read, so if a connection had more than one means, the others
                // would not be returned.
                SCAssert.Assert(1 == con.getNumberOfMeans(), "What type of connection is this?");

                AtomicElement elem = con.getMeans(0);
                if (null != elem)
                {
                  SCAssert.Assert(elem is ScrewBoltPattern || elem is WeldPattern, "Wrong assumption here?");

                  Guid elemUid = elem.GetUniqueId();

                  ret.Add(elemUid);
                } // if (null != elem)
              } // if (null != con)              
            } // if (null != cco)
            else
            {
              AutoConstructionObject aco = pco as AutoConstructionObject;
              if (null != aco)
              {
                Guid alsoDriven = aco.GetUniqueId();

                ret.Add(alsoDriven);
              }
              else
              {
                SCAssert.Assert(false, "Wrong assumption here? What type of object is this?");
              }
            }
          } // if (null != pco)
        } // for (int i = 0; i < nDr; ++i)
      } // if (null != ace) 
      return ret;
    }

    public static IEnumerable<Guid> GetAllDrivers(PassiveConstructionObject pce, SteelAttDocument att)
    {
      List<Guid> ret = new List<Guid>();

      if (null != pce)
      {
        IEnumerable<ObjectId> ids = pce.Drivers;
        if (ids.Any())
        {
          ret.AddRange(GetUids(ids, att));
        }
      }
      return ret;
    }

    /// <summary>
    /// Unlike the ActiveConstructionElement overload, this one reads the Drivens handles and maps
    /// them through the link table.
    /// </summary>
    public static IEnumerable<Guid> GetAllDriven(PassiveConstructionObject pce, SteelAttDocument att)
    {
      List<Guid> ret = new List<Guid>();

      if (null != pce)
      {
        IEnumerable<ObjectId> ids = pce.Drivens;
        if (ids.Any())
        {
          ret.AddRange(GetUids(ids, att));
        }
      }

      return ret;
    }

    /// <summary>
    /// Same walk as GetAllDriven(ace), but only ScrewBoltPattern means are kept. Auto construction
    /// objects add nothing here.
    /// </summary>
    public static IEnumerable<Guid> GetDrivenBolts(ActiveConstructionElement ace)
    {
      List<Guid> ret = new List<Guid>();

      if (null != ace)
      {
        int nDr = ace.NumberOfDrivenConObj;
        for (int i = 0; i < nDr; ++i)
        {
          PassiveConstructionObject pco = ace.GetDrivenConObj(i);

          if (null != pco)
          {
            ConnectionConstructionObject cco = pco as ConnectionConstructionObject;
            if (null != cco)
            {
              Autodesk.AdvanceSteel.Connection.Connection con = cco.GetConnection();
              if (null != con)
              {
                SCAssert.Assert(1 == con.getNumberOfMeans(), "What type of connection is this?");

                AtomicElement elem = con.getMeans(0);
                if (null != elem)
                {
                  SCAssert.Assert(elem is ScrewBoltPattern || elem is WeldPattern, "Wrong assumption here?");

                  if (elem is ScrewBoltPattern)
                  {
                    Guid bltUid = elem.GetUniqueId();

                    ret.Add(bltUid);
                  }
                } // if (null != elem)
              } // if (null != con)              
            } // if (null != cco)
          } // if (null != pco)
        } // for (int i = 0; i < nDr; ++i)
      } // if (null != ace)

      return ret;
    }

    /// <summary>
    /// Mirror of GetDrivenBolts that keeps only WeldPattern means.
    /// </summary>
    public static IEnumerable<Guid> GetDrivenWelds(ActiveConstructionElement ace)
    {
      List<Guid> ret = new List<Guid>();

      if (null != ace)
      {
        int nDr = ace.NumberOfDrivenConObj;
        for (int i = 0; i < nDr; ++i)
        {
          PassiveConstructionObject pco = ace.GetDrivenConObj(i);

          if (null != pco)
          {
            ConnectionConstructionObject cco = pco as ConnectionConstructionObject;
            if (null != cco)
            {
              Autodesk.AdvanceSteel.Connection.Connection con = cco.GetConnection();
              if (null != con)
              {
                SCAssert.Assert(1 == con.getNumberOfMeans(), "What type of connection is this?");

                AtomicElement elem = con.getMeans(0);
                if (null != elem)
                {
                  SCAssert.Assert(elem is ScrewBoltPattern || elem is WeldPattern, "Wrong assumption here?");

                  if (elem is WeldPattern)
                  {
                    Guid bltUid = elem.GetUniqueId();

                    ret.Add(bltUid);
                  }
                } // if (null != elem)
              } // if (null != con)              
            } // if (null != cco)
          } // if (null != pco)
        } // for (int i = 0; i < nDr; ++i)
      } // if (null != ace)

      return ret;
    }

    /// <summary>
    /// Only AutoConstructionObject entries count; connection objects are ignored. Example: a
    /// connection, a user auto object with UpdateWhenDriverFeatChanged set, and a plain auto object
    /// yield 1 Guid with the flag true and 2 with it false. A plain auto object fails the
    /// UserAutoConstructionObject cast, so the flag excludes it.
    /// </summary>
    public static IEnumerable<Guid> GetDrivenJoints(ActiveConstructionElement ace, bool bOnlyThoseThatCareAboutFeatures)
    {
      List<Guid> ret = new List<Guid>();

      if (null != ace)
      {
        int nDr = ace.NumberOfDrivenConObj;
        for (int i = 0; i < nDr; ++i)
        {
          var pco = ace.GetDrivenConObj(i);

          if (null != pco)
          {
            AutoConstructionObject aco = pco as AutoConstructionObject;
            if (null != aco)
            {
              if (bOnlyThoseThatCareAboutFeatures)
              {
                UserAutoConstructionObject ao = aco as UserAutoConstructionObject;
                if (null != ao && ao.UpdateWhenDriverFeatChanged)
                {
                  Guid bltUid = aco.GetUniqueId();

                  ret.Add(bltUid);
                }
              }
              else
              {
                Guid bltUid = aco.GetUniqueId();

                ret.Add(bltUid);
              }
            } // if (null != aco)
          } // if (null != pco)
        } // for (int i = 0; i < nDr; ++i)
      } // if (null != ace)

      return ret;
    }

    /// <summary>
    /// Gathers the mapped Drivens of every object driven by the bolt's connection. Returns empty if
    /// the bolt or its connection is null.
    /// </summary>
    public static IEnumerable<Guid> GetBoltHoles(ScrewBoltPattern bolt, SteelAttDocument att)
    {
      IEnumerable<Guid> nbBoltHoles = new List<Guid>();

      if (null != bolt)
      {
        Autodesk.AdvanceSteel.Connection.Connection pCon = bolt.GetConnection();
        if (null != pCon)
        {
          int nDr = pCon.NumberOfDrivenConObj;
          for (int i = 0; i < nDr; ++i)
          {
            PassiveConstructionObject pco = pCon.GetDrivenConObj(i);

            // Union removes duplicates, so a hole reached from two driven objects appears once.
            // The union is deferred LINQ and is evaluated when the result is enumerated. A null
            // pco contributes nothing because GetAllDriven returns an empty list for it.
            nbBoltHoles = nbBoltHoles.Union(GetAllDriven(pco, att));
          }
        }
      }
      return nbBoltHoles;
    }
  }
}
