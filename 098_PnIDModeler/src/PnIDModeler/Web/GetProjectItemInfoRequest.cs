/*
 * Looks up one document in a project on the P360 OData service by type prefix and exact name,
 * gathering every result page, and maps the first match into a ProjectItemInfo inside a
 * GetProjectItemInfoResponse. The constructor stores the region, project, type and name, and
 * GetResponseImpl reads them back through the properties to build each query. No match gives null
 * instead of a response.
 */
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Threading.Tasks;


namespace PnIDModeler.Web
{
    public class GetProjectItemInfoRequest : P360Request
    {
        string m_projectId;
        string m_itemName;
        string m_itemType;

        /// <summary>
        /// The parameter order is type before name, while the fields are set name before type, so
        /// callers must pass itemType third and itemName fourth.
        /// </summary>
        public GetProjectItemInfoRequest(string region, string prjId, string itemType, string itemName)
        {
            Region = region;
            m_projectId = prjId;
            m_itemName = itemName;
            m_itemType = itemType;
        }

        public string Region
        {
            get;
            set;
        }

        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }

        public string ItemType
        {
            get { return m_itemType; }
            set { m_itemType = value; }
        }

        public string ItemName
        {
            get { return m_itemName; }
            set { m_itemName = value; }
        }

        public override P360Response GetResponseImpl()
        {
            try
            {
                // One annotations object is shared by every page request: each FindEntriesAsync
                // call writes the next page link into it, and the loop below reads that link.
                var annotations = new ODataFeedAnnotations();

                // Reading Result blocks until the query finishes, so the method stays synchronous;
                // a failed query surfaces as an AggregateException.
                var result0 = Task.Run(() =>
                {
                    // Type is a prefix match and Name an exact match, so ItemType "Pid" would
                    // match a type "PidDrawing" but only a document whose name equals ItemName
                    // exactly.
                    return P360SimpleODataClient
                        .CreateClient(Region)
                        .For<ProjectInfo>("Projects")
                        .Key(ProjectId)
                        .NavigateTo<Document>("Documents")
                        .Filter(p => p.Type.StartsWith(ItemType) && p.Name == ItemName)
                        .FindEntriesAsync(annotations);
                });

                var items = result0.Result;
                var list = new List<Document>(items);

                // Each later call passes the current NextPageLink and the same annotations, which
                // overwrites the link; the loop ends once the server sends no further link.
                while (annotations.NextPageLink != null)
                {
                    var result = Task.Run(() =>
                    {
                        return P360SimpleODataClient
                            .CreateClient(Region)
                            .For<ProjectInfo>("Projects")
                            .Key(ProjectId)
                            .NavigateTo<Document>("Documents")
                            .Filter(p => p.Type.StartsWith(ItemType) && p.Name == ItemName)
                            .FindEntriesAsync(annotations.NextPageLink, annotations);
                    });

                    items = result.Result;
                    list.AddRange(items);
                }

                // An empty result, including a filter that matched nothing, returns null rather
                // than an empty response.
                if (list == null || list.Count <= 0)
                {
                    return null;
                }

                // Only the first match is used; any other document with the same name and a
                // matching type prefix is ignored.
                var item = list[0];

                // Map Document to ProjectItemInfo
                ProjectItemInfo projItemInfo = new ProjectItemInfo();

                projItemInfo.Id = item.Id;
                projItemInfo.ProjectId = item.ProjectId;
                projItemInfo.A360Link = item.A360Link;
                projItemInfo.A360Id = item.StorageUrn;
                projItemInfo.VersionId = item.VersionUrn;
                projItemInfo.Type = item.Type;
                projItemInfo.Name = item.Name;
                projItemInfo.Length = (int)item.Length;
                projItemInfo.Sequence = item.Sequence;
                projItemInfo.Deleted = item.Deleted;

                projItemInfo.CheckedOutClient = item.Lock.Client;
                projItemInfo.CheckedOutAt = item.Lock.Date;
                projItemInfo.CheckedOutBy = item.Lock.User.Name;

                // With exactly one revision, that revision fills the creator fields and also the
                // modified, checked-in and comment fields. CreatedAt takes DateModified.Value, so
                // that date must be set.
                if (item.Revisions.Count > 0 )
                {
                    var firstRevision = item.Revisions.FirstOrDefault();
                    projItemInfo.Creator = firstRevision.User.Name;
                    projItemInfo.CreatedAt = firstRevision.DateModified.Value;

                    projItemInfo.ModifiedBy = firstRevision.User.Name;
                    projItemInfo.ModifiedAt = firstRevision.DateModified;

                    projItemInfo.CheckedInBy = firstRevision.User.Name;
                    projItemInfo.CheckedInAt = firstRevision.DateSubmitted;

                    projItemInfo.Comments = firstRevision.Comments;
                }

                // With two or more revisions, the last one replaces the modified, checked-in and
                // comment fields, while the creator stays with the first. With three revisions,
                // Creator comes from the first and ModifiedBy from the third.
                if (item.Revisions.Count > 1 )
                {
                    var lastRevision = item.Revisions.LastOrDefault();
                    projItemInfo.ModifiedBy = lastRevision.User.Name;
                    projItemInfo.ModifiedAt = lastRevision.DateModified;

                    projItemInfo.CheckedInBy = lastRevision.User.Name;
                    projItemInfo.CheckedInAt = lastRevision.DateSubmitted;

                    projItemInfo.Comments = lastRevision.Comments;
                }

                var response = new GetProjectItemInfoResponse() { ProjectItem = projItemInfo };
                return response;
            }
            catch (Exception ex)
            {
                // Any exception is passed on to the caller, so an error is not taken for a lookup
                // with no match.
                string msg = ex.Message;
                throw;
            }

            return null;
        }
    }
}
