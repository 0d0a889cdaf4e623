/*
 * Fetches one P&ID line group from a regional OData service, fills in its lines and each line's
 * start, inline and end parts, and returns the result in a GetExpandedPipeLineGroupResponse.
 * GetResponseImpl waits on each async query through Task.Run(...).Result. It sends one query for
 * the group, one for its lines, then three per line, so the request count is 2 + 3 × lines (4
 * lines give 14 queries). Every query builds a new client from Region and walks Projects, then the
 * "PnID" data set, then LineGroups keyed by LineGroupId. removeBackSlash strips backslashes from
 * the Tag, Size and Size2 properties of each line and part before the response is built.
 */
using System.Threading.Tasks;
using Simple.OData.Client;
using Autodesk.ProcessPower.P360.Data;

using System.Collections.Generic;

namespace PnIDModeler.Web
{
    public class GetExpandedPipeLineGroupRequest : P360Request
    {
        /// <summary>
        /// The keys are read by every query at the moment it runs, so changing ProjectId, DrawingId
        /// or LineGroupId through the setters before GetResponseImpl changes what is fetched;
        /// DrawingId is not used by any query here.
        /// </summary>
        private string m_projectId;
        private string m_drawingId;
        private string m_linegroupId;

        /// <summary>
        /// Values are stored as given, with no checks, and go straight into the query keys.
        /// </summary>
        internal GetExpandedPipeLineGroupRequest(string region, string prjId, string drawingId, string linegroupId)
        {
            Region = region;
            m_projectId = prjId;
            m_drawingId = drawingId;
            m_linegroupId = linegroupId;
        }

        public string Region { get; set; }

        public string ProjectId
        {
            get
            {
                return m_projectId;
            }
            set
            {
                m_projectId = value;
            }
        }

        public string DrawingId
        {
            get
            {
                return m_drawingId;
            }
            set
            {
                m_drawingId = value;
            }
        }

        public string LineGroupId
        {
            get
            {
                return m_linegroupId;
            }
            set
            {
                m_linegroupId = value;
            }
        }

        public override P360Response GetResponseImpl()
        {
            // The group query expands Drawings but not Lines; Lines is filled from the second
            // query below.
            PnIdLineGroup line_group = Task.Run(() => P360SimpleODataClient.CreateClient(Region)
                .For<ProjectInfo>("Projects")
                .Key(ProjectId)
                    .NavigateTo(p => p.DataSets)
                        .Key("PnID").As<PnIdDataSetInfo>()
                            .NavigateTo(p => p.LineGroups)
                                .Key(LineGroupId)
                                    .Expand(p => p.Drawings)
                                    .WithProperties(p => p.Properties)
                                    .FindEntryAsync()).Result;

            IEnumerable<PnIdLine> lines = Task.Run(() => P360SimpleODataClient.CreateClient(Region)
                .For<ProjectInfo>("Projects")
                .Key(ProjectId)
                    .NavigateTo(p => p.DataSets)
                        .Key("PnID").As<PnIdDataSetInfo>()
                            .NavigateTo(p => p.LineGroups)
                                .Key(LineGroupId)
                                    .NavigateTo(p => p.Lines)
                                        .Expand(p => p.EntityLinks)
                                        .Expand(p => p.Drawings)
                                        .WithProperties(p => p.Properties)
                                        .FindEntriesAsync()).Result;

            // Lines is replaced by a List copied from the query result, and the loop below edits
            // each line in place.
            line_group.Lines = new List<PnIdLine>(lines);

            foreach (PnIdLine line in line_group.Lines)
            {
                // Cracking of the tag to show something good instead of the BACKSLASH with the - below.
                removeBackSlash(line);
                
                // If this query fails, the exception thrown by .Result is not caught and the whole
                // request fails.
                IEnumerable<PnIdPart> start_parts = Task.Run(() => P360SimpleODataClient.CreateClient(Region)
                .For<ProjectInfo>("Projects")
                .Key(ProjectId)
                    .NavigateTo(p => p.DataSets)
                        .Key("PnID").As<PnIdDataSetInfo>()
                            .NavigateTo(p => p.LineGroups)
                                .Key(LineGroupId)
                                    .NavigateTo(p => p.Lines)
                                        .Key(line.Id)
                                    .NavigateTo(p => p.StartParts)
                                        .Expand(p => p.EntityLinks)
                                        .Expand(p => p.Drawings)
                                        .WithProperties(p => p.Properties)
                                        .FindEntriesAsync()).Result;

                // StartParts is replaced by a copy of the query result, and then each part's Tag
                // and Size values are cleaned.
                line.StartParts = new List<PnIdPart>(start_parts);
                foreach (PnIdPart part in line.StartParts)
                {
                    removeBackSlash(part);
                }

                // Only the inline-parts query is guarded. If it fails, InlineParts becomes an
                // empty list and processing goes on with the next step.
                try
                {
                    // The start_parts variable is reused for the inline results. OrderBy sorts
                    // them by the ParamOnLine field on the server.
                    start_parts = Task.Run(() => P360SimpleODataClient.CreateClient(Region)
                .For<ProjectInfo>("Projects")
                .Key(ProjectId)
                    .NavigateTo(p => p.DataSets)
                        .Key("PnID").As<PnIdDataSetInfo>()
                            .NavigateTo(p => p.LineGroups)
                                .Key(LineGroupId)
                                    .NavigateTo(p => p.Lines)
                                        .Key(line.Id)
                                    .NavigateTo(p => p.InlineParts)
                                        .Expand(p => p.EntityLinks)
                                        .Expand(p => p.Drawings)
                                        .OrderBy("ParamOnLine")
                                        .WithProperties(p => p.Properties)
                                        .FindEntriesAsync()).Result;
                }
                catch { start_parts = new List<PnIdPart>(); }

                line.InlineParts = new List<PnIdPart>(start_parts);
                foreach (PnIdPart part in line.InlineParts)
                {
                    removeBackSlash(part);
                }

                // The end-parts query is again unguarded, so a failure here fails the whole
                // request.
                start_parts = Task.Run(() => P360SimpleODataClient.CreateClient(Region)
                .For<ProjectInfo>("Projects")
                .Key(ProjectId)
                    .NavigateTo(p => p.DataSets)
                        .Key("PnID").As<PnIdDataSetInfo>()
                            .NavigateTo(p => p.LineGroups)
                                .Key(LineGroupId)
                                    .NavigateTo(p => p.Lines)
                                        .Key(line.Id)
                                    .NavigateTo(p => p.EndParts)
                                        .Expand(p => p.EntityLinks)
                                        .Expand(p => p.Drawings)
                                        .WithProperties(p => p.Properties)
                                        .FindEntriesAsync()).Result;

                line.EndParts = new List<PnIdPart>(start_parts);
                foreach (PnIdPart part in line.EndParts)
                {
                    removeBackSlash(part);
                }
            }

            // The group carries its lines and their three part lists, and all of them have had
            // backslashes removed.
            return new GetExpandedPipeLineGroupResponse()
            {
                LineGroup = line_group
            };
        }

        /// <summary>
        /// Each of the three keys is handled only when it is present and not null. Replace removes
        /// every backslash in the value, so a Tag of "12\-P-100" becomes "12-P-100". Keys that are
        /// missing are not added.
        /// </summary>
        internal void removeBackSlash(Row part)
        {
            if (part.Properties.ContainsKey("Tag") && part.Properties["Tag"] != null)
            {
                part.Properties["Tag"] = (part.Properties["Tag"] as string).Replace(@"\","");
            }

            if (part.Properties.ContainsKey("Size") && part.Properties["Size"] != null)
            {
                part.Properties["Size"] = (part.Properties["Size"] as string).Replace(@"\", "");
            }

            if (part.Properties.ContainsKey("Size2") && part.Properties["Size2"] != null)
            {
                part.Properties["Size2"] = (part.Properties["Size2"] as string).Replace(@"\", "");
            }
        }
    }
}
