/*
 * Holds static lookup data shared by the code-checking of steel connections. It has two
 * transaction names, each fetched once through HelperMethods.ReadUPS_PRP and cached. It has a
 * table giving each Revit member force and moment parameter its unit: newtons for forces,
 * newton-metres for moments. It also maps each Advance Steel node calculation status to a Revit
 * connection code-checking status. In that map, calculation warnings still count as a successful
 * check, while calculation errors count as not calculated rather than failed.
 */
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB
{
  /// <summary>
  /// Every member is static, so the cached names and both public dictionaries are shared by all
  /// callers for the life of the process.
  /// </summary>
  public static class CodeCheckUtils
  {
    /// <summary>
    /// Name used for the transaction that updates parameters, fetched on first read.
    /// </summary>
    public static string IdlingTransactionName_UpdateParameters
    {
      get
      {
        // The cache counts as empty when it is blank, not only when it is null. If the lookup
        // returns an empty or whitespace string, every later read calls the lookup again.
        if(string.IsNullOrWhiteSpace(_IdlingTransactionName_UpdateParameters))
        {
          _IdlingTransactionName_UpdateParameters = HelperMethods.ReadUPS_PRP(120631);
        }
        return _IdlingTransactionName_UpdateParameters;
      }
    }

    /// <summary>
    /// Name used for the transaction that sets the code-check status, cached the same way as the
    /// name above.
    /// </summary>
    public static string IdlingTransactionName_SetCodeCheckStatus
    {
      get
      {
        if(string.IsNullOrWhiteSpace(_IdlingTransactionName_SetCodeCheckStatus))
        {
          _IdlingTransactionName_SetCodeCheckStatus = HelperMethods.ReadUPS_PRP(120632);
        }
        return _IdlingTransactionName_SetCodeCheckStatus;
      }
    }

    //***** The loads are the internal forces calculated by AS05 *****//
    public static Dictionary<BuiltInParameter, ForgeTypeId> StructuralMemberForces = new Dictionary<BuiltInParameter, ForgeTypeId>
      {
        {BuiltInParameter.MEMBER_FORCE_AT_START_X, UnitTypeId.Newtons },
        {BuiltInParameter.MEMBER_FORCE_AT_END_X,   UnitTypeId.Newtons },
        {BuiltInParameter.MEMBER_FORCE_AT_START_Y, UnitTypeId.Newtons },
        {BuiltInParameter.MEMBER_FORCE_AT_END_Y,   UnitTypeId.Newtons },
        {BuiltInParameter.MEMBER_FORCE_AT_START_Z, UnitTypeId.Newtons },
        {BuiltInParameter.MEMBER_FORCE_AT_END_Z,   UnitTypeId.Newtons },

        {BuiltInParameter.MEMBER_MOMENT_AT_START_X, UnitTypeId.NewtonMeters },
        {BuiltInParameter.MEMBER_MOMENT_AT_END_X,   UnitTypeId.NewtonMeters },
        {BuiltInParameter.MEMBER_MOMENT_AT_START_Y, UnitTypeId.NewtonMeters },
        {BuiltInParameter.MEMBER_MOMENT_AT_END_Y,   UnitTypeId.NewtonMeters },
        {BuiltInParameter.MEMBER_MOMENT_AT_START_Z, UnitTypeId.NewtonMeters },
        {BuiltInParameter.MEMBER_MOMENT_AT_END_Z,   UnitTypeId.NewtonMeters },
      };
    //***** The loads are the internal forces calculated by AS05 *****//

    private static string _IdlingTransactionName_UpdateParameters           = "";
    /// <summary>
    /// This field and the one above start as empty strings, which makes the first read of each
    /// property perform the lookup.
    /// </summary>
    private static string _IdlingTransactionName_SetCodeCheckStatus         = "";

    //***** Status *****//
    public static Dictionary<UserAutoConstructionObject.NodeStatus, StructuralConnectionCodeCheckingStatus> CalculationStatusMap = new Dictionary<UserAutoConstructionObject.NodeStatus, StructuralConnectionCodeCheckingStatus>
    {
      // No calculation status in Advance -> No Code Check
      {  UserAutoConstructionObject.NodeStatus.None,                StructuralConnectionCodeCheckingStatus.NotCalculated },

      // Unit errors -> Code Check Failed
      {  UserAutoConstructionObject.NodeStatus.UnitError,           StructuralConnectionCodeCheckingStatus.Failed },

      // Calculation warnings -> Code Check Succeeded
      {  UserAutoConstructionObject.NodeStatus.CalculationWarning,  StructuralConnectionCodeCheckingStatus.Succeeded },

      // Calculation errors -> No Code Check
      {  UserAutoConstructionObject.NodeStatus.CalculationError,    StructuralConnectionCodeCheckingStatus.NotCalculated }
    };
    //***** Status *****//
  }
}
