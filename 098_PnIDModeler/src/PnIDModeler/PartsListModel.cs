/*
 * Defines part mapping states and row kinds. Each row kind has its own bit value.
 */
namespace PnIDModeler
{
    public enum PartStatus
    {
        /// <summary>
        /// -1 sits below the real states, which run from 0 to 3.
        /// </summary>
        None = -1,
        Ignore = 0,
        NotMapped = 1,
        Mapped = 2,
        MappedWithIssues = 3
    }

    public enum PartRowType
    {
        /// <summary>
        /// Values are powers of two, but getPartCategory matches single values only.
        /// </summary>
        Unknown = 0x0,
        PipeLines = 0x1,          // Pipe line
        InlineAssets = 0x2,       // Asset
        MechanicalEquipment = 0x4,     // mechanical equipment
        Reducer = 0x8             // reducer

    }
}
