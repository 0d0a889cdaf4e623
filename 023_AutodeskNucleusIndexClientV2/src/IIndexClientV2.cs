namespace Autodesk.Nucleus.Index.Client.V2
{
    using System = global::System;

    /// <summary>
    /// Client for Index operations in APS
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.6.1.0 (NJsonSchema v10.1.21.0 (Newtonsoft.Json v9.0.0.0))")]
    public interface IIndexClientV2 {
        /// <summary>
        /// Post table indexing jobs for multiple manifests with the provided search terms. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="x_ads_force_regenerate_cache">Config to force index regeneration, if the Index was built with missing data or did not match the latest version.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexJobStatusBatch> PostIndexJobsBatchStatusAsync(bool? x_ads_force_regenerate_cache, Autodesk.Nucleus.Index.Entities.V2.IndexVersionsQueryRequest body, System.Guid projectId);
        
        /// <summary>
        /// Post table indexing jobs for multiple manifests with the provided search terms. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="x_ads_force_regenerate_cache">Config to force index regeneration, if the Index was built with missing data or did not match the latest version.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexJobStatusBatch> PostIndexJobsBatchStatusAsync(bool? x_ads_force_regenerate_cache, Autodesk.Nucleus.Index.Entities.V2.IndexVersionsQueryRequest body, System.Guid projectId, System.Threading.CancellationToken cancellationToken);
       
        /// <summary>
        /// Provides the status of the specified table indexing job. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexJobStatus> GetIndexStatusAsync(System.Guid projectId, string indexId);
        
        /// <summary>
        /// Provides the status of the specified table indexing job. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexJobStatus> GetIndexStatusAsync(System.Guid projectId, string indexId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Initiates a job to query data from an index table after applying conditions from input. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="x_ads_force_regenerate_cache">Config to force index regeneration, if the Index was built with missing data or did not match the latest version.</param>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexJobStatus> PostIndexQueryAsync(bool? x_ads_force_regenerate_cache, Autodesk.Nucleus.Index.Entities.V2.IndexQueryRequest body, System.Guid projectId, string indexId);
        
        /// <summary>
        /// Initiates a job to query data from an index table after applying conditions from input. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="x_ads_force_regenerate_cache">Config to force index regeneration, if the Index was built with missing data or did not match the latest version.</param>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexJobStatus> PostIndexQueryAsync(bool? x_ads_force_regenerate_cache, Autodesk.Nucleus.Index.Entities.V2.IndexQueryRequest body, System.Guid projectId, string indexId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns status of a specific query operation initiated via POST Index Query. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <param name="queryId">The unique ID that identifies a query being executed.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexJobStatus> GetIndexQueryJobStatusAsync(System.Guid projectId, string indexId, string queryId);
        
        /// <summary>
        /// Returns status of a specific query operation initiated via POST Index Query. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <param name="queryId">The unique ID that identifies a query being executed.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexJobStatus> GetIndexQueryJobStatusAsync(System.Guid projectId, string indexId, string queryId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns results of a specific query operation initiated via POST Index Query. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <param name="queryId">The unique ID that identifies a query being executed.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.PropertiesIndexDef> GetIndexQueryPropertiesAsync(System.Guid projectId, string indexId, string queryId);
        
        /// <summary>
        /// Returns results of a specific query operation initiated via POST Index Query. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <param name="queryId">The unique ID that identifies a query being executed.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.PropertiesIndexDef> GetIndexQueryPropertiesAsync(System.Guid projectId, string indexId, string queryId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Provides Information on all the table indexing jobs that are part of a version index. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexManifestDef> GetIndexManifestAsync(System.Guid projectId, string indexId);
        
        /// <summary>
        /// Provides Information on all the table indexing jobs that are part of a version index. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.IndexManifestDef> GetIndexManifestAsync(System.Guid projectId, string indexId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns fields available for query within an index table. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the field definition index</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.FieldsDef> GetIndexFieldsAsync(System.Guid projectId, string indexId);
        
        /// <summary>
        /// Returns fields available for query within an index table. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the field definition index</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.FieldsDef> GetIndexFieldsAsync(System.Guid projectId, string indexId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Provides properties from all of the table indexing jobs that are part of a version index. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index properties</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.PropertiesIndexDef> GetIndexPropertiesAsync(System.Guid projectId, string indexId);
        
        /// <summary>
        /// Provides properties from all of the table indexing jobs that are part of a version index. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="indexId">Unique identifier for the index properties</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.PropertiesIndexDef> GetIndexPropertiesAsync(System.Guid projectId, string indexId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Post table indexing jobs for multiple manifests with the provided search terms. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="x_ads_force_regenerate_cache">Config to force index regeneration, if the Index was built with missing data or did not match the latest version.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffJobStatusBatch> PostDiffJobsBatchStatusAsync(bool? x_ads_force_regenerate_cache, Autodesk.Nucleus.Index.Entities.V2.DiffVersionsQueryRequest body, System.Guid projectId);
        
        /// <summary>
        /// Post table indexing jobs for multiple manifests with the provided search terms. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="x_ads_force_regenerate_cache">Config to force index regeneration, if the Index was built with missing data or did not match the latest version.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffJobStatusBatch> PostDiffJobsBatchStatusAsync(bool? x_ads_force_regenerate_cache, Autodesk.Nucleus.Index.Entities.V2.DiffVersionsQueryRequest body, System.Guid projectId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Provides the status of the specified table indexing job – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffJobStatus> GetDiffStatusAsync(System.Guid projectId, string diffId);
        
        /// <summary>
        /// Provides the status of the specified table indexing job – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffJobStatus> GetDiffStatusAsync(System.Guid projectId, string diffId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Initiates a job to query data from a diff table after applying conditions from input. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="x_ads_force_regenerate_cache">Config to force index regeneration, if the Index was built with missing data or did not match the latest version.</param>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffJobStatus> PostDiffQueryAsync(bool? x_ads_force_regenerate_cache, Autodesk.Nucleus.Index.Entities.V2.DiffQueryRequest body, System.Guid projectId, string diffId);
        
        /// <summary>
        /// Initiates a job to query data from a diff table after applying conditions from input. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="x_ads_force_regenerate_cache">Config to force index regeneration, if the Index was built with missing data or did not match the latest version.</param>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffJobStatus> PostDiffQueryAsync(bool? x_ads_force_regenerate_cache, Autodesk.Nucleus.Index.Entities.V2.DiffQueryRequest body, System.Guid projectId, string diffId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns status of a specific query operation initiated via POST Diff Query. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <param name="queryId">The unique ID that identifies a query being executed.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffJobStatus> GetDiffQueryJobStatusAsync(System.Guid projectId, string diffId, string queryId);
        
        /// <summary>
        /// Returns status of a specific query operation initiated via POST Diff Query. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <param name="queryId">The unique ID that identifies a query being executed.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffJobStatus> GetDiffQueryJobStatusAsync(System.Guid projectId, string diffId, string queryId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns results of a specific query operation initiated via POST Diff Query. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <param name="queryId">The unique ID that identifies a query being executed.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffIndexDef> GetDiffQueryPropertiesAsync(System.Guid projectId, string diffId, string queryId);
        
        /// <summary>
        /// Returns results of a specific query operation initiated via POST Diff Query. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <param name="queryId">The unique ID that identifies a query being executed.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffIndexDef> GetDiffQueryPropertiesAsync(System.Guid projectId, string diffId, string queryId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns Information on all the table diffing jobs that are part of a diff index. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffManifestDef> GetDiffManifestAsync(System.Guid projectId, string diffId);
        
        /// <summary>
        /// Returns Information on all the table diffing jobs that are part of a diff index. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffManifestDef> GetDiffManifestAsync(System.Guid projectId, string diffId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns fields available for query within a diff. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.FieldsDef> GetDiffFieldsAsync(System.Guid projectId, string diffId);
        
        /// <summary>
        /// Returns fields available for query within a diff. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.FieldsDef> GetDiffFieldsAsync(System.Guid projectId, string diffId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Applies incoming filters and returns result that is a collection of changed objects between compared versions of a file. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffIndexDef> GetDiffPropertiesAsync(System.Guid projectId, string diffId);
        
        /// <summary>
        /// Applies incoming filters and returns result that is a collection of changed objects between compared versions of a file. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="diffId">Unique indentifier for the resulting diff</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.DiffIndexDef> GetDiffPropertiesAsync(System.Guid projectId, string diffId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns fields for a project’s custom properties, based on the data schema in the versions’ Newest Update
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.FieldsDef> GetPerProjectCustomPropertiesFieldsAsync(System.Guid projectId);
        
        /// <summary>
        /// Returns fields for a project’s custom properties, based on the data schema in the versions’ Newest Update
        /// </summary>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.FieldsDef> GetPerProjectCustomPropertiesFieldsAsync(System.Guid projectId, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Assigns values to the Tip version of version chain Custom properties provided by the client.
        /// </summary>
        /// <param name="notModifiedSince">Conditionally returns a 304 response. Only valid for xls file extension. On requests with an If-Modified-Since header and a timestamp older than the resource last updated date, the endpoint will return a 304 Not Modified response. Otherwise, it returns a 200 OK response.</param>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="versionUrn">VersionUR</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.AssignCustomPropValuesToTipVersionResponse> AssignCustomPropValuesToTipVersionAsync(System.DateTimeOffset? notModifiedSince, Autodesk.Nucleus.Index.Entities.V2.AssignCustomPropValuesToTipVersionRequest body, System.Guid projectId, string versionUrn);
        
        /// <summary>
        /// Assigns values to the Tip version of version chain Custom properties provided by the client.
        /// </summary>
        /// <param name="notModifiedSince">Conditionally returns a 304 response. Only valid for xls file extension. On requests with an If-Modified-Since header and a timestamp older than the resource last updated date, the endpoint will return a 304 Not Modified response. Otherwise, it returns a 200 OK response.</param>
        /// <param name="projectId">Unique ID representing your project</param>
        /// <param name="versionUrn">VersionUR</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.AssignCustomPropValuesToTipVersionResponse> AssignCustomPropValuesToTipVersionAsync(System.DateTimeOffset? notModifiedSince, Autodesk.Nucleus.Index.Entities.V2.AssignCustomPropValuesToTipVersionRequest body, System.Guid projectId, string versionUrn, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns all of a version’s Custom properties based on the input filters. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="filtersvf2Id">Unique identifier for the custom properties index</param>
        /// <param name="filterpropId">Property Id to filter on</param>
        /// <param name="modifiedSinceVersion">Unique value for the version of the file you last modified, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0`.</param>
        /// <param name="modifiedSince">Unique value for the last date-time you modified the version of the file, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0000-00-00T00:00:00Z`</param>
        /// <param name="limit">Sets the maximum number of Custom properties to return, scrolling `pageSize`. Default is `100`</param>
        /// <param name="cursorState">Sets cursor-state position in paginated response</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.ListCustomPropsResponse> ListCustomPropertiesForVersionAsync(string filtersvf2Id, string filterpropId, int? modifiedSinceVersion, System.DateTimeOffset? modifiedSince, int? limit, string cursorState, string if_modified_since, System.Guid projectId, string versionUrn);
        
        /// <summary>
        /// Returns all of a version’s Custom properties based on the input filters. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="filtersvf2Id">Unique identifier for the custom properties index</param>
        /// <param name="filterpropId">Property Id to filter on</param>
        /// <param name="modifiedSinceVersion">Unique value for the version of the file you last modified, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0`.</param>
        /// <param name="modifiedSince">Unique value for the last date-time you modified the version of the file, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0000-00-00T00:00:00Z`</param>
        /// <param name="limit">Sets the maximum number of Custom properties to return, scrolling `pageSize`. Default is `100`</param>
        /// <param name="cursorState">Sets cursor-state position in paginated response</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.ListCustomPropsResponse> ListCustomPropertiesForVersionAsync(string filtersvf2Id, string filterpropId, int? modifiedSinceVersion, System.DateTimeOffset? modifiedSince, int? limit, string cursorState, string if_modified_since, System.Guid projectId, string versionUrn, System.Threading.CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns all of a version’s Custom properties fetched from APS KV DB, based on the input filters. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="modifiedSinceVersion">Unique value for the version of the file you last modified, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0`.</param>
        /// <param name="modifiedSince">Unique value for the last date-time you modified the version of the file, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0000-00-00T00:00:00Z`</param>
        /// <param name="limit">Sets the maximum number of Custom properties to return, scrolling `pageSize`. Default is `100`</param>
        /// <param name="cursorState">Sets cursor-state position in paginated response</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.ListCustomPropsResponse> ListFilteredCustomPropertiesForVersionAsync(int? modifiedSinceVersion, System.DateTimeOffset? modifiedSince, int? limit, string cursorState, Autodesk.Nucleus.Index.Entities.V2.FilterCustomPropValuesRequest body, System.Guid projectId, string versionUrn);
        
        /// <summary>
        /// Returns all of a version’s Custom properties fetched from APS KV DB, based on the input filters. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="modifiedSinceVersion">Unique value for the version of the file you last modified, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0`.</param>
        /// <param name="modifiedSince">Unique value for the last date-time you modified the version of the file, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0000-00-00T00:00:00Z`</param>
        /// <param name="limit">Sets the maximum number of Custom properties to return, scrolling `pageSize`. Default is `100`</param>
        /// <param name="cursorState">Sets cursor-state position in paginated response</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.ListCustomPropsResponse> ListFilteredCustomPropertiesForVersionAsync(int? modifiedSinceVersion, System.DateTimeOffset? modifiedSince, int? limit, string cursorState, Autodesk.Nucleus.Index.Entities.V2.FilterCustomPropValuesRequest body, System.Guid projectId, string versionUrn, System.Threading.CancellationToken cancellationToken);
      
        /// <summary>
        /// Returns all of a version’s Custom properties audit data from APS Index. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="modifiedSinceVersion">Unique value for the version of the file you last modified, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0`.</param>
        /// <param name="modifiedSince">Unique value for the last date-time you modified the version of the file, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0000-00-00T00:00:00Z`</param>
        /// <param name="limit">Sets the maximum number of Custom properties to return, scrolling `pageSize`. Default is `100`</param>
        /// <param name="cursorState">Sets cursor-state position in paginated response</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.ListCustomPropsAuditResponse> ListAuditCustomPropertiesForVersionAsync(int? modifiedSinceVersion, System.DateTimeOffset? modifiedSince, int? limit, string cursorState, Autodesk.Nucleus.Index.Entities.V2.FilterCustomPropValuesRequest body, System.Guid projectId, string versionUrn);
        
        /// <summary>
        /// Returns all of a version’s Custom properties audit data from APS Index. – [Read More](#section/Response-codes)
        /// </summary>
        /// <param name="modifiedSinceVersion">Unique value for the version of the file you last modified, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0`.</param>
        /// <param name="modifiedSince">Unique value for the last date-time you modified the version of the file, processed via APS Hub Guids Query endpoint. For the first set of Custom properties, use `0000-00-00T00:00:00Z`</param>
        /// <param name="limit">Sets the maximum number of Custom properties to return, scrolling `pageSize`. Default is `100`</param>
        /// <param name="cursorState">Sets cursor-state position in paginated response</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Autodesk.Nucleus.Index.Entities.V2.ListCustomPropsAuditResponse> ListAuditCustomPropertiesForVersionAsync(int? modifiedSinceVersion, System.DateTimeOffset? modifiedSince, int? limit, string cursorState, Autodesk.Nucleus.Index.Entities.V2.FilterCustomPropValuesRequest body, System.Guid projectId, string versionUrn, System.Threading.CancellationToken cancellationToken);
    }

}
