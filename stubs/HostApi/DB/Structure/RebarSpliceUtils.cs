// Stand-in for the host's API: splice chains of rebar sets (sets spliced end to end), and the host's splice-line editor.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public static class RebarSpliceUtils
    {
        private static readonly HashSet<Transaction> s_noShowButton = new HashSet<Transaction>();

        /// <summary>The sets spliced to this one, from the first of the chain to its last.</summary>
        public static IList<ElementId> GetSpliceChain(Rebar rebar)
        {
            var document = rebar.Document;
            var first = rebar;
            var seen = new HashSet<ElementId> { rebar.Id };
            while (first.GetRebarSplice(0) is RebarSplice back && document.GetElement(back.ChildRebarId) is Rebar before && seen.Add(before.Id))
            {
                first = before;
            }
            var chain = new List<ElementId> { first.Id };
            for (var current = first; current.GetRebarSplice(1) is RebarSplice on && document.GetElement(on.ChildRebarId) is Rebar next && !chain.Contains(next.Id); current = next)
            {
                chain.Add(next.Id);
            }
            return chain;
        }

        /// <summary>Joins a set and the set spliced to its end into the first one: its bars run on to the second's end, and the second is deleted.</summary>
        public static ElementId UnifyRebarsIntoOne(Document document, ElementId firstRebarId, ElementId secondRebarId)
        {
            var first = (Rebar)document.GetElement(firstRebarId);
            var second = (Rebar)document.GetElement(secondRebarId);
            if (first.GetRebarSplice(1)?.ChildRebarId != secondRebarId)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The second rebar set is not spliced to the end of the first.");
            }
            first.BarCurve = Line.CreateBound(first.BarCurve.GetEndPoint(0), second.BarCurve.GetEndPoint(1));
            var onward = second.GetRebarSplice(1);
            first.SetSpliceInformation(onward, 1);
            if (onward != null && document.GetElement(onward.ChildRebarId) is Rebar after && after.GetRebarSplice(0) is RebarSplice back)
            {
                after.SetSpliceInformation(RebarSplice.CreateSpliceInfo(firstRebarId, back.SpliceDirParallelToDistribPath, back.SpliceTypeId, back.SplicePosition), 0);
            }
            document.Delete(secondRebarId);
            return firstRebarId;
        }

        /// <summary>
        /// Cuts the set at each splice plane that crosses its bars, and splices the pieces end to end with the options' type and position.
        /// Returns the pieces from the set's start (the set itself) to its end.
        /// </summary>
        public static IList<ElementId> SpliceRebar(Document document, ElementId rebarId, RebarSpliceOptions options, IList<RebarSpliceGeometry> spliceGeometries)
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            }
            var rebar = (Rebar)document.GetElement(rebarId);
            XYZ start = rebar.BarCurve.GetEndPoint(0), end = rebar.BarCurve.GetEndPoint(1);
            var cuts = spliceGeometries.Where(g => !MathComparisonUtils.IsAlmostZero((end - start).DotProduct(g.SpliceNormal)))
                .Select(g => (g.SpliceOrigin - start).DotProduct(g.SpliceNormal) / (end - start).DotProduct(g.SpliceNormal))
                .Where(t => t > 1e-9 && t < 1 - 1e-9).Distinct().OrderBy(t => t).ToList();
            var pieces = new List<Rebar> { rebar };
            var onward = rebar.GetRebarSplice(1);
            foreach (var t in cuts)
            {
                var piece = (Rebar)document.GetElement(ElementTransformUtils.CopyElement(document, rebarId, XYZ.Zero).First());
                piece.BarCurve = Line.CreateBound(start + (end - start) * t, end);
                var last = pieces.Last();
                last.BarCurve = Line.CreateBound(last.BarCurve.GetEndPoint(0), piece.BarCurve.GetEndPoint(0));
                last.SetSpliceInformation(RebarSplice.CreateSpliceInfo(piece.Id, false, options.SpliceTypeId, options.SplicePosition), 1);
                piece.SetSpliceInformation(RebarSplice.CreateSpliceInfo(last.Id, false, options.SpliceTypeId, options.SplicePosition), 0);
                pieces.Add(piece);
            }
            // The set spliced to the end before goes on from the last piece.
            pieces.Last().SetSpliceInformation(onward, 1);
            if (pieces.Count > 1 && onward != null && document.GetElement(onward.ChildRebarId) is Rebar after && after.GetRebarSplice(0) is RebarSplice back)
            {
                after.SetSpliceInformation(RebarSplice.CreateSpliceInfo(pieces.Last().Id, back.SpliceDirParallelToDistribPath, back.SpliceTypeId, back.SplicePosition), 0);
            }
            return pieces.Select(p => p.Id).ToList();
        }

        /// <summary>Hands the tags of the source sets (elements whose "TaggedElementId" names one) to the first target set, and with them the multi-reference annotations when asked.</summary>
        public static void TransferAnnotationsBetweenRebars(Document document, IList<ElementId> sourceRebarIds, IList<ElementId> targetRebarIds, bool transferTags, bool transferMultiReferenceAnnotations)
        {
            foreach (var element in document.AllElements.ToList())
            {
                if (transferTags && element.ParameterStore.TryGetValue("TaggedElementId", out var tagged) && sourceRebarIds.Contains(tagged as ElementId))
                {
                    element.ParameterStore["TaggedElementId"] = targetRebarIds[0];
                }
                if (transferMultiReferenceAnnotations && element is MultiReferenceAnnotation annotation)
                {
                    var options = annotation.GetMultiReferenceAnnotationOptions();
                    var ids = options.GetElementsToDimension();
                    if (ids.Any(sourceRebarIds.Contains))
                    {
                        options.SetElementsToDimension(ids.Where(id => !sourceRebarIds.Contains(id)).Concat(targetRebarIds).ToList());
                        annotation.SetMultiReferenceAnnotationOptions(options);
                    }
                }
            }
        }

        /// <summary>The host's failure dialog for this transaction shows no Show button.</summary>
        public static void DisableShowButtonForErrors(Transaction transaction)
        {
            if (!transaction.HasStarted())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            }
            s_noShowButton.Add(transaction);
        }

        /// <summary>Stand-in plumbing: whether the transaction's failure dialog shows no Show button.</summary>
        public static bool IsShowButtonForErrorsDisabled(Transaction transaction) => s_noShowButton.Contains(transaction);

        /// <summary>Makes the host's splice-line editor the document's current editor: the user draws splice lines next.</summary>
        public static void SetDrawSpliceLinesAsCurrentEditor(Document document)
        {
            CurrentEditor = (document, "DrawSpliceLines");
            document.Application?.Journal?.WriteLine($"host: the draw splice lines editor is current in {document.Title}");
        }

        /// <summary>Stand-in plumbing: the editor the host made current last, and in which document.</summary>
        public static (Document document, string editor) CurrentEditor { get; private set; }
    }
}
