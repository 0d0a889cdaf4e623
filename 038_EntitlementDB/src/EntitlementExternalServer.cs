using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using System;



namespace EntitlementDB
{
  public class EntitlementExternalServer : IEntitlementExternalServer
    {
        #region Private Member Variables

        private readonly Autodesk.Revit.ApplicationServices.ControlledApplication _app;
        private readonly IRcmEntitlementAccessor _rcmEntitlementAccessor;

        #endregion

        #region Private Constant Fields

        /// <summary>
        /// The server id must stay fixed so the host keeps identifying this server across sessions.
        /// </summary>
        private static readonly Guid ServerId = new("C7CDEB6D-93B8-42B0-9FBD-B5F2BAF15BB1");
        private static readonly ExternalServiceId ServiceId = Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.EntitlementExternalService;

        #endregion

        #region Constructors

        public EntitlementExternalServer(Autodesk.Revit.ApplicationServices.ControlledApplication app, IRcmEntitlementAccessor rcmEntitlementAccessor)
        {
            _app = app;
            _rcmEntitlementAccessor = rcmEntitlementAccessor;
        }

        #endregion

        #region IEntitlementExternalServer implementations

        public Guid GetServerId()
        {
            return ServerId;
        }

        public ExternalServiceId GetServiceId()
        {
            return ServiceId;
        }

        public string GetName()
        {
            return "EntitlementExternalServer";
        }

        public string GetDescription()
        {
            return "Provides entitlement information for EntitlementExternalService.";
        }

        public string GetVendorId()
        {
            return "JALRANIX";
        }

        /// <summary>
        /// Checks if the user has the given entitlement.
        /// </summary>
        /// <param name="entitlement">The entitlement enum.</param>
        /// <returns>True if the user has the entitlement, false otherwise, unless throw is enabled in which case the exception is thrown.</returns>
        private bool HasEntitlement(Entitlements entitlement, bool allowThrow)
        {
            try
            {
                // User validation runs first, and a failed validation returns false even when
                // allowThrow is true.
                if (!EntitlementExternalServiceUtils.ValidateUser())
                {
                    WriteComment("Entitlement Validation: Failed user validation.");
                    return false;
                }

                // The task is awaited synchronously below, so this call blocks the calling thread
                // until the entitlement query completes.
                var entitlementCheckTask = _rcmEntitlementAccessor.GetEntitlementsAsync()
                    .ContinueWith(t =>
                    {
                        // Faults and cancellations are turned into false inside the continuation,
                        // so they reach allowThrow only if the continuation itself fails.
                        if (t.IsFaulted)
                        {
                            WriteComment("Entitlement Validation: Fault when trying to get entitlements.");
                            return false;
                        }
                        if (t.IsCanceled)
                        {
                            WriteComment("Entitlement Validation: Canceled when trying to get entitlements.");
                            return false;
                        }
                        // The entitlements form a bit mask; any overlapping bit grants access, so
                        // a value with several flags passes when just one is held.
                        return ((t.Result & entitlement) != 0);
                    });
                // Result wraps failures in AggregateException, which the catch unwraps before
                // logging.
                return entitlementCheckTask.Result;
            }
            catch (Exception exception)
            {
                // Unwrap nested exceptions
                while (exception is AggregateException)
                {
                    // Goes down to the first non-aggregate exception so the journal shows the real
                    // message; any sibling inner exceptions are not logged.
                    exception = exception.InnerException;
                }

                WriteComment("Entitlement Validation: Caught Exception: " + exception.Message);
                if (allowThrow)
                    throw exception;
                else
                    return false;
            }
        }

        /// <summary>
        /// Check if the user has entitlement to all worksharing cloud models.
        /// </summary>
        /// <param name="allowThrow">Allow exception to be thrown</param>
        public bool HasWorksharedCloudModelEntitlement(bool allowThrow)
        {
            // Shared cloud models need Skyscraper, while any cloud model needs only one of
            // Skyscraper and SingleUserCloudModels.
            return HasEntitlement(Entitlements.Skyscraper, allowThrow);
        }

        /// <summary>
        /// Check if the user has entitlement to any cloud models.
        /// </summary>
        /// <param name="allowThrow">Allow exception to be thrown</param>
        public bool HasCloudModelEntitlement(bool allowThrow)
        {
            return HasEntitlement(Entitlements.Skyscraper | Entitlements.SingleUserCloudModels, allowThrow);
        }

        /// <summary>
        /// Write a comment to the Revit journal file.
        /// </summary>
        /// <param name="comment">The comment to write.</param>
        /// <param name="timeStamp">Whether to include a timestamp with the comment.</param>
        public void WriteComment(string comment, bool timeStamp = false)
        {
            _app.WriteJournalComment(comment, timeStamp);
        }

        #endregion
    }
}
