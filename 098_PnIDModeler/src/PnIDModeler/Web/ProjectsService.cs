/*
 * Loads P360 service settings from a JSON file next to the plugin and builds Autodesk REST clients
 * from them. The lazily created `ProjectsService` singleton picks the staging or default config
 * file, depending on the authentication server. It then keeps that file in two forms: a
 * `Microsoft.Extensions.Configuration` root, and a `P360CloudConfig` that turns named JSON
 * sections into `ApiRoot` objects. Endpoint properties read `ApiRoot.host` and build a URL through
 * `Host.Url`. `Client` and `NotificationClient` build a fresh dependency-injection container on
 * every call and set region headers and desktop OAuth token callbacks on each one.
 */
using Autodesk.Http;
using Autodesk.Plant.Notification.Client;
using Autodesk.Plant.Projects.Client;
using Autodesk.Revit;
using Autodesk.Storage.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PnIDModeler.Web
{
    public class ProjectsService
    {
        private static ProjectsService s_service = null;


        /// <summary>
        /// Both fields are filled by `Initialize` from the same file: `m_config` serves colon-path
        /// lookups and section binding, and `m_p360config` serves typed section reads.
        /// </summary>
        private IConfigurationRoot m_config;
        private P360CloudConfig m_p360config;


        /// <summary>
        /// Singleton instance of this type.
        /// </summary>
        public static ProjectsService Instance
        {
            get
            {
                // The first read creates and initializes the instance; later reads return the same
                // object.
                if (s_service == null)
                {
                    s_service = new ProjectsService();
                    s_service.Initialize();
                }

                return s_service;
            }
            // An assigned instance replaces the shared one as is; `Initialize` is not run for it.
            set { s_service = value; }
        }

        /// <summary>
        /// Get P360 api endpoint.
        /// </summary>
        public string P360APIRoot
        {
            get
            {
                // Version 1 reads the flat `p360api:root` key; any other version builds the URL
                // from the `p360` section's host.
                if (P360APIVersion == 1)
                {
                    return m_config["p360api:root"];
                }
                else
                {
                    var p360 = m_p360config.GetSection<ApiRoot>("p360");
                    return p360.host.Url;
                }
            }
        }

        /// <summary>
        /// Get P360 data api endpoint.
        /// </summary>
        public string P360DataAPIRoot
        {
            get
            {
                var p360 = m_p360config.GetSection<ApiRoot>("p360data");
                return p360.host.Url;
            }
        }

        public string GetURLByRegion(string region)
        {
            // The section name is "ds_" plus the lowercased region, so "EU" reads section "ds_eu".
            var ds = m_p360config.GetSection<ApiRoot>("ds_" + region.ToLower());
            return ds.host.Url;
        }

        /// <summary>
        /// Get P360 API version.
        /// </summary>
        public int P360APIVersion
        {
            get
            {
                var p360 = m_p360config.GetSection<ApiRoot>("p360");
                // Only a `p360` section whose Version is exactly 2 reports 2; every other Version
                // value reports 1.
                if (p360 == null || p360.Version != 2)
                {
                    return 1;
                }

                return p360.Version;
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        internal ProjectsService() {
            s_service = null;
        }

        internal void Initialize()
        {
            // The staging file replaces the default only when `AdWebServices` authenticates
            // against `Server.StagingServer`.
            var p360config = Utils.GetPluginPath("PnPCloudConfig.json");
            if (AdWebServices.AuthenticationServer == Server.StagingServer)
            {
                p360config = Utils.GetPluginPath("PnPCloudConfig-Staging.json");
            }

            // The base path and file name are split, so the configuration builder can locate the
            // same file that `P360CloudConfig` reads.
            m_config = new ConfigurationBuilder()
                .SetBasePath(Path.GetDirectoryName(p360config))
                .AddJsonFile(Path.GetFileName(p360config))
                .Build();

            m_p360config = new P360CloudConfig(p360config);
        }

        public IPlantProjectsClient Client(string region)
        {
            // Each call builds its own service collection and provider, so region and settings are
            // fixed per returned client.
            var services = new ServiceCollection();

            services.Configure<PlantProjectsThreeLeggedOptions>(options =>
            {
                // executing in desktop Revit.
                var restClientOptions = new RestClientOptions
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    Authorization = new AuthorizationOptions
                    {
                        SignerType = RequestSignerType.None
                    }
                };

                // Values from the `plant-projects` section are bound over these defaults, so the
                // config file can override them.
                m_config.GetSection("plant-projects").Bind(restClientOptions);

                // lets ensure the correct region is always specified.
                if (restClientOptions.DefaultHeaders.TryGetValue(AdWebServices.x_ads_region, out var buffer))
                {
                    restClientOptions.DefaultHeaders.Remove(AdWebServices.x_ads_region);
                }
                restClientOptions.DefaultHeaders.Add(AdWebServices.x_ads_region, region ?? AdWebServices.US);

                options.RestClientOptions = restClientOptions;

                // Each token request calls `GetOAuth2AccessToken` synchronously and wraps the
                // result in a completed task; invalidation does nothing.
                options.DesktopTokenProvider = (ctx) => Task.FromResult(AdWebServicesBase.GetInstance().GetOAuth2AccessToken());
                options.DesktopTokenInvalidate = () =>{ };
            });

            // Storage options are set up the same way, but from the `oss` section.
            services.Configure<StorageThreeLeggedOptions>(options =>
            {
                // executing in desktop Revit.
                var restClientOptions = new RestClientOptions
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    Authorization = new AuthorizationOptions
                    {
                        SignerType = RequestSignerType.None
                    }
                };

                m_config.GetSection("oss").Bind(restClientOptions);

                // lets ensure the correct region is always specified.
                if (restClientOptions.DefaultHeaders.TryGetValue(AdWebServices.x_ads_region, out var buffer))
                {
                    restClientOptions.DefaultHeaders.Remove(AdWebServices.x_ads_region);
                }
                restClientOptions.DefaultHeaders.Add(AdWebServices.x_ads_region, region ?? AdWebServices.US);

                options.RestClientOptions = restClientOptions;

                options.DesktopTokenProvider = (ctx) => Task.FromResult(AdWebServicesBase.GetInstance().GetOAuth2AccessToken());
                options.DesktopTokenInvalidate = () => { };
            });

            services.AddPlantProjectsClientThreeLegged();

            var provider = services.BuildServiceProvider();
            // The client is resolved from the provider built above, so the options delegates run
            // only then, with the region captured from this call.
            var client = provider.GetService<IPlantProjectsClient>();

            return client;
        }

        public IPlantNotificationClient NotificationClient(string region)
        {
            var services = new ServiceCollection();

            // Same pattern as `Client`, reading `plant-notification` and setting up notification
            // options only.
            services.Configure<PlantNotificationThreeLoggedOptions>(options =>
            {
                // executing in desktop Revit.
                var restClientOptions = new RestClientOptions
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    Authorization = new AuthorizationOptions
                    {
                        SignerType = RequestSignerType.None
                    }
                };

                m_config.GetSection("plant-notification").Bind(restClientOptions);

                // lets ensure the correct region is always specified.
                if (restClientOptions.DefaultHeaders.TryGetValue(AdWebServices.x_ads_region, out var buffer))
                {
                    restClientOptions.DefaultHeaders.Remove(AdWebServices.x_ads_region);
                }
                restClientOptions.DefaultHeaders.Add(AdWebServices.x_ads_region, region ?? AdWebServices.US);

                options.RestClientOptions = restClientOptions;

                options.DesktopTokenProvider = (ctx) => Task.FromResult(AdWebServicesBase.GetInstance().GetOAuth2AccessToken());
                options.DesktopTokenInvalidate = () => { };
            });

            services.AddPlantNotificationClientThreeLegged();

            var provider = services.BuildServiceProvider();
            var client = provider.GetService<IPlantNotificationClient>();

            return client;
        }
    }

    public class Host
    {
        public string scheme;
        public string host;
        public string path;
        public int port;

        public string Url
        {
            get
            {
                string url = string.Empty;
                if (!string.IsNullOrEmpty(scheme))
                {
                    url += string.Format("{0}://", scheme);
                }

                if (!string.IsNullOrEmpty(host))
                {
                    url += string.Format("{0}", host);
                }

                if (port != 0)
                {
                    url += string.Format(":{0}", port);
                }

                if (!string.IsNullOrEmpty(path))
                {
                    url += string.Format("/{0}", path);
                }

                // Trailing slashes are removed so callers can append their own paths.
                url = url.TrimEnd('/');

                return url;
            }
        }
    }

    /// <summary>
    /// Target shape for `GetSection`; `ToObject` fills `host` and `Version` from the matching JSON
    /// fields.
    /// </summary>
    public class ApiRoot
    {
        public Host host;

        public int Version;
    }

    public class P360CloudConfig
    {
        private dynamic m_config;

        public P360CloudConfig(string config)
        {
            var text = File.ReadAllText(config);
            // With no target type, the JSON is kept as a dynamic token tree, so sections can be
            // looked up by name at run time.
            m_config = JsonConvert.DeserializeObject(text);
        }

        public T GetSection<T>(string name)
        {
            // The named child token is converted to `T` with `ToObject`, and the file is not read
            // again.
            var targetJson = m_config[name];
            return targetJson.ToObject<T>();
        }

    }
}
