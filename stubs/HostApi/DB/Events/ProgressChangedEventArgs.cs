// Stand-in for the host's API: a progress report of a long operation (its stage, range and position).
namespace Autodesk.Revit.DB.Events
{
    public class ProgressChangedEventArgs : RevitAPIEventArgs
    {
        public ProgressChangedEventArgs(ProgressStage stage, string caption, int lowerRange, int upperRange, int position)
        {
            Stage = stage;
            Caption = caption;
            LowerRange = lowerRange;
            UpperRange = upperRange;
            Position = position;
        }

        public ProgressStage Stage { get; }
        public string Caption { get; }
        public int LowerRange { get; }
        public int UpperRange { get; }
        public int Position { get; }
    }
}
