/*
 * Fetches one item from a project through a DMApiProxy and maps it into a flat BIMItem holding the
 * id, display name and path in project. The public async GetItem checks both ids and builds a
 * proxy from ForgeAddresses.Environment and Authenticator.GetToken. It turns request,
 * deserialization and any other failure into a Revit ApplicationException that names the ids, then
 * passes the result to the private overload for mapping.
 */
using System;
using System.Threading.Tasks;

using LightboxCore.DM;
using LightboxCoreImpl;

using Autodesk.Revit.Exceptions;
using ApplicationException = Autodesk.Revit.Exceptions.ApplicationException;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public class BIMItem
    {
        public BIMItem() { }

        public string Id { get; set; }
        public string Name { get; set; }
        public string PathInProject { get; set; }


        /// <summary>
        /// If either id is null or empty, this returns null and makes no request. Only a null item
        /// from the proxy is turned into the "could not find" exception.
        /// </summary>
        public static async Task<BIMItem> GetItem(string projectId, string itemId)
        {
            BIMItem retVal = null;
            if (!string.IsNullOrEmpty(projectId) && !string.IsNullOrEmpty(itemId))
            {
                Item item = null;
                try
                {
                    IDMApiProxy proxy = new DMApiProxy(ForgeAddresses.Environment, Authenticator.GetToken);
                    item = await proxy.GetItemAsync(projectId, itemId, true);
                }
                catch (ApiRequestException ex)
                {
                    // Error messages show the project id after Utils.RemoveAPIPrefix but the item
                    // id exactly as given.
                    throw new ApplicationException($"Failed to get file {itemId} from project {Utils.RemoveAPIPrefix(projectId)}: Could not execute API request.");
                }
                catch (DeserializationException ex)
                {
                    throw new ApplicationException($"Failed to get file {itemId} from project {Utils.RemoveAPIPrefix(projectId)}: Could not read API response.");
                }
                catch (Exception ex)
                {
                    throw new ApplicationException($"Failed to get file {itemId} from project {Utils.RemoveAPIPrefix(projectId)}: Failed API request.");
                }
                if (item != null)
                {
                    retVal = GetItem(item);
                }
                else
                {
                    throw new ApplicationException($"Could not find file {itemId} in project {Utils.RemoveAPIPrefix(projectId)}.");
                }
            }

            return retVal;
        }

        /// <summary>
        /// Each null-conditional chain leaves its property null when any level of the item is
        /// missing, so a partial response still gives a BIMItem.
        /// </summary>
        private static BIMItem GetItem(Item item)
        {
            BIMItem retVal = null;
            if (item != null)
            {
                retVal = new BIMItem();
                retVal.Id = item?.Data?.Id;
                retVal.Name = item?.Data?.Attributes?.DisplayName;
                retVal.PathInProject = item?.Data?.Attributes?.PathInProject;
            }
            return retVal;
        }


    }

}
