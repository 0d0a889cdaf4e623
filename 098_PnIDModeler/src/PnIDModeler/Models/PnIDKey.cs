/*
 * PnIDKey names an element by up to five ids (project, drawing, line, branch, part), any of which
 * may be null. The factory methods set a single id and, when given a context, return whatever the
 * context's compositPartListKey makes of that key. Keys whose part ids are both set compare by
 * project and part alone, and all other keys compare on all five ids. The hash code follows the
 * same split, so keys that compare equal also hash alike.
 */
namespace PnIDModeler.Models
{
    public class PnIDKey
    {
        public PnIDKey()
        {
            ProjectId = null;
            DrawingId = null;
            LineId = null;
            BranchId = null;
            PartId = null;
        }

        /// <summary>
        /// Optional arguments come in the order line, part, branch, and lineGroupId is stored in
        /// LineId.
        /// </summary>
        public PnIDKey(string projectId, string drawingId, string lineGroupId = null, string partId = null, string branchId = null)
        {
            ProjectId = projectId;
            DrawingId = drawingId;
            LineId = lineGroupId;
            BranchId = branchId;
            PartId = partId;
        }

        public static PnIDKey NewProjectIdKey(string projectId, PnIdModelerContext context = null)
        {
            var pnIDKey = new PnIDKey();
            pnIDKey.ProjectId = projectId;
            return pnIDKey;
        }

        public static PnIDKey NewDrawingIdKey(string drawingId, PnIdModelerContext context = null)
        {
            var pnIDKey = new PnIDKey();
            pnIDKey.DrawingId = drawingId;
            if (context != null)
            {
               // The context's result is returned instead of the bare key, so callers may get a
               // key with more ids filled in than just the drawing id.
               return context.compositPartListKey(pnIDKey);
            }
            return pnIDKey;
        }

        public static PnIDKey NewLineIdKey(string lineId, PnIdModelerContext context = null)
        {
            var pnIDKey = new PnIDKey();
            pnIDKey.LineId = lineId;
            if (context != null)
            {
                return context.compositPartListKey(pnIDKey);
            }
            return pnIDKey;

        }

        public static PnIDKey NewPartIdKey(string partId, PnIdModelerContext context = null)
        {
            var pnIDKey = new PnIDKey();
            pnIDKey.PartId = partId;
            if (context != null)
            {
                return context.compositPartListKey(pnIDKey);
            }
            return pnIDKey;
        }

        /// <summary>
        /// Copies all five ids, and a null key throws NullReferenceException.
        /// </summary>
        public PnIDKey(PnIDKey key)
        {
            ProjectId = key.ProjectId;
            DrawingId = key.DrawingId;
            LineId = key.LineId;
            BranchId = key.BranchId;
            PartId = key.PartId;
        }

        public string ProjectId { get; set; }
        public string DrawingId { get; set; }
        public string LineId { get; set; }
        public string BranchId { get; set; }
        public string PartId { get; set; }

        // C# recommends that overloading '==' requires anytime overloading '!='
        public static bool operator ==(PnIDKey obj1, PnIDKey obj2)
        {
            // The static object.Equals returns true for two nulls and false if only one is null,
            // then calls the override below.
            return Equals(obj1, obj2);
        }
        public static bool operator !=(PnIDKey obj1, PnIDKey obj2)
        {
            return !Equals(obj1, obj2);
        }

        public override bool Equals(object obj)
        {
            var item = obj as PnIDKey;
            if (null == item)
            {
                // If parameter is null return false.
                return false;
            }

            // A part id identifies the element within a project, so drawing, line and branch are
            // ignored here. For example, P|D1|L1||X equals P|D2|||X. If only one key has a part
            // id, the full comparison below fails on PartId.
            if (PartId != null && item.PartId != null)
            {
                return (ProjectId == item.ProjectId && PartId == item.PartId);
            }
            else
            {
                return (ProjectId == item.ProjectId && DrawingId == item.DrawingId && LineId == item.LineId && BranchId == item.BranchId && PartId == item.PartId);
            }
        }

        public override int GetHashCode()
        {
            // This matches Equals: any key with a part id is compared by project and part only, so
            // only those two ids may feed its hash.
            if (PartId != null)
            {
                // The subtraction can overflow, and unchecked lets it wrap instead of throwing.
                return unchecked((ProjectId == null ? 0 : ProjectId.GetHashCode()) - PartId.GetHashCode());
            }
            return unchecked((ProjectId == null ? 0 : ProjectId.GetHashCode()) +
                 (DrawingId == null ? 0 : DrawingId.GetHashCode())
                 - (LineId == null ? 0 : LineId.GetHashCode())
                 - (BranchId == null ? 0 : BranchId.GetHashCode())
                 - (PartId == null ? 0 : PartId.GetHashCode()));
        }
        public override string ToString()
        {
            // Null and empty ids both become empty segments, and four pipes always appear. For
            // example, project P with part X gives "P||||X".
            var sb = "";
            sb += string.IsNullOrEmpty(ProjectId) ? "" : this.ProjectId;
            sb += "|";
            sb += string.IsNullOrEmpty(DrawingId) ? "" : this.DrawingId;
            sb += "|";
            sb += string.IsNullOrEmpty(LineId) ? "" : this.LineId;
            sb += "|";
            sb += string.IsNullOrEmpty(BranchId) ? "" : this.BranchId;
            sb += "|";
            sb += string.IsNullOrEmpty(PartId) ? "" : this.PartId;

            return sb;
        }
    }
}
