using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using Simple.OData.Client;

namespace PnIDModeler.Web
{
  /// <summary>
  /// Carries every row returned for one table, with each row's properties filled in.
  /// </summary>
  public class GetTableRowsResponse : P360Response
  {
    /// <summary>
    /// Get the table rows.
    /// </summary>
    public List<Row> TableRowsList { get; internal set; }
  }
  /// <summary>
  /// Reads rows of one named table in the "PnID" dataset.
  /// </summary>
  public class GetTableRowsRequest : P360Request
  {
    /// <summary>
    /// Gets and sets Region
    /// </summary>
    public string Region { get; set; }

    /// <summary>
    /// Gets and sets ProjectId
    /// </summary>
    public string ProjectId { get; set; }

    /// <summary>
    /// Gets and sets TableName
    /// </summary>
    public string TableName { get; set; }

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="region"></param>
    /// <param name="prjId"></param>
    /// <param name="tableName"></param>
    internal GetTableRowsRequest(string region, string prjId, string tableName)
    {
      Region = region;
      ProjectId = prjId;
      TableName = tableName;
    }

    /// <summary>
    /// Gets the response for this request.
    /// </summary>
    /// <returns>The response.</returns>
    public override P360Response GetResponseImpl()
    {
      // == Get table rows
      // == .../Projects('8')/DataSets('PnID')/Tables('<TableName>')/Rows
      ODataFeedAnnotations annotations = new ODataFeedAnnotations();

      // The first page is read here; further pages are read below by following NextPageLink.
      IEnumerable<Row> rows = Task.Run(() =>
      {
        return P360SimpleODataClient.CreateClient(Region)
          .For<ProjectInfo>("Projects").Key(ProjectId)
          .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
          .NavigateTo<Table>(ds => ds.Tables).Key(TableName)
          .NavigateTo<Row>(dsr => dsr.Rows)
          .WithProperties(p => p.Properties)
          .FindEntriesAsync(annotations);
      }).Result;

      // Copying into a list enumerates the result once, so the response holds materialised rows.
      List<Row> tableRowsList = new List<Row>();
      tableRowsList.AddRange(rows);
      while (annotations.NextPageLink != null)
      {
        System.Uri nextPageLink = annotations.NextPageLink;
        IEnumerable<Row> nextRows = Task.Run(() =>
        {
          return P360SimpleODataClient.CreateClient(Region)
            .For<ProjectInfo>("Projects").Key(ProjectId)
            .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
            .NavigateTo<Table>(ds => ds.Tables).Key(TableName)
            .NavigateTo<Row>(dsr => dsr.Rows)
            .WithProperties(p => p.Properties)
            .FindEntriesAsync(nextPageLink, annotations);
        }).Result;
        tableRowsList.AddRange(nextRows);
      }
      return new GetTableRowsResponse { TableRowsList = tableRowsList };
    }
  }

}
