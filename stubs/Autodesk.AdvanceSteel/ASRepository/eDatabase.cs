// Stand-in for the steel modelling library: ASRepository.eDatabase, with the members its callers use.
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
