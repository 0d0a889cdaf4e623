/*
 * Base for threaded isoline computations, whose protected helpers forward each call unchanged to
 * the RebarSetsUtils instance passed in. IsolineThreadedComputationData carries that instance's
 * start and end rebar curves, reinforcement offset and reinforced faces, along with the produced
 * isolines and an error message.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace FreeFormRebar.ThreadUtils
{
    public abstract class IsolineThreadedBehavior :ThreadedBehavior

    {
         public abstract void Execute(ref ThreadedComputationData data);

        protected Curve GetCorespondingEdgeForIntersectionCurve(RebarSetsUtils instance, FreeFormFace face, Curve curve)
        {
            return instance.GetCorespondingEdgeForIntersectionCurve( face, curve);
        }

        protected XYZ GetDirectionTowardsTheFace(RebarSetsUtils instance,Curve edgeTrf, XYZ pointTrf, FreeFormFace face)
        {
            return instance.GetDirectionTowardsTheFace(edgeTrf, pointTrf, face);
        }

        protected FreeFormCurve CreateIsoline(RebarSetsUtils instance,PointOnBar startPointOnBar, PointOnBar endPointOnBar, List<FreeFormFace> facesOrig, double offset, XYZ faceDirection = null, Curve originatingBarSegmentTrf = null)
        {
            return instance.CreateIsoline(startPointOnBar, endPointOnBar, facesOrig, offset, faceDirection, originatingBarSegmentTrf);
        }

        protected void GenerateIsolineEnds(RebarSetsUtils instance, List<IntersectionInfo> startCurves, List<IntersectionInfo> endCurves, out List<PointOnBar> startRebarGeometryControlPoints, out List<PointOnBar> endRebarGeometryControlPoints, int isolineNb)
        {
            instance.GenerateIsolineEnds(startCurves, endCurves, out startRebarGeometryControlPoints, out endRebarGeometryControlPoints, isolineNb);
        }

        
    }




    /// <summary>
    /// Inputs are taken from the RebarSetsUtils instance when the constructor assigns
    /// UtilitiesInstance, and Isolines starts empty to collect results.
    /// </summary>
    class  IsolineThreadedComputationData : ThreadedComputationData
    {
        private RebarSetsUtils _utilitiesInstance;

        public IsolineThreadedComputationData (RebarSetsUtils rebarSetsUtils)
        {
            Isolines = new List<FreeFormCurve>();
            this.UtilitiesInstance = rebarSetsUtils;
        }

        public List<IntersectionInfo> StartRebarCurves {get;private set;}

        public List<IntersectionInfo> EndRebarCurves { get; private set; }

        /// <summary>
        /// Isolines and ErrorMessage are publicly settable and form the output side of this data
        /// object.
        /// </summary>
        public List<FreeFormCurve> Isolines { get; set; }
        
        public string ErrorMessage { get; set; }

        public double Offset { get; private set; }

        public List<FreeFormFace> ReinforcedFaces { get; private set; }

        public RebarSetsUtils UtilitiesInstance
        {
            get { return _utilitiesInstance; }
            // The private setter means the inputs are fixed by the constructor. A null argument
            // fails here when its members are read.
            private set
            {
                _utilitiesInstance = value;
                this.StartRebarCurves = value.StartRebarCurves;
                this.EndRebarCurves = value.EndRebarCurves;
                this.Offset = value.ReinforcementOffset;
                this.ReinforcedFaces = value.ReinforcedFaces;
            }
        }

        
    }
}
