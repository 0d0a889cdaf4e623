/*
 * Builds the geometry of each morphed bar on its own task. Bar i is formed from the i-th control
 * point of every helper curve, in helper-curve order, and FreeFormCurveUtils.GetSmartCurves turns
 * that point sequence into curves using the bending radius.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FreeFormRebar.ThreadUtils
{
    public abstract class MorphedBarsComputationThreadedBehavior: ThreadedBehavior
    {
        public abstract void Execute(ref ThreadedComputationData data);

        /// <summary>
        /// Each helper curve must have a control point at index, or the indexing fails.
        /// </summary>
        protected List<Curve> ComputeBarAtIndex(MorphedBarThreadedComputationData mbtcData, int index)
        {
                                      
           
            FreeFormCurve helperCtrler = new FreeFormCurve();
            foreach (var helperCurve in mbtcData.HelperCurves)
            {
                helperCtrler.ControlPoints.Add(helperCurve.ControlPoints[index]);
            }

            return FreeFormCurveUtils.GetSmartCurves(helperCtrler, mbtcData.BendingRadius);
        }
    }


    public class MorphedBarThreadedComputationData : ThreadedComputationData
    { 
        public MorphedBarThreadedComputationData()
        {
            BarGeometries = new List<List<Curve>>();
        }

        public List<List<Curve>> BarGeometries { get; set; }


        public int NumberOfbars { get; set; }

        public IEnumerable<FreeFormCurve> HelperCurves { get; set; }

        public double BendingRadius { get; set; }
    }

    
    class MultiThreadedMorphedBarsComputationBehavior : MorphedBarsComputationThreadedBehavior
    {
        public override void Execute(ref ThreadedComputationData data)
        {
            
            // Data of any other type is ignored and produces no output.
            if (!(data is MorphedBarThreadedComputationData mbtcData))
            {
                return;
            }
            

            Task<List<Curve>>[] taskArray;
            taskArray = new Task<List<Curve>>[mbtcData.NumberOfbars];
            
            for (int i = 0; i < mbtcData.NumberOfbars; i++)
            {   
                // i is passed as the task state, so each task sees its own index rather than the
                // shared loop variable.
                taskArray[i] = Task<List<Curve>>.Factory.StartNew(index => 
                {
                    
                    return ComputeBarAtIndex(mbtcData, (int)index);
                }, i);

            }

            Task[] taskChild = taskArray;
          

            // Waits for all tasks, then appends the results in index order, so BarGeometries[i] is
            // bar i when the list starts empty.
            Task.WaitAll(taskChild);
           
            for (int i=0; i < taskArray.Length; i++)
            {
                mbtcData.BarGeometries.Add(taskArray[i].Result);
            }

        }

    }



}
