/*
 * Builds a map from service code to description for one project by reading the PnID data set over
 * OData. First it finds the picklist rows named "Services" and, for each one, pages through that
 * picklist's values in PnPPicklistValues to collect codes and descriptions. It then pages through
 * PipeLineGroup rows and adds any service code it has not seen yet, with an empty description.
 * Each query blocks on Task.Run(...).Result, and all of them share one annotations object, whose
 * NextPageLink is updated by each call and drives every paging loop. The result is copied into a
 * new dictionary in key order.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Simple.OData.Client;
using System;

namespace PnIDModeler.Web
{
  public class GetServicesListRequest : P360Request
  {
    private string m_projectId;
    
    /// <summary>
    /// Only the region and project id are stored; all queries run later, when GetResponseImpl is
    /// called.
    /// </summary>
    internal GetServicesListRequest(string region, string prjId)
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
      // Keys are picklist values and values are their descriptions. Assigning through the indexer
      // means a code that appears again overwrites the earlier description instead of throwing.
      Dictionary<string, string> mapping = new Dictionary<string, string>();

      // This one instance is passed to every query below, so NextPageLink always reflects the most
      // recent call.
      ODataFeedAnnotations annotations = new ODataFeedAnnotations();
      // == Get service info
      // == .../Projects('8')/DataSets('PnID')/Tables('PnPPicklists')/Rows?$filter=PicklistName eq 'Services'
      IEnumerable<Row> pickListRows = Task.Run(() =>
      {
        // Blocking on Result makes this method synchronous, and a failed query surfaces here as an
        // AggregateException.
        return P360SimpleODataClient.CreateClient(Region)
          .For<ProjectInfo>("Projects").Key(ProjectId)
          .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
          .NavigateTo<Table>(ds => ds.Tables).Key("PnPPicklists")
          .NavigateTo<Row>(dsr => dsr.Rows).Filter(row => row.Properties["PicklistName"].ToString() == "Services")
          .WithProperties(p => p.Properties)
          .FindEntriesAsync(annotations);
      }).Result;

      foreach (var row in pickListRows)
      {
        try
        {
          // If PnPID is missing or not numeric, the exception goes to the empty catch, and the
          // rest of this picklist row is skipped silently.
          int sericeId = Convert.ToInt32(row.Properties["PnPID"]);

          // == Get Services List
          IEnumerable<Row> specfKeyRow = Task.Run(() =>
          {
            return P360SimpleODataClient.CreateClient(Region)
              .For<ProjectInfo>("Projects").Key(ProjectId)
              .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
              .NavigateTo<Table>(ds => ds.Tables).Key("PnPPicklistValues")
              .NavigateTo<Row>(dsr => dsr.Rows).Filter(row2 => (int)row2.Properties["PicklistId"] == sericeId)
              .WithProperties(p => p.Properties)
              .FindEntriesAsync(annotations);
          }).Result;

          // Later pages of the picklist's values are read by following NextPageLink.
          while (annotations.NextPageLink != null)
          {
            // The link is copied to a local first because the call inside the lambda overwrites
            // annotations.NextPageLink with the following page's link.
            Uri nextPage = annotations.NextPageLink;
            IEnumerable<Row> pageRows = Task.Run(() =>
            {
              return P360SimpleODataClient.CreateClient(Region)
                .For<ProjectInfo>("Projects").Key(ProjectId)
                .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
                .NavigateTo<Table>(ds => ds.Tables).Key("PnPPicklistValues")
                .NavigateTo<Row>(dsr => dsr.Rows).Filter(row2 => (int)row2.Properties["PicklistId"] == sericeId)
                .WithProperties(p => p.Properties)
                .FindEntriesAsync(nextPage, annotations);
            }).Result;
            // ToList materializes the combined rows, so each pass does not stack another deferred
            // Concat.
            specfKeyRow = specfKeyRow.Concat(pageRows).ToList();
          }

          foreach (var row2 in specfKeyRow)
          {
            var key = row2.Properties["PicklistValue"];
            var value = row2.Properties["PicklistValueDescription"];

            // For example, a value row with PicklistValue CW and description Cooling Water results
            // in mapping["CW"] = "Cooling Water".
            mapping[key.ToString()] = value.ToString();
          }
        }
        catch
        {

        }
      }

      // Fetch unique services from PipeLineGroup table and add any missing services
      IEnumerable<Row> pipeLineGroupRows = Task.Run(() =>
      {
        return P360SimpleODataClient.CreateClient(Region)
          .For<ProjectInfo>("Projects").Key(ProjectId)
          .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
          .NavigateTo<Table>(ds => ds.Tables).Key("PipeLineGroup")
          .NavigateTo<Row>(dsr => dsr.Rows)
          .WithProperties(p => p.Properties)
          .FindEntriesAsync(annotations);
      }).Result;

      // Later pages of line groups are read by following NextPageLink.
      while (annotations.NextPageLink != null)
      {
        Uri nextPage = annotations.NextPageLink;
        IEnumerable<Row> pageRows = Task.Run(() =>
        {
          return P360SimpleODataClient.CreateClient(Region)
            .For<ProjectInfo>("Projects").Key(ProjectId)
            .NavigateTo<DataSetInfo>(prj => prj.DataSets).Key("PnID")
            .NavigateTo<Table>(ds => ds.Tables).Key("PipeLineGroup")
            .NavigateTo<Row>(dsr => dsr.Rows)
            .WithProperties(p => p.Properties)
            .FindEntriesAsync(nextPage, annotations);
        }).Result;
        pipeLineGroupRows = pipeLineGroupRows.Concat(pageRows).ToList();
      }

      // Rows without a Service property, or with a null or blank value, add nothing.
      foreach (var row in pipeLineGroupRows)
      {
        if (row.Properties.ContainsKey("Service"))
        {
          var serviceValue = row.Properties["Service"];
          if (serviceValue != null)
          {
            // Trimming means " CW " matches an existing "CW" key, so the picklist description is
            // kept and not replaced.
            string service = serviceValue.ToString().Trim();
            if (!string.IsNullOrEmpty(service) && !mapping.ContainsKey(service))
            {
              // Because of the ContainsKey check, a code already taken from the picklists keeps
              // its description.
              mapping[service] = ""; // Add missing service with empty description
            }
          }
        }
      }

      // == Sort alphabetically
      Dictionary<string, string> ret = new Dictionary<string, string>();
      // OrderBy uses the default string comparer, which depends on the current culture, and fills
      // ret in ascending key order.
      foreach (var item in mapping.OrderBy(tt => tt.Key))
      {
        ret.Add(item.Key, item.Value);
      }

      return new GetServicesListResponse { ServicesList = ret };      
    }
  }

  /// <summary>
  /// Get a list of services.
  /// </summary>
  public class GetServicesListResponse : P360Response
  {
    /// <summary>
    /// Get the services and their descriptions.
    /// </summary>
    public Dictionary<string, string> ServicesList { get; internal set; }
  }

}
