// Stand-in for the host's UI framework services: one highlighted stretch of a name that matches a search.
namespace UIFrameworkServices
{
    public class MatchItem
    {
        public MatchItem(int start, int length)
        {
            Start = start;
            Length = length;
        }

        public int Start { get; }
        public int Length { get; }

        /// <summary>The index of the stretch's last character.</summary>
        public int End => Start + Length - 1;
    }
}
