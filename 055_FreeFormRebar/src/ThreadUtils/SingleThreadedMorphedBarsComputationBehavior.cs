/*
 * Computes each morphed bar geometry in turn on the calling thread via ComputeBarAtIndex,
 * appending results to BarGeometries in index order; other data types are ignored.
 */
namespace FreeFormRebar.ThreadUtils
{
    class SingleThreadedMorphedBarsComputationBehavior : MorphedBarsComputationThreadedBehavior
    {
        public override void Execute(ref ThreadedComputationData data)
        {
            MorphedBarThreadedComputationData mbtcData = (data as MorphedBarThreadedComputationData);
            if (mbtcData == null)
                return;

            // calculate geometries
            for (int i = 0; i < mbtcData.NumberOfbars; i++)
            {
                mbtcData.BarGeometries.Add(ComputeBarAtIndex(mbtcData, i));
            }
        }
    }
}
