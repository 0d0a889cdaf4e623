// Stand-in for the OData client library: what a page of a collection said beside its entries (the link to its next page).
using System;

namespace Simple.OData.Client
{
    public class ODataFeedAnnotations
    {
        /// <summary>The next page's address (the answer's "@odata.nextLink"); null on the last page.</summary>
        public Uri NextPageLink { get; set; }
    }
}
