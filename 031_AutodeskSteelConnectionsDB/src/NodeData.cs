/*
 * Holds the analysis data for one structural node and converts it to and from bytes. SaveTo and
 * SetFrom use the same field order and BitConverter widths, so a buffer written by one reads back
 * with the other. SetFrom advances a shared index, which lets several records be read from one
 * buffer in turn. GetEffort turns one stored result array into an Effort, using an end flag to
 * choose which values to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.StructuralAnalysis;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB.Utils;

namespace Autodesk.SteelConnectionsDB
{
  internal class NodeData  //contain informations about a node (with coordinates (Origin)) where elements has strut deformation conditions
  {
    /// <summary>
    /// Starts with empty collections so that the serializer can count and iterate them without null
    /// checks.
    /// </summary>
    internal NodeData()
    {
      Origin    = Point3d.kOrigin;
      NodeEnd   = new List<bool>();
      Drivers   = new List<ElementId>();
      Results   = new Dictionary<ElementId, List<object[]>>();
    }
    internal Point3d              Origin    { get; set; } // Point where are  the nodes in the structural model 
    internal List<bool>           NodeEnd   { get; set; } // Define the Node end (true.FEM) or (false. BEAM)
    internal List<ElementId>      Drivers   { get; set; } // Beam line in the structural model 
    internal Dictionary<ElementId, List<object[]>> 
                                  Results   { get; set; } // Results on the node for further meshElemnt request for effort
    /// <summary>
    /// Writes Origin first, then each collection as a 4-byte count followed by its items. Each end
    /// flag takes one byte, each driver id 8 bytes, and each result key an 8-byte id plus a count
    /// and its arrays.
    /// </summary>
    internal void
    SaveTo(
      MemoryStream  ms
    )
    {
      SteelModelUtilities.SaveTo(Origin, ms);

      ms.Write(BitConverter.GetBytes(NodeEnd.Count), 0, 4);
      foreach (var nodeEnd in NodeEnd)
      {
        ms.Write(BitConverter.GetBytes(nodeEnd), 0, 1);
      }

      ms.Write(BitConverter.GetBytes(Drivers.Count), 0, 4);
      foreach (var driver in Drivers)
      {
        ms.Write(BitConverter.GetBytes(driver.Value), 0, 8);
      }

      ms.Write(BitConverter.GetBytes(Results.Count), 0, 4);
      foreach (var result in Results)
      {
        ms.Write(BitConverter.GetBytes(result.Key.Value), 0, 8);
        ms.Write(BitConverter.GetBytes(result.Value.Count), 0, 4);
        foreach (var effort in result.Value)
        {
          // A full array is written as the fixed element count, the UTF-16 byte length of its
          // load-case name, the name, and then one 8-byte double per member force from slot 1
          // onward.
          if (effort.Length >= CodeCheckUtils.StructuralMemberForces.Count + 1)
          {
            ms.Write(BitConverter.GetBytes(CodeCheckUtils.StructuralMemberForces.Count + 1), 0, 4);
            var loadCaseNameBinary = System.Text.Encoding.Unicode.GetBytes((string)effort[0]);
            ms.Write(BitConverter.GetBytes(loadCaseNameBinary.Count()), 0, 4);
            ms.Write(loadCaseNameBinary, 0, loadCaseNameBinary.Count());

            for (int i = 0; i < CodeCheckUtils.StructuralMemberForces.Count; i++)
            {
              ms.Write(BitConverter.GetBytes((double)effort[i + 1]), 0, 8);
            }
          }
          else
          {
            // A short array gets only its length and no payload. SetFrom reads that length, finds
            // it below the threshold and skips the entry, so the reloaded list holds fewer arrays.
            ms.Write(BitConverter.GetBytes(effort.Length), 0, 4);
            SCAssert.Assert(false, "Not enough data in effort");
          }
        }
      }
    }
    /// <summary>
    /// Reads one record at nIdx in SaveTo's order and leaves nIdx just past it. A null buffer
    /// returns with nIdx unchanged.
    /// </summary>
    internal void
    SetFrom(
           byte[]   buff,
      ref  int      nIdx
    )
    {
      if (null == buff)
        return;

      var xyz = SteelModelUtilities.DeserializePoint3d(buff, ref nIdx);
      Origin = xyz;

      var nodeFlagCount = BitConverter.ToInt32(buff, nIdx);
      nIdx += 4;
      NodeEnd = new List<bool>();
      for (int i = 0; i < nodeFlagCount; i++)
      {
        NodeEnd.Add(BitConverter.ToBoolean(buff, nIdx));
        nIdx += 1;
      }

      // The same counter is reused for the driver count and then for the result count.
      nodeFlagCount = BitConverter.ToInt32(buff, nIdx);
      nIdx += 4;
      Drivers = new List<ElementId>();
      for (int i = 0; i < nodeFlagCount; i++)
      {
        Drivers.Add(new ElementId(BitConverter.ToInt64(buff, nIdx)));
        nIdx += 8;
      }

      nodeFlagCount = BitConverter.ToInt32(buff, nIdx);
      nIdx += 4;
      Results = new Dictionary<ElementId, List<object[]>>();
      for (int i = 0; i < nodeFlagCount; i++)
      {
        long key = BitConverter.ToInt64(buff, nIdx);
        nIdx += 8;
        var countEfforts = BitConverter.ToInt32(buff, nIdx);
        nIdx += 4;
        List<object[]> forceResults = new List<object[]>();
        for (int j = 0; j < countEfforts; j++)
        {
          var effortCount = BitConverter.ToInt32(buff, nIdx);
          nIdx += 4;

          if (effortCount >= CodeCheckUtils.StructuralMemberForces.Count + 1)
          {
            List<object> result = new List<object>();

            var loadCaseNameLen = BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;
            // The stored length is in bytes rather than characters, so the index advances by it
            // directly.
            var loadCaseAsString = System.Text.Encoding.Unicode.GetString(buff, nIdx, loadCaseNameLen);
            nIdx += loadCaseNameLen;
            result.Add(loadCaseAsString);

            for (int k = 0; k < CodeCheckUtils.StructuralMemberForces.Count; k++)
            {
              double effortValue = BitConverter.ToDouble(buff, nIdx);
              nIdx += 8;
              result.Add(effortValue);
            }
            forceResults.Add(result.ToArray());
          }
        }
        Results.Add(new ElementId(key), forceResults);
      }
    }

    /// <summary>
    /// Reads slot 0 as the load-case name and divides the forces and moments by 1000. A node end
    /// reads odd slots 1, 3, 5 for F and 7, 9, 11 for M, and any other node reads even slots 2 to
    /// 12. For example, results[1] = 2500 gives F.X = 2.5.
    /// </summary>
    internal static Effort GetEffort( object[] results, bool isNodeEnd)
    {
      if (null == results || results.Length == 0) return null;
      
      Effort effort = null;
      // An array too short for the chosen slots, or holding a value of another type, throws here
      // and returns null rather than a partial Effort.
      try
      {
        effort = new Effort();

        effort.LoadCaseName = (string)results[0];

        // Revit returns forces in N, load wizard works in kN
        if (isNodeEnd)
        {
          effort.F = new Vector3d((double)results[1] / 1000, (double)results[3] / 1000, (double)results[5] / 1000);
          effort.M = new Vector3d((double)results[7] / 1000, (double)results[9] / 1000, (double)results[11] / 1000);
        }
        else
        {
          effort.F = new Vector3d((double)results[2] / 1000, (double)results[4] / 1000, (double)results[6] / 1000);
          effort.M = new Vector3d((double)results[8] / 1000, (double)results[10] / 1000, (double)results[12] / 1000);
        }

      }
      catch (Exception)
      {
        effort = null;
      }

      return effort;
    }
  }

}
