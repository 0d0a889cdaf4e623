/*
 * Holds each rebar bar as a chain of curves with its resolve status and diameter, plus per-end
 * hook directions, and loads them from trim-extend update data. RebarCurveContainer fills one
 * TrimExtendBarInfo per bar and writes stored hook directions back as termination plane normals.
 * For a mirrored host it decides whether the bars run reversed: it trims a forward and a reversed
 * copy of the first bar against the finder's faces and matches each against the old geometry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;

namespace FreeFormRebar
{
    public class TrimExtendBarInfo
    {
        public TrimExtendBarInfo()
        {
            this.Bar = new List<Curve>();
            this.Status = TrimExtendBarStatus.NoneResolved;

            barDiameter = 0.0;
        }

        /// <summary>
        /// Each curve is cloned, so trimming this copy leaves the source bar's curves untouched.
        /// </summary>
        public TrimExtendBarInfo(TrimExtendBarInfo other)
        {
            this.Bar = new List<Curve>();
            foreach (var curve in other.Bar)
            {
                this.Bar.Add(curve.Clone());
            }

            this.Status = other.Status;
            this.barDiameter = other.barDiameter;
        }


        public IList<Curve> Bar { get; set; }
        public TrimExtendBarStatus Status { get; set; }
        public double barDiameter { get; set; }

        /// <summary>
        /// Each reversed curve is inserted at the front, so [A, B, C] becomes [C', B', A'] and the
        /// chain stays connected end to start; Status is not copied and starts as NoneResolved.
        /// </summary>
        public TrimExtendBarInfo GetReversed()
        {
            TrimExtendBarInfo trimExtendBarInfo = new TrimExtendBarInfo();
            trimExtendBarInfo.barDiameter = this.barDiameter;

            foreach (Curve curve in this.Bar)
            {
                trimExtendBarInfo.Bar.Insert(0, curve.CreateReversed());
            }

            return trimExtendBarInfo;
        }

        //以下情况可能导致此方法判断出错：一根钢筋的起始端被修剪到模型边缘了，由模型分割导致。对于此种情况必须得调用FlipCurveDirectionForMirror才可以判断
        public bool isSameBar(TrimExtendBarInfo other)
        {
            // Only other is checked for being empty; this bar must hold at least one curve.
            if (other.Bar.Count == 0)
            {
                return false;
            }

            // Matching compares start with start and end with end, so the same chain in the
            // opposite direction does not count as the same bar.
            XYZ[] ends = new XYZ[4];//this一头，this另一头，that一头，that另一头
            ends[0] = Bar[0].GetEndPoint(0);
            ends[1] = Bar[Bar.Count - 1].GetEndPoint(1);

            ends[2] = other.Bar[0].GetEndPoint(0);
            ends[3] = other.Bar[other.Bar.Count - 1].GetEndPoint(1);

            double mult = DoubleUtils.GetDistToFaceTolerance();

            if (ends[0].IsAlmostEqualTo(ends[2], mult) && ends[1].IsAlmostEqualTo(ends[3], mult))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Add hook normals to a CurveContainer
    /// </summary>
    public class BarHooks
    {
        /// <summary>
        /// Index 0 selects the start fields; any other iEnd value selects the end ones in all three
        /// methods.
        /// </summary>
        private XYZ m_startHook;
        private XYZ m_startFaceNorm;
        private XYZ m_endHook;
        private XYZ m_endFaceNorm;
        
        public XYZ GetHook(int iEnd)
        {
            return iEnd == 0 ? m_startHook : m_endHook;
        }

        public XYZ GetFaceNorm(int iEnd)
        {
            return iEnd == 0 ? m_startFaceNorm : m_endFaceNorm;
        }

        public void SetHook(XYZ hookDir, XYZ faceNorm, int iEnd)
        {
            if (iEnd == 0)
            {
                this.m_startHook = hookDir;
                this.m_startFaceNorm = faceNorm;
            }
            else
            {
                this.m_endHook = hookDir;
                this.m_endFaceNorm = faceNorm;
            }
        }
    }

    public class RebarCurveContainer
    {
        private IList<BarHooks> HookNormals = new List<BarHooks>();

        public RebarCurveContainer(RebarTrimExtendData data)
        {
            FillCurveContainerWithCurves(data);
        }

        /// <summary>
        /// Sets up the BarCurves container with the new Rebar curves set for update
        /// </summary>
        /// <param name="data">The update data</param>
        /// <returns></returns>
        public void FillCurveContainerWithCurves(RebarTrimExtendData data)
        {
            // The list is reset before the null check, so missing update data leaves no bars and
            // keeps the old BendingRadius.
            BarCurves = new List<TrimExtendBarInfo>();

            CurvesData = data.GetRebarUpdateCurvesData();
            if (CurvesData == null)
            {
                return;
            }

            BendingRadius = CurvesData.GetBendingRadius();
            for (int i = 0; i < CurvesData.GetNumberOfBars(); ++i)
            {
                BarCurves.Add(new TrimExtendBarInfo() { Bar = CurvesData.GetBarGeometry(i), Status = TrimExtendBarStatus.NoneResolved, barDiameter = CurvesData.GetBarModelDiameter() });
            }
        }

        public IList<BarHooks> Hooks { get => HookNormals; set => HookNormals = value; }
        #region Public props

        /// <summary>
        /// The rebar curves for Struct Rebar rebar
        /// </summary>
        public List<TrimExtendBarInfo> BarCurves { get; set; }
        /// <summary>
        /// Bending radius of bars
        /// </summary>
        public double BendingRadius { get; set; }
        /// <summary>
        /// Rebar info for rebar trim extend update
        /// </summary>
        public RebarUpdateCurvesData CurvesData { get; set; }

        #endregion


        public void SetBarHooks(RebarUpdateCurvesData data)
        {
            if (HookNormals == null || HookNormals.Count == 0)
            {
                return;
            }
            // Runs over both ends and every bar; HookNormals must hold an entry for each bar
            // index. A null hook leaves that end's normal unset.
            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < data.GetBarsNumber(); ++j)
                {
                    var normal = HookNormals[j].GetHook(i);
                    if (normal != null)
                    {
                        data.SetTerminationPlaneNormalForBarIdx(i, j, normal);
                    }
                }
            }
        }

        /// <summary>
        /// 由于不再使用IsReversed来判断钢筋正反向（有时会调用IsReversed但没有实际意义），通过dll外部判断
        /// IsReversed
        /// </summary>
        /// <param name="finder"></param>
        /// <param name="oldbar"></param>
        /// <returns></returns>
        public bool FlipCurveDirectionForMirror(RebarConstraintFinder finder, IList<Curve> oldbar)
        {
            // Without an old bar, on a non-mirrored host, or when new faces were found, the stored
            // IsReversed flag is trusted and all bars are flipped to match it.
            RebarUpdateCurvesData curveData = finder.Data.GetRebarUpdateCurvesData();
            if (oldbar == null || !curveData.HostMirrored || finder.FoundNewFaces)
            {
                if (curveData.IsReversed)
                {
                    reverseCurves();
                }
                return curveData.IsReversed;
            }

            // Only the first bar serves as the probe; both probes are copies, so trimming them
            // does not change BarCurves.
            TrimExtendBarInfo oldBarInfo = new TrimExtendBarInfo() { Bar = oldbar, barDiameter = BarCurves[0].barDiameter };  //这个oldbar是一样的，但每次循环都会创建一个新的
            TrimExtendBarInfo pBarInfo = new TrimExtendBarInfo(BarCurves[0]);

            TrimExtendBarInfo mBarInfo = BarCurves[0].GetReversed();
            bool bDone = false;
            // The reversed probe is tried first; bDone is assigned only when its trim resolved,
            // and a match flips every bar.
            if(TrimExtendUtils.Execute(mBarInfo, finder.StartFaces, finder.EndFaces)){
                if (mBarInfo.Status != TrimExtendBarStatus.NoneResolved && (bDone=oldBarInfo.isSameBar(mBarInfo)))
                {
                    curveData.IsReversed = true;
                    reverseCurves();
                }
            }

            // The forward probe runs only when the reversed probe found no match. A forward match
            // clears the flag without touching the curves; with no match at all, IsReversed keeps
            // its prior value.
            if (!bDone && TrimExtendUtils.Execute(pBarInfo, finder.StartFaces, finder.EndFaces))
            {
                if (pBarInfo.Status != TrimExtendBarStatus.NoneResolved && oldBarInfo.isSameBar(pBarInfo))
                {
                    curveData.IsReversed = false;
                }
            }
            
            oldbar = null;
            return curveData.IsReversed;
        }

        /// <summary>
        /// Replaces every bar with its reversed copy; the new infos keep the diameter but reset
        /// Status to NoneResolved.
        /// </summary>
        private void reverseCurves()
        {
            for (int i = 0; i < BarCurves.Count; ++i)
            {
                BarCurves[i] = BarCurves[i].GetReversed();
            }
        }
    }
}
