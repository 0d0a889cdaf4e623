/*
 * Returns every table in the project's "PnID" data set and gathers results that the OData service
 * splits across pages. The first query fills the annotations object. While that object still holds
 * a next-page link, the same navigation is re-issued against the link, and each page is appended
 * to one list. Every call blocks on .Result.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using Simple.OData.Client;

namespace PnIDModeler.Web
{

  public class GetTablesListRequest : P360Request
  {
    private string m_projectId;

    internal GetTablesListRequest(string region, string prjId)
    {
      Region = region;
      m_projectId = prjId;
    }

    #region Public Properties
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
    #endregion


    /// <summary>
    /// Gets the response for this request.
    /// </summary>
    /// <returns>The response.</returns>
    public override P360Response GetResponseImpl()
    {
      // == Get tables info
      // == .../Projects('8')/DataSets('PnID')/Tables
      ODataFeedAnnotations annotations = new ODataFeedAnnotations();

      IEnumerable<Table> tables = Task.Run(() =>
      {
        return P360SimpleODataClient.CreateClient(Region)
          .For<ProjectInfo>("Projects").Key(ProjectId)
          .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
          .NavigateTo<Table>(ds => ds.Tables)
          .FindEntriesAsync(annotations);
      }).Result;

      // Holds the first page, and later pages are appended after it in order.
      List<Table> tablesList = new List<Table>(tables);

      // The loop ends only once a response arrives without a next-page link.
      while (annotations.NextPageLink != null)
      {
        // Passing the same annotations object lets each response replace NextPageLink with the
        // link for the following page.
        tables = Task.Run(() =>
        {
          return P360SimpleODataClient.CreateClient(Region)
            .For<ProjectInfo>("Projects").Key(ProjectId)
            .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
            .NavigateTo<Table>(ds => ds.Tables)
            .FindEntriesAsync(annotations.NextPageLink, annotations);
        }).Result;

        tablesList.AddRange(tables);
      }

      return new GetTablesListResponse { TablesList = tablesList };
    }
  }

  /// <summary>
  /// Get a list of tables.
  /// </summary>
  public class GetTablesListResponse : P360Response
  {
    /// <summary>
    /// Get the tables.
    /// </summary>
    public List<Table> TablesList { get; internal set; }
  }

}
