/*
 * Plain data holders passed between the control-point and isoline tasks of the rebar computation.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace FreeFormRebar.ThreadUtils
{
    public class ComputeIsolineTaskResult
    {
        public FreeFormCurve isoline;
        public bool throwedException;
        public string errorMessage;
        public int isolineIdx;

        /// <summary>
        /// Defaults to no isoline, no exception and an empty message; isolineIdx keeps its default
        /// of 0.
        /// </summary>
        public ComputeIsolineTaskResult()
        {
            isoline = null;
            throwedException = false;
            errorMessage = "";
        }
    }

    public class ComputeControlPointsTaskResult
    {
        public int index;
        public List<PointOnBar> startControlPoints;
        public List<PointOnBar> endControlPoints;
        public Curve originatingEdge;
    }

    public class ComputeIsolineTaskParameters
    {
        public ComputeControlPointsTaskResult param;
        public int index;
        /// <summary>
        /// Wraps a control-point result; index is not set here and stays 0 until assigned.
        /// </summary>
        public ComputeIsolineTaskParameters(ComputeControlPointsTaskResult ccptr)
        {
            param = ccptr;
        }
    }
}
