using System;
using Autodesk.Http;
using Autodesk.Http.Pipeline;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.CloudWorksharing.Clients.Gateway
{
    /// <summary>
    /// Class that provides static gateway request headers
    /// </summary>
    public class GatewayRequestHeadersProvider
    {
        private readonly ControlledApplication _controlledApplication;
        private readonly UPIUtilitySCH _uPIUtilitySCH;

        /// <summary>
        /// Class that provides static gateway request headers
        /// </summary>
        public GatewayRequestHeadersProvider(ControlledApplication controlledApplication, UPIUtilitySCH uPIUtilitySCH)
        {
            _controlledApplication = controlledApplication;
            _uPIUtilitySCH = uPIUtilitySCH;

            // Computed once here, so later changes to the UPI config do not reach requests from
            // this instance.
            var ctxTenantSuffix = ReadContextTenantSuffix();
            Tenant = $"C4R{ctxTenantSuffix}";
            Consumer = "REVIT";
            // One key per instance of this provider, so every client sharing the instance sends
            // the same session header.
            SessionKey = Guid.NewGuid();
        }

        /// <summary>
        /// Tenant
        /// </summary>
        public string Tenant { get; private set; }

        /// <summary>
        /// Consumer
        /// </summary>
        public string Consumer { get; private set; }

        /// <summary>
        /// Session Key
        /// A new key is generated per process instance
        /// </summary>
        public Guid SessionKey { get; private set; }

        /// <summary>
        /// Produce the suffix for Context-Tenant request header
        /// from the UPI config, falling back to defaults
        /// in instances where fields are left blank.
        /// </summary>
        /// <returns>A suffix made of release, master and build</returns>
        private string ReadContextTenantSuffix()
        {
            var upiInfo = _uPIUtilitySCH.GetUPIConfig();
            var suffix = "";

            // Release, Master and Build must be non-null, because Trim is called before the blank
            // check.
            var release = string.IsNullOrEmpty(upiInfo.Release.Trim()) ? _controlledApplication.VersionNumber : upiInfo.Release.Trim();
            // Never blank after this line, so the master part is always added to the suffix.
            var master = string.IsNullOrEmpty(upiInfo.Master.Trim()) ? "MUI64" : upiInfo.Master.Trim();
            var build = string.IsNullOrEmpty(upiInfo.Build.Trim()) ? release.Substring(2) + ".0.0.0" : upiInfo.Build.Trim();

            // A blank release is left out, so no empty "-" part appears.
            if (!string.IsNullOrEmpty(release))
                suffix += "-" + release;

            if (!string.IsNullOrEmpty(master))
                suffix += "-" + master;

            if (!string.IsNullOrEmpty(build))
                suffix += "-" + build;

            return suffix;
        }
    }
}
