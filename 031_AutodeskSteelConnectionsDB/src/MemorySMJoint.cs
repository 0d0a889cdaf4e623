using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.StructuralAnalysis;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
  /// <summary>
  /// Wraps a joint for code-check modules. It caches design data and efforts and sends edits as
  /// change requests through the connection handler, or straight into the joint when there is no
  /// handler.
  /// </summary>
  public class MemorySMJoint : IStressModuleJoint, IDisposable
  {
    public IEnumerable<FilerObject> InputObjects
    {
      get 
      {
        return _joint.InputObjects;
      }
    }
    public IEnumerable<FilerObject> CreatedObjects
    {
      get 
      {
        return _joint.CreatedObjects;
      }
    }

    public string ModuleOutputFileName
    {
      get 
      {
        var moduleOutput = _joint.GetLastReportFilename(false);
        // Only the extension is dropped, e.g. "dir\report.txt" gives "dir\report".
        moduleOutput = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(moduleOutput), System.IO.Path.GetFileNameWithoutExtension(moduleOutput));
        return moduleOutput;
      }
    }
    public string JointName
    {
      get
      {
        return _joint.NewRuleTypeRunName;
      }
    }
    public bool UseDetailedTorsors
    {
      get
      {
        return _joint.UseDetailedTorsors;
      }
    }

    public UserAutoConstructionObject Joint
    {
      get { return _joint; }
      // Setting a joint reloads the design data snapshot under the new joint's module name and
      // standard.
      set
      {
        _joint = value;
        _jointDesignData = _joint.SaveNSAModuleFiler(_joint.NSAModuleName + _joint.NSAModuleStandard);
      }
    }



    // Holds changed efforts for the joint.
    private Dictionary<string, Effort[]> _efforts = new Dictionary<string, Effort[]>();


    internal MemorySMJoint(UserAutoConstructionObject realJoint, Document doc, SteelConnectionHandler connHandler, System.Collections.Generic.List<NodeData> nodesData = null)
    {
      _joint          = realJoint;
      _doc            = doc;
      _connHandler    = connHandler;
      // Design data is keyed by module name and standard joined with no separator. SaveData writes
      // back under the same key.
      _jointDesignData = _joint.SaveNSAModuleFiler(_joint.NSAModuleName + _joint.NSAModuleStandard);
      _nodesData      = nodesData;
    }

    /// <summary>
    /// Reads from the design data snapshot, not the joint. Returns null when the snapshot or the
    /// item is missing.
    /// </summary>
    public object
    getNSAModuleSpecificData(
      string  strModuleNormId,
      string  strDataId
    )
    {
      object item = null;
      if (null != _jointDesignData)
        item = _jointDesignData.ReadItem(strDataId);

      return item;
    }
    /// <summary>
    /// Always returns 1. Unless SaveNSAModuleSpecificDataOnDemand is set, every write sends a
    /// change request at once.
    /// </summary>
    public int
    setNSAModuleSpecificData(
           string   strModuleNormId,
           string   strDataId,
           object   data
    )
    {
      if(null != _jointDesignData)
        _jointDesignData.WriteItem(data, strDataId);

      // Save right now instead of when needed.
      if (!SaveNSAModuleSpecificDataOnDemand)
        SaveData();

      return 1;
    }
    public object
    getRuleParameterValue(
      string  strParamName
    )
    {
      object item = null;
      // Each call takes a fresh filer from the joint, so values reflect the joint's current state.
      var filer = _joint.Save();
      if(null != filer)
        item = filer.ReadItem(strParamName);

      return item;
    }
    public int
    setRuleParameterValue(
           object   data,
           string   strParamName
    )
    {
      // Rule parameters round-trip through a filer: write, load back into the joint, then mark it
      // changed. Always returns 1.
      var filer = _joint.Save();
      if (null != filer)
      {
        filer.WriteItem(data, strParamName);
        _joint.Load(filer);
        _joint.markChanged();
      }

      return 1;
    }

    /// <summary>
    /// Gets efforts for the joint for a given module id and standard id.
    /// </summary>
    /// <param name="moduleId">Code check module id.</param>
    /// <param name="standardId">Code standard id.</param>
    /// <returns>Efforts for a given module id and standard id.</returns>
    public Autodesk.AdvanceSteel.StructuralAnalysis.Effort[] GetNSAModuleEfforts(string moduleId, string standardId)
    {
      // Effort keys join module and standard with "@#@", unlike the design data key.
      var key = moduleId + "@#@" + standardId;
      Effort[] foundEfforts = new Autodesk.AdvanceSteel.StructuralAnalysis.Effort[0];

      // Check cache first.
      if (_efforts.ContainsKey(key))
      {
        // A cached empty array counts as a miss, so the joint is asked again.
        if (_efforts[key].Length != 0)
          foundEfforts = _efforts[key];
        else
        {
          foundEfforts = _joint.GetNSAModuleEfforts(moduleId, standardId);
          _efforts[key] = foundEfforts;
        }
      }
      else
      {
        foundEfforts = _joint.GetNSAModuleEfforts(moduleId, standardId);
        _efforts.Add(key, foundEfforts);
      }
      return foundEfforts;
    }

    /// <summary>
    /// Supports changing efforts in code check dialog and make request to change them.
    /// </summary>
    /// <param name="moduleId">Code check module id.</param>
    /// <param name="standardId">Code standard id.</param>
    /// <param name="efforts">New efforts.</param>
    public void ReplaceNSAModuleEfforts(string moduleId, string standardId, Effort[] efforts)
    {
      var key = moduleId + "@#@" + standardId;
      // Update cache.
      if (_efforts.ContainsKey(key))
      {
        _efforts[key] = efforts;
      }
      else
      {
        _efforts.Add(key, efforts);
      }

      // With SaveEffortsOnDemand the edit stays cached until SaveEffortsData is called, e.g. when
      // the dialog closes.
      if (!SaveEffortsOnDemand)
      {
        // Save right now instead of when needed.
        SaveEffortsData(efforts, key);
      }
      
    }

    public void ResetEfforts()
    {
      _efforts.Clear();
    }

    /// <summary>
    /// Gets called right after the joint is rebuilt or on demand when efforts change.
    /// </summary>
    public void SaveEffortsData(Effort[] efforts = null, string key = "")
    {
      // if when modifying efforts, different efforts are saved after each ReplaceNSAModuleEfforts call until we save.
      // this is if when we handle dialog close, so we have to update cache and save last changes.
      if (SaveEffortsOnDemand)
      {
        // In on-demand mode the passed key is replaced by the joint's current module and standard,
        // and the efforts come from the cache under that key.
        if (_joint != null)
          key = _joint.NSAModuleName + "@#@" + _joint.NSAModuleStandard;
        if (_efforts.ContainsKey(key))
        {
          efforts = _efforts[key];
        }
      }

      if (_connHandler != null)
      {
        //Get revit id of the connection
        if (efforts != null && key != "")
        {
          var doc = SteelModelManager.Instance.GetAttachments(_doc);
          if (doc != null)
          {
            var revitLink = doc.RevitLink;
            var connAsDbId = revitLink.GetExtUniqueId(revitLink.GetExtHandle(_connHandler.Connection.Id));

            //Make request for changing efforts.
            var forcesInSIUnits = new List<Effort>();
            // The request is built from copies, so the cached efforts are not handed on.
            foreach (var analysisForce in efforts) forcesInSIUnits.Add(analysisForce.GetCopy());

            efforts = forcesInSIUnits.ToArray();
            var change = new ChangeInfo_JointDesignEffortsChange(connAsDbId, key, ref efforts, doc.DefProvider.GetAllRevitMaterialIds());
            _connHandler.MakeRequest(RequestId.UpdateCodeCheckParameters, change);
          }
        }
      }
      else SCAssert.Assert(false, "Request to change design efforts did not came from the code check dialog");
    }

    /// <summary>
    /// With a connection handler, a copy of the design data is sent as a change request. Without
    /// one, the data is loaded straight into the joint.
    /// </summary>
    public void 
    SaveData()
    {
      var extDoc = SteelModelManager.Instance.GetAttachments(_doc);
      if (extDoc != null)
      {
        if(_connHandler != null)
        {
          var revitLink = extDoc.RevitLink;

          if (null == _jointDesignData) return;

          var guidAtId = revitLink.GetExtUniqueId(revitLink.GetExtHandle(_connHandler.Connection.Id));
          var jointDesignData = _jointDesignData.GetCopy();
          ChangeInfo_BasicChange change = new ChangeInfo_JointDesignParameterChange(guidAtId, _joint.NSAModuleName + _joint.NSAModuleStandard, ref jointDesignData, extDoc.DefProvider.GetAllRevitMaterialIds()); 
          _connHandler.MakeRequest(RequestId.UpdateCodeCheckParameters, change);
        }
        else if(_joint != null)
        {
          _joint.LoadNSAModuleFiler(_joint.NSAModuleName + _joint.NSAModuleStandard, _jointDesignData);
          _joint.markChanged();
        }
        else SCAssert.Assert(false, "Asking to change design parameters for connection that does not exist");
      }
    }

    //
    // Summary:
    //     Gets all node stresses (torsor) Included all node stresses sets. 
    //     Example: if node A has node stress sets (situation 1, situation 2)
    //     GetNodeEffortSetsLengthAtId should return 2. Situations are time.
    //     For basic situation when there is only 1 load case without actions, it should
    //     return 1.
    //
    // Parameters:
    //   strNodeInputObjectId:
    //     Node id.
    // Returns:
    //     Lenght of node torsors to internal solver.
    public int
    GetNodeEffortSetsLengthAtId(
           string strNodeInputObjectId
    )
    {
      long nodeIndex = -1;
      if (null == _nodesData || 0 == _nodesData.Count
          || !long.TryParse(strNodeInputObjectId, out nodeIndex))  return 0;

      var result = 0; 

      // Counts sets across every NodeData holding this node, so entries with 2 and 1 sets give 3.
      // Returns 0 when there is no node data or the id is not an integer.
      var nodeId = new ElementId(nodeIndex);
      foreach(var data in _nodesData )
      {
        if (data.Results.ContainsKey(nodeId))
        {
          if (null != data.Results[nodeId])
            result += data.Results[nodeId].Count;
        }
      }

      return result;
    }

    //
    // Summary:
    //     Gets the index nodeEffortSetIndexAt node stress set, for the node with id strNodeInputObjectId
    //
    // Parameters:
    //   StrNodeInputObjectId:
    //     Revit id of the node whose torsor set is to be returned.
    //
    //   effortSetIndex:
    //     Which torsor from the list of torsors associated with that node. Example: if
    //     GetNodeEffortSetLengthAtId returned X for that node, effortSetIndex must have
    //     a value between 0 and X-1.
    //
    // Returns:
    //     Node stress set of type Autodesk.AdvanceSteel.StructuralAnalysis.Effort.
    public Effort
    GetNodeEffortSetAtId(
           string   StrNodeInputObjectId,
           int      effortSetIndex
    )
    {
      long nodeIndex = -1;

      if(null == _nodesData || 0 == _nodesData.Count
          || !long.TryParse(StrNodeInputObjectId, out nodeIndex)
          || effortSetIndex < 0)  return null;

      Effort resultEffort = null;

      var nodeId = new ElementId(nodeIndex);
      foreach (var data in _nodesData)
      {
        // The index runs across the NodeData lists in order, as counted by
        // GetNodeEffortSetsLengthAtId. The node must also be a driver in the entry holding the
        // index, with an end flag at the same position.
        if (data.Results.ContainsKey(nodeId)
          && null != data.Results[nodeId])
        {
          if (data.Results[nodeId].Count > effortSetIndex)
          {
            // Pick the effort right away.
            var driverIdx = data.Drivers.IndexOf(nodeId);
            if (driverIdx > -1 && data.NodeEnd.Count > driverIdx)
              resultEffort = NodeData.GetEffort(data.Results[nodeId][effortSetIndex], data.NodeEnd[driverIdx]);
            break;
          }
          effortSetIndex -= data.Results[nodeId].Count;
        }
      }

      return resultEffort;
    }

    //
    // Summary:
    //     Gets the revit ids of the node Nodes supporting, in case it is connected to
    //     2 beams.
    //
    // Parameters:
    //   nodeInputObject:
    //     The node object.
    //
    //   strNodeInputObjectId1:
    //     Revit id of the node A.
    //
    //   strNodeInputObjectId2:
    //     Revit id of the node B, the other supporting node.
    //
    // Returns:
    //     0==fail,
    //     1==success.
    public int
    GetNodeInputObjectIds(
      FilerObject   nodeInputObject,
      ref string    strNodeInputObjectId1,
      ref string    strNodeInputObjectId2
    )
    {
      // Only the first id is ever filled. Returns 1 whenever node data exists, even if the model
      // attachments are missing and the id stays empty.
      strNodeInputObjectId1 = "";
      strNodeInputObjectId2 = "";

      if (null == _nodesData || 0 == _nodesData.Count)  return 0;

      var extDoc = SteelModelManager.Instance.GetAttachments(_doc);

      if (null != extDoc)
      {
        var elemId = extDoc.RevitLink.GetRevitId(nodeInputObject.Handle);
        strNodeInputObjectId1 = elemId.ToString();
      }

      return 1;
    }

    #region IDisposable Support
    private bool disposedValue = false; // To detect redundant calls
    
    /// <summary>
    /// This object owns the joint and its design data snapshot and disposes both.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        _connHandler = null;

        if (null != _jointDesignData)
        {
          _jointDesignData.Dispose();
          _jointDesignData = null;
        }

        if (null != _joint )
        {
          _joint.Dispose();
          _joint = null;
        }

        _nodesData = null;

        disposedValue = true;
      }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
      // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
      Dispose(true);
    }
    #endregion

    private Document                  _doc                = null;
    private UserAutoConstructionObject _joint             = null;
    private SteelConnectionHandler    _connHandler        = null;
    private IFiler                    _jointDesignData    = null;
    private System.Collections.Generic.List<NodeData> _nodesData = null;
    /// <summary>
    /// When either flag is true, edits stay in memory until SaveData or SaveEffortsData is called.
    /// </summary>
    public bool SaveNSAModuleSpecificDataOnDemand = false;
    public bool SaveEffortsOnDemand = false;
  }
}
