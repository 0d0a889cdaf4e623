/*
 * Fetches a project's P&ID drawing rows over OData and adds each drawing's version URN and a PNG
 * thumbnail to the row's properties. GetResponseImpl pages through all rows whose PnPType is
 * "DWG". It enriches the first row before returning and hands the rest to a background task, then
 * returns the whole list at once. Because that list holds the same Row objects the background task
 * later changes, the "Urn" and "ThumbnailBitmap" entries appear on the returned rows over time.
 * After each row, the drawing selection view is invalidated on the UI dispatcher.
 */
namespace PnIDModeler.Web
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Autodesk.ProcessPower.P360;
    using Simple.OData.Client;
    using Autodesk.ProcessPower.P360.Data;
    using System.Windows.Media.Imaging;
    using System.Net.Http;
    using System.IO;
    using System.Linq;
    using System.Net;

    public class GetDrawingsListRequest : P360Request
    {
        // The request is made on the UI thread, so this is the dispatcher the view refreshes go to.
        private readonly System.Windows.Threading.Dispatcher uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        public GetDrawingsListRequest(string region, string projectId, string projectNamespace)
        {
            this.Region = region;
            this.ProjectId = projectId;
            this.ProjectNamespace = projectNamespace;
        }

        public string Region
        {
            get;
            set;
        }

        public string ProjectId
        {
            get;
            set;
        }

        public string ProjectNamespace {
            get;
            set;
        }

        public override P360Response GetResponseImpl()
        {
            // One annotations object is shared by every page request; each FindEntriesAsync call
            // sets NextPageLink for the page it read, and that link drives the loop below.
            ODataFeedAnnotations annotations = new ODataFeedAnnotations();
            // The query reads rows from the PnPDrawings table of the project's PnID data set and
            // keeps only rows whose PnPType property is "DWG".
            IEnumerable<Row> currDrawings =
                Task.Run(() => 
                P360SimpleODataClient.
                    CreateClient(Region).
                    For<ProjectInfo>("Projects").Key(ProjectId).
                    NavigateTo<DataSetInfo>(p => p.DataSets).Key("PnID").
                    NavigateTo<Table>(p => p.Tables).Key("PnPDrawings").
                    NavigateTo<Row>(p => p.Rows).Filter(p => p.Properties["PnPType"].ToString() == "DWG").
                    WithProperties(p => p.Properties).FindEntriesAsync(annotations)).Result;

            List<Row> drawings = new List<Row>(currDrawings);
            // Paging stops when a page comes back with no next link; if the first page is empty,
            // the list stays empty and no enrichment runs.
            while (annotations.NextPageLink != null)
            {
                currDrawings =
                     Task.Run(() =>
                     P360SimpleODataClient.
                         CreateClient(Region).
                         For<ProjectInfo>("Projects").Key(ProjectId).
                         NavigateTo<DataSetInfo>(p => p.DataSets).Key("PnID").
                         NavigateTo<Table>(p => p.Tables).Key("PnPDrawings").
                         NavigateTo<Row>(p => p.Rows).Filter(p => p.Properties["PnPType"].ToString() == "DWG").
                         WithProperties(p => p.Properties).FindEntriesAsync(annotations.NextPageLink, annotations)).Result;
                drawings.AddRange(currDrawings);
            }

            if (drawings.Count > 0)
            {
                // The first drawing is enriched on this thread without a view refresh, so it
                // already has its URN and thumbnail when the response is returned.
                var firstRow = new List<Row>();
                firstRow.Add(drawings[0]);
                this.UpdateDrawingsList(Region, firstRow);

                // The copy with index 0 removed leaves the other rows to the background pass; with
                // 5 drawings, rows 1 to 4 are handled there and each one is followed by an
                // InvalidateView.
                var tmpDrawings = new List<Row>();
                tmpDrawings.AddRange(drawings);
                tmpDrawings.RemoveAt(0);
                this.UpdateDrawingsListAsync(Region, tmpDrawings);
            }


            // The returned rows are the same objects the background task is still adding
            // properties to.
            return new GetDrawingsListResponse() { DrawingsList = drawings };
        }

        private void UpdateDrawingsListAsync(string region, List<Row> drawings)
        {
            // Nothing waits on this task, so GetResponseImpl returns while it runs.
            Task.Run(() => {
                this.UpdateDrawingsList(region, drawings, true);
            });
        }

        private void UpdateDrawingsList(string region, List<Row> drawings, bool updateView = false)
        {
            if (drawings == null || drawings.Count <= 0)
            {
                return;
            }

            List<Row> newDrawings = new List<Row>();

            foreach (var dwg in drawings)
            {
                try
                {
                    // CloudMasterId names the cloud document whose info supplies the version URN
                    // that the thumbnail request uses.
                    var docCloudMainId = (dwg.Properties as IDictionary<string, object>)["CloudMasterId"].ToString();
                    GetDocumentInfoRequest getDocReq = AdWebServices.CreateGetDocumentInfoRequest(region, ProjectId, docCloudMainId);
                    var getDocResp = getDocReq.GetResponse() as GetDocumentInfoResponse;

                    var vUrn = getDocResp.DocumentInfo.VersionUrn;
                    (dwg.Properties as IDictionary<string, object>).Add("Urn", vUrn);

                    // get thumbnail bitmap
                    BitmapSource thumbnailBitmap = this.GetThumbnailBitmap(region, vUrn, ProjectNamespace);
                    (dwg.Properties as IDictionary<string, object>).Add("ThumbnailBitmap", thumbnailBitmap);
                }
                catch (Exception ex)
                {
                    // A failed step leaves the row without the entries from that step on, but the
                    // row is still kept and the view is still refreshed.
                    var msg = ex.Message;
                }

                newDrawings.Add(dwg);
                // The view is refreshed after every row so that thumbnails appear as they arrive.
                // This call is made from the background task, so the refresh is marshalled to
                // the UI dispatcher that made the request.
                if (updateView)
                {
                    uiDispatcher.Invoke(() => {
                        var selectionViewModel = ClientApp.ModelerViewModel.CurrentPage as PnIDModeler.ViewModels.DrawingSelectionViewModel;
                        if (selectionViewModel != null)
                        {
                            selectionViewModel.InvalidateView();
                        }
                    });
                }
            }
        }

        private System.Windows.Media.Imaging.BitmapSource GetThumbnailBitmap(string region, string dwgurn, string prjNamespace)
        {
            try
            {
                string APS_HOST = ProjectsService.Instance.GetURLByRegion(region);
                // Utils.ToSafeBase64String makes the URN safe for the URL path, and the repeated
                // {2} placeholder puts 200 into both width and height.
                string thumbnailRequestURL = string.Format("{0}/thumbnails/{1}?width={2}&height={2}", APS_HOST, Utils.ToSafeBase64String(dwgurn), 200);
                var uri = new Uri(thumbnailRequestURL);
                // The signature is computed over the unescaped URL up to its path, so the query
                // string is not signed.
                var leftPath = uri.GetLeftPart(UriPartial.Path);
                var sig = AdWebServices.CreateSignature(Uri.UnescapeDataString(leftPath), null);

                var client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Add("Authorization", sig);
                client.DefaultRequestHeaders.Add("x-ads-acm-check-groups", "true");
                client.DefaultRequestHeaders.Add("x-ads-acm-namespace", prjNamespace);

                var response = client.GetAsync(uri).Result;
                // A non-success status yields null, and that null is stored as the row's
                // ThumbnailBitmap.
                if (response.IsSuccessStatusCode)
                {
                    Stream str = response.Content.ReadAsStreamAsync().Result;

                    // OnLoad decodes the whole image during construction, so the frame does not
                    // depend on the stream afterwards.
                    PngBitmapDecoder decoder = new PngBitmapDecoder(
                        str,
                        BitmapCreateOptions.None,
                        BitmapCacheOption.OnLoad);

                    BitmapFrame btmFrame = decoder.Frames.First();
                    // A frozen frame can be used on the UI thread even when it was created on the
                    // background task.
                    btmFrame.Freeze();
                    return btmFrame;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Errors from the request or the decoding also end with null being returned.
                var errorInfo = ex.Message;
            }

            return null;
        }
    }
}
