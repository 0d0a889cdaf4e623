// Stand-in for the host's API: the numbers one partition of a numbering schema uses.
namespace Autodesk.Revit.DB
{
    public class NumberingSequenceInfo
    {
        internal NumberingSequenceInfo(string partitionName, int count, int firstNumber, bool hasGaps, string formattedFirstNumber, string formattedLastNumber)
        {
            PartitionName = partitionName;
            Count = count;
            FirstNumber = firstNumber;
            HasGaps = hasGaps;
            FormattedFirstNumber = formattedFirstNumber;
            FormattedLastNumber = formattedLastNumber;
        }

        public string PartitionName { get; }
        /// <summary>How many elements the partition numbers.</summary>
        public int Count { get; }
        public int FirstNumber { get; }
        /// <summary>Whether a number between the first and the last is unused.</summary>
        public bool HasGaps { get; }
        public string FormattedFirstNumber { get; }
        public string FormattedLastNumber { get; }
    }
}
