namespace Autodesk.ExtractorUtility
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides helper methods for checking current enviroment in which this worker runs.
    /// </summary>
    public static class WorkerEnvironment
    {
        /// <summary>
        /// CredentialKey and CredentialSecret return null when their variables are unset.
        /// </summary>
        private const string CredentialKeyEnvVar = "rvt_extractor_key";
        private const string CredentialSecretEnvVar = "rvt_extractor_secret";
        /// <summary>
        /// CredentialSecretFallback uses this variable only when it is non-empty, and otherwise
        /// returns CredentialSecret.
        /// </summary>
        private const string CredentialSecretFallbackEnvVar = "rvt_extractor_secret_fallback";        
        /// <summary>
        /// The variable name contains a dot.
        /// </summary>
        private const string CurrentEnvironmentEnvVar = "WORKER.ENV";

        /// <summary>
        /// Dictionary of configured environments and corresponding environment codes.
        /// </summary>
        private static readonly Dictionary<WorkerEnvironmentCode, EnvironmentCode> EnvironmentCodeMap = new Dictionary<WorkerEnvironmentCode, EnvironmentCode>()
        {
            { WorkerEnvironmentCode.dev, EnvironmentCode.Dev },
            { WorkerEnvironmentCode.stg, EnvironmentCode.Stg },
            { WorkerEnvironmentCode.prod, EnvironmentCode.Prod },
            { WorkerEnvironmentCode.pue2, EnvironmentCode.Prod },
            { WorkerEnvironmentCode.sfrue2, EnvironmentCode.Stg },
            { WorkerEnvironmentCode.pfrue2, EnvironmentCode.Prod },
        };

        /// <summary>
        /// Cast current environment name to code enumeration used in credential providers.
        /// </summary>
        public static EnvironmentCode CurrentEnvironmentCode
        {
            // Read on every access, not cached, so a changed variable takes effect at once.
            get
            {
                var envName = Environment.GetEnvironmentVariable(CurrentEnvironmentEnvVar);
                WorkerEnvironmentCode workerEnvironmentCode;

                // The name is trimmed and matched without regard to case. Example: " PROD " gives
                // prod, which maps to Prod. Several region names fold onto the same code. A
                // numeric string also parses and is then looked up by its value.
                if (!string.IsNullOrEmpty(envName) && 
                    Enum.TryParse(envName.Trim(), ignoreCase: true, out workerEnvironmentCode) &&
                    EnvironmentCodeMap.TryGetValue(workerEnvironmentCode, out var currentCode))
                {
                    return currentCode;
                }
                
                // A variable that is unset or empty, an unknown name or an unmapped code all fall
                // back to Stg. This getter never throws.
                return EnvironmentCode.Stg;
            }
        }

        /// <summary>
        /// The value of the partner's key (id/username), get the value by reading the environment variable rvt_extractor_key.
        /// </summary>
        public static string CredentialKey => Environment.GetEnvironmentVariable(CredentialKeyEnvVar);

        /// <summary>
        /// The value of the partner's secret (password/secretKey), get the value by reading the environment variable rvt_extractor_secret.
        /// </summary>
        public static string CredentialSecret => Environment.GetEnvironmentVariable(CredentialSecretEnvVar);

        /// <summary>
        /// The value of the partner's secret (password/secretKey) in the backup env file, 
        /// get the value by reading the environment variable rvt_extractor_secret_fallback.
        /// Fall back to sceret if the npt configured.
        /// </summary>
        public static string CredentialSecretFallback => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable(CredentialSecretFallbackEnvVar))
            ? Environment.GetEnvironmentVariable(CredentialSecretFallbackEnvVar)
            : CredentialSecret;
    }
}
