/*
 * Looks up an account through the data management API and turns it into a small record holding the
 * account's id, name and region. GetHub normalizes the id and fetches the account, then passes it
 * to GetBIMHub, turning every failure along the way into an ApplicationException.
 */
using System.Threading.Tasks;
using Autodesk.Revit.Exceptions;
using LightboxCore.DM;
using LightboxCoreImpl;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public class BIMHub
    {
        public BIMHub() { }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Region { get; set; }


        /// <summary>
        /// Returns null without any API call when accountId is null or empty. Each thrown
        /// exception's message names the stage that failed and quotes the id as it was passed in,
        /// without the added prefix.
        /// </summary>
        public static async Task<BIMHub> GetHub(string accountId)
        {
            BIMHub bimHub = null;
            if (!string.IsNullOrEmpty(accountId))
            {
                string accId = accountId;
                // Ids are sent with a "b." prefix, so "1234" becomes "b.1234" while "b.1234" is
                // left unchanged.
                if (!accountId.StartsWith("b."))
                {
                    accId = "b." + accountId;
                }
                Account acc = null;

                try
                {
                    IDMApiProxy dmApiProxy = new DMApiProxy(ForgeAddresses.Environment, Authenticator.GetToken);
                    acc =  await dmApiProxy.GetAccountAsync(accId);
                }
                catch (ApiRequestException)
                {
                    throw new ApplicationException($"Failed to get account {accountId}: Could not execute API request.");
                }
                catch (DeserializationException)
                {
                    throw new ApplicationException($"Failed to get account {accountId}: Could not read API response.");
                }
                catch (System.Exception)
                {
                    throw new ApplicationException($"Failed to get account {accountId}: Failed API request.");
                }

                // A null account from a call that did not throw is reported as not found instead
                // of being returned as null.
                if (acc != null)
                {
                    bimHub = GetBIMHub(acc);
                }
                else
                {
                    throw new ApplicationException($"Could not find account {accountId}.");
                }
            }

            return bimHub;
        }

        private static BIMHub GetBIMHub(Account account)
        {
            BIMHub bimHub = new BIMHub();
            if (account != null)
            {
                // Any missing level in the account data leaves the matching property null instead
                // of throwing.
                bimHub.Id = account?.Data?.Id;
                bimHub.Name = account?.Data?.Attributes?.Name;
                bimHub.Region = account?.Data?.Attributes?.Region;
            }

            return bimHub;
        }
    }
}
