// Stand-in for the steel repository library: the steel engine's databases.
namespace ASRepository
{
    public enum eDatabase
    {
        AS_MaterialsPath,
        AS_CompDataPath,
        AS_DiamForDefaultCalcParamsPath,
        AS_CatalogPath,
        AS_BoltSelectionPath,
        AS_AutoConnectionPath,
        AS_ConstraintPath,
        AS_ConnectionTemplatesPath,
        AS_SplicingPath,
    }
}
