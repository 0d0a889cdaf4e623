/*
 * Tracks nested progress as a percentage, with each meter mapping an integer position range onto a
 * slice of its parent's percent span. A child's constructor takes the parent's current percent as
 * its own start and marks the parent's step as stale. Calls to moveTo on the child advance that
 * shared percentage and write it into the direct parent. A negative StepPercent means the step
 * must be recomputed from the current percent at the next move.
 */
namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations;
public class ProgressMeter
{
    public const double cMaxPercent = 100;
    public ProgressMeter Parent { get; private set; }
    public ProgressMeter OpenChild { get; private set; }
    public int LowerRange { get; private set; }
    public int UpperRange { get; private set; }
    public int CurrentPosition { get; private set; }
    public double LowerPercent { get; private set; }
    public double UpperPercent { get; private set; }
    public double CurrentPercent { get; private set; }
    public double StepPercent { get; private set; }
    public const double cScale = .5;
    public const double cCloseThreshold = .1;

    public ProgressMeter(ProgressMeter parent, int lowerRange, int upperRange)
    {
        Parent = parent;
        if (Parent != null)
        {
            Parent.OpenChild = this;
            // A negative step makes the parent's next moveTo spread its remaining span over its
            // remaining positions, starting from wherever the child left it.
            Parent.StepPercent = -1;
        }
        LowerRange = lowerRange;
        UpperRange = upperRange;
        CurrentPosition = LowerRange;
        LowerPercent = Parent == null ? 0 : Parent.CurrentPercent;
        // The child covers half of what the parent has left, e.g. parent at 40 with upper 100
        // gives the child 40 to 70.
        UpperPercent = Parent == null ? cMaxPercent : (Parent.UpperPercent - LowerPercent) * cScale + LowerPercent;
        CurrentPercent = LowerPercent;
        // Equal lower and upper ranges give a zero step.
        StepPercent = UpperRange != LowerRange ? (UpperPercent - LowerPercent) / (UpperRange - LowerRange) : 0;
    }

    public double moveTo(int position)
    {
        // Recomputing here also resets CurrentPosition, so this call moves nothing; e.g. current
        // 40, upper 100, position 4 of 10 gives step 10.
        if (StepPercent < 0)
        {
            StepPercent = position < UpperRange ? (UpperPercent - CurrentPercent) / (UpperRange - position) : 0;
            CurrentPosition = position;
        }
        CurrentPercent += StepPercent * (position - CurrentPosition);
        CurrentPosition = position;

        if (Parent != null)
        {
            // Only the direct parent is updated, not further ancestors.
            Parent.CurrentPercent = CurrentPercent;
        }

        return CurrentPercent;
    }

    public double updateRange(int lowerRange, int upperRange, int position)
    {
        // Forcing recomputation keeps the current percent and rescales the rest of the span to the
        // new range.
        StepPercent = -1;
        LowerRange = lowerRange;
        UpperRange = upperRange;
        CurrentPosition = position;

        return moveTo(position);
    }

    public double close()
    {
        // At or below 10% of its span the meter is left where it is instead of jumping to its
        // upper bound.
        if ((CurrentPercent - LowerPercent) / (UpperPercent - LowerPercent) <= cCloseThreshold)
        {
            return CurrentPercent;
        }
        return moveTo(UpperRange);
    }
}
