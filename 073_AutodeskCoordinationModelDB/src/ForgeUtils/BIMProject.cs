/*
 * Fetches projects of a hub, which the messages call an account, through a DMApiProxy and maps
 * them into BIMProject objects holding id, name and project type. GetProjects lists a hub's
 * projects and GetProject fetches one by hub and project id. Each public call builds its own proxy
 * from ForgeAddresses.Environment and Authenticator.GetToken and turns request, deserialization
 * and other failures into a Revit ApplicationException. A null response from the proxy also
 * throws. The private overloads with the same names do the mapping.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LightboxCore.DM;
using LightboxCoreImpl;

using Autodesk.Revit.Exceptions;
using ApplicationException = Autodesk.Revit.Exceptions.ApplicationException;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public class BIMProject
    {
        public BIMProject() { }

        public string Id { get; set; }
        public string Name { get; set; }
        public string ProjectType { get; set; }


        /// <summary>
        /// A null or empty hubId returns null rather than an empty list, so callers must handle
        /// both null and a list.
        /// </summary>
        public static async Task<List<BIMProject>> GetProjects(string hubId)
        {
            List<BIMProject> retVal = null;
            if (!string.IsNullOrEmpty(hubId))
            {
                Projects projects = null;
                try
                {
                    IDMApiProxy proxy = new DMApiProxy(ForgeAddresses.Environment, Authenticator.GetToken);
                    projects = await proxy.GetProjectsAsync(hubId);
                }
                catch (ApiRequestException ex)
                {
                    throw new ApplicationException("Could not execute API request.");
                }
                catch (DeserializationException ex)
                {
                    throw new ApplicationException("Could not read API response.");
                }
                catch (Exception ex)
                {
                    throw new ApplicationException($"Failed API request: get Autodesk Docs account {hubId}.");
                }
                // A response with no projects still maps to an empty list; only a null Projects
                // object is reported as not found.
                if (projects != null)
                {
                    retVal = GetProjects(projects);
                }
                else
                {
                    throw new ApplicationException($"Could not find Autodesk Docs projects for account {hubId}.");
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns null without a request when either id is empty; otherwise it returns a mapped
        /// project or throws.
        /// </summary>
        public static async Task<BIMProject> GetProject(string hubId, string projectId)
        {
            BIMProject retVal = null;
            if (!string.IsNullOrEmpty(hubId) && !string.IsNullOrEmpty(projectId))
            {
                Project project = null;
                try
                {
                    IDMApiProxy proxy = new DMApiProxy(ForgeAddresses.Environment, Authenticator.GetToken);
                    project = await proxy.GetProjectAsync(hubId, projectId);
                }
                catch (ApiRequestException ex)
                {
                    throw new ApplicationException($"Failed to get project {Utils.RemoveAPIPrefix(projectId)} from account {Utils.RemoveAPIPrefix(hubId)}: Could not execute API request.");
                }
                catch (DeserializationException ex)
                {
                    throw new ApplicationException($"Failed to get project {Utils.RemoveAPIPrefix(projectId)} from account {Utils.RemoveAPIPrefix(hubId)}: Could not read API response.");
                }
                catch (Exception ex)
                {
                    throw new ApplicationException($"Failed to get project {Utils.RemoveAPIPrefix(projectId)} from account {Utils.RemoveAPIPrefix(hubId)}: Failed API request.");
                }
                if (project != null)
                {
                    retVal = GetProject(project);
                }
                else
                {
                    throw new ApplicationException($"Could not find project {Utils.RemoveAPIPrefix(projectId)} in account {Utils.RemoveAPIPrefix(hubId)}.");
                }
            }

            return retVal;
        }


        /// <summary>
        /// Returns null when the project or its Data is null. ProjectType is read from
        /// Attributes.Extension.Data.projectType and stays null if any link in that chain is
        /// missing.
        /// </summary>
        private static BIMProject GetProject(Project project)
        {
            BIMProject retVal = null;
            ProjectData data = project?.Data;
            if (data != null)
            {
                retVal = new BIMProject();
                retVal.Id = data?.Id;
                retVal.Name = data?.Attributes?.Name;
                retVal.ProjectType = data?.Attributes?.Extension?.Data?.projectType;
            }
            return retVal;
        }

        /// <summary>
        /// Produces one BIMProject per entry of projects.Data in the same order. A null entry still
        /// adds a BIMProject whose properties are all null.
        /// </summary>
        private static List<BIMProject> GetProjects(Projects projects)
        {
            List<BIMProject> retVal = new List<BIMProject>();
            List<ProjectData> data = projects?.Data;
            foreach (ProjectData projectData in data)
            {
                BIMProject project = new BIMProject();
                project.Id = projectData?.Id;
                project.Name = projectData?.Attributes?.Name;
                project.ProjectType = projectData?.Attributes?.Extension?.Data?.projectType;
                retVal.Add(project);
            }
            return retVal;
        }

    }
}
