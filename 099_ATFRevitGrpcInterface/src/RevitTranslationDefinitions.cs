/*
 * Plain data classes for translation exchange: 3D points used for project base and survey
 * positioning, and elements with their name/value parameter pairs.
 */
namespace ATFRevitGrpcInterface
{
    public sealed class RevitPoint
    {
        public double X;
        public double Y;
        public double Z;
    }

    public sealed class RevitPositioningInfo
    {
        public RevitPoint ProjectBasePoint;
        public RevitPoint SurveyPoint;
    }
    
    public sealed class RevitParameter
    {
        public string Name;
        public string Value;
    }

    public sealed class RevitElementWithParameters
    {
        public long ElementId;
        public string Name;
        public RevitParameter[] Parameters;
    }
}
