using System;
using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    /// <summary>
    /// Interface that document management service can implement to enable synchronous access onlineto
    /// resources available in A360 rest services.
    /// </summary>
    public interface ISynchronousManagementClientAccess
    {
        /// <summary>
        /// Check if network is available.
        /// This may raise an exception indicating a login to A360 is required.
        /// </summary>
        bool IsNetworkAvailable();

        /// <summary>
        /// Check if the user has permission to open the given model.
        /// </summary>
        /// <param name="region">Host model region.</param>
        /// <param name="projectId">Project ID.</param>
        /// <param name="modelId">Host model ID.</param>
        /// <returns>True if the user has permission to open the specified model.</returns>
        bool HasModelAccess(string region, Guid projectId, Guid modelId);

        /// <summary>
        /// Add new project to given server. 
        /// The namespaces need to be recognized by the server.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <param name="project">Project to add.</param>
        IProject AddProject(string region, IProject project);

        /// <summary>
        /// Get information for all projects available on a server.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <returns>All available projects.</returns>
        IEnumerable<IProject> GetProjects(string region);

        /// <summary>
        /// Get project information for given project.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <param name="projectId">Project ID.</param>
        IProject GetProject(string region, Guid projectId);

        /// <summary>
        /// Get project version.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <param name="projectId">Project ID.</param>
        int GetProjectVersion(string region, Guid projectId);

        /// <summary>
        /// Get model id for model with given model name.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <param name="projectId">Project ID.</param>
        /// <param name="modelName">Model name.</param>
        /// <returns>Model ID of model with given name.</returns>
        Guid GetModelId(string region, Guid projectId, string modelName);

        /// <summary>
        /// Get Project and model names for given IDs.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <param name="projectId">Host model project ID.</param>
        /// <param name="modelId">Linked model ID.</param>
        /// <param name="projectName">Project name (returned).</param>
        /// <param name="modelName">Model name (returned).</param>
        void GetProjectAndModelName(string region, Guid projectId, Guid modelId,
            out string projectName, out string modelName);

        /// <summary>
        /// Get HQ ID and Project ID for given project settings version ID.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <param name="projectGUID">Project ID</param>
        /// <param name="hubId">Hub ID (returned)</param>
        /// <param name="projectId">Project ID if version ID is valid (returned).</param>
        void GetHubIdAndProjectId(string region, Guid projectGUID,
            out string hubId, out string projectId);

        /// <summary>
        /// Get project models of project.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <param name="projectId">Project ID</param>
        IEnumerable<IModel> GetModels(string region, Guid projectId);

        /// <summary>
        /// Get the name of the given project.
        /// </summary>
        /// <param name="region">Server location identifier.</param>
        /// <param name="projectId">Project ID.</param>
        /// <returns>Project name.</returns>
        string GetProjectName(string region, Guid projectId);

        /// <summary>
        /// Get string representation of a given project version.
        /// </summary>
        /// <param name="version">Project version.</param>
        /// <returns>String representation of project version..</returns>
        string GetStringFromProjectVersion(int version);
    }
}
